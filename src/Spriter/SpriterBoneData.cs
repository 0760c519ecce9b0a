using SpriterDotNet;
using SpriterDotNet.MonoGame.Sprites;

namespace SignsOfLife.Spriter
{
    /// <summary>
    /// The Spriter sprite found under a point: its bone name, its frame data and its image.
    /// </summary>
    public class SpriterBoneData
    {
        public SpriterBoneData(string boneName, SpriterObject spriterObject, TexturePackerSprite sprite)
        {
            this.BoneName = boneName;
            this.SpriterObject = spriterObject;
            this.Sprite = sprite;
        }

        public string BoneName { get; set; }
        public SpriterObject SpriterObject { get; set; }
        public TexturePackerSprite Sprite { get; set; }
    }
}
