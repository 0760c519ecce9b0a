/*
 * Marks a recall entry point: each Update runs the base lifetime countdown, refreshes one
 * persistent particle effect keyed by the ID fetched in the constructor, and adds dynamic light of
 * radius 10 at the center.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Entities.MagicStructures;
using SignsOfLife.Maps;
using SignsOfLife.Particles;

namespace SignsOfLife.Entities.MagicStructures
{
    class MS_RecallEntry : MagicStructure
    {
        private int _pIDPortal;

        public MS_RecallEntry(Map map, Vector2 positionCenter, int lifetimeMS)
            : base(map, positionCenter, lifetimeMS, MagicStructureType.RECALL_ENTRY)
        {
            _pIDPortal = ParticleHandler.GetNextParticleID();

        }
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            ParticleHandler.TriggerManagedPersistent(_pIDPortal, "ParticleEffects/spell_recall_entry", this.PositionCenter, ParticleDepth.OVER_LIGHTING);

            _map.NaiveLightRadiusDynamic(PositionCenter, 10);
        }

    }
}
