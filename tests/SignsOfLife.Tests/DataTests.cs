/*
 * Checks data kept on disk in the user folder and the mods path. IOHandler.UpdateSettings writes
 * settings and IOHandler.Initialize reads them back, falling to defaults when settings.json cannot
 * be parsed. WriteMod builds mod folders of JSON item files and Lua scripts for
 * Config.LoadJSONMods to load. Each mod copies sheet.png and sheet.xml from the vanilla Base
 * folder, so the sprite paths in its items name files that exist.
 */
using System.IO;
using System.Linq;
using SignsOfLife.Entities.Items;
using SignsOfLife.IO;
using SignsOfLife.Utils;
using SignsOfLife.XML;
using Xunit;

namespace SignsOfLife.Tests
{
    /// <summary>Settings persistence, mod folders (JSON items, Lua scripts).</summary>
    [Collection("Game")]
    public class DataTests
    {
        private readonly GameFixture _g;
        public DataTests(GameFixture g) { _g = g; }

        [Fact]
        public void SettingsAreWrittenAndReadBackAndBrokenFilesFallBackToDefaults()
        {
            _g.Run(() =>
            {
                Settings.MusicVolume = 3;
                Settings.LastReadUpdatesVersionString = "9.9";
                IOHandler.UpdateSettings();
                // The in-memory values are changed after saving, so reading back must bring in the
                // saved ones rather than keep these.
                Settings.MusicVolume = 10;
                Settings.LastReadUpdatesVersionString = "";
                IOHandler.Initialize();
                Assert.Equal(3, Settings.MusicVolume);
                Assert.Equal("9.9", Settings.LastReadUpdatesVersionString);
                File.WriteAllText(Path.Combine(_g.UserData, "settings.json"), "{ broken");
                IOHandler.Initialize();
                // After the broken file, music volume must be 7 — neither the 10 left in memory
                // nor the 3 saved earlier.
                Assert.Equal(7, Settings.MusicVolume);
            });
        }

        /// <summary>
        /// With withInfo false, modinfo.json is left out, the case the loader must skip. Copy
        /// overwrites, so the same mod folder can be written again.
        /// </summary>
        private string WriteMod(string name, bool withInfo, params (string file, string text)[] files)
        {
            string dir = Path.Combine(IOHandler.FullModsPath, name);
            Directory.CreateDirectory(dir);
            if (withInfo)
                File.WriteAllText(Path.Combine(dir, "modinfo.json"), "{\"UniqueModName\":\"" + name + "\",\"DisplayName\":\"T\",\"Description\":\"\"}");
            foreach (string art in new[] { "sheet.png", "sheet.xml" })
                File.Copy(Path.Combine(IOHandler.LoadedVanillaPath, "Base", art), Path.Combine(dir, art), true);
            foreach (var f in files)
                File.WriteAllText(Path.Combine(dir, f.file), f.text);
            return dir;
        }

        /// <summary>
        /// A JSON fragment spliced into every item, pointing at the art WriteMod copies.
        /// </summary>
        private const string Art = "\"InventorySpriteSheetPath\":\"sheet.png\",\"InventorySpriteSheetMapPath\":\"sheet.xml\",\"InventorySpriteName\":\"item\"";

        [Fact]
        public void ModFolderItemLoadsAndReloadReplacesItButAFolderWithoutModInfoIsIgnored()
        {
            _g.Run(() =>
            {
                WriteMod("testmod", true, ("ITEM_widget.json", "{\"InventoryItem\":{\"UniqueIdentifier\":\"widget\",\"Name\":\"Widget\",\"Stackable\":true," + Art + "}}"));
                WriteMod("nomodinfo", false, ("ITEM_gadget.json", "{\"InventoryItem\":{\"UniqueIdentifier\":\"gadget\",\"Name\":\"Gadget\"," + Art + "}}"));
                Config.LoadJSONMods();
                InventoryItem widget = InventoryItemHandler.GetNewInventoryItemByUniqueIDString("testmod.widget");
                Assert.Equal("Widget", widget.Name);
                Assert.True(widget.Stackable);
                // No loaded item may be named Gadget, because its folder lacks modinfo.json.
                Assert.DoesNotContain(Config._dataInventoryItemByID.Values, i => i.Name == "Gadget");
                // The file is rewritten under the same ID, so a reload must replace the item
                // rather than keep the first.
                WriteMod("testmod", true, ("ITEM_widget.json", "{\"InventoryItem\":{\"UniqueIdentifier\":\"widget\",\"Name\":\"Widget Mk2\"," + Art + "}}"));
                Config.LoadJSONMods();
                Assert.Equal("Widget Mk2", InventoryItemHandler.GetNewInventoryItemByUniqueIDString("testmod.widget").Name);
            });
        }

        [Fact]
        public void ModHeldItemRunsItsLuaHooksAndBrokenScriptsGiveNoTable()
        {
            _g.InWorld(() =>
            {
                // wand.lua's primaryAttackStart hook bumps a global counter, probe.lua returns
                // that global in a table, and broken.lua does not parse.
                string dir = WriteMod("luamod", true,
                    ("ITEM_wand.json", "{\"HeldItem\":{\"UniqueIdentifier\":\"wand\",\"Name\":\"Wand\",\"LuaScriptPath\":\"wand.lua\"," + Art + "}}"),
                    ("wand.lua", "local t = {}\nfunction t.primaryAttackStart(self) wandUses = (wandUses or 0) + 1 end\nreturn t\n"),
                    ("probe.lua", "return { uses = wandUses }\n"),
                    ("broken.lua", "return {"));
                Config.LoadJSONMods();
                var wand = (Entities.Items.HeldItems.LoadedHeldItem)InventoryItemHandler.GetNewInventoryItemByUniqueIDString("luamod.wand");
                wand.PrimaryAttackStart(SpaceGame._playerEntity);
                wand.PrimaryAttackStart(SpaceGame._playerEntity);
                // Two starts must read back as 2 from a separate script, so the hook's global must
                // be visible to probe.lua. Convert.ToInt64 accepts whichever numeric type the
                // table value comes back as.
                Assert.Equal(2L, System.Convert.ToInt64(LuaHandler.GetLuaTable(Path.Combine(dir, "probe.lua"))["uses"]));
                // A script that fails to parse yields null rather than a table.
                Assert.Null(LuaHandler.GetLuaTable(Path.Combine(dir, "broken.lua")));
            });
        }
    }
}
