using SignsOfLife.Flora;

namespace SignsOfLife.Utils
{
    /// <summary>
    /// Root object of FLORA_ ({"Flora":{…}}) and FLORATYPE_ ({"FloraType":{…}}) files.
    /// </summary>
    class JSONFloraWrapper
    {
        public SpriterPlant Flora { get; set; }
        public FloraType FloraType { get; set; }
    }
}
