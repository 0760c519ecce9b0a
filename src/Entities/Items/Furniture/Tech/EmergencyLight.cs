/*
 * Drives an emergency lamp from the map's power state on every update. Update compares
 * map.IsPowered with the _fullPower flag and acts only when they disagree. Losing power adds a
 * light source at the item's centre and swaps to the lit sprite, while regaining power removes
 * that light and restores the inactive sprite. While unpowered, it re-triggers a persistent
 * particle effect every update under one particle ID reserved in the constructor.
 */
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Maps;
using SignsOfLife.Particles;

namespace SignsOfLife.Entities.Items.Furniture.Tech {
    /// <summary>
    /// Placeable that switches to its lit sprite, a light source and a persistent particle effect
    /// while the map has no power, and back to the inactive sprite with no light when power
    /// returns.
    /// </summary>
    internal class EmergencyLight : Placeable {

        protected NewStaticLightSource _lightSource;

        private int _level;
        private bool _powered;
        /// <summary>
        /// True while the lamp is lit, which is while the map is unpowered; it makes each
        /// state-change branch in Update run once per transition.
        /// </summary>
        private bool _fullPower;

        private Rectangle _unpoweredSprite;
        private Rectangle _poweredSprite;

        private int _pID;

        private static string _myName = "Emergency Light";

        public EmergencyLight() : base(_myName, "emergency_light_inactive") {
            Name = _myName;
            NewInventoryItemType = InventoryItemType.EMERGENCY_LIGHT;

            _unpoweredSprite = ContentHandler.GetItemTextureBounds("emergency_light_inactive");
            _poweredSprite = ContentHandler.GetItemTextureBounds("emergency_light");

            PlaceableLevel = PLACEABLE_LEVEL.REINFORCED_STEEL;

            SetAllSprites(_unpoweredSprite);

            // Reserved once per instance, so every TriggerManagedPersistent call from Update
            // passes the same ID.
            _pID = ParticleHandler.GetNextParticleID();
        }

        public override void Update(GameTime gameTime, Map map) {
            base.Update(gameTime, map);

            if (map.IsPowered()) {
                if (_fullPower) {
                    _fullPower = false;
                    map.RemoveLightSource(_lightSource);
                    _lightSource = null;
                    UpdateSprite();
                }
            } else {
                if (!_fullPower) {
                    _fullPower = true;

                    // onetime shit for when this changes power states
                    map.RemoveLightSource(_lightSource);
                    // Centre is X + Width / 2, Y + Height / 2; a 32 by 32 lamp at (100, 200) gives
                    // (116, 216). The returned source is kept so the powered branch can remove it.
                    _lightSource = map.AddLightSource(new Vector2(X + Width / 2, Y + Height / 2), 4, null);
                    UpdateSprite();
                }
            }

            // Runs on every update while unpowered, not only on the transition.
            if (_fullPower) {
                ParticleHandler.TriggerManagedPersistent(_pID, "ParticleEffects/emergency_light_active", new Vector2(X + Width / 2, Y + Height / 2),
                    ParticleDepth.OVER_LIGHTING);
            }
        }

        private void UpdateSprite() {
            if (!_fullPower) {
                SetAllSprites(_unpoweredSprite);
            } else {
                SetAllSprites(_poweredSprite);
            }
        }


    }
}
