/*
 * Defines the members every tile exposes: its ID, layout and collision flags, overlay and covering
 * settings, state such as health, flip and rotation, and two draw helpers. The slope and draw
 * methods take the concrete Map and tile coordinates, so implementations depend on that class
 * rather than on IMap.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Maps;
using SignsOfLife.Entities;
using SignsOfLife.Types;
using SignsOfLife.UI;
using SignsOfLife.Utils;
using SignsOfLife.XML;

namespace SignsOfLife.Tiles
{
    internal interface ITile
    {
        void HandleOverlay();
        int GetDensity();
        /// <summary>
        /// Direction is passed as a plain int, along with the entity and the tile coordinates being
        /// tested.
        /// </summary>
        bool DetermineIfIsSlope(Map map, DynamicEntity entity, int direction, int tileLocX, int tileLocY);

        /// <summary>
        /// The SpriteBatch and texture are passed by ref, which lets an implementation reassign the
        /// caller's variables.
        /// </summary>
        void DrawStretch(ref SpriteBatch spriteBatch, ref Texture2D texture, Map map, int tileLocX, int tileLocY,
            float drawX, float drawY);

        void DrawLadder(ref SpriteBatch spriteBatch, ref Texture2D texture, Map map, int tileLocX, int tileLocY,
            float drawX, float drawY);

        int TileID { get; }
        bool IsDummy { get; }
        Rectangle SpriteBounds { get; }
        bool HasFringe { get; }
        int FringePriority { get; }
        bool IsSlope { get; }
        CoveringType CoveringType { get; set; }
        OverlayType OverlayType { get; set; }
        TileData TileData { get; }
        bool IsBackground { get; }
        bool UpThrough { get; }
        bool WalkThrough { get; }
        bool IsLadder { get; }
        bool DrawBehindEntities { get; }
        bool CanPickUp { get; }
        /// <summary>
        /// A byte, which matches the health default of 4 in IMap's SetTileByID.
        /// </summary>
        byte Health { get; set; }
        bool Flipped { get; set; }
        byte RotByte { get; set; }
        bool FlipOverlayX { get; set; }
        bool FlipOverlayY { get; set; }
        TileFlag TileFlag { get; set; }
        bool CenterHorizontally { get; }
    }
}
