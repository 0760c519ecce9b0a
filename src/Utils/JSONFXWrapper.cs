using SignsOfLife.Particles;

namespace SignsOfLife.Utils
{
    /// <summary>
    /// Root object of SPFX_ files: {"SpriterFX":{…}}.
    /// </summary>
    class JSONFXWrapper
    {
        public SpriterFX SpriterFX { get; set; }
    }
}
