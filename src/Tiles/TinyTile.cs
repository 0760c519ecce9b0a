/*
 * Declares an empty tile type with only a parameterless constructor.
 */
namespace SignsOfLife.Tiles
{
    class TinyTile
    {
        public TinyTile()
        {
            
        }
    }
}
