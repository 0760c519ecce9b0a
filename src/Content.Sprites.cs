/*
 * Gives the game's content folder fixed asset names and adds a content manager whose Load can be
 * called from several threads. The nested static classes hold compile-time string constants, each
 * a path relative to the content root that can be passed straight to ContentManager.Load.
 * ThreadSafeContentManager first looks for the asset in the shared cache, then falls back to a
 * disk load inside one lock that every instance of the class shares. A failed load is logged and
 * handed back as default(T) instead of an exception. TileChangeEventArgs is a small immutable
 * payload whose fields are all fixed by its constructors.
 */
namespace SignsOfLife
{
    using Microsoft.Xna.Framework.Content;

    internal partial class Content
    {
        public static partial class SpriteSheets
        {
            /// <summary>
            /// Assets here come in pairs that share a stem: one name ends in Compiled and the other
            /// ends in Dict or Map. The xenoidLocationMarker pair is the exception, since its
            /// second name is CompiledMap. When adding an entry, keep both halves of a pair, since
            /// they sit side by side under the same folder.
            /// </summary>
            public static class Gumps
            {
                /// <summary>
                /// Each value uses a verbatim string, so the backslash is a literal path separator
                /// and not an escape. There is no file extension because content names are resolved
                /// by the content pipeline.
                /// </summary>
                public const string gump_craftingCompiled = @"SpriteSheets\Gumps\gump_craftingCompiled";
                public const string gump_craftingDict = @"SpriteSheets\Gumps\gump_craftingDict";
                public const string gump_generic_power_socketCompiled = @"SpriteSheets\Gumps\gump_generic_power_socketCompiled";
                public const string gump_generic_power_socketDict = @"SpriteSheets\Gumps\gump_generic_power_socketDict";
                public const string gump_refinement_bakeCompiled = @"SpriteSheets\Gumps\gump_refinement_bakeCompiled";
                public const string gump_refinement_bakeDict = @"SpriteSheets\Gumps\gump_refinement_bakeDict";
                public const string gump_refinement_smeltCompiled = @"SpriteSheets\Gumps\gump_refinement_smeltCompiled";
                public const string gump_refinement_smeltMap = @"SpriteSheets\Gumps\gump_refinement_smeltMap";
                public const string xenite_artifactCompiled = @"SpriteSheets\Gumps\xenite_artifactCompiled";
                public const string xenite_artifactMap = @"SpriteSheets\Gumps\xenite_artifactMap";
                public const string xenoidLocationMarkerCompiled = @"SpriteSheets\Gumps\xenoidLocationMarkerCompiled";
                public const string xenoidLocationMarkerCompiledMap = @"SpriteSheets\Gumps\xenoidLocationMarkerCompiledMap";
                public const string xenoidRefineryCompiled = @"SpriteSheets\Gumps\xenoidRefineryCompiled";
                public const string xenoidRefineryMap = @"SpriteSheets\Gumps\xenoidRefineryMap";
            }
        }

        /// <summary>
        /// Holds paths under the Sprites folder. Its nested classes mirror subfolders, so
        /// Sprites.Background.background resolves to Sprites\Background\background.
        /// </summary>
        public static class Sprites
        {
            public const string blackSquare = @"Sprites\blackSquare";
            public const string check = @"Sprites\check";
            public const string checkHolo = @"Sprites\checkHolo";
            public const string chestHover = @"Sprites\chestHover";
            public const string circle = @"Sprites\circle";
            public const string credits = @"Sprites\credits";
            public const string energyShotgunBeam = @"Sprites\energyShotgunBeam";
            public const string eyeGlow = @"Sprites\eyeGlow";
            public const string fade = @"Sprites\fade";
            public const string fadecircle = @"Sprites\fadecircle";
            public const string logoStamp = @"Sprites\logoStamp";
            public const string logotest = @"Sprites\logotest";
            public const string newTargetSprite = @"Sprites\newTargetSprite";
            public const string podHoloBeam = @"Sprites\podHoloBeam";
            /// <summary>
            /// The member name starts lower-case, but the asset path keeps the folder's own casing,
            /// SOL_Logo. Rename the constant freely, but not the string.
            /// </summary>
            public const string sOL_Logo = @"Sprites\SOL_Logo";
            public const string star = @"Sprites\star";
            public const string titlecrawl = @"Sprites\titlecrawl";
            public const string visibileCollisionThing = @"Sprites\visibileCollisionThing";
            public const string whiteCircleFade = @"Sprites\whiteCircleFade";
            public const string whiteSquare = @"Sprites\whiteSquare";
            public const string whiteTriangle = @"Sprites\whiteTriangle";
            public const string whiteTriangleFade = @"Sprites\whiteTriangleFade";
            public const string woodland_foliage_mask = @"Sprites\woodland_foliage_mask";
            public const string xHolo = @"Sprites\xHolo";

