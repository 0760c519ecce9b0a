/*
 * Describes a modded plant's variants. Each FloraTypeEntity holds optional overrides, and
 * CopyValues writes the chosen entity's set fields onto a SpriterPlant and leaves its other fields
 * alone. The type also carries its identifier, mod path, mod prefix, a numeric type ID and the
 * particle data for its plants.
 */
using System.Collections.Generic;
using SignsOfLife.Particles;
using SignsOfLife.Spriter;

namespace SignsOfLife.Flora
{
    /// <summary>
    /// Variants of a modded plant, from a FLORATYPE_ JSON file. Each entry overrides the plant's
    /// look and yield; a plant takes one of them when it is cloned.
    /// </summary>
    class FloraType
    {
        /// <summary>
        /// One variant; unset fields keep the plant's own values.
        /// </summary>
        public class FloraTypeEntity
        {
            public string AnimationPath { get; set; }
            public string AnimationEntity { get; set; }
            public string CharacterMap { get; set; }
            public CharMapSet[] CharMapSets { get; set; }
            public string FruitUniqueItemIDString { get; set; }
            /// <summary>
            /// Nullable so that an unset scale or health can be told apart from an explicit zero;
            /// CopyValues writes these only when HasValue is true.
            /// </summary>
            public float? ScaleMin { get; set; }
            public float? ScaleMax { get; set; }
            public int? MaxHealth { get; set; }
            public List<FloraDrop> GuaranteedFloraDrops { get; set; }
        }

        public string UniqueIdentifier { get; set; }

        public string ModDirectoryPath { get; set; }

        public string UniqueModPrefix { get; set; }

        public int TypeID { get; set; }

        public List<FloraTypeEntity> FloraTypeEntities { get; set; } = new List<FloraTypeEntity>();

        /// <summary>
        /// Particle effects every plant of this type plays.
        /// </summary>
        public List<PFXData> PFXData { get; set; }

        public void CopyValues(SpriterPlant spriterPlant, int index)
        {
            // Any index outside the list, including every index when the list is empty, returns
            // with the plant unchanged rather than throwing.
            if (index < 0 || index >= FloraTypeEntities.Count)
            {
                return;
            }
            FloraTypeEntity entity = FloraTypeEntities[index];
            // Each override is checked on its own. An entity that sets only ScaleMin = 0.8 changes
            // only the plant's ScaleMin and keeps the plant's animation, fruit, health and drops.
            if (entity.AnimationPath != null)
            {
                spriterPlant.AnimationPath = entity.AnimationPath;
            }
            if (entity.AnimationEntity != null)
            {
                spriterPlant.AnimationEntity = entity.AnimationEntity;
            }
            if (entity.CharacterMap != null)
            {
                spriterPlant.CharacterMap = entity.CharacterMap;
            }
            if (entity.CharMapSets != null)
            {
                // The array is assigned by reference, so the plant and this entity then share one
                // CharMapSets instance.
                spriterPlant.CharMapSets = entity.CharMapSets;
            }
            if (entity.FruitUniqueItemIDString != null)
            {
                spriterPlant.FruitUniqueItemIDString = entity.FruitUniqueItemIDString;
            }
            if (entity.ScaleMin.HasValue)
            {
                spriterPlant.ScaleMin = entity.ScaleMin.Value;
            }
            if (entity.ScaleMax.HasValue)
            {
                spriterPlant.ScaleMax = entity.ScaleMax.Value;
            }
            if (entity.MaxHealth.HasValue)
            {
                spriterPlant.MaxHealth = entity.MaxHealth.Value;
            }
            if (entity.GuaranteedFloraDrops != null)
            {
                // Also assigned by reference: every plant given this variant shares this entity's
                // drop list, so changing it through one plant changes it for all of them.
                spriterPlant.GuaranteedFloraDrops = entity.GuaranteedFloraDrops;
            }
        }
    }
}
