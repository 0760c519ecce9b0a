/*
 * Checks the player's cybernetics. A worn foot augmentation must cut fall damage, a cybernetics
 * station's surgery must move a queued legs implant into place, and an installed implant must stay
 * in the cybernetics window through a save and load. Fall damage is measured by teleporting the
 * player 60 tiles up and reading the health lost on landing. Each test takes off or clears what it
 * equipped, and closes the window, so that later tests in the shared collection start bare.
 */
using SignsOfLife.Entities;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.Armor;
using SignsOfLife.Entities.Player;
using SignsOfLife.IO;
using SignsOfLife.Maps;
using SignsOfLife.Prefabs.StaticPrefabs;
using SignsOfLife.UI.Containers;
using SignsOfLife.UI.Gumps;
using SignsOfLife.Utils;
using SignsOfLife.XML;
using Xunit;

namespace SignsOfLife.Tests
{
    /// <summary>The cushioned-feet augmentation worn, and an implant put in by the cybernetics station's surgery.</summary>
    [Collection("Game")]
    public class ImplantTests
    {
        private readonly GameFixture _g;
        public ImplantTests(GameFixture g) { _g = g; }

        private static PlayerEntity P => SpaceGame._playerEntity;

        /// <summary>
        /// Refills health, teleports 60 tiles up and returns the health lost on landing. The first
        /// ten frames are never taken as landed, so a player still counted on the ground right
        /// after the teleport does not end the wait early.
        /// </summary>
        private float FallDamage()
        {
            P.Health = P.MaxHealth;
            int n = 0;
            CommandHandler.HandleCommand("/tp up 60");
            _g.RunFramesUntil(() => ++n > 10 && P.IsOnGround());
            return P.MaxHealth - P.Health;
        }

        [Fact]
        public void WornCushionedFeetHalveFallDamage()
        {
            _g.InWorld(() =>
            {
                float bare = FallDamage();
                var feet = (ArmorItem)InventoryItemHandler.GetNewItemByItemType(InventoryItemType.AUG_IMPACT_COMPESATION_FOOT);
                P.GetInventory().AddItemRandom(feet);
                // As dropping it on the equipment window does.
                feet.Use(P, SpaceGame._hud, P.Map);
                Assert.Same(feet, P.Equipment.Boots);
                float cushioned = FallDamage();
                SpaceGame._hud.getEquipWindow().RemoveItem(feet, false);
                P.Equipment.UnequipSlot(EquipSlot.BOOT);
                // The bare fall must do more than 10 damage so the ratio means something.
                // Cushioned damage must fall within 40% to 60% of it; for example, 30 bare allows
                // 12 to 18.
                Assert.True(bare > 10);
                Assert.InRange(cushioned, bare * 0.4f, bare * 0.6f);
            });
        }

        [Fact]
        public void TheStationsSurgeryInstallsTheQueuedImplant()
        {
            _g.InWorld(() =>
            {
                CyberneticsWindow window = SpaceGame._hud._cyberneticsWindow;
                // The station is placed 2 tiles right of and 2 tiles above the player's tile. Two
                // frames then let the map take it in before the player reaches it.
                IntPoint tile = Map.GetTileLocAtPoint(P.CurGlobalCenter.X, P.CurGlobalCenter.Y);
                var station = new SP_CyberneticsStation();
                SpaceGame._map.AddStaticPrefab(station, new IntPoint(tile.X + 2, tile.Y - 2));
                int n = 0;
                _g.RunFramesUntil(() => ++n > 2);
                station.Reached(P);
                // A legs implant drawn from the inventory sheet, as an implant item's data gives it.
                var implant = new CyberneticImplant { EquipSlot = EquipSlot.CYBERNETIC_LEGS, Texture = ContentHandler.GetTexture("SpriteSheets/InventorySpriteSheet") };
                P.GetInventory().AddItemRandom(implant);
                // Used from the open backpack, which moves it into the cybernetics window.
                P.IsMenuOpen = true;
                implant.Use(P, SpaceGame._hud, P.Map);
                Assert.Same(implant, P.Equipment.NextLegsImplant);
                // The window's Install button.
                window.MousePressed(100, 370);
                window.MouseUp(100, 370);
                // The surgery runs over frames on the station, and its return to the "idle" state
                // marks the end. The queued implant must then be the installed one, and the queue
                // must be empty.
                _g.RunFramesUntil(() => station.State == "idle");
                Assert.Same(implant, P.Equipment.LegsImplant);
                Assert.Null(P.Equipment.NextLegsImplant);
                CommandHandler.HandleCommand("/CLEARCYBERNETICS");
                window.CleanUp();
                window.Hidden = true;
            });
        }

        [Fact]
        public void AnImplantInstalledWhenSavedIsInTheCyberneticsWindowAfterLoad()
        {
            _g.InWorld(() =>
            {
                // A legs implant item as a mod's data adds it, so the save can name it.
                var data = new CyberneticImplant { EquipSlot = EquipSlot.CYBERNETIC_LEGS, Texture = ContentHandler.GetTexture("SpriteSheets/InventorySpriteSheet") };
                // Item type 987654321 is registered in the item data table so that saving and
                // loading can rebuild the implant by type. It is removed at the end.
                data.NewInventoryItemType = (InventoryItemType)987654321;
                Config._dataInventoryItemByID[987654321] = data;
                var implant = (CyberneticImplant)InventoryItemHandler.GetNewItemByItemType(data.NewInventoryItemType);
                P.GetInventory().AddItemRandom(implant);
                implant.Use(P, SpaceGame._hud, P.Map);
                SpaceGame._hud._cyberneticsWindow.InstallImplant(P, implant);
                Assert.True(SaveHandler.TryForceSave());
                _g.LoadFromMenu("testworld");
                CyberneticsWindow window = SpaceGame._hud._cyberneticsWindow;
                InventoryItem installed = P.Equipment.LegsImplant;
                Container holder = installed?.getContainer();
                CommandHandler.HandleCommand("/CLEARCYBERNETICS");
                window.CleanUp();
                window.Hidden = true;
                // The second save writes the world after the implant was cleared, so later loads
                // of testworld do not meet an implant whose type is no longer registered.
                Assert.True(SaveHandler.TryForceSave());
                Config._dataInventoryItemByID.Remove(987654321);
                Assert.Equal(data.NewInventoryItemType, installed?.NewInventoryItemType);
                // After the load, the installed implant must have kept its type and must be held
                // by the new HUD's cybernetics window.
                Assert.Same(window, holder);
            });
        }
    }
}
