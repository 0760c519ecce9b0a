/*
 * Declares the gun-part crafting materials. Material_GunParts is a thin Material subclass that
 * makes each part stackable, and each concrete class only picks a sprite key, name, description
 * and inventory type. Parts come in crude, advanced and steel tiers for handgun, launcher, rifle,
 * shotgun and SMG, and the crude handgun class sits in RefinedMaterials.cs instead. None of the
 * parts here sets a fuel value or a grinder override.
 */
namespace SignsOfLife.Entities.Items.Materials
{
    /// <summary>
    /// Shared base for the gun parts: it forwards the subclass's sprite key to Material for the
    /// texture lookup and marks the part stackable, so subclasses inherit stacking without setting
    /// it.
    /// </summary>
    class Material_GunParts : Material
    {
        public Material_GunParts(string spriteName) : base(spriteName)
        {
            this.Stackable = true;
        }
    }

    /// <summary>
    /// Advanced handgun parts. The sprite key follows the parts_&lt;weapon&gt;_&lt;tier&gt; pattern
    /// that each class in this file uses.
    /// </summary>
    class Material_AdvancedHandgunParts : Material_GunParts
    {
        public Material_AdvancedHandgunParts() : base("parts_handgun_advanced")
        {
            this.Name = "Advanced Handgun Parts";
            this.Description = "Advanced components used for crafting a variety of handguns.";
            this.NewInventoryItemType = InventoryItemType.GUN_PARTS_ADVANCED_HANDGUN;
        }
    }

    /// <summary>
    /// Advanced launcher parts, the tier counterpart of Material_CrudeLauncherParts and
    /// Material_SteelLauncherParts.
    /// </summary>
    class Material_AdvancedLauncherParts : Material_GunParts
    {
        public Material_AdvancedLauncherParts() : base("parts_launcher_advanced")
        {
            this.Name = "Advanced Launcher Parts";
            this.Description = "Advanced components used for crafting a variety of weapons that launch projectiles.";
            this.NewInventoryItemType = InventoryItemType.GUN_PARTS_ADVANCED_LAUNCHER;
        }
    }

    /// <summary>
    /// Advanced rifle parts, carrying the GUN_PARTS_ADVANCED_RIFLE inventory type.
    /// </summary>
    class Material_AdvancedRifleParts : Material_GunParts
    {
        public Material_AdvancedRifleParts() : base("parts_rifle_advanced")
        {
            this.Name = "Advanced Rifle Parts";
            this.Description = "Advanced components used for crafting a variety of rifles.";
            this.NewInventoryItemType = InventoryItemType.GUN_PARTS_ADVANCED_RIFLE;
        }
    }

    /// <summary>
    /// Advanced shotgun parts. They differ from the crude and steel shotgun classes only in sprite
    /// key, text and inventory type.
    /// </summary>
    class Material_AdvancedShotgunParts : Material_GunParts
    {
        public Material_AdvancedShotgunParts() : base("parts_shotgun_advanced")
        {
            this.Name = "Advanced Shotgun Parts";
            this.Description = "Advanced components used for crafting a variety of shotguns.";
            this.NewInventoryItemType = InventoryItemType.GUN_PARTS_ADVANCED_SHOTGUN;
        }
    }

    /// <summary>
    /// Advanced SMG parts, using the sprite key "parts_smg_advanced".
    /// </summary>
    class Material_AdvancedSMGParts : Material_GunParts
    {
        public Material_AdvancedSMGParts() : base("parts_smg_advanced")
        {
            this.Name = "Advanced SMG Parts";
            this.Description = "Advanced components used for crafting a variety of submachine guns.";
            this.NewInventoryItemType = InventoryItemType.GUN_PARTS_ADVANCED_SMG;
        }
    }

    /// <summary>
    /// Crude launcher parts, the basic tier. The crude handgun counterpart is
    /// Material_CrudeHandgunParts in RefinedMaterials.cs.
    /// </summary>
    class Material_CrudeLauncherParts : Material_GunParts
    {
        public Material_CrudeLauncherParts() : base("parts_launcher_crude")
        {
            this.Name = "Crude Launcher Parts";
            this.Description = "Basic components used for crafting a variety of weapons that launch projectiles.";
            this.NewInventoryItemType = InventoryItemType.GUN_PARTS_CRUDE_LAUNCHER;
        }
    }

