/*
 * Turns the hoe into a melee tool with a hold and a swing animation. A primary attack drains
 * stamina, sets the player's WarTime to 5000, clears the previous swing's collision points and
 * transitions to the swing animation. Striking a block ends the attack. On grass-covered ground,
 * when not connected to a remote server, the strike also strips the grass and pops grass seeds.
 * The animation returns to hold after a hit or whenever no attack is running, and drawing adds
 * motion blur beneath the animation.
 */
using Demina;

using log4net;

using Microsoft.Xna.Framework;

using SignsOfLife.Maps;
using SignsOfLife.Network;
using SignsOfLife.Tiles;
using SignsOfLife.Types;
using SignsOfLife.XML;
using SignsOfLife.Entities.HeldItems;
using SignsOfLife.Entities.Items.Consumables;
using SignsOfLife.Entities.Items.Weapons;
using SignsOfLife.Entities.Items.Weapons.Melee;
using SignsOfLife.Utils;


namespace SignsOfLife.Entities.Items.HeldItems.Tools
{
    class Hoe : MeleeWeapon
    {
        protected TextureDictionary _animationDictionary;

        protected static string _swordBoneName = "hoe";

        private static string _textureDictPath = "Animations/Weapons/Melee/Tools/toolsDict";

        public Hoe() : base("Hoe", "tool_hoe", "hoe")
        {
            Name = "Hoe";

            NewInventoryItemType = InventoryItemType.TOOL_HOE;

            AddAnimation("hold", ContentHandler.GetAnimation("Animations/Weapons/Melee/Tools/hoe/hoe_default"));
            AddAnimation("swing", ContentHandler.GetAnimation("Animations/Weapons/Melee/Tools/hoe/hoe_swing"));
            _holdAnimationPlayer.StartAnimation("hold", false);

            _hidesBackArm = true;

            hide("origin");
            hide("man_upperarm_front");
            hide("man_forearm_front");
            hide("man_upperarm_back");
            hide("man_forearm_back");
            hide("man_hand_front");
            hide("man_hand_back");

            _animationDictionary = ContentHandler.getTextureDictionary(_textureDictPath);

            // Texture bounds and config data are looked up by "hoe" and by Name, so these must
            // match the entries in the texture dictionary and the config.
            _collisionBoneTextureBounds = ContentHandler.getTextureBounds("hoe", _textureDictPath);
            MeleeWeaponData meleeWeaponData = Config.GetMeleeWeaponConfigData(Name);

            // Each config point becomes relative to the bone texture's origin; for example (30, 4)
            // with origin (8, 20) becomes (22, -16).
            Vector2 offset = _collisionBoneTextureBounds.Origin;
            var origPoints = meleeWeaponData.CollisionPoints;
            var newPoints = new System.Collections.Generic.List<Vector2>();
            foreach (Vector2 vec in origPoints)
            {
                newPoints.Add(new Vector2(vec.X - offset.X, vec.Y - offset.Y));
            }
            CollisionPoints = newPoints;

            HasWarTime = true;
        }

        protected override void DrawHeldItem(Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch)
        {
            // Motion blur is drawn first, so the animated hoe lands on top of it.
            DrawMotionBlur(spriteBatch, _animationDictionary.Texture);

            _holdAnimationPlayer.Draw(ref spriteBatch, Color.White, Vector2.Zero);
        }

        public override void HitBlock(PlayerEntity playerEntity, Map map, int tileX, int tileY)
        {
            // Any block hit ends the attack, whether or not the tile changes.
            Attacking = false;

            Tile tile = playerEntity._map.GetTileUnsafe(tileX, tileY);

            if (!tile.IsAir())
            {
                // Grass is removed only when the tile is solid, covered in grass and the game is
                // not connected to a remote server; otherwise the tile is left as it is.
                if (tile.CoveringType == CoveringType.GRASS && !NetworkUtils.IsConnectedToRemoteServer)
                {
                    tile.CoveringType = CoveringType.NULL;

                    playerEntity._map.SetTile(tileX, tileY, tile, true);

                    int dropCount = MathUtils.random.Next(1, 2);

                    for (int i = 0; i < dropCount; i++)
                    {
                        Seed seed = InventoryItemHandler.GetNewItemByItemType(InventoryItemType.SEED_GRASS) as Seed;

                        seed._planted = 2;

                        // Positions are tile indices times 32 plus fixed offsets; for example,
                        // tile (3, 4) pops its seeds at (112, 123).
                        playerEntity._map.PopItemAt(tileX * 32 + 16, tileY * 32 - 5, seed, 5f, 7f);
                    }
                }
            }

            // Goes back to hold over 0.6 instead of the default, at the current attack speed.
            if (_holdAnimationPlayer.CurrentAnimation != "hold" && !_holdAnimationPlayer.Transitioning)
            {
                _holdAnimationPlayer.TransitionToAnimation("hold", 0.6f);
                _holdAnimationPlayer.PlaySpeedMultiplier = AttackSpeed;
            }
        }

        public override void HandleAnimations(GameTime gameTime, PlayerEntity playerEntity)
        {
            if (!Attacking)
            {
                if (_holdAnimationPlayer.CurrentAnimation != "hold" && !_holdAnimationPlayer.Transitioning)
                {
                    _holdAnimationPlayer.TransitionToAnimation("hold");
                    _holdAnimationPlayer.PlaySpeedMultiplier = AttackSpeed;
                }
            }
        }

        protected override void ClickedSwing(PlayerEntity playerEntity, int identifier)
        {
            // WarTime is set on every click, even while an attack is running. Unlike Swing, this
            // path does not wait for a transition to finish, and it ignores the identifier.
            playerEntity.WarTime = 5000;

            if (!Attacking)
            {
                PerformWeaponAction(playerEntity, WeaponAction.PRIMARY_ATTACK);

                SteamNetworkClient.SendPlayerWeaponAction(playerEntity, WeaponAction.PRIMARY_ATTACK);
            }
        }

        protected override void Swing(PlayerEntity playerEntity, int identifier)
        {
            playerEntity.WarTime = 5000;

            if (!Attacking && !_holdAnimationPlayer.Transitioning)
            {
                PerformWeaponAction(playerEntity, WeaponAction.PRIMARY_ATTACK);

                SteamNetworkClient.SendPlayerWeaponAction(playerEntity, WeaponAction.PRIMARY_ATTACK);
            }
        }

        /// <summary>
        /// Only the primary attack is handled; any other action does nothing, and the base version
        /// is not called. Cost example: a default drain of 10, times a modifier of 1.5, times a
        /// status percent of 0.8, removes 12 stamina.
        /// </summary>
        protected override void PerformWeaponAction(PlayerEntity playerEntity,
            WeaponAction weaponAction, float transitionTime = 0.25f)
        {
            if (weaponAction == WeaponAction.PRIMARY_ATTACK)
            {
                // Do the stamina reduction, and do the attack.
                float staminaCost = Config.PlayerConfig.StaminaDrainMeleeDefault * PrimaryStaminaModifier;

                staminaCost *= playerEntity.LivingEntityStatusEffects.MeleeStaminaCostPercent;

                playerEntity.AdjustStamina(-staminaCost, true, true, true);

                // Clearing the previous swing's collision points before the swing transition makes
                // each swing start from an empty set.
                LastGlobalCollisionPoints.Clear();
                playerEntity.WarTime = 5000;
                Attacking = true;
                this._holdAnimationPlayer.TransitionToAnimation("swing", 0.1f);
                _holdAnimationPlayer.PlaySpeedMultiplier = AttackSpeed;
            }
        }
    }
}
