/*
 * A melee weapon that sets up its animations, texture dictionary and collision points at
 * construction, and plays an idle animation when not attacking. Primary and secondary input both
 * run a local weapon action and send the same action over the network. Each hit adds an ANTGOO
 * status effect to the struck entity.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Demina;
using SignsOfLife.Entities.HeldItems;
using SignsOfLife.Entities.StatusEffects;
using SignsOfLife.Maps;
using SignsOfLife.Network;
using SignsOfLife.XML;

namespace SignsOfLife.Entities.Items.Weapons.Melee
{
	class AntQueenScythe: MeleeWeapon
	{
		private static string _itemName = "Ant Queen Scythe";
		private static string _heldCollisionBoneTextureName = "ant_scythe";
		private static string _itemTextureName = "ant_queen_scythe";
        private static string _collisionBoneName = "ant_queen_scythe";
        private static string _textureDictPath = "Animations/Weapons/Melee/Special/AntQueenScythe/antQueenScytheDict";
        protected Texture2D _compiledTexture;
        protected TextureDictionary _dict;

        public AntQueenScythe()
			: base(_itemName, _itemTextureName, _collisionBoneName)
		{
            Name = _itemName;
		    
            AddAnimation("hold", ContentHandler.GetAnimation("Animations/Weapons/Melee/Special/AntQueenScythe/ant_queen_scythe_idle"));
            AddAnimation("primaryAttack", ContentHandler.GetAnimation("Animations/Weapons/Melee/Special/AntQueenScythe/ant_queen_scythe_attack"));
            AddAnimation("secondaryAttack", ContentHandler.GetAnimation("Animations/Weapons/Melee/Special/AntQueenScythe/ant_queen_scythe_swipe"));
		            
            //Dictionary
            _dict = ContentHandler.getTextureDictionary(_textureDictPath);
            // Takes the texture of the dictionary at the same path that was loaded into _dict on
            // the line above.
            _compiledTexture = ContentHandler.getTextureDictionary(_textureDictPath).Texture;

            // The config's collision points are in the bone texture's pixel space, so each point
            // has the texture origin subtracted to make it relative to the bone origin; for
            // example, a point at (40, 10) with origin (16, 8) becomes (24, 2).
            _collisionBoneTextureBounds = ContentHandler.getTextureBounds(_heldCollisionBoneTextureName, _textureDictPath);
            MeleeWeaponData meleeData = Config.GetMeleeWeaponConfigData(_itemName);
            Vector2 collisionBoneOrigin = _collisionBoneTextureBounds.Origin;
            var points = meleeData.CollisionPoints;
            var collisionPoints = new System.Collections.Generic.List<Vector2>();
            foreach (var point in points)
            {
                collisionPoints.Add(new Vector2(point.X - collisionBoneOrigin.X, point.Y - collisionBoneOrigin.Y));
            }
            CollisionPoints = collisionPoints;
            HasWarTime = false;

            // Starting "hold" here means HandleAnimations finds "hold" already current and does
            // not transition on the first update.
            _holdAnimationPlayer.StartAnimation("hold", false);
            
            // These bones are hidden, so the animation that DrawHeldItem draws does not show them.
            hide("origin");
            hide("man_upperarm_front");
            hide("man_forearm_front");
            hide("man_upperarm_back");
            hide("man_forearm_back");
            hide("man_hand_front");
            hide("man_hand_back");

			NewInventoryItemType = InventoryItemType.ANT_QUEEN_SCYTHE;
		}

	    public override void Update(GameTime gameTime, Map map, PlayerEntity playerEntity)
	    {
	        base.Update(gameTime, map, playerEntity);
	    }

	    protected override void ClickedSwing(PlayerEntity playerEntity, int identifier)
	    {
            // Identifier 0 maps to the primary attack and 1 to the secondary attack, and any other
            // value does nothing. Input is ignored while an attack is running or the animation is
            // blending, so repeated clicks cannot restart an attack. The action is applied locally
            // first, then sent to peers.
            if (identifier == 0 && !Attacking && !_holdAnimationPlayer.Transitioning)
	        {
                PerformWeaponAction(playerEntity, WeaponAction.PRIMARY_ATTACK, 0.25f);
                SteamNetworkClient.SendPlayerWeaponAction(playerEntity, WeaponAction.PRIMARY_ATTACK);
            }
            else if (identifier == 1 && !Attacking && !_holdAnimationPlayer.Transitioning)
            {
                PerformWeaponAction(playerEntity, WeaponAction.SECONDARY_ATTACK, 0.25f);
                SteamNetworkClient.SendPlayerWeaponAction(playerEntity, WeaponAction.SECONDARY_ATTACK);
            }
        }

        /// <summary>
        /// Uses the same rules as ClickedSwing: 0 is primary, 1 is secondary, and both are blocked
        /// while attacking or transitioning.
        /// </summary>
        protected override void Swing(PlayerEntity playerEntity, int identifier)
	    {
            if (identifier == 0 && !Attacking && !_holdAnimationPlayer.Transitioning)
            {
                PerformWeaponAction(playerEntity, WeaponAction.PRIMARY_ATTACK, 0.25f);
                SteamNetworkClient.SendPlayerWeaponAction(playerEntity, WeaponAction.PRIMARY_ATTACK);
            }
            else if (identifier == 1 && !Attacking && !_holdAnimationPlayer.Transitioning)
            {
                PerformWeaponAction(playerEntity, WeaponAction.SECONDARY_ATTACK, 0.25f);
                SteamNetworkClient.SendPlayerWeaponAction(playerEntity, WeaponAction.SECONDARY_ATTACK);
            }
        }

        public override void StartHoldAnimation()
		{
			_holdAnimationPlayer.StartAnimation("hold", false);
		}

		public override void HandleAnimations(GameTime gameTime, PlayerEntity playerEntity)
		{
			// Once an attack ends, the weapon blends back to "hold" with the same 0.25 value used
			// when starting attacks. The Transitioning check stops a new blend from starting every
			// frame while one is in progress.
			if (!Attacking && _holdAnimationPlayer.CurrentAnimation != "hold" && !_holdAnimationPlayer.Transitioning)
			{
				_holdAnimationPlayer.TransitionToAnimation("hold", 0.25f);
				_holdAnimationPlayer.PlaySpeedMultiplier = AttackSpeed;
			}
		}

        public override void Equipped(PlayerEntity playerEntity)
        {
        }

	    protected override void DrawHeldItem(SpriteBatch spriteBatch)
	    {
	        // Color.White draws the animation with no tint, and the zero vector adds no offset.
	        _holdAnimationPlayer.Draw(ref spriteBatch, Color.White, Vector2.Zero);
	    }

	    protected override void HitEntity(LivingEntity livingEntity)
	    {
            // Base handling of the hit runs first, then the status effect is built for the struck
            // entity and added to it.
            base.HitEntity(livingEntity);
	        StatusEffect status = StatusEffect.GetStatusEffectByType(StatusEffectType.ANTGOO, livingEntity, 2000f, 5f, false, false);
            livingEntity.AddStatusEffect(status);
        }
    }
}
