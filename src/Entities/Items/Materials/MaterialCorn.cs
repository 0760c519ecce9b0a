/*
 * Models a corn cob that the player shucks by using it. Using the cob spawns plant fibers and
 * shucked corn into the cob's container, then marks the cob dead. The constructor also registers
 * stone-blade grinder override drops, six corn seeds and three plant fibers, with the seed type
 * looked up by its "sol.corn_seed" string ID rather than by an enum member.
 */
using SignsOfLife.UI.Containers;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.Items.Materials
{
    class MaterialCorn : Material
    {

        public MaterialCorn() : base("vegetable_corn")
        {
            this.Stackable = true;
            this.Name = "Corn";
            this.Description = "A corn cob surrounded by plant fibers. You can shuck the corn by using it.";
            this.NewInventoryItemType = InventoryItemType.CORN;
            this.FuelValue = 3;

            //OVERRIDE GRINDER ITEMS
            this.AddGrinderOverrideItemDrop(InventoryItemHandler.GetNewInventoryItemTypeByUUID("sol.corn_seed"), 6, InventoryItemType.GRINDER_BLADE_STONE);
            this.AddGrinderOverrideItemDrop(InventoryItemType.PLANT_FIBER, 3, InventoryItemType.GRINDER_BLADE_STONE);
        }

        /// <summary>
        /// When the cob has no container, only base.Use runs and the cob is not marked dead, so
        /// nothing is spawned or consumed here.
        /// </summary>
        public override void Use(PlayerEntity playerEntity)
        {
            base.Use(playerEntity);

            Container containerEntity = this.getContainer();
            if(containerEntity != null)
            {
                //Spawn the plant fibers around the cob
                int ammountPlantFibers = Amount * 3;

                InventoryItem plantFibers = new MaterialPlantFiber();
                plantFibers.Amount = ammountPlantFibers;
                // The fibers are placed around the cob's centre, with each axis shifted by its own
                // MathUtils.random.Next(-30, 30) offset.
                plantFibers.LocalX = LocalX + Width / 2 + MathUtils.random.Next(-30, 30);
                plantFibers.LocalY = LocalY + Height / 2 + MathUtils.random.Next(-30, 30);
                containerEntity.AddItemAutoStack(plantFibers);

                //Spawn the shucked corn where the cob is
                
                InventoryItem fruit = InventoryItemHandler.GetNewInventoryItemByUniqueIDString("sol.shucked_corn");
                // Shucked corn matches the cob count one for one and takes the cob's own top-left
                // position with no jitter. Amount and position are read before IsDead is set.
                fruit.Amount = Amount;
                fruit.LocalX = LocalX;
                fruit.LocalY = LocalY;
                containerEntity.AddItemAutoStack(fruit);

                //Self delete last
                this.IsDead = true;
            }
        }
    }
}
