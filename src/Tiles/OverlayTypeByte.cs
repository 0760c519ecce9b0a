/*
 * Byte-sized overlay kinds; 1 is skipped, so COPPER_ORE is 2 and later members count up from it,
 * ending with PLATINUM_ORE at 16.
 */
using Newtonsoft.Json;

namespace SignsOfLife.Tiles
{
	public enum OverlayTypeByte : byte
    {
		NULL,		
        COPPER_ORE=2,
        IRON_ORE,
        LEAD_ORE,
        TIN_ORE,
        SILVER_ORE,
		ANTHRACITE_ORE,
		BAUXITE_ORE,
		GOLD_ORE,
		COAL_ORE,
		BONE,
		AMBER,
		BORNITE_ORE,
		XENITE_ORE,
		BIOFUEL,
		PLATINUM_ORE
	}

}
