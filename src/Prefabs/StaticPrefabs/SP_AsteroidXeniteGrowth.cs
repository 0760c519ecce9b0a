/*
 * Six decorative asteroid outcroppings that differ only in display name, sprite key, tile-data
 * size and StaticPrefabType value, all passed to the SP_AsteroidDecor constructor. Every variant
 * uses the same Description text. The using static directive lets the enum values be named without
 * their type.
 */
using Microsoft.Xna.Framework;

using static SignsOfLife.Prefabs.StaticPrefabs.StaticPrefabType;

namespace SignsOfLife.Prefabs.StaticPrefabs
{
	class SP_AsteroidXeniteGrowth0 : SP_AsteroidDecor
	{
		/// <summary>
		/// A 5 by 5 grid that keeps the int default in every cell; static, so every instance shares
		/// one array, and its size is the only thing that sets this variant's tile data apart.
		/// </summary>
		private static int[,] _tileData = new int[5, 5];

		public SP_AsteroidXeniteGrowth0() : base("Asteroid Xenite Growth 0",
			"asteroid_xenite_growth_0", _tileData, ASTEROID_XENITE_GROWTH_0)
		{
			Description = "This is some kind of rocky outcropping that appears " +
				"to have some kind of organic appendages extending from it, although no " +
				"living matter can be detected.";
		}
	}

	class SP_AsteroidXeniteGrowth1 : SP_AsteroidDecor
	{
		/// <summary>
		/// A 5 by 4 grid with default cells, shared by every instance of this variant.
		/// </summary>
		private static int[,] _tileData = new int[5, 4];

		public SP_AsteroidXeniteGrowth1() : base("Asteroid Xenite Growth 1",
			"asteroid_xenite_growth_1", _tileData, ASTEROID_XENITE_GROWTH_1)
		{
			Description = "This is some kind of rocky outcropping that appears " +
				"to have some kind of organic appendages extending from it, although no " +
				"living matter can be detected.";
		}
	}

	class SP_AsteroidXeniteGrowth2 : SP_AsteroidDecor
	{
		/// <summary>
		/// A 3 by 4 grid with default cells, the same size as variant 4.
		/// </summary>
		private static int[,] _tileData = new int[3, 4];

		public SP_AsteroidXeniteGrowth2() : base("Asteroid Xenite Growth 2",
			"asteroid_xenite_growth_2", _tileData, ASTEROID_XENITE_GROWTH_2)
		{
			Description = "This is some kind of rocky outcropping that appears " +
				"to have some kind of organic appendages extending from it, although no " +
				"living matter can be detected.";
		}
	}

	class SP_AsteroidXeniteGrowth3 : SP_AsteroidDecor
	{
		/// <summary>
		/// A 3 by 3 grid with default cells, the same size as variant 5.
		/// </summary>
		private static int[,] _tileData = new int[3, 3];

		public SP_AsteroidXeniteGrowth3() : base("Asteroid Xenite Growth 3",
			"asteroid_xenite_growth_3", _tileData, ASTEROID_XENITE_GROWTH_3)
		{
			Description = "This is some kind of rocky outcropping that appears " +
				"to have some kind of organic appendages extending from it, although no " +
				"living matter can be detected.";
		}
	}

	class SP_AsteroidXeniteGrowth4 : SP_AsteroidDecor
	{
		/// <summary>
		/// A 3 by 4 grid, identical in shape to variant 2's, but held in a separate array.
		/// </summary>
		private static int[,] _tileData = new int[3, 4];

		public SP_AsteroidXeniteGrowth4() : base("Asteroid Xenite Growth 4",
			"asteroid_xenite_growth_4", _tileData, ASTEROID_XENITE_GROWTH_4)
		{
			Description = "This is some kind of rocky outcropping that appears " +
				"to have some kind of organic appendages extending from it, although no " +
				"living matter can be detected.";
		}
	}

	class SP_AsteroidXeniteGrowth5 : SP_AsteroidDecor
	{
		/// <summary>
		/// A 3 by 3 grid, identical in shape to variant 3's, but held in a separate array.
		/// </summary>
		private static int[,] _tileData = new int[3, 3];

		public SP_AsteroidXeniteGrowth5() : base("Asteroid Xenite Growth 5",
			"asteroid_xenite_growth_5", _tileData, ASTEROID_XENITE_GROWTH_5)
		{
			Description = "This is some kind of rocky outcropping that appears " +
				"to have some kind of organic appendages extending from it, although no " +
				"living matter can be detected.";
		}
	}
}
