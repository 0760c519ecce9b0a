/*
 * A crystal deposit that spawns XeniteRemnant mobs and draws a floating-shards animation over its
 * sprite. On the host only, Update adds each frame's milliseconds to a timer. Every 5000 ms it
 * counts remnants near the deposit among the current chunk's nearby mobs, and spawns one at the
 * deposit's base if the count allows. Breaking the deposit marks it dead unless the game is
 * connected to a remote server.
 */
using System.Collections.Generic;
using Demina;
using SignsOfLife.Maps;
using SignsOfLife.Network;
using SignsOfLife.Utils;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SignsOfLife.Entities.Items.Deposits
{
    class XeniteRemnantDeposit : Deposit
    {
        public static string _fullSpriteName = "xenite_remnant_deposit";
        public static string _smallSpriteName = "xenite_remnant_deposit";
        private static List<InventoryItemType> _commonDrops = new List<InventoryItemType>()
        {
            InventoryItemType.XENITE_ORE,
        };

        private static List<InventoryItemType> _rareDrops = new List<InventoryItemType>()
        {
            InventoryItemType.XENITE_ORE,
        };

        private int _curTimeToSpawn;
        private int _maxTimeToSpawn = 5000;

        /// <summary>
        /// This field is never assigned, so it keeps the default 0, and a spawn happens only when
        /// no remnant is within range.
        /// </summary>
        private int ALLOWED_NEARBY_FOR_SPAWN;
        private int CHECK_SIMILAR_MOBS_RANGE = 2000;

        private AnimationPlayer _animationPlayer;

        public XeniteRemnantDeposit()
            : base(_fullSpriteName, null, _smallSpriteName, 4, 6, _commonDrops, _rareDrops, -1)
        {
            Name = "Strange Crystal Deposit";
            NewInventoryItemType = InventoryItemType.DEPOSIT_XENITE_REMNANT;
            _animationPlayer = new AnimationPlayer();
            _animationPlayer.AddAnimation("idle", ContentHandler.GetAnimation("Animations/Deposits/xrd_shards_float"));
            _animationPlayer.StartAnimation("idle", false);
        }

        public override void Update(GameTime gameTime, Map map)
        {
            base.Update(gameTime, map);
            _animationPlayer.Update(gameTime);
            if (NetworkUtils.IsHost)
            {
                // The timer resets to 0 rather than subtracting 5000, so any overshoot past the
                // interval is dropped.
                _curTimeToSpawn += gameTime.ElapsedGameTime.Milliseconds;
                if (_curTimeToSpawn >= _maxTimeToSpawn)
                {
                    _curTimeToSpawn = 0;
                    // The timer has already been reset even when there is no current chunk, so the
                    // next check waits another full 5000 ms.
                    if (CurChunk != null)
                    {
                        int numberOfSimilarMobsNearby = 0;
                        foreach (LivingEntity e in CurChunk.NearbyMobs)
                        {
                            if (e is XeniteRemnant && GeomUtils.isWithin(e.CurGlobalCenter.X, e.CurGlobalCenter.Y, CurGlobalCenter.X, CurGlobalCenter.Y, CHECK_SIMILAR_MOBS_RANGE))
                            {
                                numberOfSimilarMobsNearby++;
                            }
                        }
                        if (numberOfSimilarMobsNearby <= ALLOWED_NEARBY_FOR_SPAWN)
                        {
                            XeniteRemnant remnant = new XeniteRemnant();
                            // Centres the remnant horizontally on the deposit and lines up its
                            // bottom edge with the deposit's; for example, a centre X of 500 and a
                            // width of 40 give X 480.
                            remnant.X = CurGlobalCenter.X - (remnant.Width / 2);
                            remnant.Y = Y + Height - remnant.Height;
                            map.AddMobToWorld(remnant, true, false);
                        }
                    }
                }
            }
        }

        public override void DrawInWorld(SpriteBatch spriteBatch)
        {
            base.DrawInWorld(spriteBatch);
            // Drawn after the base sprite so the shards appear on top, anchored at the deposit's
            // centre.
            _animationPlayer.Draw(ref spriteBatch, Color.White, CurGlobalCenter);
        }

        protected override void DepositBroke(int numBroke)
        {
            // The base behaviour is not called, so on a client connected to a remote server
            // breaking the deposit does nothing here.
            if (!NetworkUtils.IsConnectedToRemoteServer)
            {
                IsDead = true;
            }
        }

        protected override void PlayDamagedParticleEffect(Vector2 position)
        {
        }

        protected override void PlayBrokeParticleEffect()
        {
        }
    }
}
