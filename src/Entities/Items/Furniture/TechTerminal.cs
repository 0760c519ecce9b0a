/*
 * Defines a terminal that, when used, asks the nearest material dispenser in its chunk for one
 * apple. Use finds that dispenser through the current chunk and skips it when it is busy. On
 * success it shows a quiet dialogue centred above the terminal.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Prefabs.StaticPrefabs;

namespace SignsOfLife.Entities.Items.Furniture
{
    class TechTerminal : FurnitureItem
    {
        public TechTerminal() : base("tech_terminal")
        {
            Name = "Tech Terminal";
            Description = "An.";
            NewInventoryItemType = InventoryItemType.TECH_TERMINAL;
            WorldCursorOverrideType = CursorType.USE;
        }

        public override void Use(PlayerEntity playerEntity)
        {
            base.Use(playerEntity);
            
            if (CurChunk != null)
            {
                var c = CurChunk.GetNearestPrefab(CurGlobalCenter, StaticPrefabType.MATERIAL_DISPENSER);
                SP_MaterialDispenser dispenser = c as SP_MaterialDispenser;
                // A null here covers both cases: no prefab was found, or the nearest one is not an
                // SP_MaterialDispenser.
                if (dispenser != null)
                {
                    // While the dispenser is busy, a repeated use does nothing beyond the base Use
                    // and shows no dialogue.
                    if (!dispenser.IsDispensing())
                    {
                        dispenser.DispenseItems(new List<InventoryItemType>(){ InventoryItemType.FRUIT_APPLE},
                            new List<int>(){ 1});
                        Graphics.AddQuietDialogue("Dispensing Healthy Snack", Pos + new Vector2(Width / 2,-16),
                            3000);
                    }
                }
            }
        }
    }
}
