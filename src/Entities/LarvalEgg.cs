/*
 * Turns a player coming within 200 px into a 3-second hatch, then swaps the egg for a Pupa on the
 * same side of its tile. Each update re-derives the tile the egg clings to, on every peer; the
 * hatch countdown and pupa spawn run on the host only. _hatchTimeMS holds the state: negative
 * means waiting, positive means counting down, float.MaxValue means done.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Mobs;
using SignsOfLife.Maps;
using SignsOfLife.Network;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities
{
    /// <summary>
    /// An egg laid on (or hung under) a larval-covered tile. It hatches into a pupa when a player
    /// comes near, and dies when the tile it clings to is dug out.
    /// </summary>
    class LarvalEgg : SimpleRiggedMob
    {
        /// <summary>
        /// Set by Hang; it decides whether the attached tile is above or below the egg, and whether
        /// the pupa spawns top-aligned and hanging.
        /// </summary>
        public bool _isRotated;
        /// <summary>
        /// -1 until a player comes near; float.MaxValue after hatching, so the countdown cannot
        /// reach zero again and spawn a second pupa.
        /// </summary>
        private float _hatchTimeMS = -1f;

        public LarvalEgg()
            : base("Larval Egg", 24, 24, 0f)
        {
            _livingEntityType = LivingEntityType.LARVAL_EGG;
            AddAnimation("idle", ContentHandler.GetAnimation("Animations/Mobs/LarvalEgg/larval_egg_idle"));
            AddAnimation("hatch", ContentHandler.GetAnimation("Animations/Mobs/LarvalEgg/larval_egg_hatch"));
            AddAnimation("die", ContentHandler.GetAnimation("Animations/Mobs/LarvalEgg/larval_egg_die"));
            StartIdle();
            _wanderAttackRange = -1f;
            // fp is the speed that WALK actions set, so walk actions leave the egg still.
            fp = 0f;
            _canShoveAround = false;
            CanBeTeleported = false;
            HasFallDamage = false;
        }

        public override void Hang()
        {
            base.Hang();
            _isRotated = true;
        }

        /// <summary>Keeps track of its tile; a player in reach starts the hatching.</summary>
        public override void Update(GameTime gameTime, Map map)
        {
            base.Update(gameTime, map);
            AttachedTileX = (int)System.Math.Floor(CurGlobalCenter.X / 32f);
            // Tiles are 32 px. Example with Y = 100 and Height = 24: standing gives (100 + 24 +
            // 16) / 32 = 4.375, so tile row 4; hanging gives (100 - 16) / 32 = 2.625, so row 2.
            AttachedTileY = (int)System.Math.Floor((_isRotated ? Y - 16f : Y + Height + 16f) / 32f);
            if (Dying || !NetworkUtils.IsHost)
                return;

            if (_hatchTimeMS < 0f)
            {
                foreach (PlayerEntity player in map.Players)
                {
                    if (player.IsValidTarget() && GeomUtils.isWithin(player.CurGlobalCenter, CurGlobalCenter, 200f))
                    {
                        _hatchTimeMS = 3000f;
                        PlayPersistentAnimation("hatch", _defaultTransitionTime);
                        break;
                    }
                }
            }
            else
            {
                _hatchTimeMS -= (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                if (_hatchTimeMS <= 0f)
                {
                    Pupa pupa = new Pupa();
                    pupa.X = CurGlobalCenter.X - pupa.Width / 2;
                    // Bottom edges meet for an egg on the ground; top edges meet for a hanging
                    // one.
                    pupa.Y = _isRotated ? Y : Y + Height - pupa.Height;
                    if (_isRotated)
                        pupa.Hang();
                    map.AddMobToWorld(pupa, true, false);
                    _hatchTimeMS = float.MaxValue;
                    Die();
                }
            }
        }

        protected override void InitializeDrops()
        {
            // The chance is 0.25 and the amount is 0 or 1, so about one death in eight gives a
            // bulb.
            AddDrop(InventoryItemType.ANT_BULB, 0, 1, 0.25f);
        }
    }
}
