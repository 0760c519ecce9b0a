/*
 * Maps C# identifiers to relative asset paths for particle effects, one public constant string per
 * effect, all inside the CompiledContent\bin\ParticleEffects folder. A caller reaches a value
 * through the full nesting, for example Content.CompiledContent.Bin.ParticleEffects.campfire,
 * which yields CompiledContent\bin\ParticleEffects\campfire. Nothing here opens, checks or caches
 * a file: the strings are plain text handed to whatever code loads the asset. Every member is a
 * compile-time constant, so there is no state to share and no call order. Content has no access
 * modifier, so as a top-level class it is internal, and so are these constants.
 */
using System;

namespace SignsOfLife
{
	partial class Content
	{
		public static partial class CompiledContent
		{
			public static partial class Bin
			{
				public static partial class ParticleEffects
				{
					/// <summary>
					/// Each value is a regular string literal, not a verbatim one, so every doubled
					/// backslash compiles to a single backslash. This one holds
					/// CompiledContent\bin\ParticleEffects\accidental_flame_thing: three folder
					/// segments and a file name, with no extension and no leading separator, so it
					/// is a relative path. Because these are const fields, the compiler copies the
					/// text into each place that uses them, including other compiled assemblies.
					/// Editing a value therefore reaches a caller only when that caller's code is
					/// rebuilt.
					/// </summary>
					public const String accidental_flame_thing = "CompiledContent\\bin\\ParticleEffects\\accidental_flame_thing";
					/// <summary>
					/// Being constants, these values work where C# demands compile-time values,
					/// such as case labels in a switch over an effect path, attribute arguments and
					/// default parameter values. A static readonly field could not be used in those
					/// places, so changing these to fields would break any such use.
					/// </summary>
					public const String airstrike_beacon = "CompiledContent\\bin\\ParticleEffects\\airstrike_beacon";
					/// <summary>
					/// A field is named after the last segment of its path, so ant_death holds
					/// ...\ParticleEffects\ant_death. Where a file name cannot be used as is, the
					/// field name is adjusted: a leading capital is lowered and spaces are dropped.
					/// The value keeps the file's exact spelling, as shown at gPS_beacon and
					/// blood_sprayVERYWIP. Two file names that differ only in the case of their
					/// first letter, or only by spaces, would map to the same identifier, and the
					/// compiler rejects duplicate member names in a class.
					/// </summary>
					public const String ant_death = "CompiledContent\\bin\\ParticleEffects\\ant_death";
					/// <summary>
					/// The ant_ constants down to ant_waste_chunks share a prefix only as text.
					/// Nothing gathers them into an array or lookup, so code that wants every ant
					/// effect must name each constant itself.
					/// </summary>
					public const String ant_dung_impact = "CompiledContent\\bin\\ParticleEffects\\ant_dung_impact";
					public const String ant_egg_splat = "CompiledContent\\bin\\ParticleEffects\\ant_egg_splat";
					public const String ant_foodstash_break = "CompiledContent\\bin\\ParticleEffects\\ant_foodstash_break";
					public const String ant_foodstash_hit = "CompiledContent\\bin\\ParticleEffects\\ant_foodstash_hit";
					public const String ant_goo_spray = "CompiledContent\\bin\\ParticleEffects\\ant_goo_spray";
					public const String ant_hive_chunks = "CompiledContent\\bin\\ParticleEffects\\ant_hive_chunks";
					public const String ant_hive_spray = "CompiledContent\\bin\\ParticleEffects\\ant_hive_spray";
					public const String ant_humus_spray = "CompiledContent\\bin\\ParticleEffects\\ant_humus_spray";
					public const String ant_jelly_idle = "CompiledContent\\bin\\ParticleEffects\\ant_jelly_idle";
					public const String ant_larva_squish = "CompiledContent\\bin\\ParticleEffects\\ant_larva_squish";
					public const String ant_spit_impact = "CompiledContent\\bin\\ParticleEffects\\ant_spit_impact";
					public const String ant_spit_projectile = "CompiledContent\\bin\\ParticleEffects\\ant_spit_projectile";
					public const String ant_waste_chunks = "CompiledContent\\bin\\ParticleEffects\\ant_waste_chunks";
					public const String armorlocker_dust_lighting = "CompiledContent\\bin\\ParticleEffects\\armorlocker_dust_lighting";
					/// <summary>
					/// Five asteroid_ paths start here. asteroid_spray and asteroid_wall_destroyed
					/// are separate files from the boulder, ceiling and spike ones, so each call
					/// site has to pick the one it needs.
					/// </summary>
					public const String asteroid_boulder_impact = "CompiledContent\\bin\\ParticleEffects\\asteroid_boulder_impact";
					public const String asteroid_ceiling_crumble = "CompiledContent\\bin\\ParticleEffects\\asteroid_ceiling_crumble";
					public const String asteroid_spike_break = "CompiledContent\\bin\\ParticleEffects\\asteroid_spike_break";
					public const String asteroid_spray = "CompiledContent\\bin\\ParticleEffects\\asteroid_spray";
					public const String asteroid_wall_destroyed = "CompiledContent\\bin\\ParticleEffects\\asteroid_wall_destroyed";
					/// <summary>
					/// bangsnap and firework_bangSnap further down are two distinct paths. They
					/// differ in prefix and in the case of the S, so one cannot stand in for the
					/// other on a case-sensitive file system.
					/// </summary>
					public const String bangsnap = "CompiledContent\\bin\\ParticleEffects\\bangsnap";
					public const String barrel_bomb = "CompiledContent\\bin\\ParticleEffects\\barrel_bomb";
					public const String basalt_deposit_chunks = "CompiledContent\\bin\\ParticleEffects\\basalt_deposit_chunks";
					/// <summary>
					/// best_fire and best_fire_with_smoke are separate files. Adding smoke means
					/// choosing the other constant; this class offers no option or flag that
					/// switches between them.
					/// </summary>
					public const String best_fire = "CompiledContent\\bin\\ParticleEffects\\best_fire";
					public const String best_fire_with_smoke = "CompiledContent\\bin\\ParticleEffects\\best_fire_with_smoke";
					public const String blastfruit = "CompiledContent\\bin\\ParticleEffects\\blastfruit";
					/// <summary>
					/// The file segment of this path holds two spaces. A C# identifier cannot
					/// contain spaces, so the field name joins the words while the value keeps the
					/// spaces. Any code that passes this path on as a command-line argument or URL
					/// has to allow for them. The path also begins with the same text as
					/// blood_spray on the next line, so a prefix match on "blood_spray" finds both.
					/// </summary>
					public const String blood_sprayVERYWIP = "CompiledContent\\bin\\ParticleEffects\\blood_spray VERY WIP";
					public const String blood_spray = "CompiledContent\\bin\\ParticleEffects\\blood_spray";
					public const String blue_fire = "CompiledContent\\bin\\ParticleEffects\\blue_fire";
					public const String brick_spray = "CompiledContent\\bin\\ParticleEffects\\brick_spray";
					/// <summary>
					/// The file names from here to buff_mechington_smoke begin with either
					/// buffmechington_ or buff_mechington_, with and without an underscore. A
					/// search or prefix match for one spelling therefore misses the constants that
					/// use the other.
					/// </summary>
					public const String buffmechington_energyegg = "CompiledContent\\bin\\ParticleEffects\\buffmechington_energyegg";
					public const String buffmechington_energyegg_burnpatch = "CompiledContent\\bin\\ParticleEffects\\buffmechington_energyegg_burnpatch";
					public const String buffmechington_energyegg_explosion = "CompiledContent\\bin\\ParticleEffects\\buffmechington_energyegg_explosion";
					public const String buffmechington_wingturret_charge = "CompiledContent\\bin\\ParticleEffects\\buffmechington_wingturret_charge";
					public const String buff_mechington_blastoff_blast = "CompiledContent\\bin\\ParticleEffects\\buff_mechington_blastoff_blast";
					/// <summary>
					/// blastFlip and idleFlip below are separate files from blast and idle. Picking
					/// the flipped variant means choosing a different constant; nothing here pairs
					/// each path with its Flip counterpart.
					/// </summary>
					public const String buff_mechington_blastoff_blastFlip = "CompiledContent\\bin\\ParticleEffects\\buff_mechington_blastoff_blastFlip";
					/// <summary>
					/// The capitals in DEV survive in both the field name and the value. The
					/// renaming rule touches only the first letter, and this name already starts in
					/// lower case.
					/// </summary>
					public const String buff_mechington_blastoff_DEV = "CompiledContent\\bin\\ParticleEffects\\buff_mechington_blastoff_DEV";
					public const String buff_mechington_blastoff_glow = "CompiledContent\\bin\\ParticleEffects\\buff_mechington_blastoff_glow";
					public const String buff_mechington_blastoff_idle = "CompiledContent\\bin\\ParticleEffects\\buff_mechington_blastoff_idle";
					public const String buff_mechington_blastoff_idleFlip = "CompiledContent\\bin\\ParticleEffects\\buff_mechington_blastoff_idleFlip";
					public const String buff_mechington_damage = "CompiledContent\\bin\\ParticleEffects\\buff_mechington_damage";
					public const String buff_mechington_damage_jet = "CompiledContent\\bin\\ParticleEffects\\buff_mechington_damage_jet";
					public const String buff_mechington_headlaser_explosion = "CompiledContent\\bin\\ParticleEffects\\buff_mechington_headlaser_explosion";
					public const String buff_mechington_headlaser_tell = "CompiledContent\\bin\\ParticleEffects\\buff_mechington_headlaser_tell";
					public const String buff_mechington_smoke = "CompiledContent\\bin\\ParticleEffects\\buff_mechington_smoke";
					/// <summary>
					/// The 32 is only part of the file name. The class gives it no numeric meaning,
					/// so a different number would need a different file and a new constant.
					/// </summary>
					public const String build_line_32 = "CompiledContent\\bin\\ParticleEffects\\build_line_32";
					public const String bullet_collision_metal = "CompiledContent\\bin\\ParticleEffects\\bullet_collision_metal";
					/// <summary>
					/// The bush_ constants differ only in their middle word, except bush_leaves,
					/// which has no _destroy suffix. Code that builds one name from another by
					/// swapping the middle word would not find a bush_leaves_destroy path here.
					/// </summary>
					public const String bush_bana_destroy = "CompiledContent\\bin\\ParticleEffects\\bush_bana_destroy";
					public const String bush_bloo_destroy = "CompiledContent\\bin\\ParticleEffects\\bush_bloo_destroy";
					public const String bush_leaves = "CompiledContent\\bin\\ParticleEffects\\bush_leaves";
					public const String bush_pebbly_destroy = "CompiledContent\\bin\\ParticleEffects\\bush_pebbly_destroy";
					public const String buttSlam_impact = "CompiledContent\\bin\\ParticleEffects\\buttSlam_impact";
					/// <summary>
					/// campfire and campfire_expired are two files. Moving between the two effects
					/// means the caller swaps which constant it passes.
					/// </summary>
					public const String campfire = "CompiledContent\\bin\\ParticleEffects\\campfire";
					public const String campfire_expired = "CompiledContent\\bin\\ParticleEffects\\campfire_expired";
					public const String candle_flame = "CompiledContent\\bin\\ParticleEffects\\candle_flame";
					public const String castLight = "CompiledContent\\bin\\ParticleEffects\\castLight";
					/// <summary>
					/// Four paths here contain chaotic_dynamo, and two more under
					/// spell_chaotic_dynamo share the same text with a spell_ prefix. Each of the
					/// six is its own file, so a text search for chaotic_dynamo returns all six.
					/// </summary>
					public const String chaotic_dynamo = "CompiledContent\\bin\\ParticleEffects\\chaotic_dynamo";
					public const String chaotic_dynamo_impact = "CompiledContent\\bin\\ParticleEffects\\chaotic_dynamo_impact";
					public const String chaotic_dynamo_impact_mockup = "CompiledContent\\bin\\ParticleEffects\\chaotic_dynamo_impact_mockup";
					public const String chaotic_dynamo_mockup = "CompiledContent\\bin\\ParticleEffects\\chaotic_dynamo_mockup";
					/// <summary>
					/// Three strengths appear as the suffixes low, medium and full, and each has a
					/// matching charge_cannon_impact_ path. The constants are declared in name
					/// order, which gives full, impact_full, impact_low, impact_medium, low,
					/// medium. Declaration order therefore does not follow strength, and code that
					/// maps a charge level to its effect and impact has to pair them by suffix.
					/// </summary>
					public const String charge_cannon_full = "CompiledContent\\bin\\ParticleEffects\\charge_cannon_full";
					public const String charge_cannon_impact_full = "CompiledContent\\bin\\ParticleEffects\\charge_cannon_impact_full";
					public const String charge_cannon_impact_low = "CompiledContent\\bin\\ParticleEffects\\charge_cannon_impact_low";
					public const String charge_cannon_impact_medium = "CompiledContent\\bin\\ParticleEffects\\charge_cannon_impact_medium";
					public const String charge_cannon_low = "CompiledContent\\bin\\ParticleEffects\\charge_cannon_low";
					public const String charge_cannon_medium = "CompiledContent\\bin\\ParticleEffects\\charge_cannon_medium";
					public const String chicken_death = "CompiledContent\\bin\\ParticleEffects\\chicken_death";
					public const String chicken_feathers = "CompiledContent\\bin\\ParticleEffects\\chicken_feathers";
					public const String clay_spray = "CompiledContent\\bin\\ParticleEffects\\clay_spray";
					public const String cleaning_bot_explode = "CompiledContent\\bin\\ParticleEffects\\cleaning_bot_explode";
					public const String clouds = "CompiledContent\\bin\\ParticleEffects\\clouds";
					/// <summary>
					/// crawlerLoam_spray and place_crawlerLoam keep the capital L inside the name
					/// in both field and value. Only a first letter is lowered when names are
					/// formed, so inner capitals must match the file exactly.
					/// </summary>
					public const String crawlerLoam_spray = "CompiledContent\\bin\\ParticleEffects\\crawlerLoam_spray";
					public const String crawler_blood_spray = "CompiledContent\\bin\\ParticleEffects\\crawler_blood_spray";
					public const String crawler_eye_deathDrip = "CompiledContent\\bin\\ParticleEffects\\crawler_eye_deathDrip";
					public const String crawler_eye_deathPuke = "CompiledContent\\bin\\ParticleEffects\\crawler_eye_deathPuke";
					public const String crawler_medusa_bleed = "CompiledContent\\bin\\ParticleEffects\\crawler_medusa_bleed";
					/// <summary>
					/// The trailing 0 and 1 are part of the literals, so the two sprays are
					/// separate constants, not entries in an array. Selecting one by index needs
					/// caller code that maps 0 and 1 to these two fields.
					/// </summary>
					public const String crawler_medusa_bloodSpray0 = "CompiledContent\\bin\\ParticleEffects\\crawler_medusa_bloodSpray0";
					public const String crawler_medusa_bloodSpray1 = "CompiledContent\\bin\\ParticleEffects\\crawler_medusa_bloodSpray1";
					public const String crawler_medusa_brainBreak = "CompiledContent\\bin\\ParticleEffects\\crawler_medusa_brainBreak";
					public const String crawler_medusa_brainDeathBloodSpurt = "CompiledContent\\bin\\ParticleEffects\\crawler_medusa_brainDeathBloodSpurt";
					public const String crawler_medusa_cTissueBreak = "CompiledContent\\bin\\ParticleEffects\\crawler_medusa_cTissueBreak";
					public const String crawler_medusa_guts = "CompiledContent\\bin\\ParticleEffects\\crawler_medusa_guts";
					public const String crawler_medusa_partBreak = "CompiledContent\\bin\\ParticleEffects\\crawler_medusa_partBreak";
					public const String crawler_medusa_plate_break = "CompiledContent\\bin\\ParticleEffects\\crawler_medusa_plate_break";
					public const String crawler_medusa_spike_break = "CompiledContent\\bin\\ParticleEffects\\crawler_medusa_spike_break";
					public const String crawler_pod_death = "CompiledContent\\bin\\ParticleEffects\\crawler_pod_death";
					public const String crawler_shield_bash = "CompiledContent\\bin\\ParticleEffects\\crawler_shield_bash";
					public const String crawler_shield_primarySpikeImpact = "CompiledContent\\bin\\ParticleEffects\\crawler_shield_primarySpikeImpact";
					public const String crawler_shield_primarySpikeReady = "CompiledContent\\bin\\ParticleEffects\\crawler_shield_primarySpikeReady";
					public const String crawler_spikeHazard_destroy = "CompiledContent\\bin\\ParticleEffects\\crawler_spikeHazard_destroy";
					/// <summary>
					/// As with the buff mechington group, these file names use two spellings,
					/// cricketdrone_ and cricket_drone_. A prefix match on either form catches only
					/// some of the six paths.
					/// </summary>
					public const String cricketdrone_beam_impact = "CompiledContent\\bin\\ParticleEffects\\cricketdrone_beam_impact";
					public const String cricketdrone_damaged_sparks = "CompiledContent\\bin\\ParticleEffects\\cricketdrone_damaged_sparks";
					public const String cricketdrone_death_jointbreak = "CompiledContent\\bin\\ParticleEffects\\cricketdrone_death_jointbreak";
					public const String cricketdrone_radiator_damage = "CompiledContent\\bin\\ParticleEffects\\cricketdrone_radiator_damage";
					public const String cricket_drone_base_damaged = "CompiledContent\\bin\\ParticleEffects\\cricket_drone_base_damaged";
					public const String cricket_drone_cannon_fire = "CompiledContent\\bin\\ParticleEffects\\cricket_drone_cannon_fire";
					/// <summary>
					/// cryopistol_ice and cryopistol_ice_shatter are two files. The first name is a
					/// prefix of the second, so a starts-with test on the shorter name also matches
					/// the longer one.
					/// </summary>
					public const String cryopistol_ice = "CompiledContent\\bin\\ParticleEffects\\cryopistol_ice";
					public const String cryopistol_ice_shatter = "CompiledContent\\bin\\ParticleEffects\\cryopistol_ice_shatter";
					public const String decoy_generator_active = "CompiledContent\\bin\\ParticleEffects\\decoy_generator_active";
					public const String dirt_deposit_chunks = "CompiledContent\\bin\\ParticleEffects\\dirt_deposit_chunks";
					public const String dirt_kickup = "CompiledContent\\bin\\ParticleEffects\\dirt_kickup";
					public const String dirt_spray = "CompiledContent\\bin\\ParticleEffects\\dirt_spray";
					public const String dripper_acid_drip = "CompiledContent\\bin\\ParticleEffects\\dripper_acid_drip";
					public const String dripper_acid_splash = "CompiledContent\\bin\\ParticleEffects\\dripper_acid_splash";
					/// <summary>
					/// The duglette_ paths here are separate from tree_duglette_destroy further
					/// down. Only the pot and flash powder files start with duglette_.
					/// </summary>
					public const String duglette_flash_powder = "CompiledContent\\bin\\ParticleEffects\\duglette_flash_powder";
					public const String duglette_poison_pot_break = "CompiledContent\\bin\\ParticleEffects\\duglette_poison_pot_break";
					public const String duglette_pot_break = "CompiledContent\\bin\\ParticleEffects\\duglette_pot_break";
					public const String eat_it_explosion = "CompiledContent\\bin\\ParticleEffects\\eat_it_explosion";
					public const String eat_it_flare = "CompiledContent\\bin\\ParticleEffects\\eat_it_flare";
					public const String egg_splat = "CompiledContent\\bin\\ParticleEffects\\egg_splat";
					public const String electricityTest = "CompiledContent\\bin\\ParticleEffects\\electricityTest";
					public const String electricity_ball = "CompiledContent\\bin\\ParticleEffects\\electricity_ball";
					public const String electricity_point = "CompiledContent\\bin\\ParticleEffects\\electricity_point";
					public const String electron_welder_tip = "CompiledContent\\bin\\ParticleEffects\\electron_welder_tip";
					/// <summary>
					/// energybomb has one follow-up path, energybomb_explosion, while energycharge
					/// has two, _charge and _explosion. The families do not have the same set of
					/// suffixes, so a name built by appending _charge to energybomb names no
					/// constant here.
					/// </summary>
					public const String energybomb = "CompiledContent\\bin\\ParticleEffects\\energybomb";
					public const String energybomb_explosion = "CompiledContent\\bin\\ParticleEffects\\energybomb_explosion";
					public const String energycharge = "CompiledContent\\bin\\ParticleEffects\\energycharge";
					public const String energycharge_charge = "CompiledContent\\bin\\ParticleEffects\\energycharge_charge";
					public const String energycharge_explosion = "CompiledContent\\bin\\ParticleEffects\\energycharge_explosion";
					public const String energy_residue = "CompiledContent\\bin\\ParticleEffects\\energy_residue";
					public const String energy_shotgun_concept = "CompiledContent\\bin\\ParticleEffects\\energy_shotgun_concept";
					/// <summary>
					/// energy_slicer_impact and energy_slicer_impact_test are distinct paths.
					/// Dropping or adding the suffix changes which file is named.
					/// </summary>
					public const String energy_slicer_impact = "CompiledContent\\bin\\ParticleEffects\\energy_slicer_impact";
					public const String energy_slicer_impact_test = "CompiledContent\\bin\\ParticleEffects\\energy_slicer_impact_test";
					public const String energy_wave = "CompiledContent\\bin\\ParticleEffects\\energy_wave";
					public const String entropy_blade_collision = "CompiledContent\\bin\\ParticleEffects\\entropy_blade_collision";
					public const String explosion_gib_hot = "CompiledContent\\bin\\ParticleEffects\\explosion_gib_hot";
					public const String explosion_potion = "CompiledContent\\bin\\ParticleEffects\\explosion_potion";
					public const String explosive_chicken_death = "CompiledContent\\bin\\ParticleEffects\\explosive_chicken_death";
					public const String extinguisher_concept = "CompiledContent\\bin\\ParticleEffects\\extinguisher_concept";
					/// <summary>
					/// fabulous and fabulous_explosion form a pair whose second name extends the
					/// first. A prefix match on fabulous returns both.
					/// </summary>
					public const String fabulous = "CompiledContent\\bin\\ParticleEffects\\fabulous";
					public const String fabulous_explosion = "CompiledContent\\bin\\ParticleEffects\\fabulous_explosion";
					public const String falling_leaves = "CompiledContent\\bin\\ParticleEffects\\falling_leaves";
					public const String firepot_impact = "CompiledContent\\bin\\ParticleEffects\\firepot_impact";
					public const String firestarter_concept = "CompiledContent\\bin\\ParticleEffects\\firestarter_concept";
					public const String firestarter_ignite = "CompiledContent\\bin\\ParticleEffects\\firestarter_ignite";
					/// <summary>
					/// The firework_ constants run to firework_sparkler. Their sub-names keep inner
					/// capitals, such as bangSnap, bottleRocket and romanCandle, which have to
					/// match the files exactly on a case-sensitive file system.
					/// </summary>
					public const String firework_bangSnap = "CompiledContent\\bin\\ParticleEffects\\firework_bangSnap";
					public const String firework_bottleRocket = "CompiledContent\\bin\\ParticleEffects\\firework_bottleRocket";
					public const String firework_bottleRocket_trail = "CompiledContent\\bin\\ParticleEffects\\firework_bottleRocket_trail";
					public const String firework_fireCracker = "CompiledContent\\bin\\ParticleEffects\\firework_fireCracker";
					public const String firework_m80 = "CompiledContent\\bin\\ParticleEffects\\firework_m80";
					/// <summary>
					/// Four colours, blue, green, red and yellow, each have an impact path here and
					/// a trail path in the next four constants. The colour exists only as text in
					/// the file name. Matching a trail to its impact means choosing the two
					/// constants that end in the same colour word.
					/// </summary>
					public const String firework_romanCandle_impact_blue = "CompiledContent\\bin\\ParticleEffects\\firework_romanCandle_impact_blue";
					public const String firework_romanCandle_impact_green = "CompiledContent\\bin\\ParticleEffects\\firework_romanCandle_impact_green";
					public const String firework_romanCandle_impact_red = "CompiledContent\\bin\\ParticleEffects\\firework_romanCandle_impact_red";
					public const String firework_romanCandle_impact_yellow = "CompiledContent\\bin\\ParticleEffects\\firework_romanCandle_impact_yellow";
					public const String firework_romanCandle_trail_blue = "CompiledContent\\bin\\ParticleEffects\\firework_romanCandle_trail_blue";
					public const String firework_romanCandle_trail_green = "CompiledContent\\bin\\ParticleEffects\\firework_romanCandle_trail_green";
					public const String firework_romanCandle_trail_red = "CompiledContent\\bin\\ParticleEffects\\firework_romanCandle_trail_red";
					public const String firework_romanCandle_trail_yellow = "CompiledContent\\bin\\ParticleEffects\\firework_romanCandle_trail_yellow";
					public const String firework_saturnMissile_launch = "CompiledContent\\bin\\ParticleEffects\\firework_saturnMissile_launch";
					/// <summary>
					/// The smoke bomb paths come in pink and red only, not the four colours of the
					/// roman candle set. A colour valid there, such as blue, has no smokeBomb
					/// constant here.
					/// </summary>
					public const String firework_smokeBomb_pink = "CompiledContent\\bin\\ParticleEffects\\firework_smokeBomb_pink";
					public const String firework_smokeBomb_red = "CompiledContent\\bin\\ParticleEffects\\firework_smokeBomb_red";
					public const String firework_sparkler = "CompiledContent\\bin\\ParticleEffects\\firework_sparkler";
					/// <summary>
					/// Four fuel grades, efficient, standard, superior and xenite, each have a
					/// fire_fuel_ file. The names are listed in alphabetical order, which says
					/// nothing about how the grades rank.
					/// </summary>
					public const String fire_fuel_efficient = "CompiledContent\\bin\\ParticleEffects\\fire_fuel_efficient";
					public const String fire_fuel_standard = "CompiledContent\\bin\\ParticleEffects\\fire_fuel_standard";
					public const String fire_fuel_superior = "CompiledContent\\bin\\ParticleEffects\\fire_fuel_superior";
					public const String fire_fuel_xenite = "CompiledContent\\bin\\ParticleEffects\\fire_fuel_xenite";
					public const String fire_uppercut = "CompiledContent\\bin\\ParticleEffects\\fire_uppercut";
					public const String flamethrower = "CompiledContent\\bin\\ParticleEffects\\flamethrower";
					public const String flame_point = "CompiledContent\\bin\\ParticleEffects\\flame_point";
					public const String flancer_arm_break = "CompiledContent\\bin\\ParticleEffects\\flancer_arm_break";
					public const String flancer_core_break = "CompiledContent\\bin\\ParticleEffects\\flancer_core_break";
					/// <summary>
					/// Eight paths start with flare. Plain flare is also a prefix of the other
					/// seven names, so a starts-with test on it matches the whole group.
					/// </summary>
					public const String flare = "CompiledContent\\bin\\ParticleEffects\\flare";
					public const String flare_amber = "CompiledContent\\bin\\ParticleEffects\\flare_amber";
					public const String flare_electric = "CompiledContent\\bin\\ParticleEffects\\flare_electric";
					public const String flare_electric_impact = "CompiledContent\\bin\\ParticleEffects\\flare_electric_impact";
					public const String flare_hq = "CompiledContent\\bin\\ParticleEffects\\flare_hq";
					public const String flare_rocket = "CompiledContent\\bin\\ParticleEffects\\flare_rocket";
					public const String flare_rocket_explosion = "CompiledContent\\bin\\ParticleEffects\\flare_rocket_explosion";
					public const String flare_sticky = "CompiledContent\\bin\\ParticleEffects\\flare_sticky";
					public const String flyer_javelin_break = "CompiledContent\\bin\\ParticleEffects\\flyer_javelin_break";
					public const String frosty = "CompiledContent\\bin\\ParticleEffects\\frosty";
					public const String gas_test = "CompiledContent\\bin\\ParticleEffects\\gas_test";
					public const String generic_break = "CompiledContent\\bin\\ParticleEffects\\generic_break";
					/// <summary>
					/// The geoguy_ paths are separate from geo_fist_strike and geothermal_emission.
					/// Those two share only the letters geo, so a match on geoguy_ excludes them.
					/// </summary>
					public const String geoguy_corpse_glow = "CompiledContent\\bin\\ParticleEffects\\geoguy_corpse_glow";
					public const String geoguy_death = "CompiledContent\\bin\\ParticleEffects\\geoguy_death";
					public const String geoguy_gib_trail = "CompiledContent\\bin\\ParticleEffects\\geoguy_gib_trail";
					public const String geothermal_emission = "CompiledContent\\bin\\ParticleEffects\\geothermal_emission";
					public const String geo_fist_strike = "CompiledContent\\bin\\ParticleEffects\\geo_fist_strike";
					/// <summary>
					/// Of the ghost paths, only this one starts ghost_blade_. The other four start
					/// ghost_ followed by death, mist or soul, so a prefix of ghost_ covers all
					/// five while ghost_soul_ covers two.
					/// </summary>
					public const String ghost_blade_soulRelease_active_red = "CompiledContent\\bin\\ParticleEffects\\ghost_blade_soulRelease_active_red";
					public const String ghost_death = "CompiledContent\\bin\\ParticleEffects\\ghost_death";
					public const String ghost_mist = "CompiledContent\\bin\\ParticleEffects\\ghost_mist";
					public const String ghost_soul_damage = "CompiledContent\\bin\\ParticleEffects\\ghost_soul_damage";
					public const String ghost_soul_drain_aura = "CompiledContent\\bin\\ParticleEffects\\ghost_soul_drain_aura";
					public const String glass_viewport_break = "CompiledContent\\bin\\ParticleEffects\\glass_viewport_break";
					public const String glow_potion_explode = "CompiledContent\\bin\\ParticleEffects\\glow_potion_explode";
					/// <summary>
					/// The golem_ file names mix camelCase and underscores, for example
					/// projectileEmerge_dirt and projectileFire. Each has to be used exactly as
					/// spelled.
					/// </summary>
					public const String golem_emerge_dirtChunks = "CompiledContent\\bin\\ParticleEffects\\golem_emerge_dirtChunks";
					public const String golem_projectileEmerge_dirt = "CompiledContent\\bin\\ParticleEffects\\golem_projectileEmerge_dirt";
					public const String golem_projectileFire = "CompiledContent\\bin\\ParticleEffects\\golem_projectileFire";
					public const String golem_projectileLift_dirt = "CompiledContent\\bin\\ParticleEffects\\golem_projectileLift_dirt";
					public const String golem_projectileTrail_dirt = "CompiledContent\\bin\\ParticleEffects\\golem_projectileTrail_dirt";
					/// <summary>
					/// The file segment is GPS_beacon, with three capitals, but the field begins in
					/// lower case as gPS_beacon. nameof(gPS_beacon) returns "gPS_beacon", which
					/// does not match the file name on a case-sensitive file system. Code should
					/// pass the constant's value rather than a name built from the field.
					/// </summary>
					public const String gPS_beacon = "CompiledContent\\bin\\ParticleEffects\\GPS_beacon";
					public const String granite_deposit_chunks = "CompiledContent\\bin\\ParticleEffects\\granite_deposit_chunks";
					public const String granite_spray = "CompiledContent\\bin\\ParticleEffects\\granite_spray";
					public const String grass_kickup = "CompiledContent\\bin\\ParticleEffects\\grass_kickup";
					public const String grass_spray = "CompiledContent\\bin\\ParticleEffects\\grass_spray";
					/// <summary>
					/// gravity and gravlift_active are unrelated paths, although gravlift contains
					/// the first four letters of gravity.
					/// </summary>
					public const String gravity = "CompiledContent\\bin\\ParticleEffects\\gravity";
					public const String gravlift_active = "CompiledContent\\bin\\ParticleEffects\\gravlift_active";
					public const String grenade_fuse = "CompiledContent\\bin\\ParticleEffects\\grenade_fuse";
					public const String grub_nectar_impact = "CompiledContent\\bin\\ParticleEffects\\grub_nectar_impact";
					public const String grub_nectar_trail = "CompiledContent\\bin\\ParticleEffects\\grub_nectar_trail";
					/// <summary>
					/// The same renaming applies here: the value ends in HE_grenade while the field
					/// starts hE_. Only the value matches the file.
					/// </summary>
					public const String hE_grenade = "CompiledContent\\bin\\ParticleEffects\\HE_grenade";
					public const String hornet_tip = "CompiledContent\\bin\\ParticleEffects\\hornet_tip";
					/// <summary>
					/// The ice_ paths include ice_patch32x1, whose digits follow the word with no
					/// separator. This differs from ignite_32x1 on the next lines, where an
					/// underscore comes before the numbers.
					/// </summary>
					public const String ice_break = "CompiledContent\\bin\\ParticleEffects\\ice_break";
					public const String ice_bullet = "CompiledContent\\bin\\ParticleEffects\\ice_bullet";
					public const String ice_patch32x1 = "CompiledContent\\bin\\ParticleEffects\\ice_patch32x1";
					public const String ice_point = "CompiledContent\\bin\\ParticleEffects\\ice_point";
					/// <summary>
					/// ignite_1x32 and ignite_32x1 differ only in the order of their two numbers,
					/// and ignite_32x32 repeats one number. Each is a separate file, so swapping
					/// the numbers selects another effect instead of failing.
					/// </summary>
					public const String ignite_1x32 = "CompiledContent\\bin\\ParticleEffects\\ignite_1x32";
					public const String ignite_32x1 = "CompiledContent\\bin\\ParticleEffects\\ignite_32x1";
					public const String ignite_32x32 = "CompiledContent\\bin\\ParticleEffects\\ignite_32x32";
					/// <summary>
					/// impact16 and impact32 carry their numbers with no separator.
					/// impact_rod_detonate and impact_side_concept, just below, start with impact_
					/// instead, so a prefix of "impact_" skips these two.
					/// </summary>
					public const String impact16 = "CompiledContent\\bin\\ParticleEffects\\impact16";
					public const String impact32 = "CompiledContent\\bin\\ParticleEffects\\impact32";
					public const String impact_rod_detonate = "CompiledContent\\bin\\ParticleEffects\\impact_rod_detonate";
					public const String impact_side_concept = "CompiledContent\\bin\\ParticleEffects\\impact_side_concept";
					public const String impaler_death = "CompiledContent\\bin\\ParticleEffects\\impaler_death";
					public const String iron_grill_fire = "CompiledContent\\bin\\ParticleEffects\\iron_grill_fire";
					public const String item_of_interest = "CompiledContent\\bin\\ParticleEffects\\item_of_interest";
					/// <summary>
					/// jetpacktest and jetpack_test differ only by an underscore, in both the field
					/// and the file name, so they are two files. A typo that adds or drops the
					/// underscore still compiles and quietly picks the other one.
					/// </summary>
					public const String jetpacktest = "CompiledContent\\bin\\ParticleEffects\\jetpacktest";
					public const String jetpack_test = "CompiledContent\\bin\\ParticleEffects\\jetpack_test";
					public const String larval_bg_destroy = "CompiledContent\\bin\\ParticleEffects\\larval_bg_destroy";
					public const String laser_outline_emitter = "CompiledContent\\bin\\ParticleEffects\\laser_outline_emitter";
					public const String laser_pistol_shield = "CompiledContent\\bin\\ParticleEffects\\laser_pistol_shield";
					public const String limestone_deposit_chunks = "CompiledContent\\bin\\ParticleEffects\\limestone_deposit_chunks";
					public const String limestone_spray = "CompiledContent\\bin\\ParticleEffects\\limestone_spray";
					public const String lit_fuse = "CompiledContent\\bin\\ParticleEffects\\lit_fuse";
					public const String loadtest = "CompiledContent\\bin\\ParticleEffects\\loadtest";
					public const String marble_deposit_chunks = "CompiledContent\\bin\\ParticleEffects\\marble_deposit_chunks";
					public const String marble_spray = "CompiledContent\\bin\\ParticleEffects\\marble_spray";
					/// <summary>
					/// markRune and markRune_location keep the capital R. The first name is a
					/// prefix of the second.
					/// </summary>
					public const String markRune = "CompiledContent\\bin\\ParticleEffects\\markRune";
					public const String markRune_location = "CompiledContent\\bin\\ParticleEffects\\markRune_location";
					/// <summary>
					/// The material_ constants cover a dispenser, a grinder and a printer. The two
					/// grinder paths differ only in their final camelCase word, grindParticles and
					/// hopperParticles.
					/// </summary>
					public const String material_dispenser_tray = "CompiledContent\\bin\\ParticleEffects\\material_dispenser_tray";
					public const String material_grinder_grindParticles = "CompiledContent\\bin\\ParticleEffects\\material_grinder_grindParticles";
					public const String material_grinder_hopperParticles = "CompiledContent\\bin\\ParticleEffects\\material_grinder_hopperParticles";
					public const String material_printer_head = "CompiledContent\\bin\\ParticleEffects\\material_printer_head";
					public const String mechington_egg_explosion = "CompiledContent\\bin\\ParticleEffects\\mechington_egg_explosion";
					public const String meg_digger_emission = "CompiledContent\\bin\\ParticleEffects\\meg_digger_emission";
					public const String meg_grabber_emission = "CompiledContent\\bin\\ParticleEffects\\meg_grabber_emission";
					public const String meg_station_flashFX = "CompiledContent\\bin\\ParticleEffects\\meg_station_flashFX";
					public const String meteor = "CompiledContent\\bin\\ParticleEffects\\meteor";
					/// <summary>
					/// Three muzzle flash paths share the muzzle_flash prefix. The plain one is a
					/// prefix of the other two.
					/// </summary>
					public const String muzzle_flash = "CompiledContent\\bin\\ParticleEffects\\muzzle_flash";
					public const String muzzle_flash_blue_gun = "CompiledContent\\bin\\ParticleEffects\\muzzle_flash_blue_gun";
					public const String muzzle_flash_flaregun = "CompiledContent\\bin\\ParticleEffects\\muzzle_flash_flaregun";
					public const String night_bugs = "CompiledContent\\bin\\ParticleEffects\\night_bugs";
					/// <summary>
					/// Six onHitMelee variants differ only in their capitalised last word: Ant,
					/// Frost, Heat, Poison, Vanilla and Xenite. There is no underscore before that
					/// word, so building a name means joining the word directly to onHitMelee with
					/// its capital intact.
					/// </summary>
					public const String onHitMeleeAnt = "CompiledContent\\bin\\ParticleEffects\\onHitMeleeAnt";
					public const String onHitMeleeFrost = "CompiledContent\\bin\\ParticleEffects\\onHitMeleeFrost";
					public const String onHitMeleeHeat = "CompiledContent\\bin\\ParticleEffects\\onHitMeleeHeat";
					public const String onHitMeleePoison = "CompiledContent\\bin\\ParticleEffects\\onHitMeleePoison";
					public const String onHitMeleeVanilla = "CompiledContent\\bin\\ParticleEffects\\onHitMeleeVanilla";
					public const String onHitMeleeXenite = "CompiledContent\\bin\\ParticleEffects\\onHitMeleeXenite";
					public const String ore_sparkle = "CompiledContent\\bin\\ParticleEffects\\ore_sparkle";
					public const String oven_top_smoke = "CompiledContent\\bin\\ParticleEffects\\oven_top_smoke";
					/// <summary>
					/// Seven colours have paint_splat_ files: blue, green, orange, pink, purple,
					/// red and yellow. This is a wider set than the firework colours above, so a
					/// colour valid here may have no firework constant.
					/// </summary>
					public const String paint_splat_blue = "CompiledContent\\bin\\ParticleEffects\\paint_splat_blue";
					public const String paint_splat_green = "CompiledContent\\bin\\ParticleEffects\\paint_splat_green";
					public const String paint_splat_orange = "CompiledContent\\bin\\ParticleEffects\\paint_splat_orange";
					public const String paint_splat_pink = "CompiledContent\\bin\\ParticleEffects\\paint_splat_pink";
					public const String paint_splat_purple = "CompiledContent\\bin\\ParticleEffects\\paint_splat_purple";
					public const String paint_splat_red = "CompiledContent\\bin\\ParticleEffects\\paint_splat_red";
					public const String paint_splat_yellow = "CompiledContent\\bin\\ParticleEffects\\paint_splat_yellow";
					public const String paper_bag_fire = "CompiledContent\\bin\\ParticleEffects\\paper_bag_fire";
					public const String parasitic_abcess_impact = "CompiledContent\\bin\\ParticleEffects\\parasitic_abcess_impact";
					/// <summary>
					/// As with blood_sprayVERYWIP, the file segment has a space between its two
					/// words and the field name joins them. The space remains in the value.
					/// </summary>
					public const String particlefuckery = "CompiledContent\\bin\\ParticleEffects\\particle fuckery";
					public const String personal_med_bay_heal = "CompiledContent\\bin\\ParticleEffects\\personal_med_bay_heal";
					public const String phosphor_pop = "CompiledContent\\bin\\ParticleEffects\\phosphor_pop";
					public const String pillar_explosion = "CompiledContent\\bin\\ParticleEffects\\pillar_explosion";
					public const String pindlebag_pop = "CompiledContent\\bin\\ParticleEffects\\pindlebag_pop";
					/// <summary>
					/// The place_ constants run to place_tile. place_sand and place_sand1 are
					/// separate files; the 1 is part of the literal, and there is no place_sand0.
					/// </summary>
					public const String place_ant_humus = "CompiledContent\\bin\\ParticleEffects\\place_ant_humus";
					public const String place_brick = "CompiledContent\\bin\\ParticleEffects\\place_brick";
					public const String place_clay = "CompiledContent\\bin\\ParticleEffects\\place_clay";
					public const String place_crawlerLoam = "CompiledContent\\bin\\ParticleEffects\\place_crawlerLoam";
					public const String place_dirt = "CompiledContent\\bin\\ParticleEffects\\place_dirt";
					public const String place_granite = "CompiledContent\\bin\\ParticleEffects\\place_granite";
					public const String place_marble = "CompiledContent\\bin\\ParticleEffects\\place_marble";
					public const String place_sand = "CompiledContent\\bin\\ParticleEffects\\place_sand";
					public const String place_sand1 = "CompiledContent\\bin\\ParticleEffects\\place_sand1";
					public const String place_slate = "CompiledContent\\bin\\ParticleEffects\\place_slate";
					public const String place_stone = "CompiledContent\\bin\\ParticleEffects\\place_stone";
					public const String place_tile = "CompiledContent\\bin\\ParticleEffects\\place_tile";
					public const String plant_seed_dirt = "CompiledContent\\bin\\ParticleEffects\\plant_seed_dirt";
					public const String podthruster_groundscatter = "CompiledContent\\bin\\ParticleEffects\\podthruster_groundscatter";
					public const String pod_entry = "CompiledContent\\bin\\ParticleEffects\\pod_entry";
					public const String poison_spore_pod_trigger = "CompiledContent\\bin\\ParticleEffects\\poison_spore_pod_trigger";
					public const String poison_trap_trigger = "CompiledContent\\bin\\ParticleEffects\\poison_trap_trigger";
					public const String portable_grill_flame = "CompiledContent\\bin\\ParticleEffects\\portable_grill_flame";
					/// <summary>
					/// The potion_ paths come with a _primary suffix, and only clarity, explosion
					/// and heal also have _secondary. Building a potion_glow_secondary name, for
					/// example, gives a path that no constant here holds.
					/// </summary>
					public const String potion_clarity_primary = "CompiledContent\\bin\\ParticleEffects\\potion_clarity_primary";
					public const String potion_clarity_secondary = "CompiledContent\\bin\\ParticleEffects\\potion_clarity_secondary";
					public const String potion_explosion_primary = "CompiledContent\\bin\\ParticleEffects\\potion_explosion_primary";
					public const String potion_explosion_secondary = "CompiledContent\\bin\\ParticleEffects\\potion_explosion_secondary";
					public const String potion_glow_primary = "CompiledContent\\bin\\ParticleEffects\\potion_glow_primary";
					public const String potion_heal_primary = "CompiledContent\\bin\\ParticleEffects\\potion_heal_primary";
					public const String potion_heal_secondary = "CompiledContent\\bin\\ParticleEffects\\potion_heal_secondary";
					public const String potion_influx_primary = "CompiledContent\\bin\\ParticleEffects\\potion_influx_primary";
					public const String potion_poison_primary = "CompiledContent\\bin\\ParticleEffects\\potion_poison_primary";
					public const String potion_shock_primary = "CompiledContent\\bin\\ParticleEffects\\potion_shock_primary";
					public const String potion_sulfur_primary = "CompiledContent\\bin\\ParticleEffects\\potion_sulfur_primary";
					public const String powder_keg = "CompiledContent\\bin\\ParticleEffects\\powder_keg";
					public const String powered_machine_impact = "CompiledContent\\bin\\ParticleEffects\\powered_machine_impact";
					/// <summary>
					/// The file segment is Puck with a capital P, and the field is lower-cased to
					/// puck. Only the value has the file's casing.
					/// </summary>
					public const String puck = "CompiledContent\\bin\\ParticleEffects\\Puck";
					/// <summary>
					/// The pumpkin paths use three spellings of the stem: pumpkinBomb_,
					/// pumpkinSmash_ and pumpkinsnake_, plus pumpkin_snake_ on the attack path. A
					/// match on any single spelling misses the others.
					/// </summary>
					public const String pumpkinBomb_explode = "CompiledContent\\bin\\ParticleEffects\\pumpkinBomb_explode";
					public const String pumpkinBomb_trail = "CompiledContent\\bin\\ParticleEffects\\pumpkinBomb_trail";
					public const String pumpkinSmash_large = "CompiledContent\\bin\\ParticleEffects\\pumpkinSmash_large";
					public const String pumpkinSmash_normal = "CompiledContent\\bin\\ParticleEffects\\pumpkinSmash_normal";
					public const String pumpkinsnake_death = "CompiledContent\\bin\\ParticleEffects\\pumpkinsnake_death";
					public const String pumpkin_snake_attack0 = "CompiledContent\\bin\\ParticleEffects\\pumpkin_snake_attack0";
					/// <summary>
					/// pupa_spit here, and status_pupa_spit and status_spit further down, are three
					/// distinct paths. Their shared text does not link them in code.
					/// </summary>
					public const String pupa_spit = "CompiledContent\\bin\\ParticleEffects\\pupa_spit";
					/// <summary>
					/// The 1920 is only part of the file name, like the other numeric suffixes. No
					/// code here reads or uses it as a number.
					/// </summary>
					public const String rain_1920 = "CompiledContent\\bin\\ParticleEffects\\rain_1920";
					public const String respawner_respawn = "CompiledContent\\bin\\ParticleEffects\\respawner_respawn";
					public const String respawner_scan = "CompiledContent\\bin\\ParticleEffects\\respawner_scan";
					public const String rocket_launcher_explosion_vanilla = "CompiledContent\\bin\\ParticleEffects\\rocket_launcher_explosion_vanilla";
					public const String rocket_trail_vanilla = "CompiledContent\\bin\\ParticleEffects\\rocket_trail_vanilla";
					public const String roots_break = "CompiledContent\\bin\\ParticleEffects\\roots_break";
					public const String ruins_crystal_deposit_break = "CompiledContent\\bin\\ParticleEffects\\ruins_crystal_deposit_break";
					public const String sand_spray = "CompiledContent\\bin\\ParticleEffects\\sand_spray";
					public const String sfg_pop = "CompiledContent\\bin\\ParticleEffects\\sfg_pop";
					/// <summary>
					/// The value ends in SG, in capitals, while the field is sG. This follows the
					/// same rule as gPS_beacon and tNT_blast, so only the value has the file's
					/// casing.
					/// </summary>
					public const String sG = "CompiledContent\\bin\\ParticleEffects\\SG";
					public const String sheep_shear = "CompiledContent\\bin\\ParticleEffects\\sheep_shear";
					/// <summary>
					/// shieldBlockVanilla has no underscores at all, unlike most names here. Its
					/// inner capitals must match the file exactly.
					/// </summary>
					public const String shieldBlockVanilla = "CompiledContent\\bin\\ParticleEffects\\shieldBlockVanilla";
					public const String shock_field = "CompiledContent\\bin\\ParticleEffects\\shock_field";
					public const String shuttle_landing = "CompiledContent\\bin\\ParticleEffects\\shuttle_landing";
					public const String simple_explosion = "CompiledContent\\bin\\ParticleEffects\\simple_explosion";
					public const String slate_spray = "CompiledContent\\bin\\ParticleEffects\\slate_spray";
					public const String slightlygross = "CompiledContent\\bin\\ParticleEffects\\slightlygross";
					public const String smelter_pour = "CompiledContent\\bin\\ParticleEffects\\smelter_pour";
					public const String smokemaybe = "CompiledContent\\bin\\ParticleEffects\\smokemaybe";
					public const String smoketest2 = "CompiledContent\\bin\\ParticleEffects\\smoketest2";
					/// <summary>
					/// snow and snow_cloud are two files. The first is a prefix of the second.
					/// </summary>
					public const String snow = "CompiledContent\\bin\\ParticleEffects\\snow";
					public const String snow_cloud = "CompiledContent\\bin\\ParticleEffects\\snow_cloud";
					public const String soldier_ant_mound_break = "CompiledContent\\bin\\ParticleEffects\\soldier_ant_mound_break";
					/// <summary>
					/// sparks and sparks_blue are two paths. The plain name is a prefix of the
					/// coloured one.
					/// </summary>
					public const String sparks = "CompiledContent\\bin\\ParticleEffects\\sparks";
					public const String sparks_blue = "CompiledContent\\bin\\ParticleEffects\\sparks_blue";
					/// <summary>
					/// spellFX_fireImpact and spell_fireball_impact are different files. The first
					/// starts spellFX_, not spell_, so a prefix match on "spell_" misses it.
					/// </summary>
					public const String spellFX_fireImpact = "CompiledContent\\bin\\ParticleEffects\\spellFX_fireImpact";
					/// <summary>
					/// The spell_ constants run to spell_recall_exit. Several spells have a base
					/// path and an _impact path, but not all do: spell_lumen and spell_energyMine
					/// have no _impact constant here.
					/// </summary>
					public const String spell_animate_matter = "CompiledContent\\bin\\ParticleEffects\\spell_animate_matter";
					public const String spell_animate_matter_impact = "CompiledContent\\bin\\ParticleEffects\\spell_animate_matter_impact";
					public const String spell_calm_mind = "CompiledContent\\bin\\ParticleEffects\\spell_calm_mind";
					public const String spell_calm_mind_impact = "CompiledContent\\bin\\ParticleEffects\\spell_calm_mind_impact";
					public const String spell_chaos_volley = "CompiledContent\\bin\\ParticleEffects\\spell_chaos_volley";
					public const String spell_chaos_volley_impact = "CompiledContent\\bin\\ParticleEffects\\spell_chaos_volley_impact";
					public const String spell_chaotic_dynamo = "CompiledContent\\bin\\ParticleEffects\\spell_chaotic_dynamo";
					public const String spell_chaotic_dynamo_mockup = "CompiledContent\\bin\\ParticleEffects\\spell_chaotic_dynamo_mockup";
					public const String spell_energyMine = "CompiledContent\\bin\\ParticleEffects\\spell_energyMine";
					public const String spell_energy_bolt = "CompiledContent\\bin\\ParticleEffects\\spell_energy_bolt";
					public const String spell_energy_bolt_impact = "CompiledContent\\bin\\ParticleEffects\\spell_energy_bolt_impact";
					public const String spell_fireball = "CompiledContent\\bin\\ParticleEffects\\spell_fireball";
					public const String spell_fireball_impact = "CompiledContent\\bin\\ParticleEffects\\spell_fireball_impact";
					public const String spell_flashFreezeWIP = "CompiledContent\\bin\\ParticleEffects\\spell_flashFreezeWIP";
					public const String spell_flashFreeze_impact = "CompiledContent\\bin\\ParticleEffects\\spell_flashFreeze_impact";
					public const String spell_homeward = "CompiledContent\\bin\\ParticleEffects\\spell_homeward";
					public const String spell_homeward_impact = "CompiledContent\\bin\\ParticleEffects\\spell_homeward_impact";
					public const String spell_ice_dart = "CompiledContent\\bin\\ParticleEffects\\spell_ice_dart";
					public const String spell_ice_dart_impact = "CompiledContent\\bin\\ParticleEffects\\spell_ice_dart_impact";
					public const String spell_lumen = "CompiledContent\\bin\\ParticleEffects\\spell_lumen";
					/// <summary>
					/// Four paths belong to mendArea: the base, _impact, and two more with other
					/// suffixes. Each is a separate file, and the choice among them rests with the
					/// caller.
					/// </summary>
					public const String spell_mendArea = "CompiledContent\\bin\\ParticleEffects\\spell_mendArea";
					public const String spell_mendArea_colorfix = "CompiledContent\\bin\\ParticleEffects\\spell_mendArea_colorfix";
					public const String spell_mendArea_impact = "CompiledContent\\bin\\ParticleEffects\\spell_mendArea_impact";
					public const String spell_mendArea_wrongColor = "CompiledContent\\bin\\ParticleEffects\\spell_mendArea_wrongColor";
					/// <summary>
					/// spell_recall has entry and exit paths as well as the base one. A prefix
					/// match on spell_recall returns all three.
					/// </summary>
					public const String spell_recall = "CompiledContent\\bin\\ParticleEffects\\spell_recall";
					public const String spell_recall_entry = "CompiledContent\\bin\\ParticleEffects\\spell_recall_entry";
					public const String spell_recall_exit = "CompiledContent\\bin\\ParticleEffects\\spell_recall_exit";
					/// <summary>
					/// Four directions have four files, declared in alphabetical order: down, left,
					/// right, up. This is not a rotation order, so code that selects by direction
					/// index needs its own mapping to these constants.
					/// </summary>
					public const String spike_potion_down = "CompiledContent\\bin\\ParticleEffects\\spike_potion_down";
					public const String spike_potion_left = "CompiledContent\\bin\\ParticleEffects\\spike_potion_left";
					public const String spike_potion_right = "CompiledContent\\bin\\ParticleEffects\\spike_potion_right";
					public const String spike_potion_up = "CompiledContent\\bin\\ParticleEffects\\spike_potion_up";
					public const String spineslug_goo_impact = "CompiledContent\\bin\\ParticleEffects\\spineslug_goo_impact";
					public const String spiral_test = "CompiledContent\\bin\\ParticleEffects\\spiral_test";
					public const String spittergun_muzzleflare_concept = "CompiledContent\\bin\\ParticleEffects\\spittergun_muzzleflare_concept";
					/// <summary>
					/// spitter_spit and spitter_spit2 are separate files; no spitter_spit1 exists
					/// here. spitter_patch and spitter_puff share only the spitter_ prefix with
					/// them.
					/// </summary>
					public const String spitter_patch = "CompiledContent\\bin\\ParticleEffects\\spitter_patch";
					public const String spitter_puff = "CompiledContent\\bin\\ParticleEffects\\spitter_puff";
					public const String spitter_spit = "CompiledContent\\bin\\ParticleEffects\\spitter_spit";
					public const String spitter_spit2 = "CompiledContent\\bin\\ParticleEffects\\spitter_spit2";
					public const String spore_pod_destroy = "CompiledContent\\bin\\ParticleEffects\\spore_pod_destroy";
					public const String spore_pod_disturb = "CompiledContent\\bin\\ParticleEffects\\spore_pod_disturb";
					public const String squishfruit = "CompiledContent\\bin\\ParticleEffects\\squishfruit";
					/// <summary>
					/// static_capacitor_ has discharge and ready paths. static_ward_node shares
					/// only the static_ prefix.
					/// </summary>
					public const String static_capacitor_discharge = "CompiledContent\\bin\\ParticleEffects\\static_capacitor_discharge";
					public const String static_capacitor_ready = "CompiledContent\\bin\\ParticleEffects\\static_capacitor_ready";
					public const String static_ward_node = "CompiledContent\\bin\\ParticleEffects\\static_ward_node";
					/// <summary>
					/// The status_ group holds fourteen paths, through status_tranq. status_goo and
					/// status_ant_goo are different files, as are status_spit and status_pupa_spit.
					/// </summary>
					public const String status_ant_goo = "CompiledContent\\bin\\ParticleEffects\\status_ant_goo";
					public const String status_bleeding_idle = "CompiledContent\\bin\\ParticleEffects\\status_bleeding_idle";
					public const String status_bleeding_motion = "CompiledContent\\bin\\ParticleEffects\\status_bleeding_motion";
					public const String status_frozen = "CompiledContent\\bin\\ParticleEffects\\status_frozen";
					public const String status_goo = "CompiledContent\\bin\\ParticleEffects\\status_goo";
					public const String status_haste = "CompiledContent\\bin\\ParticleEffects\\status_haste";
					public const String status_ignited = "CompiledContent\\bin\\ParticleEffects\\status_ignited";
					public const String status_poison = "CompiledContent\\bin\\ParticleEffects\\status_poison";
					public const String status_pupa_spit = "CompiledContent\\bin\\ParticleEffects\\status_pupa_spit";
					public const String status_regeneration = "CompiledContent\\bin\\ParticleEffects\\status_regeneration";
					public const String status_respawn = "CompiledContent\\bin\\ParticleEffects\\status_respawn";
					public const String status_smelly = "CompiledContent\\bin\\ParticleEffects\\status_smelly";
					public const String status_spit = "CompiledContent\\bin\\ParticleEffects\\status_spit";
					public const String status_tranq = "CompiledContent\\bin\\ParticleEffects\\status_tranq";
					public const String stone_spray = "CompiledContent\\bin\\ParticleEffects\\stone_spray";
					public const String stun_proc = "CompiledContent\\bin\\ParticleEffects\\stun_proc";
					/// <summary>
					/// The sulfur_ paths end with sulfur_spray. The stone and deposit-chunk files
					/// elsewhere in the list follow the same _spray and _deposit_chunks suffix
					/// pattern. sulfur_poot and sulfur_polyp_pop have no such counterparts for
					/// other materials.
					/// </summary>
					public const String sulfur_deposit_chunks = "CompiledContent\\bin\\ParticleEffects\\sulfur_deposit_chunks";
					public const String sulfur_polyp_pop = "CompiledContent\\bin\\ParticleEffects\\sulfur_polyp_pop";
					public const String sulfur_poot = "CompiledContent\\bin\\ParticleEffects\\sulfur_poot";
					public const String sulfur_spray = "CompiledContent\\bin\\ParticleEffects\\sulfur_spray";
					public const String supply_drop_beacon = "CompiledContent\\bin\\ParticleEffects\\supply_drop_beacon";
					public const String suspension_sphere_capture = "CompiledContent\\bin\\ParticleEffects\\suspension_sphere_capture";
					public const String suspension_sphere_release = "CompiledContent\\bin\\ParticleEffects\\suspension_sphere_release";
					public const String sweeticles = "CompiledContent\\bin\\ParticleEffects\\sweeticles";
					public const String sweet_fire = "CompiledContent\\bin\\ParticleEffects\\sweet_fire";
					public const String sweet_shield = "CompiledContent\\bin\\ParticleEffects\\sweet_shield";
					/// <summary>
					/// Here the index sits in the middle of the name, tall_grass0_cut to
					/// tall_grass2_cut, not at the end. A name built by appending a digit to
					/// tall_grass_cut gives no path held here.
					/// </summary>
					public const String tall_grass0_cut = "CompiledContent\\bin\\ParticleEffects\\tall_grass0_cut";
					public const String tall_grass1_cut = "CompiledContent\\bin\\ParticleEffects\\tall_grass1_cut";
					public const String tall_grass2_cut = "CompiledContent\\bin\\ParticleEffects\\tall_grass2_cut";
					public const String tech_blower_concept = "CompiledContent\\bin\\ParticleEffects\\tech_blower_concept";
					public const String tech_damaged_tile_destroy = "CompiledContent\\bin\\ParticleEffects\\tech_damaged_tile_destroy";
					/// <summary>
					/// teleporter_floor_active and teleport_destinationWIP use different stems,
					/// teleporter and teleport. A prefix of "teleporter" misses the second.
					/// </summary>
					public const String teleporter_floor_active = "CompiledContent\\bin\\ParticleEffects\\teleporter_floor_active";
					public const String teleport_destinationWIP = "CompiledContent\\bin\\ParticleEffects\\teleport_destinationWIP";
					/// <summary>
					/// Five thermite_ paths: glob, glob_impact, patch, and patch with _horizontal
					/// or _vertical. thermite_patch is a prefix of the two oriented names.
					/// </summary>
					public const String thermite_glob = "CompiledContent\\bin\\ParticleEffects\\thermite_glob";
					public const String thermite_glob_impact = "CompiledContent\\bin\\ParticleEffects\\thermite_glob_impact";
					public const String thermite_patch = "CompiledContent\\bin\\ParticleEffects\\thermite_patch";
					public const String thermite_patch_horizontal = "CompiledContent\\bin\\ParticleEffects\\thermite_patch_horizontal";
					public const String thermite_patch_vertical = "CompiledContent\\bin\\ParticleEffects\\thermite_patch_vertical";
					public const String thorns = "CompiledContent\\bin\\ParticleEffects\\thorns";
					/// <summary>
					/// thruster and thrusterTest are two files; the capital T is part of the
					/// second. thruster is a prefix of it.
					/// </summary>
					public const String thruster = "CompiledContent\\bin\\ParticleEffects\\thruster";
					public const String thrusterTest = "CompiledContent\\bin\\ParticleEffects\\thrusterTest";
					/// <summary>
					/// The file segment is TNT_blast with three capitals, and the field lowers only
					/// the first, giving tNT_blast.
					/// </summary>
					public const String tNT_blast = "CompiledContent\\bin\\ParticleEffects\\TNT_blast";
					/// <summary>
					/// The torch_ paths include two ember files and three flame files. torch_fire
					/// is a prefix of torch_fire_efficient and torch_fire_flamboyant, while
					/// torch_efficient_swing_embers puts efficient in a different position from
					/// torch_fire_efficient.
					/// </summary>
					public const String torch_efficient_swing_embers = "CompiledContent\\bin\\ParticleEffects\\torch_efficient_swing_embers";
					public const String torch_fire = "CompiledContent\\bin\\ParticleEffects\\torch_fire";
					public const String torch_fire_efficient = "CompiledContent\\bin\\ParticleEffects\\torch_fire_efficient";
					public const String torch_fire_flamboyant = "CompiledContent\\bin\\ParticleEffects\\torch_fire_flamboyant";
					public const String torch_swing_embers = "CompiledContent\\bin\\ParticleEffects\\torch_swing_embers";
					public const String tortoise_death_spore_goo = "CompiledContent\\bin\\ParticleEffects\\tortoise_death_spore_goo";
					public const String tortoise_headShell_break = "CompiledContent\\bin\\ParticleEffects\\tortoise_headShell_break";
					public const String tortoise_spore_breath = "CompiledContent\\bin\\ParticleEffects\\tortoise_spore_breath";
					public const String tortoise_spore_saliva = "CompiledContent\\bin\\ParticleEffects\\tortoise_spore_saliva";
					public const String trajectory_point = "CompiledContent\\bin\\ParticleEffects\\trajectory_point";
					/// <summary>
					/// The tree_ paths are mostly *_foliage_destroy files, plus
					/// tree_duglette_destroy and tree_leaves. tree_leaves is a separate file from
					/// bush_leaves above.
					/// </summary>
					public const String tree_duglette_destroy = "CompiledContent\\bin\\ParticleEffects\\tree_duglette_destroy";
					public const String tree_glowfruit_foliage_destroy = "CompiledContent\\bin\\ParticleEffects\\tree_glowfruit_foliage_destroy";
					public const String tree_leaves = "CompiledContent\\bin\\ParticleEffects\\tree_leaves";
					public const String tree_rubber_foliage_destroy = "CompiledContent\\bin\\ParticleEffects\\tree_rubber_foliage_destroy";
					public const String tree_woodland_foliage_destroy = "CompiledContent\\bin\\ParticleEffects\\tree_woodland_foliage_destroy";
					public const String turd_chunks = "CompiledContent\\bin\\ParticleEffects\\turd_chunks";
					public const String twitch_shield = "CompiledContent\\bin\\ParticleEffects\\twitch_shield";
					public const String unstable_small_power_core_explosion = "CompiledContent\\bin\\ParticleEffects\\unstable_small_power_core_explosion";
					public const String volatile_antegg_explode = "CompiledContent\\bin\\ParticleEffects\\volatile_antegg_explode";
					public const String volatile_ant_explode = "CompiledContent\\bin\\ParticleEffects\\volatile_ant_explode";
					public const String whip_crack = "CompiledContent\\bin\\ParticleEffects\\whip_crack";
					/// <summary>
					/// wood_chips has four wood-specific variants. Like the fuel and paint groups,
					/// the variant is text in the name only, with no enum or table tying a wood
					/// type to its path.
					/// </summary>
					public const String wood_chips = "CompiledContent\\bin\\ParticleEffects\\wood_chips";
					public const String wood_chips_hardwood = "CompiledContent\\bin\\ParticleEffects\\wood_chips_hardwood";
					public const String wood_chips_rubber = "CompiledContent\\bin\\ParticleEffects\\wood_chips_rubber";
					public const String wood_chips_woodland = "CompiledContent\\bin\\ParticleEffects\\wood_chips_woodland";
					public const String wood_chips_xenowood = "CompiledContent\\bin\\ParticleEffects\\wood_chips_xenowood";
					public const String wristLightPlaceholder = "CompiledContent\\bin\\ParticleEffects\\wristLightPlaceholder";
					/// <summary>
					/// The xenite_ paths run to xenite_unstableCrystalform_explosion and mix
					/// underscores with camelCase parts such as multiweapon_rangedCharge. They must
					/// be spelled exactly as the files are.
					/// </summary>
					public const String xdp_impact = "CompiledContent\\bin\\ParticleEffects\\xdp_impact";
					public const String xenite_alloy_pistol_fire = "CompiledContent\\bin\\ParticleEffects\\xenite_alloy_pistol_fire";
					public const String xenite_alloy_pistol_impact = "CompiledContent\\bin\\ParticleEffects\\xenite_alloy_pistol_impact";
					public const String xenite_chandelier = "CompiledContent\\bin\\ParticleEffects\\xenite_chandelier";
					public const String xenite_damage_flash = "CompiledContent\\bin\\ParticleEffects\\xenite_damage_flash";
					public const String xenite_decal_glow = "CompiledContent\\bin\\ParticleEffects\\xenite_decal_glow";
					public const String xenite_greathammer_impact = "CompiledContent\\bin\\ParticleEffects\\xenite_greathammer_impact";
					public const String xenite_mine = "CompiledContent\\bin\\ParticleEffects\\xenite_mine";
					public const String xenite_multiweapon_rangedCharge = "CompiledContent\\bin\\ParticleEffects\\xenite_multiweapon_rangedCharge";
					public const String xenite_multiweapon_rangedDischarge = "CompiledContent\\bin\\ParticleEffects\\xenite_multiweapon_rangedDischarge";
					public const String xenite_multiweapon_rangedImpact = "CompiledContent\\bin\\ParticleEffects\\xenite_multiweapon_rangedImpact";
					public const String xenite_refinery_socketActive = "CompiledContent\\bin\\ParticleEffects\\xenite_refinery_socketActive";
					public const String xenite_remnant_idle = "CompiledContent\\bin\\ParticleEffects\\xenite_remnant_idle";
					public const String xenite_remnant_timeStopAtk = "CompiledContent\\bin\\ParticleEffects\\xenite_remnant_timeStopAtk";
					public const String xenite_spin_template = "CompiledContent\\bin\\ParticleEffects\\xenite_spin_template";
					public const String xenite_unstableCrystalform_explosion = "CompiledContent\\bin\\ParticleEffects\\xenite_unstableCrystalform_explosion";
					/// <summary>
					/// The xenoid_ paths follow, then xenolith_, xenosource_ and xenostone_. All
					/// four share the prefix xeno, so a match on xeno alone also catches them
					/// together with the xenite_ group above.
					/// </summary>
					public const String xenoid_claw_door_split = "CompiledContent\\bin\\ParticleEffects\\xenoid_claw_door_split";
					public const String xenoid_ironback_footstepFX = "CompiledContent\\bin\\ParticleEffects\\xenoid_ironback_footstepFX";
					public const String xenoid_spacetime_tunnel = "CompiledContent\\bin\\ParticleEffects\\xenoid_spacetime_tunnel";
					public const String xenoid_spellAltar_spellOrbActive = "CompiledContent\\bin\\ParticleEffects\\xenoid_spellAltar_spellOrbActive";
					public const String xenoid_spellAltar_spellReceive = "CompiledContent\\bin\\ParticleEffects\\xenoid_spellAltar_spellReceive";
					public const String xenoid_spellAltar_spellruneTransition = "CompiledContent\\bin\\ParticleEffects\\xenoid_spellAltar_spellruneTransition";
					public const String xenoid_spellAltar_spellRuneWordActive = "CompiledContent\\bin\\ParticleEffects\\xenoid_spellAltar_spellRuneWordActive";
					public const String xenoid_spellEmitter_liquid = "CompiledContent\\bin\\ParticleEffects\\xenoid_spellEmitter_liquid";
					public const String xenolith_activate = "CompiledContent\\bin\\ParticleEffects\\xenolith_activate";
					public const String xenolith_active_idle = "CompiledContent\\bin\\ParticleEffects\\xenolith_active_idle";
					/// <summary>
					/// The capital M in Mockup is kept in both field and value. The lowering rule
					/// applies only to a first letter.
					/// </summary>
					public const String xenolith_compassArrow_Mockup = "CompiledContent\\bin\\ParticleEffects\\xenolith_compassArrow_Mockup";
					public const String xenolith_emerge = "CompiledContent\\bin\\ParticleEffects\\xenolith_emerge";
					public const String xenolith_prime_active_idle = "CompiledContent\\bin\\ParticleEffects\\xenolith_prime_active_idle";
					public const String xenosource_expansion_break = "CompiledContent\\bin\\ParticleEffects\\xenosource_expansion_break";
					public const String xenosource_replenish = "CompiledContent\\bin\\ParticleEffects\\xenosource_replenish";
					/// <summary>
					/// The xenostone_ constants end the list. Their sub-names mix camelCase and
					/// underscores, such as colossus_orbDestroy and platform_block_damage. Adding a
					/// path means placing a new const here with the file name as its value,
					/// adjusted as noted at the top for capitals and spaces.
					/// </summary>
					public const String xenostone_bunker_door_disturb = "CompiledContent\\bin\\ParticleEffects\\xenostone_bunker_door_disturb";
					public const String xenostone_colossus_orbDestroy = "CompiledContent\\bin\\ParticleEffects\\xenostone_colossus_orbDestroy";
					public const String xenostone_colossus_orbHit = "CompiledContent\\bin\\ParticleEffects\\xenostone_colossus_orbHit";
					public const String xenostone_pillar_impact = "CompiledContent\\bin\\ParticleEffects\\xenostone_pillar_impact";
					public const String xenostone_pillar_wedge_break = "CompiledContent\\bin\\ParticleEffects\\xenostone_pillar_wedge_break";
					public const String xenostone_platform_block_damage = "CompiledContent\\bin\\ParticleEffects\\xenostone_platform_block_damage";
					public const String xenostone_platform_block_destroy = "CompiledContent\\bin\\ParticleEffects\\xenostone_platform_block_destroy";
				}
			}
		}
	}
}
