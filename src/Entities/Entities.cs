/*
 * Declares the enums that name entity kinds, AI states, animation actions, damage categories and
 * appearance options, with no logic of their own. Many enums give 0 to a NULL member, so a
 * zero-initialized field or default(T) reads as NULL; the others default to their first member,
 * except MedusaSpikeState and MovementState, whose 0 has no name. Members without explicit values
 * are numbered by position, so inserting or reordering a member changes the number of every later
 * member. Several enums reuse names such as WALK_LEFT or HOVER under different numbers, so a
 * numeric cast between them lands on a different member.
 */
namespace SignsOfLife.Entities {

    /// <summary>
    /// Values run from NULL = 0 to AI_PUFFY = 9 in declared order, and a zero-initialized field
    /// reads as NULL.
    /// </summary>
    internal enum AIEmotionalStateType {
        NULL = 0, // Needed for null checks
        AI_ANGRY,
        AI_CONFUSED,
        AI_DISABLED,
        AI_DISTRESSED,
        AI_HAPPY,
        AI_JOYOUS,
        AI_NORMAL,
        AI_SAD,
        AI_PUFFY,
    }

    /// <summary>
    /// Has no NULL member, so a zero-initialized AIState reads as IDLE; counting from IDLE = 0 down
    /// the list, PHASE_1 through PHASE_4 take 13 through 16.
    /// </summary>
    internal enum AIState {
        IDLE,
        ANGRY,
        DEPLOYED,
        SCARED,
        INCAP,
        FLEEING,
        HIBERNATING,
        DEFEND,
        MOUNT_TREE, // crawler
        SCAMPER_UP,
        LEASHED,
        ANCHORED,
        SPAWNED,
        // xenid military 
        PHASE_1,
        PHASE_2,
        PHASE_3,
        PHASE_4,

        GO_TO_LAIR,
        ROOST,

        PRAYING
    }

    internal enum AdditionalLivingEntityAction {
        NULL = 0,
        HELMET,
        STING,
        SHOOT,
    }

    /// <summary>
    /// After NULL = 0, TOP through TREE take 1 through 7.
    /// </summary>
    internal enum AttachDirection {
        NULL = 0, // Needed for null checks

        TOP,
        BOTTOM,
        LEFT,
        RIGHT,
        BACKGROUND,
        CENTER,
        TREE
    }

    /// <summary>
    /// Values rise from NORMAL = 0 to DESTROYED = 3 in declared order, so a numeric test such as
    /// state &gt;= HEAVY_DAMAGE (2) matches both HEAVY_DAMAGE and DESTROYED.
    /// </summary>
    internal enum DamageState {
        NORMAL,
        LIGHT_DAMAGE,
        HEAVY_DAMAGE,
        DESTROYED,
    }

    /// <summary>
    /// Numbered by position from NULL = 0 to BLEED = 15; for example PUNCTURE is 10, counting
    /// PHYSICAL = 1 onward. Appending keeps existing values, while inserting shifts all later ones.
    /// </summary>
    internal enum DamageType {
        NULL = 0, // Needed for null checks

        PHYSICAL,
        HEAT,
        ENERGY,
        HALF_PIERCE,
        CORROSIVE,
        XENITE,
        FULL_PIERCE,
        FALL,
        POISON_GAS,
        PUNCTURE,
        EXPLOSION,
        PROJECTILE,
        DUGLETTE_POISON,
        POISON,
        BLEED,
    }

    /// <summary>
    /// STAND is pinned to 0 and is the default; WALK_LEFT is 1 here but 4 in LivingEntityAction, so
    /// casting between the two enums does not keep the action.
    /// </summary>
    internal enum DeerAction {
        STAND = 0,
        WALK_LEFT,
        WALK_RIGHT,
        EAT,
        RUN_LEFT,
        RUN_RIGHT,
        SPOOK,
    }

