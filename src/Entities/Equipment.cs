/*
 * Tracks every item a player has equipped and turns that loadout into player stats. Equip and
 * unequip calls update the slot fields under the inventory lock and then only raise
 * CalculateEffects. The next Update clears that flag and recomputes damage reduction, set and
 * piece bonuses, and encumbrance. It then asks the HUD equip window to recalculate its stats.
 * Cybernetic implants in inactive slots are partly ignored, and what counts as active comes from
 * the HUD cybernetics window, which this class reads throughout.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;

using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.Armor;
using SignsOfLife.Entities.Items.Armor.Clothing;
using SignsOfLife.Entities.Items.Armor.SetBonuses;
using ArmorMods = SignsOfLife.Entities.Items.Armor.ArmorMods;
using SignsOfLife.Entities.Items.Equipment;
using SignsOfLife.Entities.Items.Accessories;
using SignsOfLife.Entities.Items.HeldItems.Melee.Shields;
using SignsOfLife.Entities.Player;
using SignsOfLife.Entities.StatusEffects;
using SignsOfLife.XML;

namespace SignsOfLife.Entities
{
    /// <summary>
    /// Holds one field per equip slot for a single player, plus cached encumbrance values derived
    /// from those slots. Nothing is recomputed when a field is assigned directly. Writers must set
    /// CalculateEffects, as the Equip and Unequip methods do, for the derived values to refresh.
    /// </summary>
    class Equipment
    {
        /// <summary>
        /// Player 
        /// </summary>
        PlayerEntity _playerEntity;

        /// <summary>
        /// Armor.
        /// </summary>
        public HelmetArmor Helmet;
        /// <summary>
        /// Torso, Legs, Boots, Gloves and Arms count toward encumbrance and damage reduction,
        /// including the CNT_MESH weave bonus. Back counts too, but it is never checked for a
        /// weave.
        /// </summary>
        public TorsoArmor Torso;
        public LegArmor Legs;
        public BootArmor Boots;
        public GloveArmor Gloves;
        public ArmArmor Arms;
        public BackArmor Back;

        /// <summary>
        /// Clothing slots are stored and returned by slot, but they add nothing to encumbrance or
        /// damage reduction here. They can still reach the bonus list through GetAllEquipment in
        /// HandleArmorBonuses.
        /// </summary>
        public HatClothing Hat;
        public ShirtClothing Shirt;
        public PantsClothing Pants;
        public ShoesClothing Shoes;
        public BeltClothing Belt;

        /// <summary>
        /// Accessory slots are checked by IsAccessoryEquipped and returned by
        /// GetItemEquippedInSlot. EquipArmor and UnequipSlot have no case for them.
        /// </summary>
        public Accessory Accessory1;
        public Accessory Accessory2;
        public Accessory Accessory3;
        public Accessory Accessory4;
        public Accessory Accessory5;

        public Shield Shield;

        /// <summary>
        /// These items are only read here, through the matching slot cases in
        /// GetItemEquippedInSlot. They are not assigned anywhere in this class.
        /// </summary>
        public InventoryItem GrappleGem;
        public InventoryItem ExtractGem;
        public InventoryItem IlluminateGem;
        public InventoryItem ManipulateGem;
        public InventoryItem ScanGem;
        public InventoryItem Lens;
        public InventoryItem Battery;
        public InventoryItem Keycard;
        public InventoryItem Capacitor;
        public InventoryItem ScanTarget;

        /// <summary>
        /// Each body part has a current implant and a Next one. Only the current implants are set
        /// by EquipArmor and cleared by UnequipSlot. The Next fields are only read back through the
        /// NEXT_ slot cases of GetItemEquippedInSlot.
        /// </summary>
        public CyberneticImplant EyesImplant;
        public CyberneticImplant NextEyesImplant;
        public CyberneticImplant ArmsImplant;
        public CyberneticImplant NextArmsImplant;
        public CyberneticImplant LegsImplant;
        public CyberneticImplant NextLegsImplant;
        public CyberneticImplant HeartImplant;
        public CyberneticImplant NextHeartImplant;
        public CyberneticImplant LungsImplant;
        public CyberneticImplant NextLungsImplant;
        public CyberneticImplant StomachImplant;
        public CyberneticImplant NextStomachImplant;

        public float _encumbrancePercentHeavy = .50f;
        public float MaxEncumbrance = 100.0f;
        /// <summary>
        /// Update compares Encumbrance against this threshold with &gt;=. With the default of 50,
        /// an encumbrance of exactly 50 is HEAVY and 49.9 is NORMAL.
        /// </summary>
        public float HeavyEncumbrance = 50.0f;

        public EncumberedState EncumberedState;
        /// <summary>
        /// Stays within 0..100, because CalculateEncumbrance clamps it to those literal bounds.
        /// </summary>
        public float Encumbrance;
        /// <summary>
        /// Acts as a dirty flag. Equip, unequip and shield changes set it, and Update consumes it
        /// at most once per call.
        /// </summary>
        public bool CalculateEffects;

        public Equipment(PlayerEntity playerEntity)
        {
            // Kept so that stat results and bonuses are written onto this player, and so the
            // player's inventory lock can guard slot changes.
            _playerEntity = playerEntity;

        }

        public void Update(GameTime gameTime)
        {
            // Runs on every call and uses the Encumbrance from the last recalculation. If the flag
            // below triggers a new encumbrance value, EncumberedState only reflects it on the
            // following Update.
            if (Encumbrance >= HeavyEncumbrance)
                EncumberedState = EncumberedState.HEAVY;
            else
                EncumberedState = EncumberedState.NORMAL;

            if (CalculateEffects)
            {
                // The flag is cleared before recalculating. Any request raised while effects are
                // being computed therefore stays set for the next Update instead of being wiped.
                CalculateEffects = false;
                CalculateArmorEffects();
                CalculateEncumbrance();
                // Tells the HUD equip window to refresh its displayed stats now that damage
                // reduction, bonuses and encumbrance are current.
                SpaceGame._hud._equipWindow.DoCalcStats = true;
            }
        }

        /// <summary>
        /// Returns the total energy drain per second of active cybernetics plus any held ability
        /// item. An implant counts only if the cybernetics window reports its EquipSlot as active
        /// and its drain is above zero. For example, active implants draining 2 and 3 and an
        /// inactive one draining 5 give 5.
        /// </summary>
        public float GetCyberneticEnergyDrain()
        {
            float energyDrain = 0.0f;
            foreach (InventoryItem cybernetic in SpaceGame._hud._cyberneticsWindow.GetAllCybernetics())
            {
                // Entries that are not ArmorItem become null here and are skipped.
                ArmorItem item = cybernetic as ArmorItem;
                if (item != null && SpaceGame._hud._cyberneticsWindow.IsSlotActive(item.EquipSlot))
                {
                    if (item.EnergyDrainPerSecond > 0.0f)
                        energyDrain += item.EnergyDrainPerSecond;
                }
            }
            // The held item is read from the global SpaceGame player, not from _playerEntity.
            // Unlike implants, its drain is added without a positivity check.
            if (SpaceGame._hud._cyberneticsWindow.IsAbilityItem(SpaceGame._playerEntity.HeldItem))
                energyDrain += SpaceGame._playerEntity.HeldItem.EnergyDrainPerSecond;
            return energyDrain;
        }

        /// <summary>
        /// Matches on NewInventoryItemType across the five accessory slots and returns on the first
        /// match. Empty slots are skipped, and false is returned when nothing matches.
        /// </summary>
        public bool IsAccessoryEquipped(InventoryItemType itemType)
        {
            if(Accessory1 != null && Accessory1.NewInventoryItemType == itemType)
                return true;
            if (Accessory2 != null && Accessory2.NewInventoryItemType == itemType)
                return true;
            if (Accessory3 != null && Accessory3.NewInventoryItemType == itemType)
                return true;
            if (Accessory4 != null && Accessory4.NewInventoryItemType == itemType)
                return true;
            if (Accessory5 != null && Accessory5.NewInventoryItemType == itemType)
                return true;
            return false;
        }

        /// <summary>
        /// Places armor, clothing or an implant into the field for equipSlot, but only when its
        /// runtime type fits that slot. A mismatched item, or a slot without a case here such as
        /// SHIELD or an accessory slot, leaves every field unchanged. CalculateEffects is still
        /// raised in those cases.
        /// </summary>
        public void EquipArmor(ArmorItem armor, EquipSlot equipSlot)
        {
            // Sound plays only for the local player, and only in the in-game state. This keeps
            // other player entities, and loading outside GameState, silent.
            if (_playerEntity == SpaceGame._playerEntity && SpaceGame.GetState() is States.GameState)
            {
                if (armor is CyberneticImplant)
                    Audio.AudioHandler.PlaySoundFX("cybernetic_station_attach");
                else
                    Audio.AudioHandler.PlaySoundFX("inventory_equip");
            }   
            // Slot writes happen under the player's inventory lock, the same one UnequipSlot
            // takes, so readers holding that lock never see a half-made change.
            lock (_playerEntity._inventory.LockObject)
            {
                switch (equipSlot)
                {
                    case EquipSlot.HELMET:
                        if (armor is HelmetArmor)
                        {
                            HelmetArmor c = armor as HelmetArmor;
                            Helmet = c;
                        }
                        break;
                    case EquipSlot.TORSO:
                        if (armor is TorsoArmor)
                        {
                            TorsoArmor c = armor as TorsoArmor;
                            Torso = c;
                        }
                        break;
                    case EquipSlot.LEG:
                        if (armor is LegArmor)
                        {
                            LegArmor c = armor as LegArmor;
                            Legs = c;
                        }
                        break;
                    case EquipSlot.BOOT:
                        if (armor is BootArmor)
                        {
                            BootArmor c = armor as BootArmor;
                            Boots = c;
                        }
                        break;
                    case EquipSlot.GLOVE:
                        if (armor is GloveArmor)
                        {
                            GloveArmor c = armor as GloveArmor;
                            Gloves = c;
                        }
                        break;
                    case EquipSlot.ARM:
                        if (armor is ArmArmor)
                        {
                            ArmArmor c = armor as ArmArmor;
                            Arms = c;
                        }
                        break;
                    case EquipSlot.BACK:
                        if (armor is BackArmor)
                        {
                            BackArmor c = armor as BackArmor;
                            Back = c;
                        }
                        break;
                    case EquipSlot.HAT:
                        if (armor is HatClothing)
                        {
                            HatClothing c = armor as HatClothing;
                            Hat = c;
                        }
                        break;

                    case EquipSlot.SHIRT:
                        if (armor is ShirtClothing)
                        {
                            ShirtClothing c = armor as ShirtClothing;
                            Shirt = c;
                        }
                        break;
                    case EquipSlot.PANTS:
                        if (armor is PantsClothing)
                        {
                            PantsClothing c = armor as PantsClothing;
                            Pants = c;
                        }
                        break;
                    case EquipSlot.SHOES:
                        if (armor is ShoesClothing)
                        {
                            ShoesClothing c = armor as ShoesClothing;
                            Shoes = c;
                        }
                        break;
                    case EquipSlot.BELT:
                        if (armor is BeltClothing)
                        {
                            BeltClothing c = armor as BeltClothing;
                            Belt = c;
                        }
                        break;
                    // All six cybernetic cases accept any CyberneticImplant. The slot alone
                    // decides which body part field receives it.
                    case EquipSlot.CYBERNETIC_ARMS:
                        if (armor is CyberneticImplant)
                        {
                            CyberneticImplant c = armor as CyberneticImplant;
                            ArmsImplant = c;
                        }
                        break;
                    case EquipSlot.CYBERNETIC_LEGS:
                        if (armor is CyberneticImplant)
                        {
                            CyberneticImplant c = armor as CyberneticImplant;
                            LegsImplant = c;
                        }
                        break;
                    case EquipSlot.CYBERNETIC_EYES:
                        if (armor is CyberneticImplant)
                        {
                            CyberneticImplant c = armor as CyberneticImplant;
                            EyesImplant = c;
                        }
                        break;
                    case EquipSlot.CYBERNETIC_HEART:
                        if (armor is CyberneticImplant)
                        {
                            CyberneticImplant c = armor as CyberneticImplant;
                            HeartImplant = c;
                        }
                        break;
                    case EquipSlot.CYBERNETIC_LUNGS:
                        if (armor is CyberneticImplant)
                        {
                            CyberneticImplant c = armor as CyberneticImplant;
                            LungsImplant = c;
                        }
                        break;
                    case EquipSlot.CYBERNETIC_STOMACH:
                        if (armor is CyberneticImplant)
                        {
                            CyberneticImplant c = armor as CyberneticImplant;
                            StomachImplant = c;
                        }
                        break;
                }
            }
            // Stats are not recalculated here. They refresh on the next Update that sees this
            // flag.
            CalculateEffects = true;
        }

        /// <summary>
        /// Assigns the shield directly and takes no lock, unlike EquipArmor. A null shield clears
        /// the slot. It plays the equip sound under the same local-player and GameState condition
        /// as EquipArmor.
        /// </summary>
        public void EquipShield(Shield shield)
        {
            if (_playerEntity == SpaceGame._playerEntity && SpaceGame.GetState() is States.GameState)
            {
                Audio.AudioHandler.PlaySoundFX("inventory_equip");
            }
            Shield = shield;
            
            CalculateEffects = true;
        }

        /// <summary>
        /// Sums the Encumbrance of the armor pieces, shield, back and the leg and arm implants,
        /// then clamps the total to 0..100. Clothing, accessories and the other implants are not
        /// counted.
        /// </summary>
        public void CalculateEncumbrance()
        {
            float totalEncumbrance = 0.0f;
            if (Helmet != null)
                totalEncumbrance += Helmet.Encumbrance;
            if (Torso != null)
                totalEncumbrance += Torso.Encumbrance;
            if (Legs != null)
                totalEncumbrance += Legs.Encumbrance;
            if (Boots != null)
                totalEncumbrance += Boots.Encumbrance;
            if (Gloves != null)
                totalEncumbrance += Gloves.Encumbrance;
            if (Arms != null)
                totalEncumbrance += Arms.Encumbrance;
            if (Shield != null)
                totalEncumbrance += Shield.Encumbrance;
            if (Back != null)
                totalEncumbrance += Back.Encumbrance;

            if (LegsImplant != null)
            {
                // A non-negative implant value always counts. A negative one, which lowers the
                // total, counts only while its slot is active. For example, an inactive legs
                // implant at -10 is skipped, but at +10 it is added.
                if (LegsImplant.Encumbrance >= 0.0f || SpaceGame._hud._cyberneticsWindow.IsSlotActive(LegsImplant.EquipSlot))
                    totalEncumbrance += LegsImplant.Encumbrance;
            }
            if (ArmsImplant != null)
            {
                if (ArmsImplant.Encumbrance >= 0.0f || SpaceGame._hud._cyberneticsWindow.IsSlotActive(ArmsImplant.EquipSlot))
                    totalEncumbrance += ArmsImplant.Encumbrance;
            }

            // Negative values from implants can push the sum below zero. For example, armor
            // totalling 5 plus an active implant at -20 gives -15, which is stored as 0.
            if (totalEncumbrance < 0.0f)
                totalEncumbrance = 0.0f;
            if (totalEncumbrance > 100.0f)
                totalEncumbrance = 100.0f;
            Encumbrance = totalEncumbrance;
        }

        /// <summary>
        /// Clears one slot under the inventory lock and raises CalculateEffects. Slots without a
        /// case, such as the accessory, MEG and NEXT_ slots, are left unchanged, but the flag is
        /// still raised.
        /// </summary>
        public void UnequipSlot(EquipSlot equipSlot)
        {
            lock (_playerEntity._inventory.LockObject)
            {
                switch (equipSlot)
                {
                    case EquipSlot.HELMET:
                        Helmet = null;
                        break;
                    case EquipSlot.TORSO:
                        Torso = null;
                        break;
                    case EquipSlot.LEG:
                        Legs = null;
                        break;
                    case EquipSlot.BOOT:
                        Boots = null;
                        break;
                    case EquipSlot.GLOVE:
                        Gloves = null;
                        break;
                    case EquipSlot.ARM:
                        Arms = null;
                        break;
                    case EquipSlot.BACK:
                        Back = null;
                        break;
                    case EquipSlot.HAT:
                        Hat = null;
                        break;
                    case EquipSlot.SHIRT:
                        Shirt = null;
                        break;
                    case EquipSlot.PANTS:
                        Pants = null;
                        break;
                    case EquipSlot.SHOES:
                        Shoes = null;
                        break;
                    case EquipSlot.BELT:
                        Belt = null;
                        break;
                    case EquipSlot.SHIELD:
                        Shield = null;
                        break;
                    case EquipSlot.CYBERNETIC_ARMS:
                        ArmsImplant = null;
                        break;
                    case EquipSlot.CYBERNETIC_LEGS:
                        LegsImplant = null;
                        break;
                    case EquipSlot.CYBERNETIC_EYES:
                        EyesImplant = null;
                        break;
                    case EquipSlot.CYBERNETIC_HEART:
                        HeartImplant = null;
                        break;
                    case EquipSlot.CYBERNETIC_LUNGS:
                        LungsImplant = null;
                        break;
                    case EquipSlot.CYBERNETIC_STOMACH:
                        StomachImplant = null;
                        break;
                }
            }
            CalculateEffects = true;
        }

        /// <summary>
        /// Maps a slot to whatever occupies it and returns null when the slot is empty or has no
        /// case.
        /// </summary>
        public InventoryItem GetItemEquippedInSlot(EquipSlot equipSlot)
        {
            switch (equipSlot)
            {
                case EquipSlot.HELMET:
                    return Helmet;
                case EquipSlot.TORSO:
                    return Torso;
                case EquipSlot.ARM:
                    return Arms;
                case EquipSlot.LEG:
                    return Legs;
                case EquipSlot.GLOVE:
                    return Gloves;
                case EquipSlot.BOOT:
                    return Boots;
                case EquipSlot.HAT:
                    return Hat;
                case EquipSlot.SHIRT:
                    return Shirt;
                case EquipSlot.PANTS:
                    return Pants;
                case EquipSlot.SHOES:
                    return Shoes;
                case EquipSlot.BELT:
                    return Belt;
                case EquipSlot.BACK:
                    return Back;
                case EquipSlot.ACCESSORY1:
                    return Accessory1;
                case EquipSlot.ACCESSORY2:
                    return Accessory2;
                case EquipSlot.ACCESSORY3:
                    return Accessory3;
                case EquipSlot.ACCESSORY4:
                    return Accessory4;
                case EquipSlot.ACCESSORY5:
                    return Accessory5;
                case EquipSlot.SHIELD:
                    return Shield;
                case EquipSlot.MEG_GRAPPLE_GEM:
                    return GrappleGem;
                case EquipSlot.MEG_EXTRACT_GEM:
                    return ExtractGem;
                case EquipSlot.MEG_ILLUMINATE_GEM:
                    return IlluminateGem;
                case EquipSlot.MEG_MANIPULATE_GEM:
                    return ManipulateGem;
                case EquipSlot.MEG_SCAN_GEM:
                    return ScanGem;
                case EquipSlot.MEG_LENS:
                    return Lens;
                case EquipSlot.MEG_CORE:
                    // Core and Mount are not stored in this class. They are read live from the HUD
                    // MEG gump.
                    return SpaceGame._hud._gumpMEG.Core;
                case EquipSlot.MEG_MOUNT:
                    return SpaceGame._hud._gumpMEG.Mount;

                case EquipSlot.MEG_ACCESSCARD:
                    return Keycard;
                case EquipSlot.MEG_BATTERY:
                    return Battery;
                case EquipSlot.MEG_CAPACITOR:
                    return Capacitor;
                case EquipSlot.MEG_SCAN_TARGET:
                    return ScanTarget;

                case EquipSlot.CYBERNETIC_ARMS:
                    return ArmsImplant;
                case EquipSlot.CYBERNETIC_EYES:
                    return EyesImplant;
                case EquipSlot.CYBERNETIC_LEGS:
                    return LegsImplant;
                case EquipSlot.CYBERNETIC_HEART:
                    return HeartImplant;
                case EquipSlot.CYBERNETIC_LUNGS:
                    return LungsImplant;
                case EquipSlot.CYBERNETIC_STOMACH:
                    return StomachImplant;

                case EquipSlot.NEXT_CYBERNETIC_ARMS:
                    return NextArmsImplant;
                case EquipSlot.NEXT_CYBERNETIC_EYES:
                    return NextEyesImplant;
                case EquipSlot.NEXT_CYBERNETIC_LEGS:
                    return NextLegsImplant;
                case EquipSlot.NEXT_CYBERNETIC_HEART:
                    return NextHeartImplant;
                case EquipSlot.NEXT_CYBERNETIC_LUNGS:
                    return NextLungsImplant;
                // This NEXT_ case returns NextStomachImplant.
                case EquipSlot.NEXT_CYBERNETIC_SPLEEN:
                    return NextStomachImplant;


                default:
                    return null;
            }
        }
        /// <summary>
        /// Damage reduction is computed first, then the bonus list. The two steps write separate
        /// player fields.
        /// </summary>
        public void CalculateArmorEffects()
        {
            HandleDamageReduction();
            HandleArmorBonuses();
        }

        /// <summary>
        /// Adds up percent and flat reduction from the armor slots, back and the arm and leg
        /// implants, then writes both onto the player. For example, a helmet at 10 percent and a
        /// torso at 15 percent give 25, which is stored as 0.25. Flat reduction is stored without
        /// scaling.
        /// </summary>
        private void HandleDamageReduction()
        {
            float percentReduction = 0.0f;
            float flatReduction = 0.0f;
            if (Helmet != null)
            {
                percentReduction += Helmet.DamageReductionPercent;
                // A CNT_MESH weave adds the same ArmorIncrease value to both the percent sum and
                // the flat sum. Helmet, torso, legs, boots, arms and gloves get this check.
                if (Helmet.ArmorWeave == ArmorPatchType.CNT_MESH)
                    percentReduction += ArmorMods.PCH_CNT_MESH.ArmorIncrease;

                flatReduction += Helmet.DamageReductionFlat;
                if (Helmet.ArmorWeave == ArmorPatchType.CNT_MESH)
                    flatReduction += ArmorMods.PCH_CNT_MESH.ArmorIncrease;
            }

            if (Torso != null)
            {
                percentReduction += Torso.DamageReductionPercent;
                if (Torso.ArmorWeave == ArmorPatchType.CNT_MESH)
                    percentReduction += ArmorMods.PCH_CNT_MESH.ArmorIncrease;

                flatReduction += Torso.DamageReductionFlat;
                if (Torso.ArmorWeave == ArmorPatchType.CNT_MESH)
                    flatReduction += ArmorMods.PCH_CNT_MESH.ArmorIncrease;
            }

            if (Legs != null)
            {
                percentReduction += Legs.DamageReductionPercent;
                if (Legs.ArmorWeave == ArmorPatchType.CNT_MESH)
                    percentReduction += ArmorMods.PCH_CNT_MESH.ArmorIncrease;

                flatReduction += Legs.DamageReductionFlat;
                if (Legs.ArmorWeave == ArmorPatchType.CNT_MESH)
                    flatReduction += ArmorMods.PCH_CNT_MESH.ArmorIncrease;
            }

            if (Boots != null)
            {
                percentReduction += Boots.DamageReductionPercent;
                if (Boots.ArmorWeave == ArmorPatchType.CNT_MESH)
                    percentReduction += ArmorMods.PCH_CNT_MESH.ArmorIncrease;

                flatReduction += Boots.DamageReductionFlat;
                if (Boots.ArmorWeave == ArmorPatchType.CNT_MESH)
                    flatReduction += ArmorMods.PCH_CNT_MESH.ArmorIncrease;
            }

            if (Arms != null)
            {
                percentReduction += Arms.DamageReductionPercent;
                if (Arms.ArmorWeave == ArmorPatchType.CNT_MESH)
                    percentReduction += ArmorMods.PCH_CNT_MESH.ArmorIncrease;

                flatReduction += Arms.DamageReductionFlat;
                if (Arms.ArmorWeave == ArmorPatchType.CNT_MESH)
                    flatReduction += ArmorMods.PCH_CNT_MESH.ArmorIncrease;
            }

            if (Gloves != null)
            {
                percentReduction += Gloves.DamageReductionPercent;
                if (Gloves.ArmorWeave == ArmorPatchType.CNT_MESH)
                    percentReduction += ArmorMods.PCH_CNT_MESH.ArmorIncrease;

                flatReduction += Gloves.DamageReductionFlat;
                if (Gloves.ArmorWeave == ArmorPatchType.CNT_MESH)
                    flatReduction += ArmorMods.PCH_CNT_MESH.ArmorIncrease;
            }

            if(Back != null)
            {
                percentReduction += Back.DamageReductionPercent;
                flatReduction += Back.DamageReductionFlat;
            }

            // Implants add their reduction whether or not their cybernetics slot is active, unlike
            // encumbrance and effects.
            if (ArmsImplant != null)
            {
                percentReduction += ArmsImplant.DamageReductionPercent;
                flatReduction += ArmsImplant.DamageReductionFlat;
            }

            if (LegsImplant != null)
            {
                percentReduction += LegsImplant.DamageReductionPercent;
                flatReduction += LegsImplant.DamageReductionFlat;
            }

            // Neither total is clamped, so the stored values can be negative or above 1 if the
            // item data allows it.
            _playerEntity.DamageReductionPercent = percentReduction * 0.01f;
            _playerEntity.DamageReductionFlat = flatReduction;
        }

        /// <summary>
        /// Adds armor set bonuses to the player's ArmorSetBonuses and expects HandleArmorBonuses to
        /// have cleared the list first. Each non-implant ArmorItem or Shield whose SetString has
        /// set data in Config contributes one entry. Entries with the same SetString are then
        /// counted together as pieces of one set.
        /// </summary>
        private void HandleSetBonuses()
        {
            List<ArmorSetData> GearWithSetBonus = new List<ArmorSetData>();
            foreach(InventoryItem item in _playerEntity.GetAllEquipment())
            {
                if (item is CyberneticImplant)
                    continue;  //cybernetics no longer have set bonuses

                if (item is ArmorItem)
                {
                    ArmorSetData armorSetData = Config.GetArmorSetConfigData((item as ArmorItem).SetString);

                    if (armorSetData != null)
                    {
                        GearWithSetBonus.Add(armorSetData);
                    }
                }
                else if (item is Shield)
                {
                    ArmorSetData armorSetData = Config.GetArmorSetConfigData((item as Shield).SetString);
                    if (armorSetData != null)
                    {
                        GearWithSetBonus.Add(armorSetData);
                    }
                }
            }


            List<string> processedString = new List<string>();
            // Where is evaluated lazily, so the processedString entries added inside the loop
            // filter out later entries of a set already handled. Each set is processed once.
            foreach (ArmorSetData armorSetData in GearWithSetBonus.Where(armorSetData => !processedString.Contains(armorSetData.SetString)))
            {
                processedString.Add(armorSetData.SetString);
                // The count is always at least one, because it includes the current entry itself.
                int armorMatch = GearWithSetBonus.Count(remainingArmorSetData => remainingArmorSetData.SetString == armorSetData.SetString);
                
                if (armorMatch > 0)
                {
                    foreach (ArmorSetBonus bonus in armorSetData.ArmorSetBonuses)
                    {
                        // Every tier whose NumPieces is at or below the equipped count applies.
                        // For example, 3 pieces of a set with tiers at 2 and 4 pieces grants only
                        // the 2-piece tier.
                        if (armorMatch >= bonus.NumPieces)
                        {
                            bool found = false;
                            // Bonuses of the same EffectType merge into a single entry.
                            // Intensities add up, and NumPieces keeps the larger value. For
                            // example, an existing entry of 5 at 2 pieces merged with 3 at 4
                            // pieces becomes 8 at 4 pieces.
                            foreach (ArmorSetBonus activeArmorSetBonus in _playerEntity.ArmorSetBonuses.Where(activeArmorSetBonus => activeArmorSetBonus.EffectType == bonus.EffectType))
                            {
                                found = true;
                                activeArmorSetBonus.Intensity += bonus.Intensity;
                                if (activeArmorSetBonus.NumPieces < bonus.NumPieces)
                                    activeArmorSetBonus.NumPieces = bonus.NumPieces;
                                break;
                            }
                            if (!found)
                            {
                                _playerEntity.ArmorSetBonuses.Add(new ArmorSetBonus(bonus.NumPieces, bonus.EffectType, bonus.Intensity));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Note: Armor set bonuses added in equipment:update method
        /// </summary>
        public void AddEquipmentEffects()
        {
            // Turns each merged bonus into a status effect built with the fixed value 500f, the
            // bonus intensity and fromArmor set, with particles hidden. Bonuses whose type yields
            // no status effect are skipped.
            foreach (ArmorSetBonus bonus in _playerEntity.ArmorSetBonuses)
            {
                StatusEffect status = StatusEffect.GetStatusEffectByType(bonus.EffectType, _playerEntity, 500f, bonus.Intensity, false, fromArmor: true);
                if (status != null)
                {
                    status.ShowParticles = false;
                    _playerEntity.AddStatusEffect(status);
                }
            }
        }

        /// <summary>
        /// Rebuilds the player's bonus list from nothing. It clears the list, adds set bonuses,
        /// then adds per-item equipment effects and per-piece config bonuses. Without the Clear,
        /// each recalculation would stack intensities again.
        /// </summary>
        private void HandleArmorBonuses()
        {
            _playerEntity.ArmorSetBonuses.Clear();

            HandleSetBonuses();

            //from regular equipment effects:
            foreach (InventoryItem item in _playerEntity.GetAllEquipment())
            {
                bool cyberneticItemDisabled = false;
                CyberneticImplant c = item as CyberneticImplant;
                // An implant counts as disabled when its cybernetics slot is inactive. Only
                // effects marked CanBeDisabled are then skipped, and the rest still apply.
                if (c != null && !SpaceGame._hud._cyberneticsWindow.IsSlotActive(c.EquipSlot))
                    cyberneticItemDisabled = true;
                
                if (item.EquipmentEffects != null)
                {
                    foreach (EquipmentEffect equipmentEffect in item.EquipmentEffects)
                    {
                        if (cyberneticItemDisabled && equipmentEffect.CanBeDisabled)
                            continue;

                        bool found = false;
                        foreach (ArmorSetBonus activeArmorSetBonus in _playerEntity.ArmorSetBonuses.Where(activeArmorSetBonus => activeArmorSetBonus.EffectType == equipmentEffect.StatusEffectType))
                        {
                            found = true;
                            activeArmorSetBonus.Intensity += equipmentEffect.Intensity;
                            break;
                        }
                        if (!found)
                        {
                            // Effects that do not match an existing entry start at NumPieces 1.
                            // Matching ones only add their intensity and leave NumPieces
                            // unchanged.
                            _playerEntity.ArmorSetBonuses.Add(new ArmorSetBonus(1, equipmentEffect.StatusEffectType, equipmentEffect.Intensity));
                        }
                    }
                }

                // Piece bonuses are looked up in Config by item Name, and only for ArmorItem and
                // Accessory. They merge the same way as set bonuses.
                if (item is ArmorItem || item is Accessory)
                {
                    ArmorPieceData armorPieceData = Config.GetArmorPieceConfigData(item.Name);
                    if (armorPieceData != null && armorPieceData.Bonuses.Count > 0)
                    {
                        foreach (ArmorSetBonus bonus in armorPieceData.Bonuses)
                        {
                            bool found = false;
                            foreach (ArmorSetBonus activeArmorSetBonus in _playerEntity.ArmorSetBonuses.Where(activeArmorSetBonus => activeArmorSetBonus.EffectType == bonus.EffectType))
                            {
                                found = true;
                                activeArmorSetBonus.Intensity += bonus.Intensity;
                                if (activeArmorSetBonus.NumPieces < bonus.NumPieces)
                                    activeArmorSetBonus.NumPieces = bonus.NumPieces;
                                break;
                            }
                            if (!found)
                            {
                                _playerEntity.ArmorSetBonuses.Add(new ArmorSetBonus(bonus.NumPieces, bonus.EffectType, bonus.Intensity));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A non-null item is equipped and the slot argument is ignored, while a null item clears
        /// equipSlot. Armor goes through its own equipPlayer call, and a Shield is assigned
        /// directly. An item that is neither changes no slot but still raises CalculateEffects.
        /// </summary>
        public void EquipNewOrUnequip(InventoryItem item, EquipSlot equipSlot)
        {
            if (item != null)
            {
                if (item is ArmorItem)
                    (item as ArmorItem).equipPlayer(_playerEntity, false);
                if (item is Shield)
                    Shield = item as Shield;
                CalculateEffects = true;
            }
            else
                UnequipSlot(equipSlot);
        }

        public void EquipNewOrUnequip(InventoryItemType itemType, EquipSlot equipSlot)
        {
            // A fresh item is created from the type. If the handler returns null, the given slot
            // is unequipped instead.
            InventoryItem item = InventoryItemHandler.GetNewItemByItemType(itemType);
            if (item != null)
            {
                if (item is ArmorItem)
                    (item as ArmorItem).equipPlayer(_playerEntity, false);
                if (item is Shield)
                    Shield = item as Shield;
                CalculateEffects = true;
            }
            else
                UnequipSlot(equipSlot);
        }
    }
}