            /// <summary>
            /// Each constant's path repeats the class name as its folder, so moving an asset to
            /// another folder means editing both the class and the string.
            /// </summary>
            public static class BGTest
            {
                public const string asteroid_0 = @"Sprites\BGTest\asteroid_0";
                public const string hill = @"Sprites\BGTest\hill";
                public const string hill_1 = @"Sprites\BGTest\hill_1";
                public const string mountain = @"Sprites\BGTest\mountain";
            }

            public static class Background
            {
                public const string background = @"Sprites\Background\background";
                public const string boundingbox = @"Sprites\Background\boundingbox";
                public const string day_stars_new_cropped = @"Sprites\Background\day_stars_new_cropped";
                /// <summary>
                /// Like sOL_Logo, the constant is lower camel case while the path keeps the capital
                /// G, GenericGrass0.
                /// </summary>
                public const string genericGrass0 = @"Sprites\Background\GenericGrass0";
                public const string genericHill0 = @"Sprites\Background\GenericHill0";
                public const string stars_new_cropped = @"Sprites\Background\stars_new_cropped";
            }

            /// <summary>
            /// Some member names here, such as gump_crafting and gump_equipment, also appear in
            /// Sprites.Gumps with a different folder. The enclosing class therefore decides which
            /// texture is loaded.
            /// </summary>
            public static class ContainerGumps
            {
                public const string gump_backpack = @"Sprites\ContainerGumps\gump_backpack";
                public const string gump_backpack_sidepouch = @"Sprites\ContainerGumps\gump_backpack_sidepouch";
                public const string gump_cargohold = @"Sprites\ContainerGumps\gump_cargohold";
                public const string gump_chessboard = @"Sprites\ContainerGumps\gump_chessboard";
                public const string gump_clam = @"Sprites\ContainerGumps\gump_clam";
                public const string gump_crafting = @"Sprites\ContainerGumps\gump_crafting";
                /// <summary>
                /// Both gump_crafting and gump_crafting_old are kept, so each name maps to its own
                /// asset file and neither stands in for the other.
                /// </summary>
                public const string gump_crafting_old = @"Sprites\ContainerGumps\gump_crafting_old";
                public const string gump_crate_wood_large = @"Sprites\ContainerGumps\gump_crate_wood_large";
                public const string gump_crate_wood_small = @"Sprites\ContainerGumps\gump_crate_wood_small";
                public const string gump_datapad = @"Sprites\ContainerGumps\gump_datapad";
                public const string gump_dogpack = @"Sprites\ContainerGumps\gump_dogpack";
                public const string gump_duglette_pouch = @"Sprites\ContainerGumps\gump_duglette_pouch";
                public const string gump_equipment = @"Sprites\ContainerGumps\gump_equipment";
                public const string gump_excavator_pouch = @"Sprites\ContainerGumps\gump_excavator_pouch";
                public const string gump_forager_pouch = @"Sprites\ContainerGumps\gump_forager_pouch";
                public const string gump_geode = @"Sprites\ContainerGumps\gump_geode";
                public const string gump_gold_footlocker = @"Sprites\ContainerGumps\gump_gold_footlocker";
                public const string gump_hunter_pouch = @"Sprites\ContainerGumps\gump_hunter_pouch";
                public const string gump_lazy_hue_shifted_space_footlocker = @"Sprites\ContainerGumps\gump_lazy_hue_shifted_space_footlocker";
                public const string gump_leather_bag = @"Sprites\ContainerGumps\gump_leather_bag";
                public const string gump_leather_pouch = @"Sprites\ContainerGumps\gump_leather_pouch";
                public const string gump_metal_footlocker = @"Sprites\ContainerGumps\gump_metal_footlocker";
                public const string gump_paper_bag = @"Sprites\ContainerGumps\gump_paper_bag";
                public const string gump_pumpkin_bucket = @"Sprites\ContainerGumps\gump_pumpkin_bucket";
                public const string gump_refinement_smelt = @"Sprites\ContainerGumps\gump_refinement_smelt";
                public const string gump_satchel = @"Sprites\ContainerGumps\gump_satchel";
                public const string gump_small_tech_footlocker = @"Sprites\ContainerGumps\gump_small_tech_footlocker";
                public const string gump_space_lockbox = @"Sprites\ContainerGumps\gump_space_lockbox";
                public const string gump_tech_chest_blue = @"Sprites\ContainerGumps\gump_tech_chest_blue";
                public const string gump_tech_crate_large = @"Sprites\ContainerGumps\gump_tech_crate_large";
                public const string gump_tech_crate_small = @"Sprites\ContainerGumps\gump_tech_crate_small";
                public const string gump_tech_drawer = @"Sprites\ContainerGumps\gump_tech_drawer";
                public const string gump_tech_pouch = @"Sprites\ContainerGumps\gump_tech_pouch";
                public const string gump_toilet_tech = @"Sprites\ContainerGumps\gump_toilet_tech";
                public const string gump_woodbarrel = @"Sprites\ContainerGumps\gump_woodbarrel";
                public const string gump_wooden_footlocker = @"Sprites\ContainerGumps\gump_wooden_footlocker";
                public const string gump_worktable = @"Sprites\ContainerGumps\gump_worktable";
                public const string gump_xenocloth_bag = @"Sprites\ContainerGumps\gump_xenocloth_bag";
                public const string gump_xenocloth_pouch = @"Sprites\ContainerGumps\gump_xenocloth_pouch";
                public const string gump_xenostone_barrel = @"Sprites\ContainerGumps\gump_xenostone_barrel";
                public const string gump_xenostone_footlocker = @"Sprites\ContainerGumps\gump_xenostone_footlocker";
                public const string gump_xenostone_generic = @"Sprites\ContainerGumps\gump_xenostone_generic";
                public const string gump_xenostone_small_container = @"Sprites\ContainerGumps\gump_xenostone_small_container";
                public const string gump_xenostone_wall_compartment = @"Sprites\ContainerGumps\gump_xenostone_wall_compartment";
                /// <summary>
                /// This name lacks the gump_ prefix that gump_small_tech_footlocker has, so the two
                /// constants point at two separate assets in the same folder.
                /// </summary>
                public const string small_tech_footlocker = @"Sprites\ContainerGumps\small_tech_footlocker";
                public const string xenite_artifact_gump = @"Sprites\ContainerGumps\xenite_artifact_gump";
                public const string xenite_artifact_gumpWIP = @"Sprites\ContainerGumps\xenite_artifact_gumpWIP";
            }

