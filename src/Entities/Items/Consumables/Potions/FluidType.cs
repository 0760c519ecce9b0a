/*
 * Holds the data for one potion or fluid kind: text, an identifier, mod location, the status
 * effect it applies, and explosion settings for volatile fluids. Once its properties and
 * TextureDictionary are set, PostJSONInitialization looks up the sprite rectangles that drawing
 * code reads from SpriteBounds and FluidAnimationSpriteBounds.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using SignsOfLife.Entities.StatusEffects;
using SignsOfLife.Particles;

namespace SignsOfLife.Entities.Items.Consumables.Potions
{
    class FluidType //Definition for all potion/fluid "items" in the game. It is loaded from json files
    {
        #region GETTERS AND SETTERS
        public string Name { get; set; }
        public string Description { get; set; }
        public string Category { get; set; }

        public string UniqueIdentifier { get; set; }

        public string ModDirectoryPath { get; set; }
        public string UniqueModPrefix { get; set; }
        /// <summary>
        /// StringEnumConverter makes Json.NET read and write this enum by member name rather than
        /// by number.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public StatusEffectType StatusEffectType { get; set; }
        public float StatusEffectDuration { get; set; }
        public float StatusEffectIntensity { get; set; }
        public bool StatusEffectStacks { get; set; }

        public bool Volatile { get; set; }
        public float ExplosionPower { get; set; }
        public float ExplosionRange { get; set; }

        public string FluidTypeString { get; set; }

        public string ExplosionParticleEffectPath { get; set; }
        [JsonConverter(typeof(StringEnumConverter))]
        public ParticleDepth ExplosionParticleDepth { get; set; }

        public string OverrideAmmoDescriptionString { get; set; }

        public string ExplosionDecalName { get; set; }
        public string ExplosionSoundName { get; set; }
        // END EXPLOSIONS

        public List<Rectangle> FluidAnimationSpriteBounds;
        /// <summary>
        /// These drawing fields are plain fields rather than properties. PostJSONInitialization
        /// reads TextureDictionary, so it must be filled before that call.
        /// </summary>
        public Texture2D Texture;
        public Dictionary<string, Rectangle> TextureDictionary;
        /// <summary>
        /// Filled by PostJSONInitialization from SpriteName.
        /// </summary>
        public Rectangle SpriteBounds;
        #endregion

        #region PROPERIES LOADED FROM JSON
        public string SpriteSheetPath { get; set; }
        public string SpriteSheetMapPath { get; set; }
        public string SpriteName { get; set; }
        /// <summary>
        /// Frame names in playback order. Each one becomes one rectangle in
        /// FluidAnimationSpriteBounds, in the same order.
        /// </summary>
        public List<string> FluidAnimationFrameSpriteNames { get; set; }
        #endregion
        #region INITIALIZATION
        public FluidType()
        {
        }

        /// <summary>
        /// Run this after deserialization, once TextureDictionary and SpriteName hold their final
        /// values, because both rectangle lookups read them.
        /// </summary>
        public void PostJSONInitialization()
        {
            SpriteBounds = ContentHandler.GetRuntimeCompiledRectangle(TextureDictionary, SpriteName);

            // Frames are built only while the list is still null, so a second call does not append
            // duplicates. A null or empty name list leaves FluidAnimationSpriteBounds null rather
            // than empty.
            if(FluidAnimationSpriteBounds == null && FluidAnimationFrameSpriteNames != null && FluidAnimationFrameSpriteNames.Count > 0)
            {
                FluidAnimationSpriteBounds = new List<Rectangle>();
                foreach(string frameName in FluidAnimationFrameSpriteNames)
                {
                    // Frames are looked up in this type's own TextureDictionary.
                    Rectangle frameBounds = ContentHandler.GetRuntimeCompiledRectangle(TextureDictionary, frameName);
                    FluidAnimationSpriteBounds.Add(frameBounds);
                }
            }
        }
        #endregion
    }
}
