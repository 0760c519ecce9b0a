using System.Linq;
using Microsoft.Xna.Framework;
using SignsOfLife.Entities;
using SignsOfLife.Entities.HeldItems;
using SignsOfLife.Entities.HeldItems.Guns;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.Weapons.Melee;
using SignsOfLife.Entities.Mobs;
using SignsOfLife.IO;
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
                KeyBindingsHandler.PerformAction(BindableAction.RELOAD, ActionState.PRESSED, p, new GameTime(), SpaceGame._hud, null, 0, 0);
                _g.RunFramesUntil(() => pistol.AmmoInClip == pistol.ClipSize);
                Assert.Equal(pistol.ClipSize, pistol.AmmoInClip);
                p.LeftMouseDown = true;
                _g.RunFramesUntil(() => pistol.AmmoInClip < pistol.ClipSize);
                p.LeftMouseDown = false;
                Assert.Equal(pistol.ClipSize - 1, pistol.AmmoInClip);
            });
        }

        private static Hog SpawnHog()
        {
            CommandHandler.HandleCommand("/SPAWN hog");
            return SpaceGame._map._livingEntityDictionary.Values.OfType<Hog>().Last();
        }

        [Fact]
        public void SwordSwingHitsAHogAndEnds()
        {
            _g.InWorld(() =>
            {
                PlayerEntity p = SpaceGame._playerEntity;
                var sword = (MeleeWeapon)Hold(InventoryItemType.COPPER_SWORD);
                Hog hog = SpawnHog();
                hog.PooBrain = true;
                float health = hog.Health;
                p.LeftMouseDown = true;
                _g.RunFramesUntil(() => sword.Attacking);
                p.LeftMouseDown = false;
                _g.RunFramesUntil(() => !sword.Attacking);
                Assert.True(hog.Health < health);
                Assert.False(sword.Attacking);
            });
        }

        [Fact]
        public void HogAttacksThePlayer()
        {
            _g.InWorld(() =>
            {
                PlayerEntity p = SpaceGame._playerEntity;
                float health = p.Health;
                Hog hog = SpawnHog();
                int n = 0;
                _g.RunFramesUntil(() => { if (n++ % 3 == 0 && hog._animationPlayer.CurrentAnimation == "attack") System.Console.WriteLine($"DBG hog {hog.X},{hog.Y} p {p.X},{p.Y} chunk {hog.CurChunk != null} near {p.CurChunk?.NearbyMobs.Contains(hog)} anim {hog._animationPlayer.CurrentAnimation} tgt {hog.Target != null} ph {p.Health} col {hog.CollisionsEnabled} tusk {hog.GetGlobalBonePosition("hog_tusk")} at {p.IsAtPointSemiOptimized(hog.GetGlobalBonePosition("hog_tusk"))} org {p.GetRigOrigin()} panim {p._animationPlayer.CurrentAnimation} feet {p.GetGlobalBonePosition("man_foot_front")}"); return p.Health < health || n > 600; });
                Assert.True(p.Health < health);
            });
        }
    }
}