            /// <summary>
            /// Contains only wall display frames, one per constant, with the whole path spelled out
            /// each time instead of built from a shared prefix.
            /// </summary>
            public static class Displays
            {
                public const string wall_display_frame_barracks = @"Sprites\Displays\wall_display_frame_barracks";
                public const string wall_display_frame_comm = @"Sprites\Displays\wall_display_frame_comm";
                public const string wall_display_frame_engineering = @"Sprites\Displays\wall_display_frame_engineering";
                public const string wall_display_frame_maintenance = @"Sprites\Displays\wall_display_frame_maintenance";
                public const string wall_display_frame_medbay = @"Sprites\Displays\wall_display_frame_medbay";
                public const string wall_display_frame_mess = @"Sprites\Displays\wall_display_frame_mess";
                public const string wall_display_frame_suggestions = @"Sprites\Displays\wall_display_frame_suggestions";
                public const string wall_display_frame_supplies = @"Sprites\Displays\wall_display_frame_supplies";
            }

            /// <summary>
            /// Shares several member names with ContainerGumps, for example
            /// gump_backpack_sidepouch. Code that only imports one class sees one path, so a using
            /// static change can silently swap textures.
            /// </summary>
            public static class Gumps
            {
                public const string crafting_menu_bigbuttons = @"Sprites\Gumps\crafting_menu_bigbuttons";
                public const string gump_backpack_sidepouch = @"Sprites\Gumps\gump_backpack_sidepouch";
                public const string gump_build = @"Sprites\Gumps\gump_build";
                public const string gump_build_new = @"Sprites\Gumps\gump_build_new";
                public const string gump_crafting = @"Sprites\Gumps\gump_crafting";
                public const string gump_crafting_new = @"Sprites\Gumps\gump_crafting_new";
                public const string gump_crafting_old = @"Sprites\Gumps\gump_crafting_old";
                public const string gump_datapad = @"Sprites\Gumps\gump_datapad";
                public const string gump_equipment = @"Sprites\Gumps\gump_equipment";
                public const string gump_equipment_old = @"Sprites\Gumps\gump_equipment_old";
                public const string gump_generic_power_socket = @"Sprites\Gumps\gump_generic_power_socket";
                public const string gump_meg_tool = @"Sprites\Gumps\gump_meg_tool";
                public const string gump_refinement_bake = @"Sprites\Gumps\gump_refinement_bake";
                public const string gump_refinement_smelt = @"Sprites\Gumps\gump_refinement_smelt";
                public const string gump_rune = @"Sprites\Gumps\gump_rune";
                public const string gump_runeWIP_overlay = @"Sprites\Gumps\gump_runeWIP_overlay";
                public const string gump_steel_miniturret_buttontest = @"Sprites\Gumps\gump_steel_miniturret_buttontest";
                public const string gump_steel_miniturret_buttontest_withoutbattery = @"Sprites\Gumps\gump_steel_miniturret_buttontest_withoutbattery";
                public const string largemap_placeholder = @"Sprites\Gumps\largemap_placeholder";
                public const string minimap_overlay = @"Sprites\Gumps\minimap_overlay";
                public const string minimap_underlay = @"Sprites\Gumps\minimap_underlay";
                /// <summary>
                /// The same asset name also exists under ContainerGumps; the two strings differ
                /// only in their folder.
                /// </summary>
                public const string xenite_artifact_gumpWIP = @"Sprites\Gumps\xenite_artifact_gumpWIP";
                public const string xenite_refinery_gumpWIP = @"Sprites\Gumps\xenite_refinery_gumpWIP";
            }

