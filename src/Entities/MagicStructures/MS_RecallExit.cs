/*
 * Marks a recall exit point in the same way: each frame runs the base lifetime countdown,
 * refreshes the exit particle effect using the ID fetched once in the constructor, and lights a
 * radius of 10 around the center.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Maps;
using SignsOfLife.Particles;

namespace SignsOfLife.Entities.MagicStructures
{
    class MS_RecallExit : MagicStructure
    {
        private int _pIDPortal;

        public MS_RecallExit(Map map, Vector2 positionCenter, int lifetimeMS)
            : base(map, positionCenter, lifetimeMS, MagicStructureType.RECALL_EXIT)
        {
            _pIDPortal = ParticleHandler.GetNextParticleID();

        }
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            ParticleHandler.TriggerManagedPersistent(_pIDPortal, "ParticleEffects/spell_recall_exit", this.PositionCenter, ParticleDepth.OVER_LIGHTING);

            //outgoing light
            _map.NaiveLightRadiusDynamic(PositionCenter, 10);

        }
    }
}
