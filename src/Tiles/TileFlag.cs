using System.Diagnostics.CodeAnalysis;

namespace SignsOfLife.Tiles
{
    //TILEFLAG DATA
	public enum TileFlag : byte
    {
        /// <summary>
        /// 0, the default for a tile with no flag.
        /// </summary>
        NULL,
        BREAKABLE,          //CAN BE DESTROYED
        BREAKABLE_INVISIBLE,//CAN BE DESTROYED, BUT IS INVISIBLE WHEN NOT ACTIVE
        CRUMBLING,          //CAN BE DESTROYED AND ONLY THE MATCHING TILE METAL IS KNOCKED OFF
        PHANTOM             //PHANTOM TILES ARE ONLY PRESENT AS EXTRA METADATA, THEY RELY ON THEIR PARENT TILE FOR RENDERING
    }
    
}