            /// <summary>
            /// This class holds a single constant. New screen effects would go here with the
            /// Sprites\ScreenEffects\ prefix.
            /// </summary>
            public static class ScreenEffects
            {
                public const string phys_damage = @"Sprites\ScreenEffects\phys_damage";
            }
        }
    }

    /// <summary>
    /// A ContentManager whose Load may be called from several threads. Loading from disk is
    /// serialised through one shared lock.
    /// </summary>
    internal class ThreadSafeContentManager : ContentManager
    {
        /// <summary>
        /// Leaves the root directory to the base class, so callers set RootDirectory before the
        /// first Load if asset names are relative.
        /// </summary>
        public ThreadSafeContentManager(System.IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        /// <summary>
        /// Passes the root directly to the base constructor, so asset names given to Load are
        /// resolved against it from the first call.
        /// </summary>
        public ThreadSafeContentManager(System.IServiceProvider serviceProvider, string rootDirectory) : base(serviceProvider, rootDirectory)
        {
        }

        /// <summary>
        /// The lock is static, so all ThreadSafeContentManager instances wait on it together. Two
        /// managers with different roots still load one asset at a time.
        /// </summary>
        private static object loadLock = new object();

        /// <summary>
        /// Works in two phases. First it checks the cache under the lock and returns early on a
        /// hit. Otherwise it takes the lock again and calls the base loader. The lock is released
        /// between the phases, so two threads can both miss the cache for one name and then queue
        /// for the second phase.
        /// </summary>
        public override T Load<T>(string assetName)
        {
            lock (loadLock)
            {
                // The value is declared inside the lock block, so the cached object is only
                // visible to this first phase.
                object result;

                // Cache lookup happens under the shared lock, so it never reads the cache while
                // another thread's load is adding to it.
                if (this.LoadedAssets.TryGetValue(assetName, out result))
                {
                    // A cached entry of another type gives default(T) rather than a reload or an
                    // exception. For example, a name first loaded as a texture and then asked for
                    // as a font returns null. A null entry also fails the is test and gives
                    // default(T).
                    if (result is T)
                        return (T)result;
                    else
                        return default(T);
                }
            }

            // Make sure only one thread can read the file at the same time.
            var taken = false;
            // Waits until any other thread has released the lock.
            System.Threading.Monitor.Enter(loadLock, ref taken);

            // Declared before the try so the value is still in scope for the return after the
            // finally block.
            T asset;
            try
            {
                // Runs with the lock held, so only one thread at a time is inside the base loader.
                asset = base.Load<T>(assetName);
            }
            catch (System.Exception)
            {
                // Every exception from the base loader is caught, including a missing file, so
                // callers never see it. The log line includes the requested asset name.
                Logger.WriteLine("Failed to load PartileFX: " + assetName);
                // For reference types this is null, so callers that do not check the result will
                // fail later, at first use, rather than here.
                asset = default(T);
            }
            finally
            {
                // Exit must only be called when Enter reported the lock as taken; exiting a
                // monitor this thread does not own throws SynchronizationLockException.
                if (taken)
                    System.Threading.Monitor.Exit(loadLock);
                else
                    // Not reached in practice: Enter waits for the lock instead of
                    // timing out, so taken is always true by the time the try block runs.
                    base.Load<T>(assetName);
            }

            // The value from the try block, or default(T) after a failure. The lock is always
            // taken, so the finally block makes no second load.
            return asset;
        }
    }

