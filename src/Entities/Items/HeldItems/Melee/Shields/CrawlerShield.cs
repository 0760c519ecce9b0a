/*
 * Shield that can fire a ranged burst for the local player. When a keyframe raises "fxTrigger"
 * while the shield is charged, it fires two spines and spawns a protective projectile, then
 * restarts a millisecond countdown. The countdown ticks in UpdateCharge, which is reached from
 * Update, UpdateInInventory and UpdateWhileEquipped. UpdateCharge also keeps a ready particle on
 * the shield bone while the shield is charged and held.
 */
namespace SignsOfLife.Entities.Items.HeldItems.Melee.Shields
{
    using Microsoft.Xna.Framework;
    using SignsOfLife.Entities.Items.Weapons.Guns.Projectiles;
    using SignsOfLife.Entities.Items.Weapons.Melee;
    using SignsOfLife.Maps;
    using SignsOfLife.Utils;
    using System;
    using SignsOfLife.Particles;

    class CrawlerShield : Shield
    {
        private static string _name = "Chitinous Shield";

        /// <summary>
        /// Remaining cooldown in milliseconds. It starts at 0, so a new shield is charged at once,
        /// and any value at or below zero counts as charged.
        /// </summary>
        private int _curTimeTillCharged = 0;
        /// <summary>
        /// Cooldown restored after each burst: 10000 ms, measured in the same elapsed milliseconds
        /// that UpdateCharge subtracts.
        /// </summary>
        private int _maxTimeTillCharged = 10000;

        /// <summary>
        /// Particle ID reserved once per instance, so every ready-effect trigger passes the same
        /// ID.
        /// </summary>
        private int _pID;

        /// <summary>
        /// Pairs the crawler sprites with jewel straps. Its item type is not WOODEN_SHIELD, so
        /// PlayHit picks the metal block sound.
        /// </summary>
        public CrawlerShield() : base(_name, "shield_crawler", "shield_crawler", "shield_crawler_turn1", "shield_crawler_turn2", "shield_crawler_side", "shield_straps_jewel")
        {
            this.NewInventoryItemType = InventoryItemType.CRAWLER_SHIELD;
            this._damageModifier = 0;
            this.Weight = 0;

            this._pID = ParticleHandler.GetNextParticleID();
        }

        public override void Update(GameTime gameTime, Map map)
        {
            base.Update(gameTime, map);

            // Only the local player's shield counts down, which matches the local-only firing
            // check in KeyframeTriggerEvent.
            if(this._curPlayerEntity == SpaceGame._playerEntity)
                UpdateCharge(gameTime);
        }

        public override void UpdateInInventory(GameTime gameTime)
        {
            base.UpdateInInventory(gameTime);

            if (this._curPlayerEntity == SpaceGame._playerEntity)
                UpdateCharge(gameTime);
        }

        public void UpdateWhileEquipped(GameTime gameTime)
        {
            // Ticks unconditionally, without the local-player check that the other update paths
            // apply.
            UpdateCharge(gameTime);
        }

        public void UpdateCharge(GameTime gameTime)
        {
            if(this._curTimeTillCharged > 0)
            {
                // Subtracts the frame's elapsed milliseconds. For example, 10000 drops to 400
                // after 600 frames of 16 ms, and the frame that takes it to zero or below charges
                // the shield. The value may go negative, which still reads as charged.
                this._curTimeTillCharged -= gameTime.ElapsedGameTime.Milliseconds;
            }

            // While the shield is charged and in the holder's hands, the ready effect is triggered
            // on every call at offset (-16, 0) from the shield bone.
            if(this._curTimeTillCharged <= 0 && this._curPlayerEntity != null && this._curPlayerEntity.HeldItem == this)
            {
                Vector2 drawLocation = this.GetGlobalBonePosition(this._curPlayerEntity, "shield_wooden", new Vector2(-16, 0));
                ParticleHandler.TriggerManagedPersistent(this._pID, "ParticleEffects/crawler_shield_primarySpikeReady", drawLocation, ParticleDepth.UNDER_LIGHTING, 0);
            }
        }