    internal enum DripperAction {
        WALK_LEFT,
        WALK_RIGHT,
        STAND,
        ATTACK_LEFT,
        ATTACK_RIGHT,
        DRIP,
        JUMP_LEFT,
        JUMP_RIGHT
    }

    /// <summary>
    /// SpikeTrap, Crawler and Duglette carry explicit values 0 to 2, so NULL falls to 3 and GRASS
    /// to 4; a zero-initialized field therefore reads as SpikeTrap, not NULL.
    /// </summary>
    internal enum DynamicEntityType {
        SpikeTrap = 0,
        Crawler = 1,
        Duglette = 2,
        NULL,
        GRASS,
        PROTOXENOID,
        XENOID,
        TESTBOT,
        ROBOT_CHICKEN,
        SPITTER
    }

    internal enum EncumberedState {
        NORMAL = 0, // Needed for null checks
        HEAVY
    }

    /// <summary>
    /// Ten actions numbered 0 to 9, from WALK_LEFT = 0 to EXPLODE = 9.
    /// </summary>
    internal enum ExplosiveChickenAction {
        WALK_LEFT = 0,
        WALK_RIGHT,
        PECK,
        ROOST,
        SCRATCH,
        LAY_EGG,
        STAND,
        RUN_LEFT,
        RUN_RIGHT,
        EXPLODE
    }

    /// <summary>
    /// BALD is 0 here and in HairStyle, so both enums default to BALD when zero-initialized.
    /// </summary>
    internal enum FacialHairStyle {
        BALD,
        BEARDSTACHE
    }

    /// <summary>
    /// FLY_IN_DIRECTION, HOVER and DIVE are 0 to 2 here but 28 to 30 in LivingEntityAction, so
    /// casting FlyerAction.HOVER (1) to LivingEntityAction yields IDLE.
    /// </summary>
    internal enum FlyerAction {
        FLY_IN_DIRECTION = 0,
        HOVER,
        DIVE,
    }

    /// <summary>
    /// NONE is 0, so a zero-initialized Goal reads as NONE.
    /// </summary>
    internal enum Goal {
        NONE,
        CLIMB_TREE,
        ATTACK_TARGET,
        HANG_OUT_ON_LIMB
    }

    /// <summary>
    /// AUBURN is 0 and so the zero-initialized hair color; SkinColor likewise defaults to BROWN and
    /// PlayerGender to MALE.
    /// </summary>
    internal enum HairColor {
        AUBURN,
        BLACK,
        BLONDE,
        BROWN,
        DARKBROWN,
        GREY,
        RED,
        WHITE
    }

    internal enum HairStyle {
        BALD,
        SHORT
    }

    /// <summary>
    /// The six colors take 0 to 5, with RED = 0 as the default.
    /// </summary>
    internal enum LaserType {
        RED,
        CYAN,
        GREEN,
        WHITE,
        YELLOW,
        PURPLE
    }
    
