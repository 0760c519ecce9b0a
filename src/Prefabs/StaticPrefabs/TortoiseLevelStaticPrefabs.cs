/*
 * Defines seven static-prefab classes for the tortoise tunnel level. Each is a subclass of
 * SP_DugletteSpikeDecor that only supplies fixed data. Every constructor passes the base a display
 * name, a second string key, a static tile grid and a StaticPrefabType value. It then appends
 * Vector2 points to the inherited _collisionPointOffsets list. No class adds or overrides
 * behavior, so what the grid and points are used for is decided outside these classes.
 */
using Microsoft.Xna.Framework;
using SignsOfLife;
using SignsOfLife.Prefabs.StaticPrefabs;

namespace SignsOfLife.Prefabs.StaticPrefabs
{
    class SP_TortoiseCeilingDecor2 : SP_DugletteSpikeDecor
    {
        /// <summary>
        /// _tileData can be passed here even though it is declared below, because static field
        /// initializers run before any instance is constructed.
        /// </summary>
        public SP_TortoiseCeilingDecor2() : base("Tortoise Ceiling Decor 2", "tortoise_tunnel_ceilingDecor2", _tileData, StaticPrefabType.TORTOISE_CEILING_DECOR_2)
        {
            // These points are added only after the base constructor returns, so nothing that runs
            // inside the base constructor can see them. Each pair is x then y.
            _collisionPointOffsets.Add(new Vector2(21f, 42f));
            _collisionPointOffsets.Add(new Vector2(47f, 61f));
            _collisionPointOffsets.Add(new Vector2(76f, 61f));
        }

        /// <summary>
        /// The outer braces are rows and the inner braces are columns, so this grid has 2 rows and
        /// 3 columns: GetLength(0) is 2 and GetLength(1) is 3. The array is static, so every
        /// instance of this class shares the one array.
        /// </summary>
        private static int[,] _tileData = new int[,]
        {
            { 995, 995, 995 },
            { 0, 0, 0 }

        };
    }

    class SP_TortoiseCeilingDecor3 : SP_DugletteSpikeDecor
    {
        public SP_TortoiseCeilingDecor3() : base("Tortoise Ceiling Decor 3", "tortoise_tunnel_ceilingDecor3", _tileData, StaticPrefabType.TORTOISE_CEILING_DECOR_3)
        {
            // Five points, with x rising from 22 to 121 while y moves up and down between 35 and
            // 62.
            _collisionPointOffsets.Add(new Vector2(22f, 62f));
            _collisionPointOffsets.Add(new Vector2(55f, 35f));
            _collisionPointOffsets.Add(new Vector2(69f, 45f));
            _collisionPointOffsets.Add(new Vector2(91f, 56f));
            _collisionPointOffsets.Add(new Vector2(121f, 43f));
        }

        /// <summary>
        /// 2 rows by 4 columns, with the same pattern as the three-column ceiling grid: a top row
        /// of 995 over a row of zeros.
        /// </summary>
        private static int[,] _tileData = new int[,]
        {
            { 995, 995, 995, 995},
            { 0, 0, 0, 0 }

        };
    }

    class SP_TortoiseOverhangDecor0 : SP_DugletteSpikeDecor
    {
        public SP_TortoiseOverhangDecor0() : base("Tortoise Overhang Decor 0", "tortoise_tunnel_overhang0", _tileData, StaticPrefabType.TORTOISE_OVERHANG_DECOR_0)
        {
            _collisionPointOffsets.Add(new Vector2(32f, 77f));
            _collisionPointOffsets.Add(new Vector2(76f, 118f));
            _collisionPointOffsets.Add(new Vector2(92f, 155f));
        }

        /// <summary>
        /// 5 rows by 4 columns. Index 2 holds 999 in rows 1 to 3, and the last column is 995 in
        /// every row.
        /// </summary>
        private static int[,] _tileData = new int[,]
        {
            { 995, 995, 995, 995},
            { 0, 0, 999, 995 },
            { 0, 0, 999, 995 },
            { 0, 0, 999, 995 },
            { 0, 0, 0, 995 }

        };
    }

    class SP_TortoiseOverhangDecor1 : SP_DugletteSpikeDecor
    {
        public SP_TortoiseOverhangDecor1() : base("Tortoise Overhang Decor 1", "tortoise_tunnel_overhang1", _tileData, StaticPrefabType.TORTOISE_OVERHANG_DECOR_1)
        {
            _collisionPointOffsets.Add(new Vector2(12f, 25f));
            _collisionPointOffsets.Add(new Vector2(34f, 53f));
            _collisionPointOffsets.Add(new Vector2(59f, 85f));
            _collisionPointOffsets.Add(new Vector2(80f, 90f));
        }

