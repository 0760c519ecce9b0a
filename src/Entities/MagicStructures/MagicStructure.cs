/*
 * Provides the base class and factory for timed map effects. A subclass passes its type and
 * lifetime to the constructor and calls base.Update on each frame, which counts the lifetime down
 * and marks the structure dead. The virtual hooks for hit testing, clicking, death and network
 * state do nothing here until a subclass overrides them. GetNewMagicStructureByMagicStructureType
 * builds the matching subclass for a given type.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Entities.MagicStructures;
using SignsOfLife.Entities.Mobs.Actions;
using SignsOfLife.Maps;
using SignsOfLife.Particles;
using SignsOfLife.Types;
using System.IO;

namespace SignsOfLife.Entities.MagicStructures
{
    /// <summary>
    /// Lightweight structures that are manually rendered and lit (instead of being added to a rendering map). 
    /// </summary>
    class MagicStructure
    {
        public Vector2 PositionCenter = Vector2.Zero;
        /// <summary>
        /// Milliseconds left; this can go below zero on the last frame.
        /// </summary>
        public int LifetimeRemainingMS;
        public bool IsDead = false;
        public MagicStructureType MagicStructureType;
        public bool CanRightClick = false;
        public CursorType CursorOverrideType = CursorType.DEFAULT;

        protected Map _map;

        public MagicStructure(Map map, Vector2 positionCenter, int lifetimeMS, MagicStructureType magicStructureType)
        {
            _map = map;
            PositionCenter = positionCenter;
            LifetimeRemainingMS = lifetimeMS;
            this.MagicStructureType = magicStructureType;
        }


        public virtual bool IsAtPoint(Vector2 globalPosition)
        {
            // By default no point hits this structure.
            return false;
        }

        public virtual void RightClicked(Vector2 globalPOsition)
        {

        }

        public virtual void Update(GameTime gameTime)
        {
            // Died runs on every call that finds the remainder at or below zero, not only on the
            // first.
            LifetimeRemainingMS -= gameTime.ElapsedGameTime.Milliseconds;
            if (LifetimeRemainingMS <= 0)
            {
                IsDead = true;
                Died();
            }
        }
        public virtual void Died()
        {

        }
        public virtual void NetworkSerialize(BinaryWriter binWriter)
        {

        }
        public virtual void NetworkDeserialize(BinaryReader binReader)
        {

        }

        public static MagicStructure GetNewMagicStructureByMagicStructureType(Map map, MagicStructureType magicStructureType, Vector2 positionCenter, int lifetime)
        {
            switch (magicStructureType)
            {
                // The gate is built with MS_Gate's default of playing its sounds.
                case MagicStructureType.GATE_PORTAL:
                    return new MS_Gate(map, positionCenter, lifetime);
                case MagicStructureType.MEND_AREA:
                    return new MS_MendArea(map, positionCenter, lifetime);
                case MagicStructureType.RECALL_ENTRY:
                    return new MS_RecallEntry(map, positionCenter, lifetime);
                case MagicStructureType.RECALL_EXIT:
                    return new MS_RecallExit(map, positionCenter, lifetime);

            }

            // Any other type returns null.
            return null;
        }

    }
}
