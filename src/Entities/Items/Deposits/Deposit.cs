/*
 * Models a breakable resource deposit that a pick wears down through health stages, each stage
 * with its own sprite, and that scatters item drops as stages break away. Damage turns pick power
 * into health loss, and only a game not connected to a remote server applies it and sends the new
 * value to peers; clients take health in through NetworkDeserialize. Every health change, whether
 * from damage, the network or saved XML, goes through SetHealth. SetHealth picks the sprite stage,
 * keeps the bottom edge in place as the sprite changes size, and calls DepositBroke for the stages
 * lost. Subclasses supply the sprites, the drop lists and the particle hooks.
 */
using SignsOfLife.Audio;
using SignsOfLife.Entities.Items.HeldItems;
using SignsOfLife.Network;
using SignsOfLife.Particles;
using SignsOfLife.Utils;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Linq;

namespace SignsOfLife.Entities.Items.Deposits
{
    class Deposit : InventoryItem
    {
        static string _textureMapPath = "SpriteSheets/InventorySpriteSheetMap";

        /// <summary>
        /// Current health. After construction only SetHealth changes it, and its value compared
        /// with _maxHealth picks the sprite stage.
        /// </summary>
        protected int _health;
        public int _maxHealth;
        protected Rectangle _fullSprite;
        protected Rectangle _smallSprite;
        /// <summary>
        /// Stays Rectangle.Empty when no medium sprite name is given. SetHealth tests this to
        /// choose between three stages (full, medium, small) and two stages (full, small).
        /// </summary>
        private Rectangle _mediumSprite = Rectangle.Empty;
        /// <summary>
        /// The minimum pick power that does any damage, and also the divisor that turns pick power
        /// into health loss.
        /// </summary>
        public int _density;
        /// <summary>
        /// DepositBroke applies this to every dropped BlockItem through SetTileDataByID.
        /// </summary>
        public int _blockItemID;
        /// <summary>
        /// Drop pools used by DepositBroke. Each drop comes from the rare list with a 10% chance
        /// when that list is non-empty, and otherwise from the common list.
        /// </summary>
        private List<InventoryItemType> _commonDropTypes;
        private List<InventoryItemType> _rareDropTypes;

        /// <summary>
        /// The base item is built from the full sprite, so SpriteBounds starts as _fullSprite and
        /// health starts at its maximum. A null medium or small name leaves that rectangle at its
        /// default value.
        /// </summary>
        public Deposit(
            string fullSpriteName,
            string mediumSpriteName,
            string smallSpriteName,
            int density,
            int maxHealth,
            List<InventoryItemType> commonDropTypes,
            List<InventoryItemType> rareDropTypes,
            int blockItemID) : base(0, 0, ContentHandler.GetCompiledRectangle(_textureMapPath, fullSpriteName))
        {
            // Kept separately because SpriteBounds changes as health drops. SetHealth compares
            // SpriteBounds with this rectangle to know the current stage.
            _fullSprite = SpriteBounds;
            if (mediumSpriteName != null)
            {
                _mediumSprite = ContentHandler.GetCompiledRectangle(_textureMapPath, mediumSpriteName);
            }
            if (smallSpriteName != null)
            {
                _smallSprite = ContentHandler.GetCompiledRectangle(_textureMapPath, smallSpriteName);
            }
            _density = density;
            _maxHealth = maxHealth;
            _health = maxHealth;
            _commonDropTypes = commonDropTypes;
            _rareDropTypes = rareDropTypes;
            _blockItemID = blockItemID;

            // Suction does not take deposits, but the laser may target them. The laser only
            // triggers the dialogue in BurnWithLaser.
            this.SuckableType = SuckableType.NONE;
            CanBurnWithLaser = true;
        }

        /// <summary>
        /// Does no damage. The hint is spoken only when the laser belongs to the local player and
        /// that player's AIEntity can be interrupted.
        /// </summary>
        public override void BurnWithLaser(PlayerEntity playerEntity, GameTime gameTime)
        {
            if (playerEntity == SpaceGame._playerEntity &&
                playerEntity.AIEntity.CanInterrupt())
            {
                playerEntity.AIEntity.SayQuiet(
                    AIEmotionalStateType.AI_NORMAL,
                    "Your laser can't penetrate that deposit, you'll need a pick to make a dent in it.",
                    1f);
            }
        }

        /// <summary>
        /// Pick power below density only plays a metal collision particle. Otherwise the damage is
        /// pickPower / _density with integer division: power 7 on density 3 costs 2 health, and
        /// power 5 on density 3 costs 1.
        /// </summary>
        public override void Damage(Vector2 position, int pickPower)
        {
            if (pickPower >= _density)
            {
                PlayDamagedParticleEffect(position);

                int damageDone = pickPower / _density;
                // Only a game not connected to a remote server applies the damage and sends the
                // new health to peers. A connected client only shows the hit particle here.
                if (!NetworkUtils.IsConnectedToRemoteServer)
                {
                    int newHealth = _health - damageDone;
                    SetHealth(newHealth, true);
                    SteamNetworkServer.SendDepositHealthToPeers(this, newHealth);
                }
            }
            else
            {
                ParticleHandler.TriggerManagedOnce("ParticleEffects/bullet_collision_metal", position, ParticleDepth.OVER_LIGHTING, 0, null, null);
            }
        }