        protected override void HitEntity(LivingEntity livingEntity, Vector2 hitLocation)
        {
            base.HitEntity(livingEntity, hitLocation);

            ParticleHandler.TriggerManagedOnce("ParticleEffects/crawler_shield_bash", hitLocation, ParticleDepth.UNDER_LIGHTING, 0f);
        }

        protected override void KeyframeTriggerEvent(object sender, Demina.KeyframeTriggerEventArgs e)
        {
            // Only the local player's shield fires. For any other holder this handler goes
            // straight to the base handling.
            if (e.TriggerString == "fxTrigger" && this._curPlayerEntity == SpaceGame._playerEntity)
            {
                if(this._curTimeTillCharged <= 0)
                {
                    // Shoot spikes
                    Vector2 rotatedFirePos = this.GetGlobalBonePosition(this._curPlayerEntity, "shield_wooden", Vector2.Zero);

                    float firingAngle = this._curPlayerEntity.HoldRotation;

                    // For an unflipped holder, π is subtracted from the hold rotation before the
                    // spine angles are derived.
                    if (!_curPlayerEntity.IsFlipped)
                        firingAngle -= (float)Math.PI;

                    // 0.3926991 is π/8 radians (22.5°), so the two spines leave 22.5° either side
                    // of firingAngle. Each angle is converted to degrees and offset by -90 before
                    // it becomes a direction, which is then scaled by 30 times the spine's own
                    // velocity modifier.
                    Vector2 velToUse = GeomUtils.angleDegToVector(GeomUtils.RadianToDegree(firingAngle - 0.3926991f) - 90);

                    CrawlerSpine newProjectile = new CrawlerSpine();
                    newProjectile.Velocity = velToUse * (30 * newProjectile._velocityModifier);
                    newProjectile._shot = true;
                    newProjectile.X = rotatedFirePos.X;
                    newProjectile.Y = rotatedFirePos.Y;

                    if (this.CurPlayerEntity == SpaceGame._playerEntity)
                    {
                        this.CurPlayerEntity.Map.ManagedAddItem(newProjectile);
                    }

                    velToUse = GeomUtils.angleDegToVector(GeomUtils.RadianToDegree(firingAngle + 0.3926991f) - 90);

                    newProjectile = new CrawlerSpine();
                    newProjectile.Velocity = velToUse * (30 * newProjectile._velocityModifier);
                    newProjectile._shot = true;
                    newProjectile.X = rotatedFirePos.X;
                    newProjectile.Y = rotatedFirePos.Y;

                    if (this.CurPlayerEntity == SpaceGame._playerEntity)
                    {
                        this.CurPlayerEntity.Map.ManagedAddItem(newProjectile);
                    }


                    // Create the protective bubble
                    firingAngle = this._curPlayerEntity.HoldRotation;

                    if (!_curPlayerEntity.IsFlipped)
                        firingAngle -= (float)Math.PI;

                    Vector2 direction = GeomUtils.angleRadToVector(firingAngle);

                    // The bubble takes the unoffset angle in radians. It is added through
                    // EntityHandler's bottom-projectile path, not through Map.ManagedAddItem like
                    // the spines.
                    CrawlerShieldProjectile newProjectile2 = new CrawlerShieldProjectile(rotatedFirePos.X, rotatedFirePos.Y, 34, 11, firingAngle, this._curPlayerEntity, 1.0f);
                    EntityHandler.AddBottomProjectile(this._curPlayerEntity._map, newProjectile2);

                    // The cooldown resets only after a burst, so an fxTrigger that arrives while
                    // counting down adds nothing here.
                    this._curTimeTillCharged = this._maxTimeTillCharged;
                }
            }

            // Base handling runs for every trigger, whether or not a burst fired, so the shared
            // raise, lower and bash transitions and the collision windows still apply.
            base.KeyframeTriggerEvent(sender, e);
        }
    }
}
