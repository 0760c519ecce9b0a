/*
 * An alien refinery container drawn through a rigged animation. Opening the container blends into
 * the "refine" animation and closing it blends back to "idle", so the animation shows whether the
 * UI is open. Every update, an overlay alpha fades toward 1 while "refine" is playing and toward 0
 * otherwise, and the refinery lights a small radius around its center. The overlay texture and its
 * bounds are looked up once from a compiled texture dictionary in the constructor.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Demina;
using SignsOfLife.Entities.Items.RiggedItems;
using SignsOfLife.Maps;
using SignsOfLife.UI;
using SignsOfLife.UI.Containers;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.Items.Containers {
    class XenoidRefinery : RiggedContainer {

        /// <summary>
        /// Both the overlay bounds and the compiled texture are read from this one dictionary path.
        /// </summary>
        private static string _compiledTextureDictPath = "Animations/RiggedItems/XenoidRefinery/xenoidRefineryDict";

        private Texture2D _compiledTexture;
        private string _overlayBoneName = "xenite_refinery_baseFX";
        private string _overlayTextureName = "xenite_refinery_baseFX";
        private TextureBounds _overlayTextureBounds;
        /// <summary>
        /// Stays between 0 and 1, and Update changes it by at most one unit per second of game
        /// time.
        /// </summary>
        private float _overlayAlpha;

        public XenoidRefinery()
            : base("xenoid_refinery_inactive_big", new GUMP_XenoidRefinery()) {
            Name = "Strange Refinery";
            Description = "This appears to be some kind of alien refiner. It's usage and purpose are unclear.";
            // Copies the description into _agisDescriptionString, so it must be set after
            // Description.
            _agisDescriptionString = Description;
            GetContainerUI().SetPhysicalItem(this);


            NewInventoryItemType = InventoryItemType.XENOID_REFINERY;

            _animationOffsetX = 104;
            _animationOffsetY = 67;

            // Three animations are registered, but only "idle" is started here.
            AddAnimation("idle", ContentHandler.GetAnimation("Animations/RiggedItems/XenoidRefinery/xenite_refinery_idle"));
            AddAnimation("inactive", ContentHandler.GetAnimation("Animations/RiggedItems/XenoidRefinery/xenite_refinery_inactive"));
            AddAnimation("refine", ContentHandler.GetAnimation("Animations/RiggedItems/XenoidRefinery/xenite_refinery_refine"));
            AnimationPlayer.StartAnimation("idle", false);

            SuckableType = SuckableType.NONE;
            WorldCursorOverrideType = CursorType.CONTAINER;

            _overlayTextureBounds = ContentHandler.getTextureBounds(_overlayTextureName, _compiledTextureDictPath);
            _compiledTexture = ContentHandler.getTextureDictionary(_compiledTextureDictPath).Texture;

        }

        public override void Update(GameTime gameTime, Map map) {
            base.Update(gameTime, map);


            if (_animationPlayer.CurrentAnimation == "refine") {
                // At 60 frames per second each frame adds about 16.7 / 1000 = 0.0167, so a full
                // fade in takes about one second.
                _overlayAlpha += (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0);
                if (_overlayAlpha > 1f) {
                    _overlayAlpha = 1;
                }
            } else {
                _overlayAlpha -= (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0);
                if (_overlayAlpha < 0) {
                    _overlayAlpha = 0;
                }
            }

            // Runs on every update, whether or not the refinery is open.
            map.NaiveLightRadiusDynamic(CurGlobalCenter, 10);

        }

        public override void Opened() {
            base.Opened();
            // The 0.25 blends from the current animation, so reopening during a close transition
            // starts from the pose where that transition was.
            _animationPlayer.TransitionToAnimation("refine", 0.25f);
        }

        public override void Closed() {
            base.Closed();
            _animationPlayer.TransitionToAnimation("idle", 0.25f);
        }

        public override void DrawInWorld(SpriteBatch spriteBatch) {
            float offsetX = _map.DetermineEntityLoopOffsetX(this);
            // The animation offsets (104, 67) place the rig's origin relative to DisplayPos, and
            // offsetX is the map's loop offset for this entity.
            Vector2 dispPos = new Vector2(offsetX + DisplayPos.X + _animationOffsetX, DisplayPos.Y + _animationOffsetY);
            _animationPlayer.Draw(ref spriteBatch, Color.White, dispPos);
        }


    }
}
