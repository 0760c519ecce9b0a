using System.Linq;
using Newtonsoft.Json;
using SignsOfLife.Entities;
using SignsOfLife.Spriter;
using SignsOfLife.Utils;
using SpriterDotNet;
using SpriterDotNet.MonoGame;

namespace SignsOfLife.Particles
{
    /// <summary>
    /// A Spriter animation played once over a target (SPFX_ JSON). The loaded definition is a
    /// template; Clone gives a playable copy with its own animator.
    /// </summary>
    class SpriterFX
    {
        public string UniqueIdentifier { get; set; }
        public string AnimationPath { get; set; }
        public string AnimationName { get; set; }
        public CharMapSet[] CharMapSets { get; set; }

        [JsonIgnore]
        public string ModDirectoryPath { get; set; }
        [JsonIgnore]
        public string UniqueModPrefix { get; set; }
        [JsonIgnore]
        public int TypeID { get; set; }
        [JsonIgnore]
        public MonoGameDebugAnimator Animator { get; set; }
        [JsonIgnore]
        public DynamicEntity Target { get; set; }

        public SpriterFX Clone()
        {
            SpriterFX clone = (SpriterFX)this.MemberwiseClone();
            clone.Target = null;
            clone.Animator = SpriterUtils.LoadSpriterAnimator(this.ModDirectoryPath + this.AnimationPath);
            return clone;
        }

        /// <summary>
        /// Starts the animation over; without an AnimationName the entity's first one plays.
        /// </summary>
        public void Play()
        {
            if (this.AnimationName != null)
            {
                this.Animator.Play(this.AnimationName);
            }
            else
            {
                this.Animator.Play(this.Animator.Entity.Animations.First());
            }
        }

        /// <summary>
        /// Drops the char maps of the last play and applies one random option of each set.
        /// </summary>
        public void InitializeCharMaps()
        {
            IAssetProvider<ISprite> spriteProvider = this.Animator.SpriteProvider;
            while (spriteProvider.GetCurrentCharMaps().Count > 0)
            {
                spriteProvider.PopCharMap();
            }

            if (this.CharMapSets == null)
            {
                return;
            }

            foreach (CharMapSet charMapSet in this.CharMapSets)
            {
                if (charMapSet.CharMapOptions == null || charMapSet.CharMapOptions.Length == 0)
                {
                    continue;
                }

                string option = charMapSet.CharMapOptions[MathUtils.random.Next(charMapSet.CharMapOptions.Length)];
                SpriterCharacterMap charMap = this.Animator.Entity.CharacterMaps.FirstOrDefault(c => c.Name == option);
                if (charMap != null)
                {
                    spriteProvider.PushCharMap(charMap);
                }
            }
        }
    }
}