    /// <summary>
    /// Crude rifle parts, described as basic components for rifles, with the GUN_PARTS_CRUDE_RIFLE
    /// type.
    /// </summary>
    class Material_CrudeRifleParts : Material_GunParts
    {
        public Material_CrudeRifleParts() : base("parts_rifle_crude")
        {
            this.Name = "Crude Rifle Parts";
            this.Description = "Basic components used for crafting a variety of rifles.";
            this.NewInventoryItemType = InventoryItemType.GUN_PARTS_CRUDE_RIFLE;
        }
    }

    /// <summary>
    /// Crude shotgun parts, carrying the GUN_PARTS_CRUDE_SHOTGUN inventory type.
    /// </summary>
    class Material_CrudeShotgunParts : Material_GunParts
    {
        public Material_CrudeShotgunParts() : base("parts_shotgun_crude")
        {
            this.Name = "Crude Shotgun Parts";
            this.Description = "Basic components used for crafting a variety of shotguns.";
            this.NewInventoryItemType = InventoryItemType.GUN_PARTS_CRUDE_SHOTGUN;
        }
    }

    /// <summary>
    /// Crude SMG parts, using the sprite key "parts_smg_crude".
    /// </summary>
    class Material_CrudeSMGParts : Material_GunParts
    {
        public Material_CrudeSMGParts() : base("parts_smg_crude")
        {
            this.Name = "Crude SMG Parts";
            this.Description = "Basic components used for crafting a variety of submachine guns.";
            this.NewInventoryItemType = InventoryItemType.GUN_PARTS_CRUDE_SMG;
        }
    }


    /// <summary>
    /// Steel handgun parts. The steel tier covers all five weapon families in this file.
    /// </summary>
    class Material_SteelHandgunParts : Material_GunParts
    {
        public Material_SteelHandgunParts() : base("parts_handgun_steel")
        {
            this.Name = "Steel Handgun Parts";
            this.Description = "Steel components used for crafting a variety of handguns.";
            this.NewInventoryItemType = InventoryItemType.GUN_PARTS_STEEL_HANDGUN;
        }
    }

    /// <summary>
    /// Steel launcher parts, labelled for weapons that launch projectiles, with the
    /// GUN_PARTS_STEEL_LAUNCHER type.
    /// </summary>
    class Material_SteelLauncherParts : Material_GunParts
    {
        public Material_SteelLauncherParts() : base("parts_launcher_steel")
        {
            this.Name = "Steel Launcher Parts";
            this.Description = "Steel components used for crafting a variety of weapons that launch projectiles.";
            this.NewInventoryItemType = InventoryItemType.GUN_PARTS_STEEL_LAUNCHER;
        }
    }

    /// <summary>
    /// Steel rifle parts, using the sprite key "parts_rifle_steel".
    /// </summary>
    class Material_SteelRifleParts : Material_GunParts
    {
        public Material_SteelRifleParts() : base("parts_rifle_steel")
        {
            this.Name = "Steel Rifle Parts";
            this.Description = "Steel components used for crafting a variety of rifles.";
            this.NewInventoryItemType = InventoryItemType.GUN_PARTS_STEEL_RIFLE;
        }
    }

    /// <summary>
    /// Steel shotgun parts, carrying the GUN_PARTS_STEEL_SHOTGUN inventory type.
    /// </summary>
    class Material_SteelShotgunParts : Material_GunParts
    {
        public Material_SteelShotgunParts() : base("parts_shotgun_steel")
        {
            this.Name = "Steel Shotgun Parts";
            this.Description = "Steel components used for crafting a variety of shotguns.";
            this.NewInventoryItemType = InventoryItemType.GUN_PARTS_STEEL_SHOTGUN;
        }
    }

    /// <summary>
    /// Steel SMG parts, the last steel-tier class, with the GUN_PARTS_STEEL_SMG type.
    /// </summary>
    class Material_SteelSMGParts : Material_GunParts
    {
        public Material_SteelSMGParts() : base("parts_smg_steel")
        {
            this.Name = "Steel SMG Parts";
            this.Description = "Steel components used for crafting a variety of submachine guns.";
            this.NewInventoryItemType = InventoryItemType.GUN_PARTS_STEEL_SMG;
        }
    }
}
