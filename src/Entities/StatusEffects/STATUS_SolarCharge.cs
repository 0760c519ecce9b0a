/*
 * Charges the affected entity while it stands in bright light. Each application reads the light
 * level of the tile under the entity's centre. Above 128, it charges by Intensity per second and
 * lists the effect for display. An entity with no map, or outside the map bounds, gets nothing.
 */
using System;
using Microsoft.Xna.Framework;

namespace SignsOfLife.Entities.StatusEffects
{
    class STATUS_SolarCharge : StatusEffect
    {
        public STATUS_SolarCharge(LivingEntity affectedLivingEntity, StatusEffectType effectType, float duration,
            float intensity, bool stacks, bool fromArmor = false)
            : base(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor)
        {
        }

        protected override void ApplyEffect(GameTime gameTime)
        {
            base.ApplyEffect(gameTime);
            var map = AffectedLivingEntity._map;
            if (map != null)
            {

                Vector2 pos = AffectedLivingEntity.CurGlobalCenter;
                // The bounds test assumes 32-unit tiles: with 100 columns, X must lie from 0 to
                // 3200, and Y likewise against the row count.
                if (!(pos.X < 0 || pos.X > map.GetNumCols() * 32 ||
                        pos.Y < 0 || pos.Y > map.GetNumRows() * 32))
                {
                    var cT = Maps.Map.GetTileLocAtPoint(pos);
                    var lightLevel = map.GetLightLevelAtTile(cT.X, cT.Y);
                    // The display entry is only added inside this lit branch, so in the dark
                    // neither charging nor listing happens.
                    if (lightLevel > 128)
                    {
                        Charge(AffectedLivingEntity, (float) (gameTime.ElapsedGameTime.TotalMilliseconds/1000.0)*Intensity);
                        if (!AffectedLivingEntity.DisplayingStatusEffectTypes.Contains(EffectType))
                        {
                            AffectedLivingEntity.DisplayingStatusEffectTypes.Add(EffectType);
                        }
                    }
                }
            }
        }
    }
}
