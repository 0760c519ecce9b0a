/*
 * Maps C# identifiers to particle-effect asset names, so other code can name each effect through a
 * compile-checked identifier instead of a typed string. Every member is a public const string in
 * the static class ParticleEffects, nested in the partial class Content. Each value is the folder
 * name ParticleEffects, one backslash, then an asset name with no file extension. Nothing here
 * holds state or runs logic, and all values are fixed at compile time. The compiler copies const
 * values into each place that reads them, so that code must be rebuilt to pick up a changed value.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SignsOfLife
{
    partial class Content
    {
        public static partial class ParticleEffects
        {
            /// <summary>
            /// In a regular C# string literal the doubled backslash is an escape for a single
            /// backslash. This value is therefore 38 characters long: 15 for ParticleEffects, 1 for
            /// the separator and 22 for accidental_flame_thing. Pasting the text unchanged into a
            /// verbatim @"..." literal would leave two backslashes in the path.
            /// </summary>
            public const string accidental_flame_thing = "ParticleEffects\\accidental_flame_thing";
            /// <summary>
            /// For most members the text after the separator is spelled exactly like the
            /// identifier, so airstrike_beacon yields ParticleEffects, backslash, airstrike_beacon.
            /// The members where the two spellings differ are noted where they appear. Those are
            /// the ones to check when searching from an asset name back to its constant.
            /// </summary>
            public const string airstrike_beacon = "ParticleEffects\\airstrike_beacon";
            /// <summary>
            /// These are const rather than static readonly, so they can serve as case labels in a
            /// switch on a string and as arguments to attributes. Changing them to static readonly
            /// would break any such use at compile time.
            /// </summary>
            public const string ant_death = "ParticleEffects\\ant_death";
            /// <summary>
            /// Members that share a prefix, such as this ant_ group, sit next to each other.
            /// Placing a new entry beside its prefix group makes a near-duplicate name easier to
            /// notice before adding a second constant for the same asset.
            /// </summary>
            public const string ant_dung_impact = "ParticleEffects\\ant_dung_impact";
            public const string ant_egg_splat = "ParticleEffects\\ant_egg_splat";
            public const string ant_foodstash_break = "ParticleEffects\\ant_foodstash_break";
            public const string ant_foodstash_hit = "ParticleEffects\\ant_foodstash_hit";
            public const string ant_goo_spray = "ParticleEffects\\ant_goo_spray";
            /// <summary>
            /// ant_hive_chunks and ant_hive_spray share a stem but hold separate strings. Nothing
            /// in this class connects entries that share a stem, so each one has to be named on its
            /// own.
            /// </summary>
            public const string ant_hive_chunks = "ParticleEffects\\ant_hive_chunks";
            public const string ant_hive_spray = "ParticleEffects\\ant_hive_spray";
            public const string ant_humus_spray = "ParticleEffects\\ant_humus_spray";
            public const string ant_jelly_idle = "ParticleEffects\\ant_jelly_idle";
            public const string ant_larva_squish = "ParticleEffects\\ant_larva_squish";
            /// <summary>
            /// ant_spit_impact and ant_spit_projectile are two separate assets with two paths. A
            /// caller that wants both effects for one event must reference both constants, because
            /// neither string can be derived from the other here.
            /// </summary>
            public const string ant_spit_impact = "ParticleEffects\\ant_spit_impact";
            public const string ant_spit_projectile = "ParticleEffects\\ant_spit_projectile";
            public const string ant_waste_chunks = "ParticleEffects\\ant_waste_chunks";
            public const string armorlocker_dust_lighting = "ParticleEffects\\armorlocker_dust_lighting";
            /// <summary>
            /// The asteroid_ entries from here to asteroid_wall_destroyed are five independent
            /// strings. Adding a sixth only needs another const line, since no list or count of the
            /// group exists in this class.
            /// </summary>
            public const string asteroid_boulder_impact = "ParticleEffects\\asteroid_boulder_impact";
            public const string asteroid_ceiling_crumble = "ParticleEffects\\asteroid_ceiling_crumble";
            public const string asteroid_spike_break = "ParticleEffects\\asteroid_spike_break";
            public const string asteroid_spray = "ParticleEffects\\asteroid_spray";
            public const string asteroid_wall_destroyed = "ParticleEffects\\asteroid_wall_destroyed";
            /// <summary>
            /// bangsnap and firework_bangSnap further down differ in prefix and in the capital S.
            /// They are therefore different strings and name different assets, and choosing one
            /// because of a similar spelling would refer to the other effect.
            /// </summary>
            public const string bangsnap = "ParticleEffects\\bangsnap";
            public const string barrel_bomb = "ParticleEffects\\barrel_bomb";
            public const string basalt_deposit_chunks = "ParticleEffects\\basalt_deposit_chunks";
            public const string best_fire = "ParticleEffects\\best_fire";
            public const string best_fire_with_smoke = "ParticleEffects\\best_fire_with_smoke";
            public const string blastfruit = "ParticleEffects\\blastfruit";
            /// <summary>
            /// The string has spaces between blood_spray and the words after it. An identifier
            /// cannot contain spaces, so the identifier runs those words together. This member and
            /// blood_spray on the next line refer to different assets. A text search for the spaced
            /// asset name will not find this identifier.
            /// </summary>
            public const string blood_sprayVERYWIP = "ParticleEffects\\blood_spray VERY WIP";
            public const string blood_spray = "ParticleEffects\\blood_spray";
            public const string blue_fire = "ParticleEffects\\blue_fire";
            public const string brick_spray = "ParticleEffects\\brick_spray";
            /// <summary>
            /// This group uses two spellings of one stem, buffmechington_ without an underscore
            /// after buff and buff_mechington_ with one. Each string copies its own identifier's
            /// spelling exactly, so the constant chosen, not the stem, decides which asset is
            /// named.
            /// </summary>
            public const string buffmechington_energyegg = "ParticleEffects\\buffmechington_energyegg";
            public const string buffmechington_energyegg_burnpatch = "ParticleEffects\\buffmechington_energyegg_burnpatch";
            public const string buffmechington_energyegg_explosion = "ParticleEffects\\buffmechington_energyegg_explosion";
            public const string buffmechington_wingturret_charge = "ParticleEffects\\buffmechington_wingturret_charge";
            public const string buff_mechington_blastoff_blast = "ParticleEffects\\buff_mechington_blastoff_blast";
            /// <summary>
            /// buff_mechington_blastoff_blastFlip and buff_mechington_blastoff_idleFlip are assets
            /// separate from the same names without Flip. No member here derives one name from the
            /// other, so code that chooses between them does it by choosing the constant.
            /// </summary>
            public const string buff_mechington_blastoff_blastFlip = "ParticleEffects\\buff_mechington_blastoff_blastFlip";
            public const string buff_mechington_blastoff_DEV = "ParticleEffects\\buff_mechington_blastoff_DEV";
            public const string buff_mechington_blastoff_glow = "ParticleEffects\\buff_mechington_blastoff_glow";
            public const string buff_mechington_blastoff_idle = "ParticleEffects\\buff_mechington_blastoff_idle";
            public const string buff_mechington_blastoff_idleFlip = "ParticleEffects\\buff_mechington_blastoff_idleFlip";
            /// <summary>
            /// buff_mechington_damage and buff_mechington_damage_jet are distinct values even
            /// though the second starts with the first. Code that matches asset names by prefix
            /// would treat the second as also matching the first.
            /// </summary>
            public const string buff_mechington_damage = "ParticleEffects\\buff_mechington_damage";
            public const string buff_mechington_damage_jet = "ParticleEffects\\buff_mechington_damage_jet";
            public const string buff_mechington_headlaser_explosion = "ParticleEffects\\buff_mechington_headlaser_explosion";
            public const string buff_mechington_headlaser_tell = "ParticleEffects\\buff_mechington_headlaser_tell";
            public const string buff_mechington_smoke = "ParticleEffects\\buff_mechington_smoke";
            public const string build_line_32 = "ParticleEffects\\build_line_32";
            public const string bullet_collision_metal = "ParticleEffects\\bullet_collision_metal";
            /// <summary>
            /// The bush_ entries vary only in the middle word (bana, bloo, pebbly) or end in
            /// leaves. Each is a full literal path rather than something assembled from a stem and
            /// a variant at run time.
            /// </summary>
            public const string bush_bana_destroy = "ParticleEffects\\bush_bana_destroy";
            public const string bush_bloo_destroy = "ParticleEffects\\bush_bloo_destroy";
            public const string bush_leaves = "ParticleEffects\\bush_leaves";
            public const string bush_pebbly_destroy = "ParticleEffects\\bush_pebbly_destroy";
            public const string buttSlam_impact = "ParticleEffects\\buttSlam_impact";
            /// <summary>
            /// campfire and campfire_expired are two distinct strings. The identifier names are the
            /// only link between them in this class.
            /// </summary>
            public const string campfire = "ParticleEffects\\campfire";
            public const string campfire_expired = "ParticleEffects\\campfire_expired";
            public const string candle_flame = "ParticleEffects\\candle_flame";
            public const string castLight = "ParticleEffects\\castLight";
            /// <summary>
            /// chaotic_dynamo, chaotic_dynamo_impact, chaotic_dynamo_impact_mockup,
            /// chaotic_dynamo_mockup, spell_chaotic_dynamo and spell_chaotic_dynamo_mockup are six
            /// distinct strings. Sharing a stem does not make any of them an alias of another.
            /// </summary>
            public const string chaotic_dynamo = "ParticleEffects\\chaotic_dynamo";
            public const string chaotic_dynamo_impact = "ParticleEffects\\chaotic_dynamo_impact";
            public const string chaotic_dynamo_impact_mockup = "ParticleEffects\\chaotic_dynamo_impact_mockup";
            public const string chaotic_dynamo_mockup = "ParticleEffects\\chaotic_dynamo_mockup";
            /// <summary>
            /// The charge_cannon entries have three levels, low, medium and full, and each level
            /// has a matching _impact entry, six members in all. This class offers no array or
            /// lookup by level, so code that selects by level must map each level to its constant
            /// itself.
            /// </summary>
            public const string charge_cannon_full = "ParticleEffects\\charge_cannon_full";
            public const string charge_cannon_impact_full = "ParticleEffects\\charge_cannon_impact_full";
            public const string charge_cannon_impact_low = "ParticleEffects\\charge_cannon_impact_low";
            public const string charge_cannon_impact_medium = "ParticleEffects\\charge_cannon_impact_medium";
            public const string charge_cannon_low = "ParticleEffects\\charge_cannon_low";
            public const string charge_cannon_medium = "ParticleEffects\\charge_cannon_medium";
            /// <summary>
            /// chicken_death here and explosive_chicken_death further down are unrelated strings.
            /// Sorting by identifier separates them because their prefixes differ.
            /// </summary>
            public const string chicken_death = "ParticleEffects\\chicken_death";
            public const string chicken_feathers = "ParticleEffects\\chicken_feathers";
            public const string clay_spray = "ParticleEffects\\clay_spray";
            public const string cleaning_bot_explode = "ParticleEffects\\cleaning_bot_explode";
            public const string clouds = "ParticleEffects\\clouds";
            /// <summary>
            /// crawlerLoam_spray keeps its capital L in both the identifier and the string.
            /// place_crawlerLoam below uses the same spelling, so both stay consistent if matched
            /// case-sensitively.
            /// </summary>
            public const string crawlerLoam_spray = "ParticleEffects\\crawlerLoam_spray";
            public const string crawler_blood_spray = "ParticleEffects\\crawler_blood_spray";
            public const string crawler_eye_deathDrip = "ParticleEffects\\crawler_eye_deathDrip";
            public const string crawler_eye_deathPuke = "ParticleEffects\\crawler_eye_deathPuke";
            public const string crawler_medusa_bleed = "ParticleEffects\\crawler_medusa_bleed";
            /// <summary>
            /// The trailing 0 and 1 in crawler_medusa_bloodSpray0 and crawler_medusa_bloodSpray1
            /// are part of the asset names, not indexes into anything in this class. Code that
            /// built such a name by appending a number to a stem would skip these constants and
            /// lose the compile-time check.
            /// </summary>
            public const string crawler_medusa_bloodSpray0 = "ParticleEffects\\crawler_medusa_bloodSpray0";
            public const string crawler_medusa_bloodSpray1 = "ParticleEffects\\crawler_medusa_bloodSpray1";
            /// <summary>
            /// The crawler_medusa_ entries run from bleed to spike_break, eleven members that share
            /// one stem. Every one is a complete path, so renaming the asset folder would mean
            /// editing each string.
            /// </summary>
            public const string crawler_medusa_brainBreak = "ParticleEffects\\crawler_medusa_brainBreak";
            public const string crawler_medusa_brainDeathBloodSpurt = "ParticleEffects\\crawler_medusa_brainDeathBloodSpurt";
            public const string crawler_medusa_cTissueBreak = "ParticleEffects\\crawler_medusa_cTissueBreak";
            public const string crawler_medusa_guts = "ParticleEffects\\crawler_medusa_guts";
            public const string crawler_medusa_partBreak = "ParticleEffects\\crawler_medusa_partBreak";
            public const string crawler_medusa_plate_break = "ParticleEffects\\crawler_medusa_plate_break";
            public const string crawler_medusa_spike_break = "ParticleEffects\\crawler_medusa_spike_break";
            public const string crawler_pod_death = "ParticleEffects\\crawler_pod_death";
            public const string crawler_shield_bash = "ParticleEffects\\crawler_shield_bash";
            public const string crawler_shield_primarySpikeImpact = "ParticleEffects\\crawler_shield_primarySpikeImpact";
            public const string crawler_shield_primarySpikeReady = "ParticleEffects\\crawler_shield_primarySpikeReady";
            public const string crawler_spikeHazard_destroy = "ParticleEffects\\crawler_spikeHazard_destroy";
            /// <summary>
            /// Entries for one stem appear both as cricketdrone_ and as cricket_drone_. Each string
            /// follows its own identifier, so the two spellings are not interchangeable.
            /// </summary>
            public const string cricketdrone_beam_impact = "ParticleEffects\\cricketdrone_beam_impact";
            public const string cricketdrone_damaged_sparks = "ParticleEffects\\cricketdrone_damaged_sparks";
            public const string cricketdrone_death_jointbreak = "ParticleEffects\\cricketdrone_death_jointbreak";
            public const string cricketdrone_radiator_damage = "ParticleEffects\\cricketdrone_radiator_damage";
            public const string cricket_drone_base_damaged = "ParticleEffects\\cricket_drone_base_damaged";
            public const string cricket_drone_cannon_fire = "ParticleEffects\\cricket_drone_cannon_fire";
            /// <summary>
            /// cryopistol_ice and cryopistol_ice_shatter are separate values. As with the other
            /// pairs here, the longer name is not built from the shorter.
            /// </summary>
            public const string cryopistol_ice = "ParticleEffects\\cryopistol_ice";
            public const string cryopistol_ice_shatter = "ParticleEffects\\cryopistol_ice_shatter";
            public const string decoy_generator_active = "ParticleEffects\\decoy_generator_active";
            public const string dirt_deposit_chunks = "ParticleEffects\\dirt_deposit_chunks";
            public const string dirt_kickup = "ParticleEffects\\dirt_kickup";
            public const string dirt_spray = "ParticleEffects\\dirt_spray";
            public const string dripper_acid_drip = "ParticleEffects\\dripper_acid_drip";
            public const string dripper_acid_splash = "ParticleEffects\\dripper_acid_splash";
            /// <summary>
            /// The duglette_ entries, and tree_duglette_destroy further down, hold separate paths.
            /// The shared word places them in different parts of the listing, depending on what
            /// comes first in each name.
            /// </summary>
            public const string duglette_flash_powder = "ParticleEffects\\duglette_flash_powder";
            public const string duglette_poison_pot_break = "ParticleEffects\\duglette_poison_pot_break";
            public const string duglette_pot_break = "ParticleEffects\\duglette_pot_break";
            public const string eat_it_explosion = "ParticleEffects\\eat_it_explosion";
            public const string eat_it_flare = "ParticleEffects\\eat_it_flare";
            public const string egg_splat = "ParticleEffects\\egg_splat";
            public const string electricityTest = "ParticleEffects\\electricityTest";
            public const string electricity_ball = "ParticleEffects\\electricity_ball";
            public const string electricity_point = "ParticleEffects\\electricity_point";
            public const string electron_welder_tip = "ParticleEffects\\electron_welder_tip";
            /// <summary>
            /// The energybomb and energycharge entries have no underscore in their stem, while
            /// energy_residue, energy_shotgun_concept, energy_slicer_impact and energy_wave do. The
            /// difference is carried into each string unchanged.
            /// </summary>
            public const string energybomb = "ParticleEffects\\energybomb";
            public const string energybomb_explosion = "ParticleEffects\\energybomb_explosion";
            public const string energycharge = "ParticleEffects\\energycharge";
            public const string energycharge_charge = "ParticleEffects\\energycharge_charge";
            public const string energycharge_explosion = "ParticleEffects\\energycharge_explosion";
            public const string energy_residue = "ParticleEffects\\energy_residue";
            public const string energy_shotgun_concept = "ParticleEffects\\energy_shotgun_concept";
            public const string energy_slicer_impact = "ParticleEffects\\energy_slicer_impact";
            public const string energy_slicer_impact_test = "ParticleEffects\\energy_slicer_impact_test";
            public const string energy_wave = "ParticleEffects\\energy_wave";
            public const string entropy_blade_collision = "ParticleEffects\\entropy_blade_collision";
            public const string explosion_gib_hot = "ParticleEffects\\explosion_gib_hot";
            public const string explosion_potion = "ParticleEffects\\explosion_potion";
            public const string explosive_chicken_death = "ParticleEffects\\explosive_chicken_death";
            public const string extinguisher_concept = "ParticleEffects\\extinguisher_concept";
            public const string fabulous = "ParticleEffects\\fabulous";
            public const string fabulous_explosion = "ParticleEffects\\fabulous_explosion";
            /// <summary>
            /// falling_leaves is one of several foliage-related names, alongside bush_leaves and
            /// tree_leaves. They sit in different places in the listing because their first words
            /// differ.
            /// </summary>
            public const string falling_leaves = "ParticleEffects\\falling_leaves";
            public const string firepot_impact = "ParticleEffects\\firepot_impact";
            public const string firestarter_concept = "ParticleEffects\\firestarter_concept";
            public const string firestarter_ignite = "ParticleEffects\\firestarter_ignite";
            /// <summary>
            /// The firework_ group uses capitals inside later words, such as bangSnap, bottleRocket
            /// and romanCandle, and the strings keep the same capitals. This matters wherever asset
            /// names are compared case-sensitively.
            /// </summary>
            public const string firework_bangSnap = "ParticleEffects\\firework_bangSnap";
            public const string firework_bottleRocket = "ParticleEffects\\firework_bottleRocket";
            public const string firework_bottleRocket_trail = "ParticleEffects\\firework_bottleRocket_trail";
            public const string firework_fireCracker = "ParticleEffects\\firework_fireCracker";
            public const string firework_m80 = "ParticleEffects\\firework_m80";
            /// <summary>
            /// Roman candle impacts and trails each come in four colors, blue, green, red and
            /// yellow, giving the eight members starting here. Impact and trail for one color are
            /// separate assets, so code that switches on a color has to choose from both sets.
            /// </summary>
            public const string firework_romanCandle_impact_blue = "ParticleEffects\\firework_romanCandle_impact_blue";
            public const string firework_romanCandle_impact_green = "ParticleEffects\\firework_romanCandle_impact_green";
            public const string firework_romanCandle_impact_red = "ParticleEffects\\firework_romanCandle_impact_red";
            public const string firework_romanCandle_impact_yellow = "ParticleEffects\\firework_romanCandle_impact_yellow";
            public const string firework_romanCandle_trail_blue = "ParticleEffects\\firework_romanCandle_trail_blue";
            public const string firework_romanCandle_trail_green = "ParticleEffects\\firework_romanCandle_trail_green";
            public const string firework_romanCandle_trail_red = "ParticleEffects\\firework_romanCandle_trail_red";
            public const string firework_romanCandle_trail_yellow = "ParticleEffects\\firework_romanCandle_trail_yellow";
            public const string firework_saturnMissile_launch = "ParticleEffects\\firework_saturnMissile_launch";
            /// <summary>
            /// firework_smokeBomb_pink and firework_smokeBomb_red are the only two smokeBomb
            /// variants present. A different color would need its own constant and asset.
            /// </summary>
            public const string firework_smokeBomb_pink = "ParticleEffects\\firework_smokeBomb_pink";
            public const string firework_smokeBomb_red = "ParticleEffects\\firework_smokeBomb_red";
            public const string firework_sparkler = "ParticleEffects\\firework_sparkler";
            /// <summary>
            /// fire_fuel_ has four variants, efficient, standard, superior and xenite. As with
            /// every group here, nothing maps a fuel value to one of these strings; that choice is
            /// left to the caller.
            /// </summary>
            public const string fire_fuel_efficient = "ParticleEffects\\fire_fuel_efficient";
            public const string fire_fuel_standard = "ParticleEffects\\fire_fuel_standard";
            public const string fire_fuel_superior = "ParticleEffects\\fire_fuel_superior";
            public const string fire_fuel_xenite = "ParticleEffects\\fire_fuel_xenite";
            public const string fire_uppercut = "ParticleEffects\\fire_uppercut";
            public const string flamethrower = "ParticleEffects\\flamethrower";
            public const string flame_point = "ParticleEffects\\flame_point";
            public const string flancer_arm_break = "ParticleEffects\\flancer_arm_break";
            public const string flancer_core_break = "ParticleEffects\\flancer_core_break";
            /// <summary>
            /// flare and its seven suffixed forms through flare_sticky are eight separate assets.
            /// flare_electric_impact and flare_rocket_explosion extend two of the suffixed forms
            /// rather than the plain flare.
            /// </summary>
            public const string flare = "ParticleEffects\\flare";
            public const string flare_amber = "ParticleEffects\\flare_amber";
            public const string flare_electric = "ParticleEffects\\flare_electric";
            public const string flare_electric_impact = "ParticleEffects\\flare_electric_impact";
            public const string flare_hq = "ParticleEffects\\flare_hq";
            public const string flare_rocket = "ParticleEffects\\flare_rocket";
            public const string flare_rocket_explosion = "ParticleEffects\\flare_rocket_explosion";
            public const string flare_sticky = "ParticleEffects\\flare_sticky";
            public const string flyer_javelin_break = "ParticleEffects\\flyer_javelin_break";
            public const string frosty = "ParticleEffects\\frosty";
            public const string gas_test = "ParticleEffects\\gas_test";
            public const string generic_break = "ParticleEffects\\generic_break";
            /// <summary>
            /// The geoguy_ entries and geo_fist_strike, geothermal_emission further down use
            /// different word breaks, so the listing does not group all geo names together.
            /// </summary>
            public const string geoguy_corpse_glow = "ParticleEffects\\geoguy_corpse_glow";
            public const string geoguy_death = "ParticleEffects\\geoguy_death";
            public const string geoguy_gib_trail = "ParticleEffects\\geoguy_gib_trail";
            public const string geothermal_emission = "ParticleEffects\\geothermal_emission";
            public const string geo_fist_strike = "ParticleEffects\\geo_fist_strike";
            /// <summary>
            /// The ghost_ entries keep multi-word camelCase parts such as soulRelease, and each
            /// string matches its identifier letter for letter.
            /// </summary>
            public const string ghost_blade_soulRelease_active_red = "ParticleEffects\\ghost_blade_soulRelease_active_red";
            public const string ghost_death = "ParticleEffects\\ghost_death";
            public const string ghost_mist = "ParticleEffects\\ghost_mist";
            public const string ghost_soul_damage = "ParticleEffects\\ghost_soul_damage";
            public const string ghost_soul_drain_aura = "ParticleEffects\\ghost_soul_drain_aura";
            public const string glass_viewport_break = "ParticleEffects\\glass_viewport_break";
            public const string glow_potion_explode = "ParticleEffects\\glow_potion_explode";
            /// <summary>
            /// The golem_ entries mix camelCase words like projectileEmerge with underscores before
            /// dirt and dirtChunks. Both the identifier and the path preserve this exactly.
            /// </summary>
            public const string golem_emerge_dirtChunks = "ParticleEffects\\golem_emerge_dirtChunks";
            public const string golem_projectileEmerge_dirt = "ParticleEffects\\golem_projectileEmerge_dirt";
            public const string golem_projectileFire = "ParticleEffects\\golem_projectileFire";
            public const string golem_projectileLift_dirt = "ParticleEffects\\golem_projectileLift_dirt";
            public const string golem_projectileTrail_dirt = "ParticleEffects\\golem_projectileTrail_dirt";
            /// <summary>
            /// The identifier lowercases its first letter while the string keeps GPS in capitals,
            /// so the asset name cannot be rebuilt from the identifier by a simple rule. The same
            /// holds for hE_grenade, puck, sG and tNT_blast below.
            /// </summary>
            public const string gPS_beacon = "ParticleEffects\\GPS_beacon";
            public const string granite_deposit_chunks = "ParticleEffects\\granite_deposit_chunks";
            public const string granite_spray = "ParticleEffects\\granite_spray";
            public const string grass_kickup = "ParticleEffects\\grass_kickup";
            public const string grass_spray = "ParticleEffects\\grass_spray";
            public const string gravity = "ParticleEffects\\gravity";
            public const string gravlift_active = "ParticleEffects\\gravlift_active";
            public const string grenade_fuse = "ParticleEffects\\grenade_fuse";
            public const string grub_nectar_impact = "ParticleEffects\\grub_nectar_impact";
            public const string grub_nectar_trail = "ParticleEffects\\grub_nectar_trail";
            /// <summary>
            /// hE_grenade maps to a path beginning with HE in capitals, one of the first-letter
            /// casing exceptions noted at gPS_beacon.
            /// </summary>
            public const string hE_grenade = "ParticleEffects\\HE_grenade";
            public const string hornet_tip = "ParticleEffects\\hornet_tip";
            public const string ice_break = "ParticleEffects\\ice_break";
            public const string ice_bullet = "ParticleEffects\\ice_bullet";
            /// <summary>
            /// ice_patch32x1, like the ignite_ entries below, carries digits and an x as part of
            /// its asset name. The class treats this text as an ordinary name with no meaning
            /// attached.
            /// </summary>
            public const string ice_patch32x1 = "ParticleEffects\\ice_patch32x1";
            public const string ice_point = "ParticleEffects\\ice_point";
            /// <summary>
            /// ignite_1x32, ignite_32x1 and ignite_32x32 differ only in their trailing digits and
            /// are three distinct assets. Swapping the numbers around the x in 1x32 and 32x1 names
            /// a different effect.
            /// </summary>
            public const string ignite_1x32 = "ParticleEffects\\ignite_1x32";
            public const string ignite_32x1 = "ParticleEffects\\ignite_32x1";
            public const string ignite_32x32 = "ParticleEffects\\ignite_32x32";
            /// <summary>
            /// impact16 and impact32 differ only by their trailing digits, and both are separate
            /// from impact_rod_detonate and impact_side_concept below.
            /// </summary>
            public const string impact16 = "ParticleEffects\\impact16";
            public const string impact32 = "ParticleEffects\\impact32";
            public const string impact_rod_detonate = "ParticleEffects\\impact_rod_detonate";
            public const string impact_side_concept = "ParticleEffects\\impact_side_concept";
            public const string impaler_death = "ParticleEffects\\impaler_death";
            public const string iron_grill_fire = "ParticleEffects\\iron_grill_fire";
            public const string item_of_interest = "ParticleEffects\\item_of_interest";
            /// <summary>
            /// jetpacktest and jetpack_test differ only by an underscore and hold different
            /// strings, so they name two assets. The compiler accepts either one, so a slip between
            /// them is not flagged.
            /// </summary>
            public const string jetpacktest = "ParticleEffects\\jetpacktest";
            public const string jetpack_test = "ParticleEffects\\jetpack_test";
            public const string larval_bg_destroy = "ParticleEffects\\larval_bg_destroy";
            public const string laser_outline_emitter = "ParticleEffects\\laser_outline_emitter";
            public const string laser_pistol_shield = "ParticleEffects\\laser_pistol_shield";
            public const string limestone_deposit_chunks = "ParticleEffects\\limestone_deposit_chunks";
            public const string limestone_spray = "ParticleEffects\\limestone_spray";
            public const string lit_fuse = "ParticleEffects\\lit_fuse";
            public const string loadtest = "ParticleEffects\\loadtest";
            public const string marble_deposit_chunks = "ParticleEffects\\marble_deposit_chunks";
            public const string marble_spray = "ParticleEffects\\marble_spray";
            /// <summary>
            /// markRune and markRune_location are distinct paths. The second is not computed from
            /// the first by appending text.
            /// </summary>
            public const string markRune = "ParticleEffects\\markRune";
            public const string markRune_location = "ParticleEffects\\markRune_location";
            public const string material_dispenser_tray = "ParticleEffects\\material_dispenser_tray";
            public const string material_grinder_grindParticles = "ParticleEffects\\material_grinder_grindParticles";
            public const string material_grinder_hopperParticles = "ParticleEffects\\material_grinder_hopperParticles";
            public const string material_printer_head = "ParticleEffects\\material_printer_head";
            /// <summary>
            /// mechington_egg_explosion has no buff prefix and is separate from
            /// buffmechington_energyegg_explosion above. Neither value stands in for the other.
            /// </summary>
            public const string mechington_egg_explosion = "ParticleEffects\\mechington_egg_explosion";
            /// <summary>
            /// The meg_ entries end in emission or flashFX. The camel-case FX is kept in the string
            /// as written.
            /// </summary>
            public const string meg_digger_emission = "ParticleEffects\\meg_digger_emission";
            public const string meg_grabber_emission = "ParticleEffects\\meg_grabber_emission";
            public const string meg_station_flashFX = "ParticleEffects\\meg_station_flashFX";
            public const string meteor = "ParticleEffects\\meteor";
            public const string muzzle_flash = "ParticleEffects\\muzzle_flash";
            public const string muzzle_flash_blue_gun = "ParticleEffects\\muzzle_flash_blue_gun";
            public const string muzzle_flash_flaregun = "ParticleEffects\\muzzle_flash_flaregun";
            public const string night_bugs = "ParticleEffects\\night_bugs";
            /// <summary>
            /// The six onHitMelee entries differ only in their last word: Ant, Frost, Heat, Poison,
            /// Vanilla and Xenite. Code that picks one by a kind of hit must map each kind to its
            /// constant, because the class has no lookup.
            /// </summary>
            public const string onHitMeleeAnt = "ParticleEffects\\onHitMeleeAnt";
            public const string onHitMeleeFrost = "ParticleEffects\\onHitMeleeFrost";
            public const string onHitMeleeHeat = "ParticleEffects\\onHitMeleeHeat";
            public const string onHitMeleePoison = "ParticleEffects\\onHitMeleePoison";
            public const string onHitMeleeVanilla = "ParticleEffects\\onHitMeleeVanilla";
            public const string onHitMeleeXenite = "ParticleEffects\\onHitMeleeXenite";
            public const string ore_sparkle = "ParticleEffects\\ore_sparkle";
            public const string oven_top_smoke = "ParticleEffects\\oven_top_smoke";
            /// <summary>
            /// paint_splat_ has seven colors: blue, green, orange, pink, purple, red and yellow. A
            /// color outside this set has no constant and would need its own entry and asset.
            /// </summary>
            public const string paint_splat_blue = "ParticleEffects\\paint_splat_blue";
            public const string paint_splat_green = "ParticleEffects\\paint_splat_green";
            public const string paint_splat_orange = "ParticleEffects\\paint_splat_orange";
            public const string paint_splat_pink = "ParticleEffects\\paint_splat_pink";
            public const string paint_splat_purple = "ParticleEffects\\paint_splat_purple";
            public const string paint_splat_red = "ParticleEffects\\paint_splat_red";
            public const string paint_splat_yellow = "ParticleEffects\\paint_splat_yellow";
            public const string paper_bag_fire = "ParticleEffects\\paper_bag_fire";
            public const string parasitic_abcess_impact = "ParticleEffects\\parasitic_abcess_impact";
            /// <summary>
            /// The string has a space in the middle that the identifier drops, as with
            /// blood_sprayVERYWIP above. Searching the asset folder for the identifier's spelling
            /// will not find this asset.
            /// </summary>
            public const string particlefuckery = "ParticleEffects\\particle fuckery";
            public const string personal_med_bay_heal = "ParticleEffects\\personal_med_bay_heal";
            public const string phosphor_pop = "ParticleEffects\\phosphor_pop";
            public const string pillar_explosion = "ParticleEffects\\pillar_explosion";
            public const string pindlebag_pop = "ParticleEffects\\pindlebag_pop";
            /// <summary>
            /// The twelve place_ entries each end in a material name, from ant_humus to tile.
            /// place_sand and place_sand1 are two different strings.
            /// </summary>
            public const string place_ant_humus = "ParticleEffects\\place_ant_humus";
            public const string place_brick = "ParticleEffects\\place_brick";
            public const string place_clay = "ParticleEffects\\place_clay";
            public const string place_crawlerLoam = "ParticleEffects\\place_crawlerLoam";
            public const string place_dirt = "ParticleEffects\\place_dirt";
            public const string place_granite = "ParticleEffects\\place_granite";
            public const string place_marble = "ParticleEffects\\place_marble";
            public const string place_sand = "ParticleEffects\\place_sand";
            public const string place_sand1 = "ParticleEffects\\place_sand1";
            public const string place_slate = "ParticleEffects\\place_slate";
            public const string place_stone = "ParticleEffects\\place_stone";
            public const string place_tile = "ParticleEffects\\place_tile";
            public const string plant_seed_dirt = "ParticleEffects\\plant_seed_dirt";
            public const string podthruster_groundscatter = "ParticleEffects\\podthruster_groundscatter";
            public const string pod_entry = "ParticleEffects\\pod_entry";
            public const string poison_spore_pod_trigger = "ParticleEffects\\poison_spore_pod_trigger";
            public const string poison_trap_trigger = "ParticleEffects\\poison_trap_trigger";
            public const string portable_grill_flame = "ParticleEffects\\portable_grill_flame";
            /// <summary>
            /// Only clarity, explosion and heal have a _secondary entry; the other potion_ stems
            /// have _primary only. Code that builds a secondary name for any other potion would
            /// name an asset absent from this list.
            /// </summary>
            public const string potion_clarity_primary = "ParticleEffects\\potion_clarity_primary";
            public const string potion_clarity_secondary = "ParticleEffects\\potion_clarity_secondary";
            public const string potion_explosion_primary = "ParticleEffects\\potion_explosion_primary";
            public const string potion_explosion_secondary = "ParticleEffects\\potion_explosion_secondary";
            public const string potion_glow_primary = "ParticleEffects\\potion_glow_primary";
            public const string potion_heal_primary = "ParticleEffects\\potion_heal_primary";
            public const string potion_heal_secondary = "ParticleEffects\\potion_heal_secondary";
            public const string potion_influx_primary = "ParticleEffects\\potion_influx_primary";
            public const string potion_poison_primary = "ParticleEffects\\potion_poison_primary";
            public const string potion_shock_primary = "ParticleEffects\\potion_shock_primary";
            public const string potion_sulfur_primary = "ParticleEffects\\potion_sulfur_primary";
            public const string powder_keg = "ParticleEffects\\powder_keg";
            public const string powered_machine_impact = "ParticleEffects\\powered_machine_impact";
            /// <summary>
            /// puck's string begins with a capital P, one of the casing exceptions listed at
            /// gPS_beacon.
            /// </summary>
            public const string puck = "ParticleEffects\\Puck";
            public const string pumpkinBomb_explode = "ParticleEffects\\pumpkinBomb_explode";
            public const string pumpkinBomb_trail = "ParticleEffects\\pumpkinBomb_trail";
            /// <summary>
            /// pumpkinSmash_large and pumpkinSmash_normal are two sizes with separate assets.
            /// pumpkinsnake_death and pumpkin_snake_attack0 below spell the snake stem two
            /// different ways.
            /// </summary>
            public const string pumpkinSmash_large = "ParticleEffects\\pumpkinSmash_large";
            public const string pumpkinSmash_normal = "ParticleEffects\\pumpkinSmash_normal";
            public const string pumpkinsnake_death = "ParticleEffects\\pumpkinsnake_death";
            public const string pumpkin_snake_attack0 = "ParticleEffects\\pumpkin_snake_attack0";
            public const string pupa_spit = "ParticleEffects\\pupa_spit";
            public const string rain_1920 = "ParticleEffects\\rain_1920";
            /// <summary>
            /// respawner_respawn and respawner_scan are separate entries, and status_respawn
            /// further down is a third, unrelated string.
            /// </summary>
            public const string respawner_respawn = "ParticleEffects\\respawner_respawn";
            public const string respawner_scan = "ParticleEffects\\respawner_scan";
            public const string rocket_launcher_explosion_vanilla = "ParticleEffects\\rocket_launcher_explosion_vanilla";
            public const string rocket_trail_vanilla = "ParticleEffects\\rocket_trail_vanilla";
            public const string roots_break = "ParticleEffects\\roots_break";
            public const string ruins_crystal_deposit_break = "ParticleEffects\\ruins_crystal_deposit_break";
            public const string sand_spray = "ParticleEffects\\sand_spray";
            public const string sfg_pop = "ParticleEffects\\sfg_pop";
            /// <summary>
            /// sG maps to a path in capitals, SG. This is another of the first-letter casing
            /// exceptions, and here the whole stem is capitalized.
            /// </summary>
            public const string sG = "ParticleEffects\\SG";
            public const string sheep_shear = "ParticleEffects\\sheep_shear";
            public const string shieldBlockVanilla = "ParticleEffects\\shieldBlockVanilla";
            public const string shock_field = "ParticleEffects\\shock_field";
            public const string shuttle_landing = "ParticleEffects\\shuttle_landing";
            public const string simple_explosion = "ParticleEffects\\simple_explosion";
            public const string slate_spray = "ParticleEffects\\slate_spray";
            public const string slightlygross = "ParticleEffects\\slightlygross";
            public const string smelter_pour = "ParticleEffects\\smelter_pour";
            public const string smokemaybe = "ParticleEffects\\smokemaybe";
            public const string smoketest2 = "ParticleEffects\\smoketest2";
            public const string snow = "ParticleEffects\\snow";
            public const string snow_cloud = "ParticleEffects\\snow_cloud";
            public const string soldier_ant_mound_break = "ParticleEffects\\soldier_ant_mound_break";
            public const string sparks = "ParticleEffects\\sparks";
            public const string sparks_blue = "ParticleEffects\\sparks_blue";
            /// <summary>
            /// spellFX_fireImpact sits outside the spell_ naming and is separate from
            /// spell_fireball_impact. The two names are not aliases.
            /// </summary>
            public const string spellFX_fireImpact = "ParticleEffects\\spellFX_fireImpact";
            public const string spell_animate_matter = "ParticleEffects\\spell_animate_matter";
            public const string spell_animate_matter_impact = "ParticleEffects\\spell_animate_matter_impact";
            public const string spell_calm_mind = "ParticleEffects\\spell_calm_mind";
            public const string spell_calm_mind_impact = "ParticleEffects\\spell_calm_mind_impact";
            /// <summary>
            /// Most spell_ entries come in pairs of an effect and its _impact.
            /// spell_chaotic_dynamo, spell_energyMine and spell_lumen have no _impact entry here.
            /// </summary>
            public const string spell_chaos_volley = "ParticleEffects\\spell_chaos_volley";
            public const string spell_chaos_volley_impact = "ParticleEffects\\spell_chaos_volley_impact";
            public const string spell_chaotic_dynamo = "ParticleEffects\\spell_chaotic_dynamo";
            public const string spell_chaotic_dynamo_mockup = "ParticleEffects\\spell_chaotic_dynamo_mockup";
            public const string spell_energyMine = "ParticleEffects\\spell_energyMine";
            public const string spell_energy_bolt = "ParticleEffects\\spell_energy_bolt";
            public const string spell_energy_bolt_impact = "ParticleEffects\\spell_energy_bolt_impact";
            public const string spell_fireball = "ParticleEffects\\spell_fireball";
            public const string spell_fireball_impact = "ParticleEffects\\spell_fireball_impact";
            /// <summary>
            /// Appending _impact to spell_flashFreezeWIP does not produce the next entry's name,
            /// because the impact's stem is spell_flashFreeze. Code that builds impact names by
            /// concatenation would get this pair wrong.
            /// </summary>
            public const string spell_flashFreezeWIP = "ParticleEffects\\spell_flashFreezeWIP";
            public const string spell_flashFreeze_impact = "ParticleEffects\\spell_flashFreeze_impact";
            public const string spell_homeward = "ParticleEffects\\spell_homeward";
            public const string spell_homeward_impact = "ParticleEffects\\spell_homeward_impact";
            public const string spell_ice_dart = "ParticleEffects\\spell_ice_dart";
            public const string spell_ice_dart_impact = "ParticleEffects\\spell_ice_dart_impact";
            public const string spell_lumen = "ParticleEffects\\spell_lumen";
            /// <summary>
            /// spell_mendArea has four entries: the base, _colorfix, _impact and _wrongColor. They
            /// are four separate assets chosen only by constant.
            /// </summary>
            public const string spell_mendArea = "ParticleEffects\\spell_mendArea";
            public const string spell_mendArea_colorfix = "ParticleEffects\\spell_mendArea_colorfix";
            public const string spell_mendArea_impact = "ParticleEffects\\spell_mendArea_impact";
            public const string spell_mendArea_wrongColor = "ParticleEffects\\spell_mendArea_wrongColor";
            /// <summary>
            /// spell_recall, spell_recall_entry and spell_recall_exit are three distinct paths.
            /// </summary>
            public const string spell_recall = "ParticleEffects\\spell_recall";
            public const string spell_recall_entry = "ParticleEffects\\spell_recall_entry";
            public const string spell_recall_exit = "ParticleEffects\\spell_recall_exit";
            /// <summary>
            /// spike_potion_ has one entry per direction: down, left, right and up. Code that
            /// chooses by direction must map each direction to its constant, since no enum or array
            /// is defined here.
            /// </summary>
            public const string spike_potion_down = "ParticleEffects\\spike_potion_down";
            public const string spike_potion_left = "ParticleEffects\\spike_potion_left";
            public const string spike_potion_right = "ParticleEffects\\spike_potion_right";
            public const string spike_potion_up = "ParticleEffects\\spike_potion_up";
            public const string spineslug_goo_impact = "ParticleEffects\\spineslug_goo_impact";
            public const string spiral_test = "ParticleEffects\\spiral_test";
            public const string spittergun_muzzleflare_concept = "ParticleEffects\\spittergun_muzzleflare_concept";
            /// <summary>
            /// spitter_spit and spitter_spit2 are distinct strings. The trailing 2 is part of the
            /// second asset's name.
            /// </summary>
            public const string spitter_patch = "ParticleEffects\\spitter_patch";
            public const string spitter_puff = "ParticleEffects\\spitter_puff";
            public const string spitter_spit = "ParticleEffects\\spitter_spit";
            public const string spitter_spit2 = "ParticleEffects\\spitter_spit2";
            public const string spore_pod_destroy = "ParticleEffects\\spore_pod_destroy";
            public const string spore_pod_disturb = "ParticleEffects\\spore_pod_disturb";
            public const string squishfruit = "ParticleEffects\\squishfruit";
            public const string static_capacitor_discharge = "ParticleEffects\\static_capacitor_discharge";
            public const string static_capacitor_ready = "ParticleEffects\\static_capacitor_ready";
            public const string static_ward_node = "ParticleEffects\\static_ward_node";
            /// <summary>
            /// The fourteen status_ entries are flat paths. status_goo and status_ant_goo, and
            /// status_spit and status_pupa_spit, are different assets even though one name ends the
            /// same way as the other.
            /// </summary>
            public const string status_ant_goo = "ParticleEffects\\status_ant_goo";
            /// <summary>
            /// status_bleeding_idle and status_bleeding_motion split one status into two assets, so
            /// both constants exist and the caller picks between them.
            /// </summary>
            public const string status_bleeding_idle = "ParticleEffects\\status_bleeding_idle";
            public const string status_bleeding_motion = "ParticleEffects\\status_bleeding_motion";
            public const string status_frozen = "ParticleEffects\\status_frozen";
            public const string status_goo = "ParticleEffects\\status_goo";
            public const string status_haste = "ParticleEffects\\status_haste";
            public const string status_ignited = "ParticleEffects\\status_ignited";
            public const string status_poison = "ParticleEffects\\status_poison";
            public const string status_pupa_spit = "ParticleEffects\\status_pupa_spit";
            public const string status_regeneration = "ParticleEffects\\status_regeneration";
            public const string status_respawn = "ParticleEffects\\status_respawn";
            public const string status_smelly = "ParticleEffects\\status_smelly";
            public const string status_spit = "ParticleEffects\\status_spit";
            public const string status_tranq = "ParticleEffects\\status_tranq";
            public const string stone_spray = "ParticleEffects\\stone_spray";
            public const string stun_proc = "ParticleEffects\\stun_proc";
            /// <summary>
            /// The sulfur_ entries mix deposit, polyp, poot and spray names. Each is a standalone
            /// path in the same folder.
            /// </summary>
            public const string sulfur_deposit_chunks = "ParticleEffects\\sulfur_deposit_chunks";
            public const string sulfur_polyp_pop = "ParticleEffects\\sulfur_polyp_pop";
            public const string sulfur_poot = "ParticleEffects\\sulfur_poot";
            public const string sulfur_spray = "ParticleEffects\\sulfur_spray";
            public const string supply_drop_beacon = "ParticleEffects\\supply_drop_beacon";
            public const string suspension_sphere_capture = "ParticleEffects\\suspension_sphere_capture";
            public const string suspension_sphere_release = "ParticleEffects\\suspension_sphere_release";
            public const string sweeticles = "ParticleEffects\\sweeticles";
            public const string sweet_fire = "ParticleEffects\\sweet_fire";
            public const string sweet_shield = "ParticleEffects\\sweet_shield";
            /// <summary>
            /// tall_grass0_cut, tall_grass1_cut and tall_grass2_cut put the digit in the middle of
            /// the name. A rule that added a number at the end of tall_grass_cut would not match
            /// these strings.
            /// </summary>
            public const string tall_grass0_cut = "ParticleEffects\\tall_grass0_cut";
            public const string tall_grass1_cut = "ParticleEffects\\tall_grass1_cut";
            public const string tall_grass2_cut = "ParticleEffects\\tall_grass2_cut";
            public const string tech_blower_concept = "ParticleEffects\\tech_blower_concept";
            public const string tech_damaged_tile_destroy = "ParticleEffects\\tech_damaged_tile_destroy";
            public const string teleporter_floor_active = "ParticleEffects\\teleporter_floor_active";
            public const string teleport_destinationWIP = "ParticleEffects\\teleport_destinationWIP";
            /// <summary>
            /// The thermite_ entries include the plain thermite_patch and its _horizontal and
            /// _vertical forms, three separate assets besides the glob pair.
            /// </summary>
            public const string thermite_glob = "ParticleEffects\\thermite_glob";
            public const string thermite_glob_impact = "ParticleEffects\\thermite_glob_impact";
            public const string thermite_patch = "ParticleEffects\\thermite_patch";
            public const string thermite_patch_horizontal = "ParticleEffects\\thermite_patch_horizontal";
            public const string thermite_patch_vertical = "ParticleEffects\\thermite_patch_vertical";
            public const string thorns = "ParticleEffects\\thorns";
            /// <summary>
            /// thruster and thrusterTest are distinct strings. Only the exact constant decides
            /// which one is named.
            /// </summary>
            public const string thruster = "ParticleEffects\\thruster";
            public const string thrusterTest = "ParticleEffects\\thrusterTest";
            /// <summary>
            /// tNT_blast maps to a path that starts with TNT in capitals, the last of the casing
            /// exceptions noted at gPS_beacon.
            /// </summary>
            public const string tNT_blast = "ParticleEffects\\TNT_blast";
            /// <summary>
            /// Word order differs within the torch group: torch_fire_efficient puts efficient last,
            /// while torch_efficient_swing_embers puts it second. Code that inserts a variant word
            /// at one fixed place would miss one of them.
            /// </summary>
            public const string torch_efficient_swing_embers = "ParticleEffects\\torch_efficient_swing_embers";
            public const string torch_fire = "ParticleEffects\\torch_fire";
            public const string torch_fire_efficient = "ParticleEffects\\torch_fire_efficient";
            public const string torch_fire_flamboyant = "ParticleEffects\\torch_fire_flamboyant";
            public const string torch_swing_embers = "ParticleEffects\\torch_swing_embers";
            public const string tortoise_death_spore_goo = "ParticleEffects\\tortoise_death_spore_goo";
            public const string tortoise_headShell_break = "ParticleEffects\\tortoise_headShell_break";
            public const string tortoise_spore_breath = "ParticleEffects\\tortoise_spore_breath";
            public const string tortoise_spore_saliva = "ParticleEffects\\tortoise_spore_saliva";
            public const string trajectory_point = "ParticleEffects\\trajectory_point";
            /// <summary>
            /// The tree_ foliage entries vary by the middle word (glowfruit, rubber, woodland),
            /// while tree_leaves and tree_duglette_destroy follow other patterns.
            /// </summary>
            public const string tree_duglette_destroy = "ParticleEffects\\tree_duglette_destroy";
            public const string tree_glowfruit_foliage_destroy = "ParticleEffects\\tree_glowfruit_foliage_destroy";
            public const string tree_leaves = "ParticleEffects\\tree_leaves";
            public const string tree_rubber_foliage_destroy = "ParticleEffects\\tree_rubber_foliage_destroy";
            public const string tree_woodland_foliage_destroy = "ParticleEffects\\tree_woodland_foliage_destroy";
            public const string turd_chunks = "ParticleEffects\\turd_chunks";
            public const string twitch_shield = "ParticleEffects\\twitch_shield";
            public const string unstable_small_power_core_explosion = "ParticleEffects\\unstable_small_power_core_explosion";
            public const string volatile_antegg_explode = "ParticleEffects\\volatile_antegg_explode";
            public const string volatile_ant_explode = "ParticleEffects\\volatile_ant_explode";
            public const string whip_crack = "ParticleEffects\\whip_crack";
            /// <summary>
            /// wood_chips has a plain entry plus four suffixed forms, hardwood, rubber, woodland
            /// and xenowood. Each is a separate path.
            /// </summary>
            public const string wood_chips = "ParticleEffects\\wood_chips";
            public const string wood_chips_hardwood = "ParticleEffects\\wood_chips_hardwood";
            public const string wood_chips_rubber = "ParticleEffects\\wood_chips_rubber";
            public const string wood_chips_woodland = "ParticleEffects\\wood_chips_woodland";
            public const string wood_chips_xenowood = "ParticleEffects\\wood_chips_xenowood";
            public const string wristLightPlaceholder = "ParticleEffects\\wristLightPlaceholder";
            /// <summary>
            /// The xenite_ group runs from here to xenite_unstableCrystalform_explosion, and its
            /// names keep their camelCase parts in the strings.
            /// </summary>
            public const string xdp_impact = "ParticleEffects\\xdp_impact";
            public const string xenite_alloy_pistol_fire = "ParticleEffects\\xenite_alloy_pistol_fire";
            public const string xenite_alloy_pistol_impact = "ParticleEffects\\xenite_alloy_pistol_impact";
            public const string xenite_chandelier = "ParticleEffects\\xenite_chandelier";
            public const string xenite_damage_flash = "ParticleEffects\\xenite_damage_flash";
            public const string xenite_decal_glow = "ParticleEffects\\xenite_decal_glow";
            public const string xenite_greathammer_impact = "ParticleEffects\\xenite_greathammer_impact";
            public const string xenite_mine = "ParticleEffects\\xenite_mine";
            /// <summary>
            /// xenite_multiweapon_ has three entries, rangedCharge, rangedDischarge and
            /// rangedImpact. They are separate assets, with no shared path beyond the folder.
            /// </summary>
            public const string xenite_multiweapon_rangedCharge = "ParticleEffects\\xenite_multiweapon_rangedCharge";
            public const string xenite_multiweapon_rangedDischarge = "ParticleEffects\\xenite_multiweapon_rangedDischarge";
            public const string xenite_multiweapon_rangedImpact = "ParticleEffects\\xenite_multiweapon_rangedImpact";
            public const string xenite_refinery_socketActive = "ParticleEffects\\xenite_refinery_socketActive";
            public const string xenite_remnant_idle = "ParticleEffects\\xenite_remnant_idle";
            public const string xenite_remnant_timeStopAtk = "ParticleEffects\\xenite_remnant_timeStopAtk";
            public const string xenite_spin_template = "ParticleEffects\\xenite_spin_template";
            public const string xenite_unstableCrystalform_explosion = "ParticleEffects\\xenite_unstableCrystalform_explosion";
            /// <summary>
            /// The xenoid_ entries include four spellAltar names whose last parts use mixed casing,
            /// such as spellruneTransition beside spellRuneWordActive. Each string copies its
            /// identifier's casing exactly.
            /// </summary>
            public const string xenoid_claw_door_split = "ParticleEffects\\xenoid_claw_door_split";
            public const string xenoid_ironback_footstepFX = "ParticleEffects\\xenoid_ironback_footstepFX";
            public const string xenoid_spacetime_tunnel = "ParticleEffects\\xenoid_spacetime_tunnel";
            public const string xenoid_spellAltar_spellOrbActive = "ParticleEffects\\xenoid_spellAltar_spellOrbActive";
            public const string xenoid_spellAltar_spellReceive = "ParticleEffects\\xenoid_spellAltar_spellReceive";
            public const string xenoid_spellAltar_spellruneTransition = "ParticleEffects\\xenoid_spellAltar_spellruneTransition";
            public const string xenoid_spellAltar_spellRuneWordActive = "ParticleEffects\\xenoid_spellAltar_spellRuneWordActive";
            public const string xenoid_spellEmitter_liquid = "ParticleEffects\\xenoid_spellEmitter_liquid";
            /// <summary>
            /// xenolith_active_idle and xenolith_prime_active_idle are distinct strings. The second
            /// is not the first with a word inserted by any code here.
            /// </summary>
            public const string xenolith_activate = "ParticleEffects\\xenolith_activate";
            public const string xenolith_active_idle = "ParticleEffects\\xenolith_active_idle";
            public const string xenolith_compassArrow_Mockup = "ParticleEffects\\xenolith_compassArrow_Mockup";
            public const string xenolith_emerge = "ParticleEffects\\xenolith_emerge";
            public const string xenolith_prime_active_idle = "ParticleEffects\\xenolith_prime_active_idle";
            public const string xenosource_expansion_break = "ParticleEffects\\xenosource_expansion_break";
            public const string xenosource_replenish = "ParticleEffects\\xenosource_replenish";
            /// <summary>
            /// The xenostone_ entries run to the end of the class. The platform_block pair splits
            /// damage and destroy into two assets.
            /// </summary>
            public const string xenostone_bunker_door_disturb = "ParticleEffects\\xenostone_bunker_door_disturb";
            public const string xenostone_colossus_orbDestroy = "ParticleEffects\\xenostone_colossus_orbDestroy";
            public const string xenostone_colossus_orbHit = "ParticleEffects\\xenostone_colossus_orbHit";
            public const string xenostone_pillar_impact = "ParticleEffects\\xenostone_pillar_impact";
            public const string xenostone_pillar_wedge_break = "ParticleEffects\\xenostone_pillar_wedge_break";
            public const string xenostone_platform_block_damage = "ParticleEffects\\xenostone_platform_block_damage";
            /// <summary>
            /// This is the last member. A new entry needs the same folder prefix and escaped
            /// backslash, and a name not used elsewhere in ParticleEffects, including any other
            /// partial part of it, or the build fails.
            /// </summary>
            public const string xenostone_platform_block_destroy = "ParticleEffects\\xenostone_platform_block_destroy";
        }
    }
}
