/*
 * Maps C# identifiers to relative asset paths for particle effects, all under
 * CompiledContent\bin\ParticleEffects\particles, as compile-time string constants. The nested
 * static classes Content, CompiledContent, Bin, ParticleEffects and Particles follow the folder
 * segments of those paths, so a caller writes
 * Content.CompiledContent.Bin.ParticleEffects.Particles.smoke instead of typing the path. Every
 * class is partial, so other declarations can add members to the same nesting. Nothing here holds
 * state, runs code or needs calls in any order; each member is a fixed string. The last path
 * segment has no file extension.
 */
namespace SignsOfLife
{
    internal partial class Content
    {
        public static partial class CompiledContent
        {
            public static partial class Bin
            {
                public static partial class ParticleEffects
                {
                    public static partial class Particles
                    {
                        /// <summary>
                        /// Identifiers cannot start with a digit, so the leading underscore is
                        /// added to the name; the path segment itself is "32circle". All values are
                        /// verbatim (@) strings, so each backslash is a literal path separator, not
                        /// an escape. Because they are const, the compiler copies the string into
                        /// every place that uses it. A changed path takes effect only once those
                        /// places are rebuilt.
                        /// </summary>
                        public const string _32circle = @"CompiledContent\bin\ParticleEffects\particles\32circle";
                        /// <summary>
                        /// Same leading-underscore rule as the line above; the path segment is
                        /// "32circle_aura". It is a different asset from circle_aura,
                        /// small_circle_aura and pixelated_circle_aura further down.
                        /// </summary>
                        public const string _32circle_aura = @"CompiledContent\bin\ParticleEffects\particles\32circle_aura";
                        /// <summary>
                        /// Most constants in this class follow the pattern shown here: the
                        /// identifier matches the last path segment exactly. The entries commented
                        /// below are the exceptions, where the name differs from the segment by
                        /// case, spacing, punctuation or a prefix.
                        /// </summary>
                        public const string ant_body = @"CompiledContent\bin\ParticleEffects\particles\ant_body";
                        public const string ant_goo = @"CompiledContent\bin\ParticleEffects\particles\ant_goo";
                        public const string ant_goo_drip = @"CompiledContent\bin\ParticleEffects\particles\ant_goo_drip";
                        public const string ant_head = @"CompiledContent\bin\ParticleEffects\particles\ant_head";
                        public const string ant_hive_chunk = @"CompiledContent\bin\ParticleEffects\particles\ant_hive_chunk";
                        public const string ant_humus_chunk = @"CompiledContent\bin\ParticleEffects\particles\ant_humus_chunk";
                        public const string ant_mound_chunk = @"CompiledContent\bin\ParticleEffects\particles\ant_mound_chunk";
                        public const string ant_nutrient = @"CompiledContent\bin\ParticleEffects\particles\ant_nutrient";
                        public const string asteroid_chip = @"CompiledContent\bin\ParticleEffects\particles\asteroid_chip";
                        public const string asteroid_chunk = @"CompiledContent\bin\ParticleEffects\particles\asteroid_chunk";
                        /// <summary>
                        /// The asteroid wall chunks are numbered from 0 to 2. The numbers are part
                        /// of each name. No array or list here groups them, so code that chooses
                        /// among the variants has to name each constant or build the name itself.
                        /// </summary>
                        public const string asteroid_wall_chunk_0 = @"CompiledContent\bin\ParticleEffects\particles\asteroid_wall_chunk_0";
                        public const string asteroid_wall_chunk_1 = @"CompiledContent\bin\ParticleEffects\particles\asteroid_wall_chunk_1";
                        public const string asteroid_wall_chunk_2 = @"CompiledContent\bin\ParticleEffects\particles\asteroid_wall_chunk_2";
                        /// <summary>
                        /// The identifier drops a space that the path keeps: the segment is "ball
                        /// test". Building the path from the identifier would give the wrong
                        /// string, so use the constant.
                        /// </summary>
                        public const string balltest = @"CompiledContent\bin\ParticleEffects\particles\ball test";
                        public const string bana_leaf = @"CompiledContent\bin\ParticleEffects\particles\bana_leaf";
                        public const string basalt_chunk = @"CompiledContent\bin\ParticleEffects\particles\basalt_chunk";
                        /// <summary>
                        /// The bb_wood variants are numbered from 1 to 4, not from 0. This differs
                        /// from series such as asteroid_wall_chunk_0 to 2, so an index-based lookup
                        /// needs to know where each series starts.
                        /// </summary>
                        public const string bb_wood_1 = @"CompiledContent\bin\ParticleEffects\particles\bb_wood_1";
                        public const string bb_wood_2 = @"CompiledContent\bin\ParticleEffects\particles\bb_wood_2";
                        public const string bb_wood_3 = @"CompiledContent\bin\ParticleEffects\particles\bb_wood_3";
                        public const string bb_wood_4 = @"CompiledContent\bin\ParticleEffects\particles\bb_wood_4";
                        /// <summary>
                        /// The identifier is lowercase, but the path segment starts with a capital:
                        /// "Beam". Any case-sensitive comparison against this path has to use the
                        /// constant's value, not the identifier text.
                        /// </summary>
                        public const string beam = @"CompiledContent\bin\ParticleEffects\particles\Beam";
                        /// <summary>
                        /// The path segment is "BeamBlurred" with a capital B. The identifier
                        /// lowers only the first letter.
                        /// </summary>
                        public const string beamBlurred = @"CompiledContent\bin\ParticleEffects\particles\BeamBlurred";
                        public const string beam_flash_large = @"CompiledContent\bin\ParticleEffects\particles\beam_flash_large";
                        public const string bigsmoke = @"CompiledContent\bin\ParticleEffects\particles\bigsmoke";
                        public const string bigsmoke2 = @"CompiledContent\bin\ParticleEffects\particles\bigsmoke2";
                        public const string biofuel_gib = @"CompiledContent\bin\ParticleEffects\particles\biofuel_gib";
                        /// <summary>
                        /// An unnumbered blood asset sits next to blood_1, blood_2 and blood_3.
                        /// These are four separate paths, so a numbered lookup covers only the last
                        /// three.
                        /// </summary>
                        public const string blood = @"CompiledContent\bin\ParticleEffects\particles\blood";
                        public const string blood_1 = @"CompiledContent\bin\ParticleEffects\particles\blood_1";
                        public const string blood_2 = @"CompiledContent\bin\ParticleEffects\particles\blood_2";
                        public const string blood_3 = @"CompiledContent\bin\ParticleEffects\particles\blood_3";
                        public const string bloo_leaf = @"CompiledContent\bin\ParticleEffects\particles\bloo_leaf";
                        public const string brick_chunk = @"CompiledContent\bin\ParticleEffects\particles\brick_chunk";
                        /// <summary>
                        /// The bronze chunks are numbered from 0 to 2, the same as the asteroid
                        /// wall chunks. They are separate constants with no grouping.
                        /// </summary>
                        public const string bronze_chunk_0 = @"CompiledContent\bin\ParticleEffects\particles\bronze_chunk_0";
                        public const string bronze_chunk_1 = @"CompiledContent\bin\ParticleEffects\particles\bronze_chunk_1";
                        public const string bronze_chunk_2 = @"CompiledContent\bin\ParticleEffects\particles\bronze_chunk_2";
                        public const string bubble = @"CompiledContent\bin\ParticleEffects\particles\bubble";
                        public const string build_line = @"CompiledContent\bin\ParticleEffects\particles\build_line";
                        public const string build_line_2 = @"CompiledContent\bin\ParticleEffects\particles\build_line_2";
                        public const string bush_leaf = @"CompiledContent\bin\ParticleEffects\particles\bush_leaf";
                        public const string chaos_pillar0 = @"CompiledContent\bin\ParticleEffects\particles\chaos_pillar0";
                        /// <summary>
                        /// Here the "DEV" part is kept in capitals in both the identifier and the
                        /// path, unlike dEV_buff_mechington_engine and dEV_gravlift below, where
                        /// only the identifier changes its case.
                        /// </summary>
                        public const string chaotic_dynamo_DEV = @"CompiledContent\bin\ParticleEffects\particles\chaotic_dynamo_DEV";
                        /// <summary>
                        /// "char" is a C# keyword, so the @ prefix lets it be used as an
                        /// identifier. Code refers to it as Particles.@char, and the path segment
                        /// is plain "char".
                        /// </summary>
                        public const string @char = @"CompiledContent\bin\ParticleEffects\particles\char";
                        public const string charge_particle = @"CompiledContent\bin\ParticleEffects\particles\charge_particle";
                        public const string charge_particle_long = @"CompiledContent\bin\ParticleEffects\particles\charge_particle_long";
                        public const string charge_particle_small = @"CompiledContent\bin\ParticleEffects\particles\charge_particle_small";
                        public const string circle_aura = @"CompiledContent\bin\ParticleEffects\particles\circle_aura";
                        public const string clay_chunk = @"CompiledContent\bin\ParticleEffects\particles\clay_chunk";
                        /// <summary>
                        /// The path segment is "Cloud001" with a capital C, while the identifier
                        /// starts lowercase. The same holds for cloud003 on the next line.
                        /// </summary>
                        public const string cloud001 = @"CompiledContent\bin\ParticleEffects\particles\Cloud001";
                        public const string cloud003 = @"CompiledContent\bin\ParticleEffects\particles\Cloud003";
                        /// <summary>
                        /// Unlike the capitalised entries around it, this identifier and its path
                        /// segment match exactly, including the capital O: "cOrb".
                        /// </summary>
                        public const string cOrb = @"CompiledContent\bin\ParticleEffects\particles\cOrb";
                        public const string crack_point = @"CompiledContent\bin\ParticleEffects\particles\crack_point";
                        /// <summary>
                        /// The crawler_medusa blood and guts assets are each numbered 0 and 1.
                        /// Blood and guts are separate series, so there are four constants in all.
                        /// </summary>
                        public const string crawler_medusa_blood0 = @"CompiledContent\bin\ParticleEffects\particles\crawler_medusa_blood0";
                        public const string crawler_medusa_blood1 = @"CompiledContent\bin\ParticleEffects\particles\crawler_medusa_blood1";
                        public const string crawler_medusa_guts0 = @"CompiledContent\bin\ParticleEffects\particles\crawler_medusa_guts0";
                        public const string crawler_medusa_guts1 = @"CompiledContent\bin\ParticleEffects\particles\crawler_medusa_guts1";
                        public const string crawler_plate_chip0 = @"CompiledContent\bin\ParticleEffects\particles\crawler_plate_chip0";
                        public const string crawler_plate_chip1 = @"CompiledContent\bin\ParticleEffects\particles\crawler_plate_chip1";
                        public const string crawler_spikeHazard_chip = @"CompiledContent\bin\ParticleEffects\particles\crawler_spikeHazard_chip";
                        public const string crawler_spike_chip = @"CompiledContent\bin\ParticleEffects\particles\crawler_spike_chip";
                        /// <summary>
                        /// The identifier starts with lowercase "dEV", but the path segment starts
                        /// with "DEV" in capitals. Use the constant, not a string built from the
                        /// name.
                        /// </summary>
                        public const string dEV_buff_mechington_engine = @"CompiledContent\bin\ParticleEffects\particles\DEV_buff_mechington_engine";
                        /// <summary>
                        /// Same case difference as the line above: the path segment is
                        /// "DEV_gravlift".
                        /// </summary>
                        public const string dEV_gravlift = @"CompiledContent\bin\ParticleEffects\particles\DEV_gravlift";
                        public const string dirt = @"CompiledContent\bin\ParticleEffects\particles\dirt";
                        public const string drip = @"CompiledContent\bin\ParticleEffects\particles\drip";
                        public const string duglette_clay_chunk = @"CompiledContent\bin\ParticleEffects\particles\duglette_clay_chunk";
                        /// <summary>
                        /// The electricity arc variants run from 0 to 3. The elec_purple variants
                        /// below run from 0 to 2, and they are a separate series with different
                        /// paths.
                        /// </summary>
                        public const string electricity_arc0 = @"CompiledContent\bin\ParticleEffects\particles\electricity_arc0";
                        public const string electricity_arc1 = @"CompiledContent\bin\ParticleEffects\particles\electricity_arc1";
                        public const string electricity_arc2 = @"CompiledContent\bin\ParticleEffects\particles\electricity_arc2";
                        public const string electricity_arc3 = @"CompiledContent\bin\ParticleEffects\particles\electricity_arc3";
                        public const string elec_purple0 = @"CompiledContent\bin\ParticleEffects\particles\elec_purple0";
                        public const string elec_purple1 = @"CompiledContent\bin\ParticleEffects\particles\elec_purple1";
                        public const string elec_purple2 = @"CompiledContent\bin\ParticleEffects\particles\elec_purple2";
                        public const string energy_flare = @"CompiledContent\bin\ParticleEffects\particles\energy_flare";
                        public const string energy_spike = @"CompiledContent\bin\ParticleEffects\particles\energy_spike";
                        public const string entropic = @"CompiledContent\bin\ParticleEffects\particles\entropic";
                        public const string entropic2 = @"CompiledContent\bin\ParticleEffects\particles\entropic2";
                        /// <summary>
                        /// Only entry_heat_1 exists in this class; there is no entry_heat_0 or
                        /// entry_heat_2. A numbered lookup built around this name would find just
                        /// this one.
                        /// </summary>
                        public const string entry_heat_1 = @"CompiledContent\bin\ParticleEffects\particles\entry_heat_1";
                        public const string explosion_smoke_dirty = @"CompiledContent\bin\ParticleEffects\particles\explosion_smoke_dirty";
                        public const string fabulous = @"CompiledContent\bin\ParticleEffects\particles\fabulous";
                        public const string feather = @"CompiledContent\bin\ParticleEffects\particles\feather";
                        public const string feather_black = @"CompiledContent\bin\ParticleEffects\particles\feather_black";
                        public const string fire = @"CompiledContent\bin\ParticleEffects\particles\fire";
                        public const string fireball = @"CompiledContent\bin\ParticleEffects\particles\fireball";
                        /// <summary>
                        /// The four firework colours and firework_flash are five separate constants
                        /// with no common grouping. Adding a colour means adding a constant here
                        /// and updating any code that lists them.
                        /// </summary>
                        public const string firework_blue = @"CompiledContent\bin\ParticleEffects\particles\firework_blue";
                        public const string firework_flash = @"CompiledContent\bin\ParticleEffects\particles\firework_flash";
                        public const string firework_green = @"CompiledContent\bin\ParticleEffects\particles\firework_green";
                        public const string firework_red = @"CompiledContent\bin\ParticleEffects\particles\firework_red";
                        public const string firework_yellow = @"CompiledContent\bin\ParticleEffects\particles\firework_yellow";
                        public const string fire_streak = @"CompiledContent\bin\ParticleEffects\particles\fire_streak";
                        public const string flame = @"CompiledContent\bin\ParticleEffects\particles\flame";
                        /// <summary>
                        /// flamethrower_jet_small and flamethrower_jet_small_2 have different
                        /// paths. The "_2" variant has no "_1" partner; the unsuffixed name plays
                        /// that part.
                        /// </summary>
                        public const string flamethrower_jet = @"CompiledContent\bin\ParticleEffects\particles\flamethrower_jet";
                        public const string flamethrower_jet_small = @"CompiledContent\bin\ParticleEffects\particles\flamethrower_jet_small";
                        public const string flamethrower_jet_small_2 = @"CompiledContent\bin\ParticleEffects\particles\flamethrower_jet_small_2";
                        /// <summary>
                        /// flame_test has no number, and flame_test2 to flame_test7 follow it. So
                        /// the series starts at an unnumbered base and then jumps to 2.
                        /// </summary>
                        public const string flame_test = @"CompiledContent\bin\ParticleEffects\particles\flame_test";
                        public const string flame_test2 = @"CompiledContent\bin\ParticleEffects\particles\flame_test2";
                        public const string flame_test3 = @"CompiledContent\bin\ParticleEffects\particles\flame_test3";
                        public const string flame_test4 = @"CompiledContent\bin\ParticleEffects\particles\flame_test4";
                        public const string flame_test5 = @"CompiledContent\bin\ParticleEffects\particles\flame_test5";
                        public const string flame_test6 = @"CompiledContent\bin\ParticleEffects\particles\flame_test6";
                        public const string flame_test7 = @"CompiledContent\bin\ParticleEffects\particles\flame_test7";
                        public const string flare_star = @"CompiledContent\bin\ParticleEffects\particles\flare_star";
                        public const string flash = @"CompiledContent\bin\ParticleEffects\particles\flash";
                        public const string flash_arc = @"CompiledContent\bin\ParticleEffects\particles\flash_arc";
                        public const string flash_arc_long = @"CompiledContent\bin\ParticleEffects\particles\flash_arc_long";
                        public const string flash_arc_long_small = @"CompiledContent\bin\ParticleEffects\particles\flash_arc_long_small";
                        public const string flora_chunk_green = @"CompiledContent\bin\ParticleEffects\particles\flora_chunk_green";
                        public const string flora_chunk_red = @"CompiledContent\bin\ParticleEffects\particles\flora_chunk_red";
                        public const string fluid_loogey = @"CompiledContent\bin\ParticleEffects\particles\fluid_loogey";
                        public const string fluid_sphere = @"CompiledContent\bin\ParticleEffects\particles\fluid_sphere";
                        public const string fluid_spray_1 = @"CompiledContent\bin\ParticleEffects\particles\fluid_spray_1";
                        public const string fluid_spray_2 = @"CompiledContent\bin\ParticleEffects\particles\fluid_spray_2";
                        public const string fluid_streak = @"CompiledContent\bin\ParticleEffects\particles\fluid_streak";
                        /// <summary>
                        /// The flyer_javelin gibs are numbered from 0 to 2. The impaler gibs
                        /// further down use the same 0 to 2 range but add an underscore before the
                        /// digit.
                        /// </summary>
                        public const string flyer_javelin_gib0 = @"CompiledContent\bin\ParticleEffects\particles\flyer_javelin_gib0";
                        public const string flyer_javelin_gib1 = @"CompiledContent\bin\ParticleEffects\particles\flyer_javelin_gib1";
                        public const string flyer_javelin_gib2 = @"CompiledContent\bin\ParticleEffects\particles\flyer_javelin_gib2";
                        public const string frost = @"CompiledContent\bin\ParticleEffects\particles\frost";
                        public const string frost2 = @"CompiledContent\bin\ParticleEffects\particles\frost2";
                        public const string gas_yellow = @"CompiledContent\bin\ParticleEffects\particles\gas_yellow";
                        public const string gate_center = @"CompiledContent\bin\ParticleEffects\particles\gate_center";
                        public const string gate_centerFlip = @"CompiledContent\bin\ParticleEffects\particles\gate_centerFlip";
                        public const string gate_core = @"CompiledContent\bin\ParticleEffects\particles\gate_core";
                        public const string gate_edge = @"CompiledContent\bin\ParticleEffects\particles\gate_edge";
                        /// <summary>
                        /// The glass variants are numbered from 1 to 4, while the grass variants
                        /// below run from 0 to 5. The two series use different starting indexes.
                        /// </summary>
                        public const string glass_1 = @"CompiledContent\bin\ParticleEffects\particles\glass_1";
                        public const string glass_2 = @"CompiledContent\bin\ParticleEffects\particles\glass_2";
                        public const string glass_3 = @"CompiledContent\bin\ParticleEffects\particles\glass_3";
                        public const string glass_4 = @"CompiledContent\bin\ParticleEffects\particles\glass_4";
                        public const string goo = @"CompiledContent\bin\ParticleEffects\particles\goo";
                        public const string granite = @"CompiledContent\bin\ParticleEffects\particles\granite";
                        /// <summary>
                        /// The grass series has six variants, grass_0 to grass_5. All of them are
                        /// listed one by one, with no array.
                        /// </summary>
                        public const string grass_0 = @"CompiledContent\bin\ParticleEffects\particles\grass_0";
                        public const string grass_1 = @"CompiledContent\bin\ParticleEffects\particles\grass_1";
                        public const string grass_2 = @"CompiledContent\bin\ParticleEffects\particles\grass_2";
                        public const string grass_3 = @"CompiledContent\bin\ParticleEffects\particles\grass_3";
                        public const string grass_4 = @"CompiledContent\bin\ParticleEffects\particles\grass_4";
                        public const string grass_5 = @"CompiledContent\bin\ParticleEffects\particles\grass_5";
                        /// <summary>
                        /// The identifier and the path keep the capital L of "gravLift".
                        /// dEV_gravlift above spells it in lowercase, and it is a different asset.
                        /// </summary>
                        public const string gravLift_aura = @"CompiledContent\bin\ParticleEffects\particles\gravLift_aura";
                        public const string gravLift_aura_long = @"CompiledContent\bin\ParticleEffects\particles\gravLift_aura_long";
                        public const string grub_nectar = @"CompiledContent\bin\ParticleEffects\particles\grub_nectar";
                        public const string health_cross = @"CompiledContent\bin\ParticleEffects\particles\health_cross";
                        public const string heat = @"CompiledContent\bin\ParticleEffects\particles\heat";
                        public const string heattest = @"CompiledContent\bin\ParticleEffects\particles\heattest";
                        public const string hot_smoke = @"CompiledContent\bin\ParticleEffects\particles\hot_smoke";
                        /// <summary>
                        /// Only ice_chunk_1 is defined; there is no ice_chunk_0.
                        /// </summary>
                        public const string ice_chunk_1 = @"CompiledContent\bin\ParticleEffects\particles\ice_chunk_1";
                        /// <summary>
                        /// ice_spire, ice_spire0 and ice_spire1 are three distinct paths. The
                        /// unnumbered one is not an alias for index 0.
                        /// </summary>
                        public const string ice_spire = @"CompiledContent\bin\ParticleEffects\particles\ice_spire";
                        public const string ice_spire0 = @"CompiledContent\bin\ParticleEffects\particles\ice_spire0";
                        public const string ice_spire1 = @"CompiledContent\bin\ParticleEffects\particles\ice_spire1";
                        public const string icy = @"CompiledContent\bin\ParticleEffects\particles\icy";
                        public const string icy2 = @"CompiledContent\bin\ParticleEffects\particles\icy2";
                        public const string ignite = @"CompiledContent\bin\ParticleEffects\particles\ignite";
                        /// <summary>
                        /// The impact variants are numbered from 0 to 2, with an underscore before
                        /// the digit.
                        /// </summary>
                        public const string impact_0 = @"CompiledContent\bin\ParticleEffects\particles\impact_0";
                        public const string impact_1 = @"CompiledContent\bin\ParticleEffects\particles\impact_1";
                        public const string impact_2 = @"CompiledContent\bin\ParticleEffects\particles\impact_2";
                        /// <summary>
                        /// The impaler gibs run from 0 to 2, with an underscore before the digit.
                        /// Compare flyer_javelin_gib0, which has no underscore.
                        /// </summary>
                        public const string impaler_gib_0 = @"CompiledContent\bin\ParticleEffects\particles\impaler_gib_0";
                        public const string impaler_gib_1 = @"CompiledContent\bin\ParticleEffects\particles\impaler_gib_1";
                        public const string impaler_gib_2 = @"CompiledContent\bin\ParticleEffects\particles\impaler_gib_2";
                        public const string jetpack_ignition = @"CompiledContent\bin\ParticleEffects\particles\jetpack_ignition";
                        public const string jiggly_leaf = @"CompiledContent\bin\ParticleEffects\particles\jiggly_leaf";
                        public const string laser_particle = @"CompiledContent\bin\ParticleEffects\particles\laser_particle";
                        public const string leaf1 = @"CompiledContent\bin\ParticleEffects\particles\leaf1";
                        public const string leaf2 = @"CompiledContent\bin\ParticleEffects\particles\leaf2";
                        public const string leaf_glowfruit = @"CompiledContent\bin\ParticleEffects\particles\leaf_glowfruit";
                        /// <summary>
                        /// Only lens_flare0 exists in this class.
                        /// </summary>
                        public const string lens_flare0 = @"CompiledContent\bin\ParticleEffects\particles\lens_flare0";
                        public const string limestone_chunk = @"CompiledContent\bin\ParticleEffects\particles\limestone_chunk";
                        public const string marble_chunk = @"CompiledContent\bin\ParticleEffects\particles\marble_chunk";
                        public const string mechington_egg_gib0 = @"CompiledContent\bin\ParticleEffects\particles\mechington_egg_gib0";
                        public const string mechington_egg_gib1 = @"CompiledContent\bin\ParticleEffects\particles\mechington_egg_gib1";
                        public const string meg_digger_emission = @"CompiledContent\bin\ParticleEffects\particles\meg_digger_emission";
                        public const string meg_grabber_ring = @"CompiledContent\bin\ParticleEffects\particles\meg_grabber_ring";
                        public const string mist = @"CompiledContent\bin\ParticleEffects\particles\mist";
                        public const string mushroom_green = @"CompiledContent\bin\ParticleEffects\particles\mushroom_green";
                        /// <summary>
                        /// The identifier drops a space: the path segment is "muzzle flash". The
                        /// variants that follow are numbered from 2 to 4, so this unspaced-name
                        /// entry acts as the first of the set.
                        /// </summary>
                        public const string muzzleflash = @"CompiledContent\bin\ParticleEffects\particles\muzzle flash";
                        /// <summary>
                        /// Unlike the base entry above, these variant names and their path segments
                        /// match exactly, with no spaces. The series starts at 2.
                        /// </summary>
                        public const string muzzleflash_variation_2 = @"CompiledContent\bin\ParticleEffects\particles\muzzleflash_variation_2";
                        public const string muzzleflash_variation_3 = @"CompiledContent\bin\ParticleEffects\particles\muzzleflash_variation_3";
                        public const string muzzleflash_variation_4 = @"CompiledContent\bin\ParticleEffects\particles\muzzleflash_variation_4";
                        /// <summary>
                        /// muzzle_flash_small and the two muzzle_flash_test entries use an
                        /// underscore between the words. The muzzleflash entries above do not, so
                        /// the two families cannot share a name-building rule.
                        /// </summary>
                        public const string muzzle_flash_small = @"CompiledContent\bin\ParticleEffects\particles\muzzle_flash_small";
                        public const string muzzle_flash_test = @"CompiledContent\bin\ParticleEffects\particles\muzzle_flash_test";
                        public const string muzzle_flash_test2 = @"CompiledContent\bin\ParticleEffects\particles\muzzle_flash_test2";
                        public const string offset_sphere = @"CompiledContent\bin\ParticleEffects\particles\offset_sphere";
                        /// <summary>
                        /// The identifier drops a hyphen that the path keeps: the segment is
                        /// "on-hitMeleeCircle". A hyphen is not allowed in a C# identifier.
                        /// </summary>
                        public const string onhitMeleeCircle = @"CompiledContent\bin\ParticleEffects\particles\on-hitMeleeCircle";
                        /// <summary>
                        /// Same hyphen difference as the line above: the path segment is
                        /// "on-hitMeleeSlash".
                        /// </summary>
                        public const string onhitMeleeSlash = @"CompiledContent\bin\ParticleEffects\particles\on-hitMeleeSlash";
                        public const string overexposure = @"CompiledContent\bin\ParticleEffects\particles\overexposure";
                        /// <summary>
                        /// The path segment is "Particle003" with a capital P, while the identifier
                        /// is lowercase.
                        /// </summary>
                        public const string particle003 = @"CompiledContent\bin\ParticleEffects\particles\Particle003";
                        public const string pebbly_leaf = @"CompiledContent\bin\ParticleEffects\particles\pebbly_leaf";
                        public const string pillar_explosion = @"CompiledContent\bin\ParticleEffects\particles\pillar_explosion";
                        public const string pixelated_circle_aura = @"CompiledContent\bin\ParticleEffects\particles\pixelated_circle_aura";
                        public const string plant_fiber_gib = @"CompiledContent\bin\ParticleEffects\particles\plant_fiber_gib";
                        /// <summary>
                        /// plasma_test has no number, plasma_test2 and plasma_test3 follow it, and
                        /// plasma_testfix is a fourth, separate path.
                        /// </summary>
                        public const string plasma_test = @"CompiledContent\bin\ParticleEffects\particles\plasma_test";
                        public const string plasma_test2 = @"CompiledContent\bin\ParticleEffects\particles\plasma_test2";
                        public const string plasma_test3 = @"CompiledContent\bin\ParticleEffects\particles\plasma_test3";
                        public const string plasma_testfix = @"CompiledContent\bin\ParticleEffects\particles\plasma_testfix";
                        /// <summary>
                        /// The plastic chunks come in black and white, each numbered 0 and 1, which
                        /// makes four constants.
                        /// </summary>
                        public const string plastic_chunk_black0 = @"CompiledContent\bin\ParticleEffects\particles\plastic_chunk_black0";
                        public const string plastic_chunk_black1 = @"CompiledContent\bin\ParticleEffects\particles\plastic_chunk_black1";
                        public const string plastic_chunk_white0 = @"CompiledContent\bin\ParticleEffects\particles\plastic_chunk_white0";
                        public const string plastic_chunk_white1 = @"CompiledContent\bin\ParticleEffects\particles\plastic_chunk_white1";
                        /// <summary>
                        /// The pod_entry variants are numbered 1 and 2.
                        /// </summary>
                        public const string pod_entry_1 = @"CompiledContent\bin\ParticleEffects\particles\pod_entry_1";
                        public const string pod_entry_2 = @"CompiledContent\bin\ParticleEffects\particles\pod_entry_2";
                        public const string potion_spike = @"CompiledContent\bin\ParticleEffects\particles\potion_spike";
                        public const string puff = @"CompiledContent\bin\ParticleEffects\particles\puff";
                        /// <summary>
                        /// The pumpkin guts are numbered from 0 to 4, so five variants in all.
                        /// </summary>
                        public const string pumpkin_guts0 = @"CompiledContent\bin\ParticleEffects\particles\pumpkin_guts0";
                        public const string pumpkin_guts1 = @"CompiledContent\bin\ParticleEffects\particles\pumpkin_guts1";
                        public const string pumpkin_guts2 = @"CompiledContent\bin\ParticleEffects\particles\pumpkin_guts2";
                        public const string pumpkin_guts3 = @"CompiledContent\bin\ParticleEffects\particles\pumpkin_guts3";
                        public const string pumpkin_guts4 = @"CompiledContent\bin\ParticleEffects\particles\pumpkin_guts4";
                        public const string pumpkin_snake_spore = @"CompiledContent\bin\ParticleEffects\particles\pumpkin_snake_spore";
                        public const string pumpkin_stem_chunk = @"CompiledContent\bin\ParticleEffects\particles\pumpkin_stem_chunk";
                        /// <summary>
                        /// pupa_spit has no number, and pupa_spit_2 to pupa_spit_6 follow it. There
                        /// is no "_1", so the unnumbered entry takes the first slot.
                        /// </summary>
                        public const string pupa_spit = @"CompiledContent\bin\ParticleEffects\particles\pupa_spit";
                        public const string pupa_spit_2 = @"CompiledContent\bin\ParticleEffects\particles\pupa_spit_2";
                        public const string pupa_spit_3 = @"CompiledContent\bin\ParticleEffects\particles\pupa_spit_3";
                        public const string pupa_spit_4 = @"CompiledContent\bin\ParticleEffects\particles\pupa_spit_4";
                        public const string pupa_spit_5 = @"CompiledContent\bin\ParticleEffects\particles\pupa_spit_5";
                        public const string pupa_spit_6 = @"CompiledContent\bin\ParticleEffects\particles\pupa_spit_6";
                        public const string radon_flare = @"CompiledContent\bin\ParticleEffects\particles\radon_flare";
                        public const string respawner_arm = @"CompiledContent\bin\ParticleEffects\particles\respawner_arm";
                        public const string respawner_scan = @"CompiledContent\bin\ParticleEffects\particles\respawner_scan";
                        public const string ring_gradient = @"CompiledContent\bin\ParticleEffects\particles\ring_gradient";
                        public const string ring_large = @"CompiledContent\bin\ParticleEffects\particles\ring_large";
                        public const string rounded_star = @"CompiledContent\bin\ParticleEffects\particles\rounded_star";
                        public const string rounded_star2 = @"CompiledContent\bin\ParticleEffects\particles\rounded_star2";
                        public const string sg_particle = @"CompiledContent\bin\ParticleEffects\particles\sg_particle";
                        public const string shield_block_fx = @"CompiledContent\bin\ParticleEffects\particles\shield_block_fx";
                        public const string shine_test = @"CompiledContent\bin\ParticleEffects\particles\shine_test";
                        /// <summary>
                        /// shockwave and shockwave2 are separate paths. The variants from
                        /// shockwave_angled to shockwave_xenite that follow use word suffixes
                        /// instead of numbers.
                        /// </summary>
                        public const string shockwave = @"CompiledContent\bin\ParticleEffects\particles\shockwave";
                        public const string shockwave2 = @"CompiledContent\bin\ParticleEffects\particles\shockwave2";
                        public const string shockwave_angled = @"CompiledContent\bin\ParticleEffects\particles\shockwave_angled";
                        public const string shockwave_inverse = @"CompiledContent\bin\ParticleEffects\particles\shockwave_inverse";
                        public const string shockwave_semi = @"CompiledContent\bin\ParticleEffects\particles\shockwave_semi";
                        public const string shockwave_xenite = @"CompiledContent\bin\ParticleEffects\particles\shockwave_xenite";
                        public const string slate_chunk = @"CompiledContent\bin\ParticleEffects\particles\slate_chunk";
                        public const string small_circle_aura = @"CompiledContent\bin\ParticleEffects\particles\small_circle_aura";
                        /// <summary>
                        /// smoke has no number, smoke2 to smoke4 follow it, and smoke_new and
                        /// smoke_test are further separate paths.
                        /// </summary>
                        public const string smoke = @"CompiledContent\bin\ParticleEffects\particles\smoke";
                        public const string smoke2 = @"CompiledContent\bin\ParticleEffects\particles\smoke2";
                        public const string smoke3 = @"CompiledContent\bin\ParticleEffects\particles\smoke3";
                        public const string smoke4 = @"CompiledContent\bin\ParticleEffects\particles\smoke4";
                        public const string smoke_new = @"CompiledContent\bin\ParticleEffects\particles\smoke_new";
                        public const string smoke_test = @"CompiledContent\bin\ParticleEffects\particles\smoke_test";
                        public const string snowy = @"CompiledContent\bin\ParticleEffects\particles\snowy";
                        /// <summary>
                        /// The path segment is "SoftSmokey" with a capital S, while the identifier
                        /// starts lowercase.
                        /// </summary>
                        public const string softSmokey = @"CompiledContent\bin\ParticleEffects\particles\SoftSmokey";
                        public const string sparkle = @"CompiledContent\bin\ParticleEffects\particles\sparkle";
                        public const string spark_circle = @"CompiledContent\bin\ParticleEffects\particles\spark_circle";
                        public const string spark_streak = @"CompiledContent\bin\ParticleEffects\particles\spark_streak";
                        public const string spark_streak_circle = @"CompiledContent\bin\ParticleEffects\particles\spark_streak_circle";
                        public const string spellFX_fire = @"CompiledContent\bin\ParticleEffects\particles\spellFX_fire";
                        public const string spell_spacetime_generic = @"CompiledContent\bin\ParticleEffects\particles\spell_spacetime_generic";
                        /// <summary>
                        /// The path segment is "Spikey001" with a capital S, while the identifier
                        /// starts lowercase.
                        /// </summary>
                        public const string spikey001 = @"CompiledContent\bin\ParticleEffects\particles\Spikey001";
                        public const string spine_goo = @"CompiledContent\bin\ParticleEffects\particles\spine_goo";
                        /// <summary>
                        /// The spit variants are numbered from 0 to 5. They are separate from the
                        /// pupa_spit series above, which has different paths.
                        /// </summary>
                        public const string spit_0 = @"CompiledContent\bin\ParticleEffects\particles\spit_0";
                        public const string spit_1 = @"CompiledContent\bin\ParticleEffects\particles\spit_1";
                        public const string spit_2 = @"CompiledContent\bin\ParticleEffects\particles\spit_2";
                        public const string spit_3 = @"CompiledContent\bin\ParticleEffects\particles\spit_3";
                        public const string spit_4 = @"CompiledContent\bin\ParticleEffects\particles\spit_4";
                        public const string spit_5 = @"CompiledContent\bin\ParticleEffects\particles\spit_5";
                        /// <summary>
                        /// The spore_goo variants are numbered from 0 to 2.
                        /// </summary>
                        public const string spore_goo_0 = @"CompiledContent\bin\ParticleEffects\particles\spore_goo_0";
                        public const string spore_goo_1 = @"CompiledContent\bin\ParticleEffects\particles\spore_goo_1";
                        public const string spore_goo_2 = @"CompiledContent\bin\ParticleEffects\particles\spore_goo_2";
                        public const string star_aura = @"CompiledContent\bin\ParticleEffects\particles\star_aura";
                        public const string stone = @"CompiledContent\bin\ParticleEffects\particles\stone";
                        public const string streak = @"CompiledContent\bin\ParticleEffects\particles\streak";
                        public const string streak2 = @"CompiledContent\bin\ParticleEffects\particles\streak2";
                        public const string sulfur_chunk = @"CompiledContent\bin\ParticleEffects\particles\sulfur_chunk";
                        public const string test = @"CompiledContent\bin\ParticleEffects\particles\test";
                        public const string testgoo = @"CompiledContent\bin\ParticleEffects\particles\testgoo";
                        public const string test_gas = @"CompiledContent\bin\ParticleEffects\particles\test_gas";
                        public const string thick_streak = @"CompiledContent\bin\ParticleEffects\particles\thick_streak";
                        /// <summary>
                        /// The tortoise_headShell gibs are numbered 0 and 1. The capital S in
                        /// "headShell" appears in both the identifier and the path.
                        /// </summary>
                        public const string tortoise_headShell_gib0 = @"CompiledContent\bin\ParticleEffects\particles\tortoise_headShell_gib0";
                        public const string tortoise_headShell_gib1 = @"CompiledContent\bin\ParticleEffects\particles\tortoise_headShell_gib1";
                        /// <summary>
                        /// The treebark variants are numbered from 0 to 4, with no underscore
                        /// before the digit.
                        /// </summary>
                        public const string treebark0 = @"CompiledContent\bin\ParticleEffects\particles\treebark0";
                        public const string treebark1 = @"CompiledContent\bin\ParticleEffects\particles\treebark1";
                        public const string treebark2 = @"CompiledContent\bin\ParticleEffects\particles\treebark2";
                        public const string treebark3 = @"CompiledContent\bin\ParticleEffects\particles\treebark3";
                        public const string treebark4 = @"CompiledContent\bin\ParticleEffects\particles\treebark4";
                        public const string tri = @"CompiledContent\bin\ParticleEffects\particles\tri";
                        /// <summary>
                        /// The turd gibs are numbered 0 and 1, with no underscore before the digit.
                        /// </summary>
                        public const string turd_gib0 = @"CompiledContent\bin\ParticleEffects\particles\turd_gib0";
                        public const string turd_gib1 = @"CompiledContent\bin\ParticleEffects\particles\turd_gib1";
                        public const string twitch_shield_lg = @"CompiledContent\bin\ParticleEffects\particles\twitch_shield_lg";
                        public const string twitch_shield_sm = @"CompiledContent\bin\ParticleEffects\particles\twitch_shield_sm";
                        /// <summary>
                        /// t_bubble is a separate asset from bubble above, with its own path.
                        /// </summary>
                        public const string t_bubble = @"CompiledContent\bin\ParticleEffects\particles\t_bubble";
                        public const string vertical_line = @"CompiledContent\bin\ParticleEffects\particles\vertical_line";
                        public const string vert_streak = @"CompiledContent\bin\ParticleEffects\particles\vert_streak";
                        public const string volumetric_sphere = @"CompiledContent\bin\ParticleEffects\particles\volumetric_sphere";
                        public const string wispy = @"CompiledContent\bin\ParticleEffects\particles\wispy";
                        public const string woodland_leaf = @"CompiledContent\bin\ParticleEffects\particles\woodland_leaf";
                        /// <summary>
                        /// The wood_chip variants are numbered from 1 to 3, while the wool_clipping
                        /// variants below run from 0 to 2.
                        /// </summary>
                        public const string wood_chip_1 = @"CompiledContent\bin\ParticleEffects\particles\wood_chip_1";
                        public const string wood_chip_2 = @"CompiledContent\bin\ParticleEffects\particles\wood_chip_2";
                        public const string wood_chip_3 = @"CompiledContent\bin\ParticleEffects\particles\wood_chip_3";
                        /// <summary>
                        /// The wool_clipping variants are numbered from 0 to 2, with an underscore
                        /// before the digit.
                        /// </summary>
                        public const string wool_clipping_0 = @"CompiledContent\bin\ParticleEffects\particles\wool_clipping_0";
                        public const string wool_clipping_1 = @"CompiledContent\bin\ParticleEffects\particles\wool_clipping_1";
                        public const string wool_clipping_2 = @"CompiledContent\bin\ParticleEffects\particles\wool_clipping_2";
                        /// <summary>
                        /// The xenite entries from here down each point to their own path. None of
                        /// them is an alias of another.
                        /// </summary>
                        public const string xenite_chunk = @"CompiledContent\bin\ParticleEffects\particles\xenite_chunk";
                        public const string xenite_flare = @"CompiledContent\bin\ParticleEffects\particles\xenite_flare";
                        public const string xenite_shard = @"CompiledContent\bin\ParticleEffects\particles\xenite_shard";
                        public const string xenite_sphere = @"CompiledContent\bin\ParticleEffects\particles\xenite_sphere";
                        public const string xenite_spiral = @"CompiledContent\bin\ParticleEffects\particles\xenite_spiral";
                        public const string xenolith_glow = @"CompiledContent\bin\ParticleEffects\particles\xenolith_glow";
                        /// <summary>
                        /// xenostone_chunk and xenostone_chunk_lg are two separate paths.
                        /// </summary>
                        public const string xenostone_chunk = @"CompiledContent\bin\ParticleEffects\particles\xenostone_chunk";
                        public const string xenostone_chunk_lg = @"CompiledContent\bin\ParticleEffects\particles\xenostone_chunk_lg";
                        public const string xenostone_golem_orb_gib = @"CompiledContent\bin\ParticleEffects\particles\xenostone_golem_orb_gib";
                        public const string xenostone_golem_orb_reflect = @"CompiledContent\bin\ParticleEffects\particles\xenostone_golem_orb_reflect";
                        /// <summary>
                        /// The xenostone_structural variants are numbered from 0 to 2, with no
                        /// underscore before the digit.
                        /// </summary>
                        public const string xenostone_structural0 = @"CompiledContent\bin\ParticleEffects\particles\xenostone_structural0";
                        public const string xenostone_structural1 = @"CompiledContent\bin\ParticleEffects\particles\xenostone_structural1";
                        public const string xenostone_structural2 = @"CompiledContent\bin\ParticleEffects\particles\xenostone_structural2";
                        /// <summary>
                        /// x_sphere is a different path from xenite_sphere, volumetric_sphere,
                        /// offset_sphere and fluid_sphere.
                        /// </summary>
                        public const string x_sphere = @"CompiledContent\bin\ParticleEffects\particles\x_sphere";
                        public const string yolk = @"CompiledContent\bin\ParticleEffects\particles\yolk";
                    }
                }
            }
        }
    }
}
