using System.Linq;
using SignsOfLife.Entities;
using SignsOfLife.Entities.HeldItems;
using SignsOfLife.Entities.HeldItems.Guns;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Mobs;
using SignsOfLife.XML;
using Xunit;

namespace SignsOfLife.Tests
{
    /// <summary>Jobs that rest on what the placeholder content holds: keyframe triggers, dictionaries, data entries.</summary>
    [Collection("Game")]
    public class ContentTests
    {
        private readonly GameFixture _g;
        public ContentTests(GameFixture g) { _g = g; }

        private HeldItem Hold(InventoryItemType type)
        {
            PlayerEntity p = SpaceGame._playerEntity;
            var item = (HeldItem)InventoryItemHandler.GetNewItemByItemType(type);
            p.GetInventory().AddItemAutoStackRandom(item);
            p.EquipHeldItem(item, false);
            _g.RunFramesUntil(() => p._heldItem == item);
            return item;
        }

        [Fact]
        public void PistolReloadsOnItsAnimationsEndAndFires()
        {
            _g.InWorld(() =>
            {
                PlayerEntity p = SpaceGame._playerEntity;
                CommandHandler.HandleCommand("/ITEM 23 60");
                var pistol = (Gun)Hold(InventoryItemType.PISTOL_9MM);
                p.HoldingReload = true;
                _g.RunFramesUntil(() => pistol.AmmoInClip == pistol.ClipSize);
                p.HoldingReload = false;
                Assert.Equal(pistol.ClipSize, pistol.AmmoInClip);
                p.LeftMouseDown = true;
                _g.RunFramesUntil(() => pistol.AmmoInClip < pistol.ClipSize);
                p.LeftMouseDown = false;
                Assert.Equal(pistol.ClipSize - 1, pistol.AmmoInClip);
            });
        }
    }
}
