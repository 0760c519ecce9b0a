/*
 * Defines a short-lived rigged mob that plays one "emerge" animation and marks itself dead when it
 * ends, with three spike bones as its hit points. It ignores damage from Crawler-type entities,
 * which is the type it gives itself. Die and melee actions stop in its helper, so the base class
 * does not act on them. Position, facing and the three spike-intact flags go over the network, and
 * on the receiving side HandleDamageStates removes the hitboxes of broken spikes and swaps in
 * their broken textures. Drawing is clipped to a scissor rectangle around the entity.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System.IO;
using SignsOfLife.Entities.Mobs;
using Demina;

namespace SignsOfLife.Entities
{
    class MedusaSpike : RiggedMob
    {
        /// <summary>
        /// Intact flags for the spike bones crawler_medusa_spike0, 1 and 2, in that order; a false
        /// flag makes HandleDamageStates remove that bone's collision point and give it a broken
        /// texture. The network methods write and read them in this same order.
        /// </summary>
        public bool _spike0Alive = true;
        public bool _spike1Alive = true;
        public bool _spike2Alive = true;

        /// <summary>
        /// Every entity passed to HitLivingEntity is appended here, so an entity hit twice appears
        /// twice.
        /// </summary>
        private List<LivingEntity> _hitLivingEntities = new List<LivingEntity>();

        public MedusaSpike()
            : base("Medusa Spike", 36, 22, 0f)
        {
            _livingEntityType = LivingEntityType.MEDUSA_SPIKE;

            DynamicEntityType = DynamicEntityType.Crawler;

            // Emerge is the only animation registered, and its completion ends the spike's life
            // (see KeyframeTriggerEvent).
            AddAnimation("emerge", ContentHandler.GetAnimation("Animations/Bosses/CrawlerMedusa/MedusaSpike/crawler_medusa_spike_erupt"));
            base.CollisionsEnabled = true;

            StartAnimation("emerge");

            _animationOffsetX += 18;
            _animationOffsetY += 11;
            _canShoveAround = false;

            BloodColor = new Color(190, 255, 255);

            BoundingRadiusRough = 300;

            ViewRange = 1600f;

            CanScan = false;

            // One collision point per spike bone. HandleDamageStates finds these again by bone
            // name, so the names here must match the ones it searches for.
            BoneCollisionPoint tempCollisionPoint = new BoneCollisionPoint();
            tempCollisionPoint.BoneName = "crawler_medusa_spike0";
            tempCollisionPoint.CollisionPointTextureOffset = new Vector2(-16, -55);
            BoneCollisionPoints.Add(tempCollisionPoint);
            tempCollisionPoint = new BoneCollisionPoint();
            tempCollisionPoint.BoneName = "crawler_medusa_spike1";
            tempCollisionPoint.CollisionPointTextureOffset = new Vector2(0, -67);
            BoneCollisionPoints.Add(tempCollisionPoint);
            tempCollisionPoint = new BoneCollisionPoint();
            tempCollisionPoint.BoneName = "crawler_medusa_spike2";
            tempCollisionPoint.CollisionPointTextureOffset = new Vector2(21, -28);
            BoneCollisionPoints.Add(tempCollisionPoint);

            IgnoreCollisionBoneEntities.Add(LivingEntityType.PARASITIC_FLAGELLA);

            KnockbackMultiplier = 3.5f;

            CanBeTeleported = false;
        }

        protected override void HitLivingEntity(LivingEntity livingEntity, float damageModifier)
        {
            _hitLivingEntities.Add(livingEntity);
            base.HitLivingEntity(livingEntity, damageModifier);
        }

        public override void DrawInWorld(SpriteBatch spriteBatch)
        {
            #region Set scissor rectangle
            // Padded box for clipping: 32 extra on each side horizontally and 64 extra above, none
            // below. With X = 100, Y = 200, Width 36, Height 22 it spans x 68 to 168 and y 136 to
            // 222.
            Rectangle myRect = new Rectangle((int)X - 32, (int)Y - 64, Width + 64, Height + 64);

            Rectangle intersect = SpaceGame.GetCamera().GetScreenIntersection(myRect);

            Rectangle oldScissor = spriteBatch.GraphicsDevice.ScissorRectangle;
            // The scissor is replaced only when the camera overlap has some width or height. When
            // the padded box is fully off screen, the device's current scissor is left as it was.
            if (intersect.Width > 0 || intersect.Height > 0)
            {
                spriteBatch.GraphicsDevice.ScissorRectangle = intersect;
            }
            #endregion

            float offsetX = _map.DetermineEntityLoopOffsetX(this);

            // The spike draws in its own Begin/End batch, so the scissor rasterizer state and
            // camera transform apply only to it.
            if (!IsDead)
            {
                //Translate the matrix of the camera to draw its contents
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend,
                    null, null, Graphics._scissorRasterizerState, null, SpaceGame.GetCamera().get_transformation());
                _animationPlayer.Draw(spriteBatch, Color.White, new Vector2(offsetX + DisplayPos.X + _animationOffsetX,
                    DisplayPos.Y + _animationOffsetY));
                spriteBatch.End();
            }

            #region Reset scissor rectangle
            // Uses the same test as above, so the old scissor is put back only when it was
            // replaced.
            if (intersect.Width > 0 || intersect.Height > 0)
            {
                spriteBatch.GraphicsDevice.ScissorRectangle = oldScissor;
            }
            #endregion
        }

        protected override void InitializeDrops()
        {
        }

        protected override void KeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e)
        {
            base.KeyframeTriggerEvent(sender, e);

            // The spike lives for exactly one play of emerge. When that animation reports
            // completion it is flagged dead, which also stops DrawInWorld from drawing it.
            if (e.TriggerString == "animationComplete" && _animationPlayer.CurrentAnimation == "emerge")
            {
                IsDead = true;
            }
        }

        public override void Update(GameTime gameTime, SignsOfLife.Maps.Map map)
        {
            base.Update(gameTime, map);

            if (Dying)
            {
                return;
            }

            UpdateMelee(gameTime);
        }

        protected override void PerformActionHelper(LivingEntityAction livingEntityAction)
        {
            // DIE and MELEE_ATTACK return here without reaching the base helper; every other
            // action goes through the base.
            switch (livingEntityAction)
            {
                case LivingEntityAction.DIE:
                    return;
                case LivingEntityAction.MELEE_ATTACK:
                    return;
            }

            base.PerformActionHelper(livingEntityAction);
        }

        protected override void StartDeath()
        {
            base.StartDeath();

            // DIE still goes through PerformAction, but PerformActionHelper in this class drops
            // it.
            PerformAction(LivingEntityAction.DIE, 0, 0);
        }

        public override void NetworkSerialize(BinaryWriter binWriter)
        {
            // Write order must match NetworkDeserialize exactly: the int id, X, Y, facing, then
            // the three spike flags.
            binWriter.Write(LivingEntityID);
            binWriter.Write(X);
            binWriter.Write(Y);
            binWriter.Write(_isFlipped);

            // Sync our "damage" states
            binWriter.Write(_spike0Alive);
            binWriter.Write(_spike1Alive);
            binWriter.Write(_spike2Alive);
        }

        protected override void NetworkDeserialize(BinaryReader inmsg)
        {
            LivingEntityID = inmsg.ReadInt32();
            X = inmsg.ReadSingle();
            Y = inmsg.ReadSingle();
            _isFlipped = inmsg.ReadBoolean();
            PooBrain = true;

            _spike0Alive = inmsg.ReadBoolean();
            _spike1Alive = inmsg.ReadBoolean();
            _spike2Alive = inmsg.ReadBoolean();

            // Applying the flags right after reading makes a spike reported as broken lose its
            // hitbox and show its broken texture on this side.
            HandleDamageStates();
        }

        public void HandleDamageStates()
        {
            if (!_spike0Alive)
            {
                // Walking the list backwards keeps the remaining indices valid while RemoveAt
                // shifts later entries down.
                for (int i = BoneCollisionPoints.Count - 1; i >= 0; --i)
                {
                    if (BoneCollisionPoints[i].BoneName == "crawler_medusa_spike0")
                    {
                        BoneCollisionPoints.RemoveAt(i);
                    }
                    _animationPlayer.AddBoneTextureOverride("crawler_medusa_spike0", "crawler_medusa_leftSpike1_broken");
                }
            }

            if (!_spike1Alive)
            {
                for (int i = BoneCollisionPoints.Count - 1; i >= 0; --i)
                {
                    if (BoneCollisionPoints[i].BoneName == "crawler_medusa_spike1")
                    {
                        BoneCollisionPoints.RemoveAt(i);
                    }
                    _animationPlayer.AddBoneTextureOverride("crawler_medusa_spike1", "crawler_medusa_leftSpike2_broken");
                }
            }

            if (!_spike2Alive)
            {
                for (int i = BoneCollisionPoints.Count - 1; i >= 0; --i)
                {
                    if (BoneCollisionPoints[i].BoneName == "crawler_medusa_spike2")
                    {
                        BoneCollisionPoints.RemoveAt(i);
                    }
                    _animationPlayer.AddBoneTextureOverride("crawler_medusa_spike2", "crawler_medusa_rightSpike0_broken");
                }
            }
        }

        public override void DamagedBoneByProjectile(DynamicEntity entityDamager, Projectile projectile,
            Vector2 collisionPoint, Bone bone, string boneName, float criticalMultiplier, DamageType damageType)
        {
            // Projectile hits from any Crawler-type entity are dropped before the base handler,
            // and that includes other Medusa spikes because the constructor makes this type a
            // Crawler.
            if (entityDamager.DynamicEntityType == DynamicEntityType.Crawler)
            {
                return;
            }

            base.DamagedBoneByProjectile(entityDamager, projectile, collisionPoint,
                bone, boneName, criticalMultiplier, damageType);
        }

        public override void DamagedByTouch(DynamicEntity entityDamager, float damage, Vector2 collisionPoint, float criticalMultiplier,
           DamageType damageType, Bone bone, string boneName)
        {
            // The same Crawler filter applies to contact damage.
            if (entityDamager.DynamicEntityType == DynamicEntityType.Crawler)
            {
                return;
            }

            base.DamagedByTouch(entityDamager, damage, collisionPoint, criticalMultiplier, damageType, bone, boneName);
        }
    }
}