        /// <summary>
        /// 3 rows by 4 columns. Unlike the other grids here, the top row begins with zeros.
        /// </summary>
        private static int[,] _tileData = new int[,]
        {
            { 0, 0, 995, 995 },
            { 0, 0, 999, 995 },
            { 0, 0, 0, 0 }
        };
    }

    class SP_TortoiseOverhangDecor2 : SP_DugletteSpikeDecor
    {
        public SP_TortoiseOverhangDecor2() : base("Tortoise Overhang Decor 2", "tortoise_tunnel_overhang2", _tileData, StaticPrefabType.TORTOISE_OVERHANG_DECOR_2)
        {
            _collisionPointOffsets.Add(new Vector2(2f, 22f));
            _collisionPointOffsets.Add(new Vector2(3f, 34f));
            _collisionPointOffsets.Add(new Vector2(28f, 52f));
            _collisionPointOffsets.Add(new Vector2(38f, 67f));
            _collisionPointOffsets.Add(new Vector2(81f, 96f));
            _collisionPointOffsets.Add(new Vector2(94f, 124f));
            _collisionPointOffsets.Add(new Vector2(126f, 126f));
            _collisionPointOffsets.Add(new Vector2(138f, 127f));
            _collisionPointOffsets.Add(new Vector2(167f, 126f));
        }

        /// <summary>
        /// 4 rows by 6 columns. A rectangular initializer needs every row to have the same length,
        /// or the code will not compile.
        /// </summary>
        private static int[,] _tileData = new int[,]
        {
            { 995, 995, 995, 995, 995, 995 },
            { 0, 0, 999, 999, 999, 995 },
            { 0, 0, 0, 999, 999, 995 },
            { 0, 0, 0, 0, 0, 0 }
        };
    }

    class SP_TortoiseUnderhangDecor0 : SP_DugletteSpikeDecor
    {
        public SP_TortoiseUnderhangDecor0() : base("Tortoise Underhang Decor 0", "tortoise_tunnel_underhang", _tileData, StaticPrefabType.TORTOISE_UNDERHANG_DECOR_0)
        {
            // These points are listed with y mostly falling, from 163 down to 30, where the other
            // classes list y mostly rising. The list keeps the order in which points are added.
            _collisionPointOffsets.Add(new Vector2(118f, 163f));
            _collisionPointOffsets.Add(new Vector2(113f, 154f));
            _collisionPointOffsets.Add(new Vector2(77f, 131f));
            _collisionPointOffsets.Add(new Vector2(99f, 69f));
            _collisionPointOffsets.Add(new Vector2(111f, 57f));
            _collisionPointOffsets.Add(new Vector2(124f, 30f));
        }

        /// <summary>
        /// 6 rows by 4 columns. The last column is zero in every row, and the first column is 995
        /// in every row.
        /// </summary>
        private static int[,] _tileData = new int[,]
        {
            { 995, 995, 995, 0},
            { 995, 999, 999, 0 },
            { 995, 999, 999, 0 },
            { 995, 0, 0, 0 },
            { 995, 999, 0, 0 },
            { 995, 995, 995, 0}
        };
    }

    class SP_TortoiseWallSpikes : SP_DugletteSpikeDecor
    {
        public SP_TortoiseWallSpikes() : base("Tortoise Wall Spikes", "tortoise_tunnel_wall_spikes", _tileData, StaticPrefabType.TORTOISE_WALL_SPIKES)
        {
            // Six points that keep x between 115 and 125 while y rises from 53 to 242.
            _collisionPointOffsets.Add(new Vector2(124f, 53f));
            _collisionPointOffsets.Add(new Vector2(125f, 95f));
            _collisionPointOffsets.Add(new Vector2(116f, 134f));
            _collisionPointOffsets.Add(new Vector2(118f, 186f));
            _collisionPointOffsets.Add(new Vector2(115f, 210f));
            _collisionPointOffsets.Add(new Vector2(121f, 242f));
        }

        /// <summary>
        /// 8 rows by 4 columns. The six middle rows are identical, and 995 closes the top row and
        /// the first column.
        /// </summary>
        private static int[,] _tileData = new int[,]
        {
            { 995, 995, 995, 995},
            { 995, 999, 999, 0 },
            { 995, 999, 999, 0 },
            { 995, 999, 999, 0 },
            { 995, 999, 999, 0 },
            { 995, 999, 999, 0 },
            { 995, 999, 999, 0 },
            { 995, 995, 995, 0}
        };
    }
}
