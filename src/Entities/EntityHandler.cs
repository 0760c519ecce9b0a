/*
 * Static registry that holds projectiles in two draw layers, top and bottom, plus separate lists
 * for beam projectiles and arrows, and drives the per-frame update and drawing of projectiles.
 * Adding a projectile stamps it with the map; SciFiBeamThingy instances also go into the beam
 * list, which both the update pass and HandleScifiBeamThingies walk. updateProjectiles disposes
 * and removes dead entries while updating the rest. The draw methods open one camera-transformed
 * sprite batch per layer, and top-layer projectiles flagged to use their own batch are drawn after
 * that batch closes.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities.Items.Weapons.Guns.Projectiles;
using SignsOfLife.IO;
using SignsOfLife.Maps;
using SignsOfLife.Particles;

namespace SignsOfLife.Entities
{
    class EntityHandler
    {
        private static List<Projectile> _topProjectiles = new List<Projectile>();
        public static List<Projectile> _bottomProjectiles = new List<Projectile>();
        private static List<Ammo> _ammoProjectiles = new List<Ammo>();
        private static List<Projectile> _scifiBeamThingies = new List<Projectile>();

        /// <summary>
        /// Scratch list reused by DrawTopProjectiles, cleared before and after each use.
        /// </summary>
        private static List<Projectile> _ownSpriteBatchProjectiles = new List<Projectile>();
        public static void AddTopProjectile(Map map, Projectile p)
        {
            // The map must be set before the projectile's first update, because its own methods,
            // such as explosions in Collided, go through _map.
            p._map = map;
            _topProjectiles.Add(p);
            // Beams sit in both their layer list and the beam list, so updateProjectiles removes
            // them from every list when they die.
            if (p is SciFiBeamThingy)
            {
                _scifiBeamThingies.Add(p);
            }
        }

        /// <summary>
        /// Extra per-frame step that runs for beams only and is separate from updateProjectiles.
        /// </summary>
        public static void HandleScifiBeamThingies(GameTime gameTime)
        {
            foreach (var projectile in _scifiBeamThingies)
            {
                if (projectile is SciFiBeamThingy)
                {
                    (projectile as SciFiBeamThingy).UpdateScience(gameTime);
                }
            }
        }


        public static void AddBottomProjectile(Map map, Projectile p)
        {
            p._map = map;
            _bottomProjectiles.Add(p);
            if (p is SciFiBeamThingy)
            {
                _scifiBeamThingies.Add(p);
            }
        }

        public static void AddArrow(Ammo arrow)
        {
            _ammoProjectiles.Add(arrow);
        }

        /// <summary>
        /// Checks each projectile's X and Y against range via GeomUtils.isWithin; top-layer matches
        /// come first in the result, followed by bottom-layer ones, and an empty list comes back
        /// when none is close enough.
        /// </summary>
        public static List<Projectile> GetProjectilesWithin(Vector2 center, float range)
        {
            List<Projectile> ret = new List<Projectile>();
            foreach (Projectile entity in _topProjectiles)
            {
                if (Utils.GeomUtils.isWithin(center.X, center.Y, entity.X, entity.Y, range))
                {
                    ret.Add(entity);
                }
            }
            foreach (Projectile entity in _bottomProjectiles)
            {
                if (Utils.GeomUtils.isWithin(center.X, center.Y, entity.X, entity.Y, range))
                {
                    ret.Add(entity);
                }
            }
            return ret;
        }



        /// <summary>
        /// Updates every stored projectile once per call: beams first, then the top list, then the
        /// bottom list; arrows in the ammo list are not updated here.
        /// </summary>
        public static void updateProjectiles(Map map, GameTime gameTime)
        {
            // Beams are handled first and removed from every list, so both layer loops below
            // skip them. Going backwards keeps the index valid after a Remove. A dead projectile
            // still gets one last Update after it is disposed and removed.
            for (int i = _scifiBeamThingies.Count - 1; i >= 0; i--)
            {
                var projectile = _scifiBeamThingies[i];
                if (projectile.IsDead)
                {
                    projectile.Dispose();
                    _topProjectiles.Remove(projectile);
                    _bottomProjectiles.Remove(projectile);
                    _scifiBeamThingies.Remove(projectile);
                }
                projectile.Update(map, gameTime);
            }

            for (int i = _topProjectiles.Count - 1; i >= 0; i--)
            {
                var projectile = _topProjectiles[i];
                if (!(projectile is SciFiBeamThingy))
                {
                    if (projectile.IsDead)
                    {
                        projectile.Dispose();
                        _topProjectiles.Remove(projectile);
                    }
                    projectile.Update(map, gameTime);
                }
            }

            for (int i = _bottomProjectiles.Count - 1; i >= 0; i--)
            {
                var projectile = _bottomProjectiles[i];
                if (projectile is SciFiBeamThingy) continue;
                if (projectile.IsDead)
                {
                    projectile.Dispose();
                    _bottomProjectiles.Remove(projectile);
                }
                projectile.Update(map, gameTime);
            }
        }


        public static void DrawBottomProjectiles(SpriteBatch spriteBatch)
        {
            // Deferred mode draws in call order, using the camera's transformation matrix.
            spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, null, SpaceGame.GetCamera().get_transformation());
            foreach (var entity in _bottomProjectiles)
            {
                entity.DrawInWorld(spriteBatch);
            }
            spriteBatch.End();
        }
        public static void DrawTopProjectiles(SpriteBatch spriteBatch)
        {
            // Cleared first so that entries from an earlier call cannot be drawn twice.
            _ownSpriteBatchProjectiles.Clear();
            spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, null, SpaceGame.GetCamera().get_transformation());
            foreach (var entity in _topProjectiles)
            {
                if (!entity._ownSpriteBatch)
                {
                    entity.DrawInWorld(spriteBatch);
                }
                else
                {
                    _ownSpriteBatchProjectiles.Add(entity);
                }
            }
            spriteBatch.End();
            // These are drawn after End with no batch open, so their DrawInWorld has to call Begin
            // and End on the sprite batch itself.
            foreach (var entity in _ownSpriteBatchProjectiles)
            {
                entity.DrawInWorld(spriteBatch);
            }
            _ownSpriteBatchProjectiles.Clear();

        }
    }
}