    /// <summary>
    /// Members are numbered by position from NULL = 0: IDLE is 1, IDLE_LEFT 2, IDLE_RIGHT 3 and
    /// WALK_LEFT 4. The group comments only label sections, and numbering runs on without gaps
    /// across them, so inserting a member anywhere renumbers every member below it.
    /// </summary>
    internal enum LivingEntityAction {
        NULL = 0,         // Needed for null checks
        IDLE,
        IDLE_LEFT,
        IDLE_RIGHT,
        WALK_LEFT,
        WALK_RIGHT,
        RUN_LEFT,
        RUN_RIGHT,
        JUMP,
        ATTACK_LEFT,
        ATTACK_LEFT_UP,
        ATTACK_LEFT_DOWN,
        ATTACK_RIGHT,
        ATTACK_RIGHT_UP,
        ATTACK_RIGHT_DOWN,
        FLINCH,
        FLEE,
        DIE,
        STATE_CHANGE_IDLE,
        STATE_CHANGE_ANGRY,
        MISC_ACTION_0,
        MISC_ACTION_1,
        MISC_ACTION_2,
        MISC_ACTION_3,
        SPIT,
        DEPLOY,
        DEPLOY_FACE_LEFT,
        DEPLOY_FACE_RIGHT,
        FLY_IN_DIRECTION,
        HOVER,
        DIVE,
        EAT,
        STAND_FACE_LEFT,
        STAND_FACE_RIGHT,
        LEFTARM_SMASH_LEFT,
        LEFTARM_SMASH_RIGHT,
        RIGHTARM_SMASH_LEFT,
        RIGHTARM_SMASH_RIGHT,
        FIGHTING_STANCE,
        POP,              // popper
        FALL,
        ATTACK_FORWARD,
        ATTACK_DOWN,
        DROP_SPIKE,
        SLASH_LEFT,
        SLASH_RIGHT,
        STAB_LEFT,
        STAB_RIGHT,
        LEFT_BREAK,
        RIGHT_BREAK,
        OPEN,
        SPRAY,
        DETACH,
        // Stuff for bosses below
        FLOAT,

        IDLE_LOW,
        IDLE_HIGH,
        ATTACK_LOW,
        ATTACK_HIGH,
        DEATH_HIGH,
        DEATH_LOW,
        STUN_HIGH,
        STUN_LOW,
        TRANSITION_HIGH_TO_LOW,
        TRANSITION_LOW_TO_HIGH,
        UNPOWER_HIGH,
        UNPOWER_LOW,
        FIRE,

        LEAP_LEFT,
        LEAP_RIGHT,
        SPAWN,
        LAND,

        // Pindlebag
        DRIP,

        // Puncher
        MELEE_ATTACK,
        STAB_ATTACK,
        TONGUE_ATTACK,

        //Hatchling
        SPAWN_SOLDIER_MOUND,
        SURVEY,
        ATTACK_BEAM_TARGET_LEFT,
        ATTACK_BEAM_EXPLOSION_LEFT,
        ATTACK_BEAM_TARGET_RIGHT,
        ATTACK_BEAM_EXPLOSION_RIGHT,
        ATTACK_PECK_LEFT,
        ATTACK_PECK_RIGHT,
        SHOOT_TARGET,

        // Lizard Armstrongs + Hatchling
        ROOST_LEFT,
        ROOST_RIGHT,
        LAND_LEFT,
        LAND_RIGHT,

        // Hatchling
        GET_MAD,
        FUCK_OFF,

        ROLL_LEFT,
        ROLL_RIGHT,
        ROLL_RECOVER,
        SPLIT,

        TONGUE_LEFT,
        TONGUE_RIGHT,
        BUTTSLAM,
        TEABAG,
        SPIKES_LEFT,
        SPIKES_RIGHT,
        SPIKES_TOP,
        TRANSITION_OUT_OF_STATUE,

        //Hatchling eggs
        LOAD,

        // Lizard Armstrongs
        SIT,

        THROW_LEFT,
        THROW_RIGHT,

        DESPAWN,
        DESPAWN_AND_SPAWN,

        CLOSE,
        PLAY,
        SLEEP,
        AWAKEN,

        // Overseer
        TIMESTOP,
        TELEPORT,

        // Xenoid Military
        HEAVY_MELEE_RIGHT, // Xenoid military
        HEAVY_MELEE_LEFT, // Xenoid military
        BURROW,
        ATTACK2_LEFT,
        ATTACK2_RIGHT,
        ATTACK3_LEFT,
        ATTACK3_RIGHT,
        ENDURE,
        STAGGER,
        STUN,

        // Flayers
        STEAL_LEFT,
        STEAL_RIGHT,
        STEAL_ITEM,
        THROW_OBJECT,
        THROW_OBJECT_2,

        // Xenoid Military 
        SCAMPER_UP, // Xenoid military

        JUMP_LEFT,
        JUMP_RIGHT,
        
