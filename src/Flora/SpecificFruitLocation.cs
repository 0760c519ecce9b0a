using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SignsOfLife.Flora
{
    /// <summary>
    /// A bone a plant grows its fruit at, and how the fruit lines up with that bone.
    /// </summary>
    class SpecificFruitLocation
    {
        public enum FruitAnchorHorizontal
        {
            CENTER_ALIGNED,
            LEFT_ALIGNED,
            RIGHT_ALIGNED
        }

        public enum FruitAnchorVertical
        {
            CENTER_ALIGNED,
            TOP_ALIGNED,
            BOTTOM_ALIGNED
        }

        public string BoneName { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        public FruitAnchorHorizontal HorizontalAnchor { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        public FruitAnchorVertical VerticalAnchor { get; set; }
    }
}
