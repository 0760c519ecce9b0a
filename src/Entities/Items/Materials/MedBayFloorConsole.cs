/*
 * Stackable computer item whose use opens a nearby closed Med Bay shutter. Use runs the base logic
 * first. Then, if the item sits in a chunk, it scans that chunk's nearby static prefabs for a
 * shutter within 500 units of its center and in the "closed" state.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities.Items.HeldItems;
using SignsOfLife.Network;
using SignsOfLife.Prefabs.StaticPrefabs;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.Items.Materials
{
    class MedBayFloorConsole : InventoryItem
    {              
        public MedBayFloorConsole() : base(0, 0, ContentHandler.GetItemTextureBounds("hephaestus_medBay_floorConsole"))
        {            
            Category = "Computers";
            Stackable = true;
            Name = "Med Bay Floor Console";
            Description = "A computer console used in the Med Bay.";
            NewInventoryItemType = InventoryItemType.MED_BAY_FLOOR_CONSOLE;
            // Shows the use cursor over the item in the world.
            WorldCursorOverrideType = CursorType.USE;
        }

        public override void Use(PlayerEntity playerEntity)
        {
            base.Use(playerEntity);

            // With no current chunk there is nothing to scan, so use has no further effect.
            if(CurChunk != null)
            {
                foreach(StaticPrefab sp in CurChunk.NearbyStaticPrefabs)
                {
                    if(sp.StaticPrefabType == StaticPrefabType.MEDBAY_SHUTTERS)
                    {
                        //If the medbay shutters are close enough, and closed
                        if(GeomUtils.isWithin(CurGlobalCenter, sp.GlobalCenter, 500) && sp.State == "closed")
                        {
                            // The shutter moves to "opening", so a later use finds it no longer
                            // "closed" and skips it.
                            sp.SetState("opening", true);

                            // The dialogue appears centred over the item, 16 units above its top,
                            // with 2000 as its duration argument.
                            Graphics.AddQuietDialogue("Rehabilitation program complete.", Pos + new Vector2(Width / 2, -16), 2000);
                            // Returning here stops after the first matching shutter, so a single
                            // use opens at most one.
                            return;
                        }
                    }
                }
            }
        }
    }
}
