using SignsOfLife.Prefabs.StaticPrefabs.PioneerStation;
using SignsOfLife.Prefabs.StaticPrefabs.XenoidDecor.Overgrowth;
using SignsOfLife.XML;

namespace SignsOfLife.Prefabs.StaticPrefabs {
    internal abstract partial class StaticPrefab {
        /// <summary>
        /// A new structure of the type, as saves and packets name it. Types that are no built-in
        /// class come from the loaded mod structures, or give null.
        /// </summary>
        public static StaticPrefab GetNewStaticPrefabByStaticPrefabType(StaticPrefabType staticPrefabType) {
            switch (staticPrefabType) {
                case StaticPrefabType.ANT_JELLY: return new SP_AntJelly();
                case StaticPrefabType.ASTEROID_CEILING_STORY_STONE: return new SP_AsteroidCeilingStoryStone();
                case StaticPrefabType.XENOID_CARRIER_OVERGROWTH_0: return new SP_XenoidCarrierOvergrowth0();
                case StaticPrefabType.XENOID_CARRIER_OVERGROWTH_1: return new SP_XenoidCarrierOvergrowth1();
                case StaticPrefabType.XENOID_CARRIER_OVERGROWTH_2: return new SP_XenoidCarrierOvergrowth2();
                case StaticPrefabType.XENOID_CARRIER_OVERGROWTH_3: return new SP_XenoidCarrierOvergrowth3();
                case StaticPrefabType.XENOID_CARRIER_OVERGROWTH_4: return new SP_XenoidCarrierOvergrowth4();
                case StaticPrefabType.XENOID_CARRIER_OVERGROWTH_5: return new SP_XenoidCarrierOvergrowth5();
                case StaticPrefabType.XENOID_CARRIER_OVERGROWTH_6: return new SP_XenoidCarrierOvergrowth6();
                case StaticPrefabType.XENOID_ACTIVATION_ALTAR: return new SP_XenoidActivationAltar();
                case StaticPrefabType.RESPAWNER: return new SP_Respawner();
                case StaticPrefabType.XENOSTONE_PRESSURE_PLATE: return new SP_XenostonePressurePlate();
                case StaticPrefabType.SPHERE_CAPACITOR: return new SP_XenoidCarrierSphereCapacitor();
                case StaticPrefabType.XENOSTONE_PILLAR_FULL: return new SP_XenostonePillarFull();
                case StaticPrefabType.XENOSTONE_PLATFORM_BLOCK: return new SP_XenostonePlatformBlock();
                case StaticPrefabType.ASTEROID_XENITE_GROWTH_0: return new SP_AsteroidXeniteGrowth0();
                case StaticPrefabType.ASTEROID_XENITE_GROWTH_1: return new SP_AsteroidXeniteGrowth1();
                case StaticPrefabType.ASTEROID_XENITE_GROWTH_2: return new SP_AsteroidXeniteGrowth2();
                case StaticPrefabType.ASTEROID_XENITE_GROWTH_3: return new SP_AsteroidXeniteGrowth3();
                case StaticPrefabType.ASTEROID_XENITE_GROWTH_4: return new SP_AsteroidXeniteGrowth4();
                case StaticPrefabType.ASTEROID_XENITE_GROWTH_5: return new SP_AsteroidXeniteGrowth5();
                case StaticPrefabType.IRIS_PORT_SPAWNER: return new SP_IrisPortSpawner();
                case StaticPrefabType.DEACTIVATED_ELEVATOR: return new SP_DeactivatedElevator();
                case StaticPrefabType.XENOSTONE_PILLAR_RUINED_CEILING: return new SP_XenostonePillarRuinedCeiling();
                case StaticPrefabType.ASTEROID_CEILING_HAZARD: return new SP_AsteroidCeilingHazard();
                case StaticPrefabType.RAG_PILE: return new SP_RagPile();
                case StaticPrefabType.TORTOISE_CEILING_DECOR_2: return new SP_TortoiseCeilingDecor2();
                case StaticPrefabType.TORTOISE_CEILING_DECOR_3: return new SP_TortoiseCeilingDecor3();
                case StaticPrefabType.TORTOISE_OVERHANG_DECOR_0: return new SP_TortoiseOverhangDecor0();
                case StaticPrefabType.TORTOISE_OVERHANG_DECOR_1: return new SP_TortoiseOverhangDecor1();
                case StaticPrefabType.TORTOISE_OVERHANG_DECOR_2: return new SP_TortoiseOverhangDecor2();
                case StaticPrefabType.TORTOISE_UNDERHANG_DECOR_0: return new SP_TortoiseUnderhangDecor0();
                case StaticPrefabType.TORTOISE_WALL_SPIKES: return new SP_TortoiseWallSpikes();
                case StaticPrefabType.ALIEN_WRECKAGE: return new SP_AlienWreckage();
                case StaticPrefabType.ASTEROID_STORY_WEAKENED_WALL: return new SP_AsteroidStoryWeakenedWall();
                case StaticPrefabType.THERMOTHROWER_CHARGING_STATION: return new SP_ThermothrowerChargingStation();
                case StaticPrefabType.HEPHAESTUS_UTILITY_ARM: return new SP_HephaestusUtilityArm();
                case StaticPrefabType.MEG_STATION_INSTALLER: return new SP_MegStationEncryptionKeyInstaller();
                case StaticPrefabType.PERSONAL_MED_BAY: return new SP_PersonalMedBay();
                case StaticPrefabType.DEAD_XENOID: return new SP_DeadXenoid();
                case StaticPrefabType.VANDALIZED_HANGAR_ACCESS_HATCH: return new SP_VandalizedHangarAccessHatch();
                case StaticPrefabType.CAMPFIRE: return new SP_Campfire();
                case StaticPrefabType.XENOLITH: return new SP_Xenolith();
                case StaticPrefabType.XENOID_CARRIER_XENOLITH: return new SP_CarrierXenolith();
                case StaticPrefabType.MATERIAL_DISPENSER: return new SP_MaterialDispenser();
                case StaticPrefabType.ESCAPE_POD: return new SP_EscapePod();
                case StaticPrefabType.ESCAPE_POD_NEW: return new SP_EscapePodNew();
                case StaticPrefabType.TECH_ITEM_TERMINAL: return new SP_TechItemTerminal();
                case StaticPrefabType.HEPHAESTUS_HANGAR_POD_BAY: return new SP_HephaestusHangarPodBay();
                case StaticPrefabType.XENOID_CARRIER_DOOR: return new SP_XenoidCarrierDoor();
                case StaticPrefabType.XENOSTONE_FUEL_STALK_0: return new SP_XenostoneFuelStalk();
                case StaticPrefabType.XENOID_CARRIER_LOCAL_WAYPOINT: return new SP_XenoidCarrierLocalWaypoint();
                case StaticPrefabType.CYBERNETICS_STATION: return new SP_CyberneticsStation();
                case StaticPrefabType.HANGAR_SECURITY_GATE: return new SP_HangarSecurityGate();
                case StaticPrefabType.XENOSTONE_DRIPPER: return new SP_XenostoneDripper();
                case StaticPrefabType.XENOSTONE_DRIPPER_FACING_RIGHT: return new SP_XenostoneDripper();
                case StaticPrefabType.TECH_DOOR_WITH_PANEL_MEDIUM: return new SP_TechDoorWithPanel();
                case StaticPrefabType.GENERATOR: return new SP_Generator();
                case StaticPrefabType.XENOID_MANUFACTURER_CORE: return new SP_XenoidCarrierManufacturerCore();
                case StaticPrefabType.RIGGED_ALIEN_POD: return new SP_RiggedAlienPod();
                case StaticPrefabType.XENOID_CARRIER_FLOW_CONTROL: return new SP_FlowControl();
                case StaticPrefabType.HEPH_SIGNAGE: return new SP_Signage();
                case StaticPrefabType.HEPHAESTUS_HANGAR_AIRLOCK_DOOR: return new SP_HephaestusAirlockDoor();
                case StaticPrefabType.SUPPLY_ROOM_DISPLAY: return new SP_SupplyRoomDisplay();
                case StaticPrefabType.HEPHAESTUS_BATTERY_CHARGER: return new SP_HephaestusBatteryCharger();
                case StaticPrefabType.POWERED_CHARGING_STATION: return new SP_ChargingStation();
                case StaticPrefabType.GRAV_LIFT: return new SP_GravLift();
                case StaticPrefabType.GRAV_LIFT_WIDE: return new SP_GravLiftWide();
                case StaticPrefabType.HANGAR_ACCESS_HATCH: return new SP_HangarAccessHatch();
                case StaticPrefabType.PIONEER_GARAGE_DOOR: return new SP_PioneerGarageDoor();
                case StaticPrefabType.PIONEER_COMM_ANTENNA: return new SP_PioneerCommAntenna();
                case StaticPrefabType.TELEPORTER: return new SP_Teleporter();
                case StaticPrefabType.XENOID_CARRIER_WARPGATE: return new SP_XenoidCarrierWarpgate();
                case StaticPrefabType.XENOID_CARRIER_WALL_CONDUIT: return new SP_XenoidCarrierWallConduit();
                case StaticPrefabType.XENOID_CARRIER_DERELICT_REFLECTOR_MOUNT: return new SP_XenoidCarrierDerelictReflectorMount();
                case StaticPrefabType.XENOID_CARRIER_MANUFACTURER_SE: return new SP_XenoidCarrierManufacturerSE();
                case StaticPrefabType.XENOID_CARRIER_MANUFACTURER_SW: return new SP_XenoidCarrierManufacturerSW();
                case StaticPrefabType.XENOID_CARRIER_MANUFACTURER_NW: return new SP_XenoidCarrierManufacturerNW();
                case StaticPrefabType.XENOID_CARRIER_MANUFACTURER_NE: return new SP_XenoidCarrierManufacturerNE();
                case StaticPrefabType.LIVING_XENOSTONE: return new SP_LivingXenostone();
                default: return Config.GetNewLoadedStaticPrefab((int)staticPrefabType);
            }
        }
    }
}
