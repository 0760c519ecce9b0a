/*
 * A steel-level placeable terminal that raises the local player's access card to the terminal's
 * own level. Its powered flag and level are carried over the network and in XML, and both pass
 * through setters that re-pick the sprite. Using it, or dropping an access card on it, runs
 * UseTerminal. UseTerminal checks placement, any running animation and power, then upgrades a
 * lower-level card from the key item pouch and starts a fade animation. Update advances that
 * animation's alphas each frame, and DrawInWorld paints the old and new card images over the
 * terminal.
 */
using System;
using SignsOfLife.Maps;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using TiledSharp;
using System.Globalization;
using SignsOfLife.Entities.Items.Materials;

namespace SignsOfLife.Entities.Items.Furniture.Tech
{
    class AccessCardUpgradeTerminal : Placeable
    {
        private static string _myName = "Access Card Upgrade Terminal";

        /// <summary>
        /// This is the card level the terminal grants; cards below it are raised to it.
        /// </summary>
        private int _level = 0;
        private bool _powered = false;

        private Rectangle _unpoweredSprite;
        private Rectangle _level0Sprite;
        private Rectangle _level1Sprite;
        private Rectangle _level2Sprite;

        /// <summary>
        /// These are display-only cards showing the level before and after an upgrade; the player's
        /// real card is changed directly in UseTerminal.
        /// </summary>
        AccessCard _transitionStartCard;
        AccessCard _transitionEndCard;

        /// <summary>
        /// During a transition the start card fades in, then the end card fades in, then a hold
        /// delay runs before the old card is hidden.
        /// </summary>
        bool _drawTransition;
        float _startCardAlpha;
        float _endCardAlpha;
        float _delayRemoveFinishedMS;

        float _range = 500;

        /// <summary>
        /// Both card images are drawn at this offset from the terminal's X and Y.
        /// </summary>
        Vector2 _cardOffset = new Vector2(35, 49);

        public AccessCardUpgradeTerminal() : base(_myName, "access_card_terminal_unpowered")
        {
            Name = _myName;
            NewInventoryItemType = InventoryItemType.ACCESS_CARD_UPGRADE_TERMINAL;

            _unpoweredSprite = ContentHandler.GetItemTextureBounds("access_card_terminal_unpowered");
            _level1Sprite = ContentHandler.GetItemTextureBounds("access_card_terminal_level_1");
            _level2Sprite = ContentHandler.GetItemTextureBounds("access_card_terminal_level_2");

            PlaceableLevel = PLACEABLE_LEVEL.STEEL;
            // The terminal starts with the unpowered sprite until SetPowered is called.
            SetAllSprites(_unpoweredSprite);

            WorldCursorOverrideType = CursorType.USE;
            CanAcceptItem = true;
        }

        public override void NetworkSerialize(BinaryWriter outmsg)
        {
            // Powered is written before level, and NetworkDeserialize must read them in the same
            // order.
            base.NetworkSerialize(outmsg);

            outmsg.Write(GetPowered());
            outmsg.Write(GetLevel());
        }
        public override void NetworkDeserialize(BinaryReader inmsg)
        {
            base.NetworkDeserialize(inmsg);

            // Each setter calls UpdateSprite, so the sprite after the second call reflects both
            // values.
            SetPowered(inmsg.ReadBoolean());
            SetLevel(inmsg.ReadInt32());
        }

        public override void WriteXMLAttributes(XmlWriter xmlWriter)
        {
            base.WriteXMLAttributes(xmlWriter);


            xmlWriter.WriteStartAttribute("Powered");
            xmlWriter.WriteString(GetPowered().ToString());
            xmlWriter.WriteEndAttribute();

            xmlWriter.WriteStartAttribute("Level");
            xmlWriter.WriteString(GetLevel().ToString());
            xmlWriter.WriteEndAttribute();
        }

        public override void ReadXMLAttributes(XElement itemXMLData)
        {
            base.ReadXMLAttributes(itemXMLData);

            // A missing attribute throws here and is caught and logged. If Powered parses but
            // Level fails, the powered state is already applied and the level keeps its previous
            // value.
            try
            {
                bool powered = bool.Parse(itemXMLData.Attribute("Powered").Value);
                SetPowered(powered);

                int level = int.Parse(itemXMLData.Attribute("Level").Value, CultureInfo.InvariantCulture);
                SetLevel(level);
            }
            catch (Exception e)
            {
                Logger.WriteLine("Read XML failed on door panel: " + e.StackTrace.ToString());
            }
        }