        EMERGE,
        SOUL_DRAIN, // Xenoid hanger

        FLING_OBJECT_LEFT,
        FLING_OBJECT_RIGHT,
        
        BURROW_ESCAPE, 

        TREE_SPAWN_LEFT,
        TREE_SPAWN_RIGHT,
        MOUNT_LEFT, 
        MOUNT_RIGHT,

        AIM,
        WITHDRAW,
        WITHDRAWN_IDLE,

        IDLE_MOUNTED_0,
        IDLE_MOUNTED_1,
        IDLE_MOUNTED_2,

        RUSTLE,

        POISON_DAGGER,
        BACKJUMP_RIGHT_SHOOT_LEFT,
        BACKJUMP_LEFT_SHOOT_RIGHT,
        RANGED_LEFT,
        RANGED_RIGHT,
        LIGHT_MELEE_LEFT,
        LIGHT_MELEE_RIGHT,
        DAMAGED_LEFT,
        DAMAGED_RIGHT,
        RELOAD,
        CLEAN, // kanberlass

        SPIT_LEFT,  // stuff for the spittee!
        SPIT_RIGHT,

        SCAN,

        // Artillery Weapon Torso
        RETRACT,
        ANCHOR,

        // Xenite Sentry
        DEFAULT, // Torso and Legs
        EXPOSE_HEAD,
        STAGGER_HEAD,
        JUMP_JET,
        HOVER_LEFT, // Legs
        HOVER_RIGHT, // Legs
        AIM_AT_TARGET, // LEG CANNON

        //Homelost Sea Drake
        EXPOSE_TAIL,
        STAGGER_TAIL,

        // ExplosiveChicken
        LAY_EGG_LEFT,
        LAY_EGG_RIGHT,
        ADVANCED_PECK_LEFT,
        ADVANCED_PECK_RIGHT,
        EMIT_BOUNCE_PROJECTILE_LEFT,
        EMIT_BOUNCE_PROJECTILE_RIGHT,
        EXPOSE_CHEST,
        STAGGER_CHEST,
        FAST_ADVANCED_PECK_LEFT,
        FAST_ADVANCED_PECK_RIGHT,
        FAST_HEAVY_MELEE_RIGHT, // Explosive Chicken
        FAST_HEAVY_MELEE_LEFT, // Explosive Chicken
        DIE_VARIANT,
        LAY_EGG_LEFT_ROOST,
        LAY_EGG_RIGHT_ROOST,
        
        CHARGE_LARGE_BOMB_LEFT,
        CHARGE_LARGE_BOMB_RIGHT,
        EMIT_BOMB_RIGHT,
        EMIT_BOMB_LEFT,

        EMERGE_LEFT,
        EMERGE_RIGHT,

        DO_STUFF,

        PRAY_LEFT,
        PRAY_RIGHT,

        SURPRISE_LEFT,
        SURPRISE_RIGHT,
        DEPLOYED,
        RETRACTED,

        PREP_RUN_LEFT,
        PREP_RUN_RIGHT,
        REAR_LEFT,
        REAR_RIGHT,
        RUN_ATTACK_IMPACT,
        FAST_WALK_LEFT,
        FAST_WALK_RIGHT,

        ALERT_LEFT,
        ALERT_RIGHT,
        CHARGE,

        LIE_IN_WAIT
    }

    internal enum LivingEntityBehavior {
        NULL,
        OPEN_DOOR,
        SHEAR,
        STOMACH_BURST
    }

    /// <summary>
    /// NULL comes first and so is 0; the four damage sources take 1 to 4.
    /// </summary>
    internal enum LivingEntityDamageEventType {
        NULL,
        DAMAGED_BY_MELEE,
        DAMAGED_BY_PROJECTILE,
        DAMAGED_BY_ITEM,
        DAMAGED_BY_DIRECT_DAMAGE_SOURCE
    }

