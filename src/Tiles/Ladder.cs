/*
 * Climbable ladder tile whose climb animation name starts as "LadderClimb" and can be replaced
 * through its property.
 */
using SignsOfLife.XML;

namespace SignsOfLife.Tiles
{
    class Ladder : Tile, IClimbableTile
    {
        private string _climbAnimationName;

        public Ladder(TileData tileData) : base(tileData)
        {
            this.ClimbAnimationName = "LadderClimb";
        }

        public string ClimbAnimationName
        {
            get { return _climbAnimationName; }
            set { _climbAnimationName = value; }
        }
    }
}