        public override void Update(GameTime gameTime, Map map)
        {
            base.Update(gameTime, map);

            // The start alpha rises at 6 per second and is fully visible after about 167 ms. The
            // end alpha then rises at 1 per second over 1000 ms. Finally _delayRemoveFinishedMS,
            // set to 1000 by UseTerminal, counts down.
            if (_drawTransition)
            {
                if (_startCardAlpha < 1)
                {
                    _startCardAlpha += (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0) * 6;
                    if (_startCardAlpha >= 1)
                    {
                        _startCardAlpha = 1;
                    }
                }
                else
                {
                    if (_endCardAlpha < 1)
                    {
                        _endCardAlpha += (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0);
                        if (_endCardAlpha >= 1)
                        {
                            _endCardAlpha = 1;
                        }
                    }
                    else
                    {
                        _delayRemoveFinishedMS -= (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                        if (_delayRemoveFinishedMS <= 0)
                        {
                            // Ending the transition hides the old card at once but leaves the end
                            // alpha at 1, which the else branch then fades out.
                            _startCardAlpha = 0;
                            _drawTransition = false;
                        }
                    }
                }
            }
            else
            {
                if (_endCardAlpha > 0)
                {
                    // Outside a transition, the new card image fades out at 6 per second, clamped
                    // at 0.
                    _endCardAlpha -= (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0) * 6;
                    if (_endCardAlpha < 0)
                    {
                        _endCardAlpha = 0;
                    }
                }
            }
        }

        public override void DrawInWorld(SpriteBatch spriteBatch)
        {
            base.DrawInWorld(spriteBatch);

            // Both images share one position, so the new card fades in over the old one.
            if (_startCardAlpha > 0 && _transitionStartCard != null)
            {
                _transitionStartCard.DrawScreenCentered(spriteBatch, X + _cardOffset.X, Y + _cardOffset.Y, 1, _startCardAlpha, 0);
            }

            if (_endCardAlpha > 0 && _transitionEndCard != null)
            {
                _transitionEndCard.DrawScreenCentered(spriteBatch, X + _cardOffset.X, Y + _cardOffset.Y, 1, _endCardAlpha, 0);
            }
        }

        public void SetLevel(int level)
        {
            _level = level;
            UpdateSprite();
        }
        public int GetLevel()
        {
            return _level;
        }
        public void SetPowered(bool powered)
        {
            _powered = powered;
            UpdateSprite();
        }
        public bool GetPowered()
        {
            return _powered;
        }
        private void UpdateSprite()
        {
            // When unpowered, the unpowered sprite is shown. When powered, only levels 1 and 2
            // switch the sprite; any other level keeps whatever sprite was last set.
            if (_powered)
            {
                switch (_level)
                {
                    case 1:
                        SetAllSprites(_level1Sprite);
                        break;
                    case 2:
                        SetAllSprites(_level2Sprite);
                        break;
                }
            }
            else
            {
                SetAllSprites(_unpoweredSprite);
            }
        }

        public void UseTerminal(PlayerEntity playerEntity)
        {
            // The method does nothing when the terminal is not placed in a map, or while an
            // earlier upgrade animation is still playing.
            if (!IsInWorld || _map == null)
            {
                return;
            }

            if (_drawTransition)
            {
                return;
            }

            if (!GetPowered())
            {
                playerEntity.AIEntity.SayQuiet(AIEmotionalStateType.AI_SAD, "This thingy doesn't have power, poor thing.");
                return;
            }

            // Only the local player's pouch is searched; for any other player the method ends
            // after the power check.
            if (playerEntity == SpaceGame._playerEntity)
            {
                // Find keycard
                AccessCard keyCard = null;
                // If the pouch holds several access cards, the last one found is used.
                foreach (InventoryItem item in SpaceGame._playerEntity._keyItemPouch.GetContainerUI().Contents)
                {
                    if (item is AccessCard)
                    {
                        keyCard = item as AccessCard;
                    }
                }


                // A card is upgraded only when its level is strictly lower. For example, a level 1
                // card at a level 2 terminal becomes 2, while a card at level 2 or above is left
                // unchanged with no message.
                if (keyCard != null && keyCard.GetLevel() < GetLevel())
                {
                    _startCardAlpha = 0;
                    _endCardAlpha = 0;
                    _delayRemoveFinishedMS = 1000;

                    // The start card copies the old level before the real card is changed; the end
                    // card is built afterwards, so it reads the new level.
                    _transitionStartCard = new AccessCard();
                    _transitionStartCard.SetLevel(keyCard.GetLevel());

                    keyCard.SetLevel(GetLevel());

                    _transitionEndCard = new AccessCard();
                    _transitionEndCard.SetLevel(keyCard.GetLevel());

                    _drawTransition = true;

                    playerEntity.AIEntity.SayQuiet(AIEmotionalStateType.AI_HAPPY, "Yay the strangely convenient thing levelled up your keycard! Surely this bodes well for the future!");
                }
            }
        }

        /// <summary>
        /// The base Use runs first, then the terminal's own upgrade logic.
        /// </summary>
        public override void Use(PlayerEntity playerEntity)
        {
            base.Use(playerEntity);
            UseTerminal(playerEntity);
        }

        public override bool ItemDroppedOnMe(InventoryItem item)
        {
            // Items other than access cards are refused. For an access card, the dropped item
            // itself is not examined: UseTerminal searches the local player's pouch, and the drop
            // reports acceptance whether or not an upgrade happened.
            if (item.NewInventoryItemType != InventoryItemType.ACCESS_CARD) { return false; }
            UseTerminal(SpaceGame._playerEntity);
            return true;
        }
    }
}