        /// <summary>
        /// Empty here; subclasses override these to show hit and break particles.
        /// </summary>
        protected virtual void PlayDamagedParticleEffect(Vector2 position)
        {

        }
        protected virtual void PlayBrokeParticleEffect()
        {

        }

        /// <summary>
        /// The crumble sound plays on every machine, but only a game not connected to a remote
        /// server spawns items.
        /// </summary>
        protected virtual void DepositBroke(int numBroke)
        {
            AudioHandler.PlayPositionalSoundFX("rock_crumble", CurGlobalCenter, 0.0f);
            if (!NetworkUtils.IsConnectedToRemoteServer)
            {
                for (int i = 0; i < numBroke; i++)
                {
                    // Next(4, 8) excludes its upper bound, so each broken stage makes 4 to 7 drop
                    // attempts. Three stages breaking at once gives 12 to 21.
                    int numDrops = MathUtils.random.Next(4, 8);
                    for (int j = 0; j < numDrops; j++)
                    {
                        InventoryItemType dropType = InventoryItemType.NULL;
                        // A 10% roll picks the rare pool when it has entries. A failed roll or an
                        // empty rare pool falls through to the common pool. If both pools are
                        // empty the type stays NULL and nothing drops.
                        if (MathUtils.random.NextDouble() < 0.1 &&
                            _rareDropTypes.Count > 0)
                        {
                            dropType = _rareDropTypes[MathUtils.random.Next(_rareDropTypes.Count)];
                        }
                        else if (_commonDropTypes.Count > 0)
                        {
                            dropType = _commonDropTypes[MathUtils.random.Next(_commonDropTypes.Count)];
                        }
                        if (dropType != InventoryItemType.NULL)
                        {
                            InventoryItem item = InventoryItemHandler.GetNewItemByItemType(dropType);
                            // A block item gets the deposit's _blockItemID before it is placed.
                            if (item is BlockItem)
                            {
                                (item as BlockItem).SetTileDataByID(_blockItemID);
                            }
                            // A drop is popped into the world only if the item was created and the
                            // deposit belongs to a map.
                            if (item != null &&
                            _map != null)
                            {
                                _map.PopItemAt(CurGlobalCenter.X, CurGlobalCenter.Y, item, 5.0f, 8.0f);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Three-stage mode uses threshold = _maxHealth / 3. With a maximum of 9 the threshold is
        /// 3: health 7–9 is full, 4–6 is medium, 1–3 is small, and 0 or less breaks the deposit.
        /// The number of DepositBroke batches equals the number of stages passed, so a full deposit
        /// damaged down to nothing always yields three batches in total. That holds whether it
        /// shrinks step by step or breaks in one hit.
        /// </summary>
        public virtual void SetHealth(int health, bool justDamaged)
        {
            if (_mediumSprite != Rectangle.Empty)
            {
                int oldHealth = _health;
                _health = health;

                int threashold = _maxHealth / 3;

                // Break effects fire only on the step from positive health to zero or less, so
                // later hits on a zero-health deposit drop nothing more. With justDamaged false
                // (network or save load) nothing drops in this branch.
                if (_health <= 0)
                {
                    if (oldHealth > 0)
                    {
                        if (justDamaged)
                        {
                            PlayBrokeParticleEffect();
                            if (SpriteBounds == _fullSprite)
                            {
                                DepositBroke(3);
                            }
                            else if (SpriteBounds == _mediumSprite)
                            {
                                DepositBroke(2);
                            }
                            else if (SpriteBounds == _smallSprite)
                            {
                                DepositBroke(1);
                            }
                        }
                    }

                    // Only a game not connected to a remote server marks the deposit dead; a
                    // client leaves IsDead unchanged.
                    if (!NetworkUtils.IsConnectedToRemoteServer)
                    {
                        IsDead = true;
                    }
                }
                else if (_health <= threashold)
                {
                    if (SpriteBounds != _smallSprite)
                    {
                        if (justDamaged)
                        {
                            PlayBrokeParticleEffect();
                            if (SpriteBounds == _fullSprite)
                            {
                                DepositBroke(2);
                            }
                            else if (SpriteBounds == _mediumSprite)
                            {
                                DepositBroke(1);
                            }
                        }
                        // Shifting Y by the height difference keeps the bottom edge fixed. For
                        // example, replacing a 64-pixel-high sprite with a 32-pixel one moves Y
                        // down by 32. DisplayY is set to match so the drawn position follows at
                        // once.
                        Y = Y + (SpriteBounds.Height - _smallSprite.Height);
                        DisplayY = Y;
                        SpriteBounds = _smallSprite;
                    }
                }
                else if (_health <= (threashold * 2))
                {
                    if (SpriteBounds != _mediumSprite)
                    {
                        if (justDamaged)
                        {
                            PlayBrokeParticleEffect();
                            if (SpriteBounds == _fullSprite)
                            {
                                DepositBroke(1);
                            }
                        }
                        Y = Y + (SpriteBounds.Height - _mediumSprite.Height);
                        DisplayY = Y;
                        SpriteBounds = _mediumSprite;
                    }
                }
                else
                {
                    // Health above two thirds restores the full sprite. The same shift moves Y up
                    // when the sprite grows.
                    if (SpriteBounds != _fullSprite)
                    {
                        Y = Y + (SpriteBounds.Height - _fullSprite.Height);
                        DisplayY = Y;
                        SpriteBounds = _fullSprite;
                    }
                }

                // Width, Height and the corners are recomputed from the current sprite on every
                // call, even when the stage did not change.
                Height = SpriteBounds.Height;
                Width = SpriteBounds.Width;
                findCorners();
            }
            else
            {
                // Two-stage mode, for deposits with no medium sprite, uses threshold = _maxHealth
                // / 2. With a maximum of 6 the threshold is 3: health 4–6 is full, 1–3 is small,
                // and 0 or less breaks the deposit. A full deposit yields two batches in total.
                int oldHealth = _health;
                _health = health;

                int threashold = _maxHealth / 2;

                if (_health <= 0)
                {
                    // This break is not conditioned on justDamaged. A health of zero or less
                    // arriving from the network or XML for a living deposit also plays the effect
                    // and calls DepositBroke, which spawns items only when not connected to a
                    // remote server.
                    if (oldHealth > 0)
                    {
                        PlayBrokeParticleEffect();
                        if (SpriteBounds == _fullSprite)
                        {
                            DepositBroke(2);
                        }
                        else if (SpriteBounds == _smallSprite)
                        {
                            DepositBroke(1);
                        }
                    }

                    if (!NetworkUtils.IsConnectedToRemoteServer)
                    {
                        IsDead = true;
                    }
                }
                else if (_health <= threashold)
                {
                    if (SpriteBounds != _smallSprite)
                    {
                        if (justDamaged)
                        {
                            PlayBrokeParticleEffect();
                            DepositBroke(1);
                        }
                        Y = Y + (SpriteBounds.Height - _smallSprite.Height);
                        DisplayY = Y;
                        SpriteBounds = _smallSprite;
                    }
                }
                else
                {
                    if (SpriteBounds != _fullSprite)
                    {
                        Y = Y + (SpriteBounds.Height - _fullSprite.Height);
                        DisplayY = Y;
                        SpriteBounds = _fullSprite;
                    }
                }

                Height = SpriteBounds.Height;
                Width = SpriteBounds.Width;
                findCorners();
            }
        }

        public int GetHealth()
        {
            return _health;
        }

        /// <summary>
        /// Health is written after the base fields, and NetworkDeserialize reads in the same order,
        /// so the two methods must change together.
        /// </summary>
        public override void NetworkSerialize(BinaryWriter outmsg)
        {
            base.NetworkSerialize(outmsg);

            outmsg.Write(GetHealth());
        }

        public override void NetworkDeserialize(BinaryReader inmsg)
        {
            base.NetworkDeserialize(inmsg);
            
            // justDamaged is false, so a received health changes the stage in the shrink branches
            // without playing their effects or drops.
            SetHealth(inmsg.ReadInt32(), false);
        }

        /// <summary>
        /// Health is written as an attribute before the base item's attributes.
        /// </summary>
        public override void WriteXMLAttributes(XmlWriter xmlWriter)
        {
            xmlWriter.WriteStartAttribute("Health");
            xmlWriter.WriteString(_health.ToString());
            xmlWriter.WriteEndAttribute();

            base.WriteXMLAttributes(xmlWriter);
        }

        /// <summary>
        /// If the Health attribute is missing, health stays at the constructor's maximum. If
        /// present, it is parsed with the invariant culture and applied through SetHealth so the
        /// saved stage's sprite is restored. Int32.Parse throws on text that is not an integer.
        /// </summary>
        public override void ReadXMLAttributes(XElement itemXMLData)
        {
            if (itemXMLData.Attribute("Health") != null)
            {
                int healthVal = Int32.Parse(itemXMLData.Attribute("Health").Value, System.Globalization.CultureInfo.InvariantCulture);
                SetHealth(healthVal, false);
            }

            base.ReadXMLAttributes(itemXMLData);
        }
    }
}