    /// <summary>
    /// NULL comes first and so is 0, the zero-initialized value, and DUGLETTE is 1. The list is
    /// positional, so the number of each later type depends on every member above it, including the
    /// blank-line groups.
    /// </summary>
    internal enum LivingEntityType {
        NULL, // Needed for null values
        DUGLETTE,
        BUFFMECHINGTON,
        CRAWLER,
        CHICKEN,
        SPITTER,
        PUNCHER,
        SHEEP,
        KANGIT,
        DEER,
        HOG,
        ANT,
        SPRINGTAIL,
        DOG,
        GEOGUY,
        POPPER,
        FLYER,
        PUPA,
        LARVAL_EGG,
        SULFUR_POLYP,
        CRICKET_DRONE,
        PINDLEBAG,
        PIONEER_MAINTENANCE_WORKER,
        STEEL_SPIDER_BOT,
        IMPALER,
        IGNEOUS_BOULDER,
        EXPLOSIVE_CHICKEN,
        ANT_VOLATILE,
        SOLDIER_ANT,
        ANT_QUEEN,
        ANT_EGG,
        ANT_EGG_VOLATILE,
        ANT_LARVA,
        FLANCER,
        NECTAR_GRUB,
        XENOID_SCOUT,
        XENITE_REMNANT,
        XENOID_IRONBACK,
        CLEANING_BOT,
        BABY,
        GOAT,
        DRIPPER,
        ASSBOAT,
        NEW_SHEEP,
        LEAPER,
        PARASITIC_FLAGELLA,
        CRAWLER_MEDUSA,
        DART_CRAWLER,
        MEDUSA_SPIKE,
        CRAWLER_POD,
        CRAWLER_WALL,

        GOLEM_DIRT,
        GOLEM_STONE,
        GOLEM_GRASS,
        GOLEM_XENITE,
        CRAWLER_EYE,
        CRYSTAL_NUG,
        CRYSTAL_NUG_BABY,
        XENOSTONE_COLOSSUS,

        TALL_GRASS_0,
        DUGLETTE_TANK,
        DUGLETTE_DARK,
        DUGLETTE_ARBOREAL,
        PUMPKIN_SNAKE,
        GHOST,

        DUGLETTE_GRASS,

        DUGLETTE_TORTOISE,
        TUNNEL_TORTOISE_JUVENILE,
        FLASH_BEETLE,
        XENOID_TOTEM,
        GRONDAY,
        XENOID_CHURL,
        XENOID_CHURL_SCRAPPER,
        XENOID_SPECIALIST,
        XENOID_SPECIALIST_ARMORED,

        PROTOXENOID_SLUG,
        PROTOXENOID_CRAB,
        PROTOXENOID_HOUND,
        PROTOXENOID_POD,

        PROTOXENOID_ROTAMOID,
        NPC_HUMAN,

        SCANNING_DRONE,

        BILLY, // Asteroid Centipede

        ASTEROID_MITE,
        SPITTER_MALE,
        TEST_BOT,
        TEST_BOT_GAUSS,
        TEST_BOT_BOMB,
        TEST_BOT_TESLA,
        TEST_BOT_HOOKSHOT,
        TEST_BOT_KINETIC,
        GREYGUY,
        JUNGLEPALM,
        MONSTRALORP,
        MECHINGTON_BROOD,

        BUFFMECHINGTON_MK2,
        DEVBOX,

        PIONEER_GARAGE_UTILITY_ARM,

        DEAD_HAHN,
        MECHINGTON_EGG,

        XENOID,

        POD_FRUIT,
        RUINS_HOUND,

        BEE_SWARM,
        XENOSTONE_ARTILLERY,

        OMINOUS_BULB,
        SMALL_PARASITE,
        PRACTICE_DUMMY,
    }

