/*
 * A deployable spider drone item that unfolds, walks and folds back up by switching between its
 * animations. Use only acts while the item is in the world: it starts "deploy" or, if already
 * deployed, asks for a fold. AnimationCompleted marks the drone deployed only once "deploy"
 * finishes, so Update ignores it while it is still unfolding. Update then clears a dead target,
 * folds the drone when asked, or plays "walk" while it moves. DrawInWorld draws the current
 * animation with the map's loop offset applied.
 */
using Demina;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Maps;

namespace SignsOfLife.Entities.Items.RiggedItems
{
    class DroneSpiderSteel : RiggedItem
    {
        private Texture2D _texture;
        private TextureBounds _barrelTextureBounds;
        private TextureBounds _gunCoverTextureBounds;
        private TextureBounds _barrelBackTextureBounds;

        private static string _compiledTextureDictPath = "Animations/RiggedItems/Turrets/steel_turretDict";
        private static string _barrelBoneName = "steel_turret_barrel";
        private static string _gunCoverBoneName = "steel_turret_guncover";
        private static string _barrelBackBoneName = "steel_turret_barrelback";

        private static string _barrelTextureName = "steel_turret_barrel";
        private static string _gunCoverTextureName = "steel_turret_guncover";
        private static string _barrelBackTextureName = "steel_barrel_back";

        private bool _deployed = false;
        private bool _deactivating = false;
        private LivingEntity _target = null;

        public DroneSpiderSteel():base("drone_spider_steel")
        {
            NewInventoryItemType = InventoryItemType.DRONE_SPIDER_STEEL;
            Name = "Steel Spider Drone";
            Description = "An Dron";

            _animationOffsetX = 16;
            _animationOffsetY = 16;

            // The texture is fetched once, at construction.
            _texture = ContentHandler.getTextureDictionary(_compiledTextureDictPath).Texture;
           
            AddAnimation("default", ContentHandler.GetAnimation("Animations/RiggedItems/Drones/Steel Spider/bot_default"));
            AddAnimation("deploy", ContentHandler.GetAnimation("Animations/RiggedItems/Drones/Steel Spider/bot_deploy"));
            // "deactivate" reuses the same clip as "default", so folding plays the idle pose.
            AddAnimation("deactivate", ContentHandler.GetAnimation("Animations/RiggedItems/Drones/Steel Spider/bot_default"));

            AddAnimation("stand", ContentHandler.GetAnimation("Animations/RiggedItems/Drones/Steel Spider/bot_stand"));
            AddAnimation("walk", ContentHandler.GetAnimation("Animations/RiggedItems/Drones/Steel Spider/bot_walk"));
            AnimationPlayer.StartAnimation("default", false);
        }

        /// <summary>
        /// Use on a deployed drone only sets a flag, and the fold happens on the next Update. Using
        /// it again during "deploy" restarts that animation, because _deployed is still false until
        /// it completes.
        /// </summary>
        public override void Use(PlayerEntity playerEntity)
        {
            base.Use(playerEntity);
            if(IsInWorld)
            {
                if (_deployed)
                {
                    _deactivating = true;
                    return;
                }

                AnimationPlayer.StartAnimation("deploy", false);
                // Clears any fold request left over from an earlier Use.
                _deactivating = false;
            }
        }

        protected override void AnimationCompleted(string animationName)
        {
            // Only the end of "deploy" changes state; the end of any other animation is ignored.
            if(animationName == "deploy")
            {
                _deployed = true;
            }
        }

        public override void Update(GameTime gameTime, Map map)
        {
            base.Update(gameTime, map);
            if(_deployed)
            {
                //Validate target
                if(_target != null)
                {
                    // A target at zero or negative health is dropped.
                    if(_target.Health <= 0)
                    {
                        _target = null;
                    }
                }

                // Folding returns early, so velocity stays 0 instead of being set to -1 below.
                if (_deactivating)
                {
                    Deactivate();
                    _vel.X = 0;
                    return;
                }

                if (_vel.X > 0 || _vel.X < 0)
                {
                    // Checking the transition as well keeps "walk" from being restarted every
                    // frame while it blends in.
                    if (_animationPlayer.CurrentAnimation != "walk" && !TransitioningToAnimation("walk"))
                    {
                        _animationPlayer.StartAnimation("walk", false);
                    }
                }
                // Runs on every deployed frame that is not folding, after the walk check, so the
                // first deployed frame still sees the old velocity and starts "walk" only on the
                // next frame; after that the spider moves left at one unit per frame until it
                // folds.
                _vel.X = -1;
            }
        }

        /// <summary>
        /// Both flags are cleared, so the next Use deploys the drone again rather than folding it.
        /// </summary>
        private void Deactivate()
        {
            _deactivating = false;
            _deployed = false;
            _animationPlayer.StartAnimation("deactivate", false);
        }

        public override void DrawInWorld(SpriteBatch spriteBatch)
        {
            float x = _map.DetermineEntityLoopOffsetX(this);

            // With DisplayPos (100, 50) and a loop offset of 0, the animation is drawn at (116,
            // 66).
            Vector2 animationPos = new Vector2(x + DisplayPos.X + _animationOffsetX, DisplayPos.Y + _animationOffsetY);
            _animationPlayer.Draw(ref spriteBatch, Color.White, animationPos);
           
        }
    }
}