    /// <summary>
    /// Carries one tile change. Its fields are readonly, so handlers receive values that cannot
    /// change after the event is raised.
    /// </summary>
    public class TileChangeEventArgs : System.EventArgs
    {
        /// <summary>
        /// Together with Y, set once in the constructor and never reassigned, so the position
        /// cannot be moved by a handler.
        /// </summary>
        public readonly int X;

        public readonly int Y;

        public readonly int TileValue;

        /// <summary>
        /// A float, unlike the int fields, so it can hold fractional amounts. The three-argument
        /// constructor leaves it at zero.
        /// </summary>
        public readonly float FluidContent;

        /// <summary>
        /// Copies all four arguments as given, with no range or bounds checks, so negative or
        /// out-of-range values pass through unchanged.
        /// </summary>
        public TileChangeEventArgs(int x, int y, int tileValue, float fluidContent)
        {
            this.X = x;
            this.Y = y;
            this.TileValue = tileValue;
            this.FluidContent = fluidContent;
        }

        /// <summary>
        /// Used when no fluid amount is supplied. FluidContent is then 0, the same value as passing
        /// 0 to the four-argument constructor.
        /// </summary>
        public TileChangeEventArgs(int x, int y, int tileValue)
        {
            this.X = x;
            this.Y = y;
            this.TileValue = tileValue;
            // Written out explicitly, although a float field would already default to 0, which
            // keeps both constructors assigning every field.
            this.FluidContent = 0;
        }
    }
}