    /// <summary>
    /// Values are distinct powers of two, so they can be OR-ed: LEFT_DEAD | RIGHT_DEAD gives 5.
    /// Without [Flags], ToString on such a combination prints the number, and 0, where no side is
    /// dead, has no name.
    /// </summary>
    internal enum MedusaSpikeState {
        LEFT_DEAD  = 1,
        TOP_DEAD   = 2,
        RIGHT_DEAD = 4,
    }

    /// <summary>
    /// Stored as a ushort with explicit codes 1001 to 1007; default(MovementState) is 0, which
    /// matches no member, and a member added at the end without a value would get 1008.
    /// </summary>
    public enum MovementState : ushort {
        NORMAL                      = 1001,
        MOVE_TO_POINT               = 1002,
        MOVE_TO_POINT_RELEASE_AT_END = 1003,
        MOVE_TO_ENTITY_DYNAMIC       = 1004,
        SITTING                      = 1005,
        FLYING                       = 1006,
        MOVE_TO_STATIC_PREFAB        = 1007,
    }

    /// <summary>
    /// After NULL = 0, levels rise from WOOD = 1 to REINFORCED_STEEL = 3, so numeric comparison
    /// follows the declared order.
    /// </summary>
    internal enum PLACEABLE_LEVEL {
        NULL = 0, // Needed for null checks

        WOOD,
        STEEL,
        REINFORCED_STEEL,
    }

    internal enum PhraseType {
        NULL = 0, // Needed for null checks

        CantHurtXenostone
    }

    internal enum PlayerGender {
        MALE,
        FEMALE,
    }

    internal enum ProjectileMaterial {
        NULL = 0, // Needed for null checks

        CARDBOARD,
        METAL,
        ORGANIC,
        ROCK,
    }

    /// <summary>
    /// BULLET is pinned to 0 and there is no NULL member, so a zero-initialized ProjectileType
    /// reads as BULLET; the rest are numbered by position.
    /// </summary>
    internal enum ProjectileType {
        BULLET = 0,
        FLARE,
        EAT_IT_FLARE,
        ARROW,
        ROUND_9MM,
        ROUND_9MM_HIGHVELOCITY,
        POPPER_PELLET,
        ROUND_9MM_RICOCHET,
        ENERGY_EGG,
        ANT_QUEEN_SPIT_GLOB,
        ANT_GOO_DRIP,
        ROUND_357,
        NECTAR_GRUB_NECTAR,
        XENITE_MW_PROJECTILE,
        ASTEROID_HAZARD_CEILING_ROCK,
        ASTEROID_STORY_STONE_PROJECTILE,
        
        LAUNCHER_GRENADE,
        PUPA_SPIT,
        STONE,
        CRAWLER_DART,
        CRAWLER_SHIELD_PROJECTILE,
        DIRT_CLOD,
        BANGSNAP,
        ROMAN_CANDLE_PROJECTILE,
        BOTTLEROCKET,
        ROUND_556,
        BLOW_DART,
        SPORE_POISON,
        GRASS_CLOD,
        STONE_CLOD,
        XENITE_CLOD,
        ROUND_XAP,
        XENITE_LOBBER_PROJECTILE,
        ROUND_ACID,
        ROUND_700,
        ROUND_45ACP,
        ROUND_22LR,
        ROUND_308,
        ROUND_357_HOLLOWPOINT,
        GAUSS_SLUG,
        SHOTGUN_PELLET,
        ROCKET,
        SAP_FLARE,
        AMBER_FLARE,
        XENOSTONE_BOULDER_EXPLOSIVE,
    }

    /// <summary>
    /// Shares WALK_LEFT = 0, WALK_RIGHT = 1 and STAND = 2 with DripperAction, while DeerAction puts
    /// STAND at 0.
    /// </summary>
    internal enum ScavengerAction {
        WALK_LEFT = 0,
        WALK_RIGHT,
        STAND,
    }

    internal enum SkinColor {
        BROWN,
        DARK,
        FAIR,
        OCHRE,
        PALE,
        PINK,
        TAN,
        YELLOW
    }
}
