/*
 * Moves a visual marker along a path of tile coordinates, turning toward the centre of the next
 * tile at a limited rate and moving forward along its heading each frame. It emits a persistent
 * particle effect at its position as it goes. When it comes within 32 px of the last point, it
 * calls FXReached on the casting Xenoid and marks itself dead. The path must hold at least two
 * points, because Update aims at index _curPathIndex + 1.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Media;
using System.Xml.Linq;
using SignsOfLife.Particles;
using SignsOfLife.Entities.Items.Consumables;
using SignsOfLife.Audio;
using SignsOfLife.Network;
using Demina;
using SignsOfLife.Entities.Mobs;
using SignsOfLife.Maps;
using SignsOfLife.Tiles;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.NPCs.Aliens
{
    class TeleportFX
    {
        private Vector2 _position;
        private IntPoint[] _pathPoints;
        private int _curPathIndex;
        private float _rotation;
        /// <summary>
        /// Both defaults are replaced at the top of every Update (35 rad/s and 1000 px/s), so they
        /// never take effect.
        /// </summary>
        private float _rotRadPerSecond = 3f;
        private float _speedPxPerSecond = 500;
        public bool IsDead;

        private Xenoid _caster;
        
        private int _pID;

        /// <summary>
        /// Faces the marker toward the centre of the first path tile: tile (3, 5) becomes (112,
        /// 176) with 32 px tiles. The particle ID is reserved here so every Update refreshes the
        /// same persistent effect.
        /// </summary>
        public TeleportFX(Vector2 position, IntPoint[] pathPoints, Xenoid caster)
        {
            _position = position;
            _pathPoints = pathPoints;
            _caster = caster;
           
            var n = _pathPoints[0];
            var p = new Vector2(n.X * 32 + 16, n.Y * 32 + 16);
            _rotation = GeomUtils.getAimAngleRad(_position, p);
            _curPathIndex = 0;
            _pID = ParticleHandler.GetNextParticleID();
        }

        public void Update(GameTime gameTime)
        {
            // The particle and debug draw point are refreshed even after IsDead, so the effect
            // stays at the final position.
            ParticleHandler.TriggerManagedPersistent(_pID, "ParticleEffects/spell_homeward", 
                _position, ParticleDepth.OVER_LIGHTING, 0f, null, null, null);
            _rotRadPerSecond = 35f;
            _speedPxPerSecond = 1000f;

            Graphics.AddTemporaryDrawPoint(_position);

            if (IsDead) { return; }

            var n = _pathPoints[_curPathIndex + 1];
            Vector2 p = new Vector2(n.X * 32 + 16, n.Y * 32 + 16);
            float idealRot = GeomUtils.getAimAngleRad(_position, p);
            // Turns by at most rotDelt per frame: a positive diff lowers the rotation and a
            // negative diff raises it. Once the remaining gap is within one step it snaps exactly
            // onto the ideal angle; at 16 ms and 35 rad/s the step is 0.56 rad.
            float diff = GeomUtils.diffAngleRadSlow(_rotation, idealRot);
            float rotDelt = (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000 * _rotRadPerSecond);
            if (Math.Abs(diff) > rotDelt)
            {
                if (diff > 0)
                {
                    _rotation -= rotDelt;
                }
                else if (diff < 0)
                {
                    _rotation += rotDelt;
                }
            }
            else
            {
                _rotation = idealRot;
            }

            Vector2 delta = GeomUtils.angleRadToVector(_rotation);
            // At 1000 px/s a 16 ms frame moves 16 px along the current heading, even if that
            // heading is still turning.
            float distMove = (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000 * _speedPxPerSecond);
            _position += delta * distMove;

            if (GeomUtils.isWithin(_position, p, 32))
            {
                _curPathIndex++;
                // Stops when the index reaches the last point, because the aim point is always one
                // index ahead.
                if (_curPathIndex >= _pathPoints.Length - 1)
                {
                    _caster.FXReached();
                    IsDead = true;
                }
            }
        }
    }
}
