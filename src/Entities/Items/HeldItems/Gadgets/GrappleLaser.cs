/*
 * Runs a grappling beam that hooks onto solid tiles and pulls its holder. Pressing the primary
 * button as the local player steps along the line toward the cursor and anchors at the first
 * non-air tile within RANGE. Each update while held then reels the player toward the anchor,
 * stopping within CLOSE_DISTANCE. It also records which side of the anchor the player is on and
 * queues a green laser target. Release cancels the grapple and stamps the time, which
 * GrappledRecentlyAndStillInAir uses for a short window of kept momentum after letting go.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Audio;
using SignsOfLife.Entities.HeldItems;
using SignsOfLife.Maps;
using SignsOfLife.Tiles;

namespace SignsOfLife.Entities.Items.HeldItems.Gadgets
{
    /// <summary>
    /// The MEG grapple: fired at a block within RANGE it hooks there and reels the player in;
    /// close to a wall the player hangs on it (_isClose, on the _sidePlayerOn side of the hook).
    /// </summary>
    class GrappleLaser : HeldItem
    {
        const float RANGE = 12 * 32f;
        const float REEL_SPEED = 10f;
        const float CLOSE_DISTANCE = 48f;

        /// <summary>
        /// The after-release window in milliseconds. It is checked against the wall clock, not
        /// GameTime.
        /// </summary>
        const double AIR_MOMENTUM_TIME_MS = 1500;

        public bool IsGrappling;
        PlayerEntity _grapplingPlayer;
        /// <summary>
        /// Starts at MinValue, so the momentum window cannot be open before the first release.
        /// </summary>
        System.DateTime _releasedTime = System.DateTime.MinValue;
        public BoxSide _sidePlayerOn;
        public bool _isClose;
        Vector2 _anchor;

        public GrappleLaser() : base("meg_grapple_laser")
        {
            Name = "Grapple Laser";
            Description = "The MEG's grappling beam. Hook onto solid ground and reel yourself in.";
            Category = "tools";
            NewInventoryItemType = InventoryItemType.WRIST_LASER_GRAPPLE;
            IsKeyItem = true;
            CanDelete = false;
        }

        public override void PrimaryAttackStart(PlayerEntity playerEntity)
        {
            base.PrimaryAttackStart(playerEntity);
            Map map = playerEntity._map;
            if (map == null || playerEntity != SpaceGame._playerEntity)
            {
                return;
            }
            Vector2 start = playerEntity.CurGlobalCenter;
            Vector2 direction = GetMouseGlobalPosition(map) - start;
            if (direction == Vector2.Zero)
            {
                return;
            }
            direction.Normalize();
            // The line is sampled every 4 pixels up to 384, which is 97 points. A hit is placed up
            // to 4 pixels inside the block, and a miss along the whole line leaves IsGrappling
            // false.
            for (float travelled = 0; travelled <= RANGE; travelled += 4f)
            {
                Vector2 point = start + direction * travelled;
                if (!map.GetTileAtPoint(point).IsAir())
                {
                    _anchor = point;
                    IsGrappling = true;
                    _grapplingPlayer = playerEntity;
                    AudioHandler.PlayPositionalSoundFX("grapple_hook", point);
                    return;
                }
            }
        }

        public override void PrimaryAttackUpdate(GameTime gameTime, PlayerEntity playerEntity)
        {
            base.PrimaryAttackUpdate(gameTime, playerEntity);
            if (!IsGrappling)
            {
                return;
            }
            Vector2 toAnchor = _anchor - playerEntity.CurGlobalCenter;
            float distance = toAnchor.Length();
            // An anchor to the right, or straight above or below (X difference 0), counts as the
            // player being on the LEFT side of the hook.
            _sidePlayerOn = toAnchor.X >= 0 ? BoxSide.LEFT : BoxSide.RIGHT;
            // Within 48 pixels the player is held still instead of pulled, so they hang near the
            // anchor rather than pushing into the block.
            _isClose = distance <= CLOSE_DISTANCE;
            if (!_isClose && distance > 0)
            {
                toAnchor.Normalize();
                playerEntity.Velocity = toAnchor * REEL_SPEED;
            }
            else
            {
                playerEntity.Velocity = Vector2.Zero;
            }
            playerEntity._laserGlobalTargets.Add(new LaserTarget(LaserType.GREEN, _anchor));
        }

        public override void PrimaryAttackStop(PlayerEntity playerEntity)
        {
            base.PrimaryAttackStop(playerEntity);
            CancelGrapple(playerEntity);
        }

        /// <summary>
        /// Just let go of the grapple and not landed yet: the player keeps full air speed.
        /// </summary>
        public bool GrappledRecentlyAndStillInAir
        {
            get
            {
                // This is true only after some grapple has happened, while its player is airborne,
                // and within 1500 ms of the last release.
                return _grapplingPlayer != null && !_grapplingPlayer.IsOnGround() && (System.DateTime.Now - _releasedTime).TotalMilliseconds <= AIR_MOMENTUM_TIME_MS;
            }
        }

        public void CancelGrapple(PlayerEntity playerEntity)
        {
            // The release time is stamped only when a grapple was active, so repeated cancels do
            // not extend the momentum window.
            if (IsGrappling)
            {
                _releasedTime = System.DateTime.Now;
            }
            IsGrappling = false;
            _isClose = false;
        }

        public override void DrawEffect(SpriteBatch spriteBatch, PlayerEntity playerEntity)
        {
            base.DrawEffect(spriteBatch, playerEntity);
            if (IsGrappling)
            {
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, SpaceGame.GetCamera().get_transformation());
                Graphics.DrawLaser(spriteBatch, playerEntity.CurGlobalCenter, _anchor, Color.LightGreen, true);
                spriteBatch.End();
            }
        }
    }
}
