/*
 * Drives the player's equipment window: armor, clothing, a shield and five accessory slots, a
 * stats text panel with scroll arrows, and a button that swaps to the cybernetics window. Items
 * dropped here are mirrored into the player's Equipment slots, and each removal sets
 * Equipment.CalculateEffects so effects are recomputed. VerifyLockedSlots fills _lockedEquipSlots
 * from bulky implants, and both CanDropAt and Draw read that list. CalculateStatistics builds the
 * stats text with GetStatsDisplayString and writes it into this window's panel and the cybernetics
 * window's panel. Mouse input arrives in screen space and is made window-local by subtracting X
 * and Y before it reaches child controls.
 */
using FontStashSharp;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Audio;
using SignsOfLife.Crafting;
using SignsOfLife.Entities;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.Accessories;
using SignsOfLife.Entities.Items.Armor;
using SignsOfLife.Entities.Items.HeldItems.Melee;
using SignsOfLife.Entities.Items.HeldItems.Melee.Shields;
using SignsOfLife.Entities.Player;
using SignsOfLife.Entities.StatusEffects;
using SignsOfLife.IO;
using SignsOfLife.Utils;
using System.Collections.Generic;
using System.Text;
using SignsOfLife.UI.Containers;

namespace SignsOfLife.UI.Gumps
{
    /// <summary>
    /// Every Rectangle field in this class is in window-local pixels: Draw adds the window's X and
    /// Y, and hit tests subtract them from the mouse position.
    /// </summary>
    class NewEquipWindow : PrefabGump
    {
        /// <summary>
        /// Compiled sheet that holds the lock icon, the scroll arrows and the window's buttons; the
        /// map path names each sprite's rectangle in that sheet.
        /// </summary>
        private static string _spriteSheetPath = "SpriteSheets/Gumps/equipmentGumpCompiled";
        private static string _spriteSheetMapPath = "SpriteSheets/Gumps/equipmentGumpDict";
        /// <summary>
        /// Shifts the minimize button up by this many pixels: 30 + (-27) puts it at Y = 3, level
        /// with the cybernetics button.
        /// </summary>
        private static int _verticalOffset = -27;

        /// <summary>
        /// Accessory slot rectangles in order, so index i matches Equipment.AccessoryN with N = i +
        /// 1; TryEquipAccessory, EquipItemInAccessoryIndex and GetAccessoryAtIndex all rely on this
        /// order.
        /// </summary>
        private List<Rectangle> _accessoryBounds;

        /// <summary>
        /// The text box and the arrow buttons are both built from these two rectangles, so each
        /// button's sprite sits exactly on the text box's hit area for that arrow.
        /// </summary>
        private static Rectangle _detailsScrollUpBounds = new Rectangle(608, 51, 22, 22);
        private static Rectangle _detailsScrollDownBounds = new Rectangle(608, 423, 22, 22);

        /// <summary>
        /// Loaded once in the constructor and used in Draw to blit the lock icon from the compiled
        /// sheet.
        /// </summary>
        private Texture2D _compiledTexture;
        

        /// <summary>
        /// Armor slot rectangles, 54x54 each; GetEquipSlotBounds maps EquipSlot values onto these
        /// for drawing lock icons.
        /// </summary>
        public Rectangle _equipHelmetBounds = new Rectangle(175, 78, 54, 54);
        public Rectangle _equipTorsoBounds = new Rectangle(175, 164, 54, 54);
        public Rectangle _equipLegBounds = new Rectangle(175, 250, 54, 54);
        public Rectangle _equipArmBounds = new Rectangle(255, 123, 54, 54);
        public Rectangle _equipGloveBounds = new Rectangle(255, 207, 54, 54);
        public Rectangle _equipBootBounds = new Rectangle(175, 336, 54, 54);
        public Rectangle _equipShieldBounds = new Rectangle (95, 207, 54, 54);
        public Rectangle _equipBackBounds = new Rectangle(95, 123, 54, 54);

        /// <summary>
        /// Clothing slots are smaller (42 wide, 38 to 42 tall) than the armor slots above.
        /// </summary>
        public Rectangle _equipHatBounds = new Rectangle(335, 86, 42, 42);
        public Rectangle _equipShirtBounds = new Rectangle(335, 149, 42, 38);
        public Rectangle _equipBeltBounds = new Rectangle(335, 212, 42, 38);
        public Rectangle _equipPantsBounds = new Rectangle(335, 275, 42, 39);
        public Rectangle _equipShoesBounds = new Rectangle(335, 338, 42, 38);

        /// <summary>
        /// The five accessory slots form one column at X = 27, spaced 63 pixels apart vertically.
        /// </summary>
        public Rectangle _equipAccessory1Bounds = new Rectangle(27, 86, 42, 42);
        public Rectangle _equipAccessory2Bounds = new Rectangle(27, 149, 42, 42);
        public Rectangle _equipAccessory3Bounds = new Rectangle(27, 212, 42, 42);
        public Rectangle _equipAccessory4Bounds = new Rectangle(27, 275, 42, 42);
        public Rectangle _equipAccessory5Bounds = new Rectangle(27, 338, 42, 42);

        private Rectangle _defenseFullBounds = new Rectangle(19, 412, 258, 8);

        private Rectangle _encumbranceFullBounds = new Rectangle(19, 438, 258, 8);

        private Rectangle _encumbranceBarBounds;

        private Rectangle _encumbranceHeavyBarBounds;
        
      
        
        private Rectangle _displayBorderBounds;
        private Rectangle _whiteSquareBounds;
        public TextBox _detailsTextBox;
        private GraphicalButton _detailsScrollDownButton;
        private GraphicalButton _detailsScrollUpButton;


        /// <summary>
        /// CalculateStatistics sets this back to false each time it rebuilds the stats text.
        /// </summary>
        public bool DoCalcStats;

        private VitalStatsDisplay _statsDisplay;

        private GraphicalButton _equipMenuButtonButton;

        private Rectangle _lockedBounds;
        /// <summary>
        /// Armor slots that cannot accept a drop right now; VerifyLockedSlots rebuilds the list,
        /// CanDropAt rejects armor for these slots, and Draw puts a lock icon over each one.
        /// </summary>
        public List<EquipSlot> _lockedEquipSlots = new List<EquipSlot>();
        /// <summary>
        /// GetSlotsToProtect hands out these same array instances rather than copies, so changing
        /// an element here changes every later lookup.
        /// </summary>
        private EquipSlot[] protectedArmorByArmCybernetics = new EquipSlot[] { EquipSlot.ARM, EquipSlot.GLOVE};

        private EquipSlot[] protectedArmorByLegCybernetics = new EquipSlot[] { EquipSlot.LEG, EquipSlot.BOOT };
        /// <summary>
        /// The text produced by the most recent CalculateStatistics call; it stays empty until that
        /// runs.
        /// </summary>
        public string LastStatString = "";

        /// <summary>
        /// The base gump is built on the male equipment background texture, and the child controls
        /// and hover tooltips are set up after that.
        /// </summary>
        public NewEquipWindow(int posX, int posY) : base(posX, posY,  ContentHandler.GetTexture("Sprites/Gumps/gump_equipment_base_male"))
        {
            _iconDisplayBounds = ContentHandler.GetCompiledRectangle(UIElement._simpleSpriteSheetMapPath, "icon_equip");

            // Takes eight sprite names: the first three are used for normal, pressed and hover,
            // then the same three are repeated for the button's second state.
            _minimizeButton = new GraphicalButton(new Vector2(589, 30 + _verticalOffset), _spriteSheetPath, _spriteSheetMapPath, "button_min_simple",
                "button_min_simple_press", "button_min_simple_hover", "button_min_simple",
                "button_min_simple_press", "button_min_simple_hover", UIElement.UIELEMENT_SCALE_VECTOR);
            _minimizeButton.Pressed += MinimizeButtonPressed;
            // The tooltip area is copied from the button's position and size right after
            // construction, so moving the button later does not move its tooltip.
            _tooltipRegions.Add(new TooltipRegion(new Rectangle((int)_minimizeButton.X, (int)_minimizeButton.Y, _minimizeButton.Width, _minimizeButton.Height),
                TooltipRegionType.MENU_CLOSE));

            _equipMenuButtonButton = new GraphicalButton(new Vector2(548, 3), _spriteSheetPath, _spriteSheetMapPath, "button_cybernetics",
                "button_cybernetics_press", "button_cybernetics_hover", "button_cybernetics",
                "button_cybernetics_press", "button_cybernetics_hover", UIElement.UIELEMENT_SCALE_VECTOR);
            _equipMenuButtonButton.Pressed += EquipmentButtonPressed;
            _tooltipRegions.Add(new TooltipRegion(new Rectangle((int)_equipMenuButtonButton.X, (int)_equipMenuButtonButton.Y, _equipMenuButtonButton.Width, _equipMenuButtonButton.Height),
                TooltipRegionType.CYBERNETICS_BUTTON));

            // HasOrganizeButton is assigned twice and both assignments set false; the later one
            // has no extra effect.
            _compiledTexture = ContentHandler.GetTexture(_spriteSheetPath);
            HasOrganizeButton = false;
            HasLootAllButton = false;
            HasOrganizeButton = false;
            CanBeSimple = false;

            // Items stay within the gump's sprite bounds, which cover the whole window.
            ItemBounds = _spriteBounds;
            
            // Takes the text area, both arrow hit areas, the full scrollbar track and the inner
            // track that sits between the arrows.
            _detailsTextBox = new TextBox(new Rectangle(402, 82, 209, 370), _detailsScrollUpBounds,
                _detailsScrollDownBounds, new Rectangle(611, 53, 22, 400), new Rectangle(611, 74, 22, 352), true);
            // Unlike the window buttons, these arrows use the constructor overload with no scale
            // vector.
            _detailsScrollUpButton = new GraphicalButton(new Vector2(_detailsScrollUpBounds.X, _detailsScrollUpBounds.Y), _spriteSheetPath,
                _spriteSheetMapPath, "upArrow_big", "upArrow_press_big","upArrow_hover_big", "upArrow_big", "upArrow_press_big", "upArrow_hover_big");
            _detailsScrollDownButton = new GraphicalButton(new Vector2(_detailsScrollDownBounds.X, _detailsScrollDownBounds.Y), _spriteSheetPath,
                _spriteSheetMapPath, "downArrow_big", "downArrow_press_big", "downArrow_hover_big", "downArrow_big", "downArrow_press_big", "downArrow_hover_big");
            _detailsTextBox.AddChatLine("FFFFFFFFFFFFFFFFFFFFFFFFFF", null);

            // Slots are added in order 1 to 5 so that list index and accessory number stay in
            // step.
            _accessoryBounds = new List<Rectangle>();
            _accessoryBounds.Add(_equipAccessory1Bounds);
            _accessoryBounds.Add(_equipAccessory2Bounds);
            _accessoryBounds.Add(_equipAccessory3Bounds);
            _accessoryBounds.Add(_equipAccessory4Bounds);
            _accessoryBounds.Add(_equipAccessory5Bounds);

            // Registers a hover label for each slot rectangle, so the player can see which body
            // part the slot is for.
            AddRectLabel("Head", _equipHelmetBounds);
            AddRectLabel("Arms", _equipArmBounds);
            AddRectLabel("Torso", _equipTorsoBounds);
            AddRectLabel("Legs", _equipLegBounds);
            AddRectLabel("Hands", _equipGloveBounds);
            AddRectLabel("Feet", _equipBootBounds);
            AddRectLabel("Shield", _equipShieldBounds);
            AddRectLabel("Back", _equipBackBounds);

            AddRectLabel("Hat", _equipHatBounds);
            AddRectLabel("Shirt", _equipShirtBounds);
            AddRectLabel("Belt", _equipBeltBounds);
            AddRectLabel("Pants", _equipPantsBounds);
            AddRectLabel("Shoes", _equipShoesBounds);

            // The accessory column gets one label, on its first slot, instead of one per slot.
            AddRectLabel("Gear", _equipAccessory1Bounds);

            // Keeps a back-reference to this window and uses the same sprite sheet; Update and
            // Draw forward to it each frame.
            _statsDisplay = new VitalStatsDisplay(this, _spriteSheetPath, _spriteSheetMapPath);
            // The lock icon's size comes from the sprite map; Draw uses it to centre the icon on a
            // slot.
            _lockedBounds = ContentHandler.GetCompiledRectangle(_spriteSheetMapPath, "itemBoxLocked");
        }

        /// <summary>
        /// Rebuilds the locked-slot list from the player's current cybernetics. Each bulky
        /// CyberneticImplant locks the armor slots that its own slot protects. For example, a bulky
        /// implant in CYBERNETIC_ARMS adds ARM and GLOVE. This method only blocks future drops; it
        /// does not take off armor that is already worn.
        /// </summary>
        public void VerifyLockedSlots(PlayerEntity playerEntity)
        {
            // The list is cleared first, so removing a bulky implant unlocks its slots the next
            // time this runs.
            _lockedEquipSlots.Clear();
            foreach (InventoryItem cyb in SpaceGame._hud._cyberneticsWindow.GetAllCybernetics(playerEntity))
            {
                if (cyb is CyberneticImplant cy)
                {
                    // Implants that are not bulky lock nothing. Items from the cybernetics window
                    // that are not CyberneticImplant are skipped by the type test.
                    if (cy.Bulky)
                    {
                        foreach (EquipSlot eq in GetSlotsToProtect(cy.EquipSlot))
                        {
                            // Two bulky implants that protect the same slot still add it once, so
                            // Draw does not stack lock icons.
                            if (!_lockedEquipSlots.Contains(eq))
                            {
                                _lockedEquipSlots.Add(eq);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps a cybernetic slot to the armor slots it blocks: arm cybernetics map to ARM and
        /// GLOVE, and leg cybernetics map to LEG and BOOT.
        /// </summary>
        public EquipSlot[] GetSlotsToProtect(EquipSlot cyberneticSlot)
        {
            switch(cyberneticSlot)
            {
                case EquipSlot.CYBERNETIC_ARMS:
                    return protectedArmorByArmCybernetics;
                case EquipSlot.CYBERNETIC_LEGS:
                    return protectedArmorByLegCybernetics;
            }
            // Any other slot gives null rather than an empty array.
            return null;
        }

        /// <summary>
        /// Plays the click sound, then hands the same screen position over to the cybernetics
        /// window.
        /// </summary>
        protected void EquipmentButtonPressed(object sender, System.EventArgs e)
        {
            AudioHandler.PlaySoundFX("ui_click");
            SwitchToCybernetics();
        }

        /// <summary>
        /// Hides this window and shows the cybernetics window at the same X and Y, so the switch
        /// looks like one window changing pages. This window is removed from the HUD's element list
        /// here and is not added back.
        /// </summary>
        public void SwitchToCybernetics()
        {
            Hidden = true;
            SpaceGame._hud._cyberneticsWindow.Hidden = false;
            SpaceGame._hud._cyberneticsWindow.X = X;
            SpaceGame._hud._cyberneticsWindow.Y = Y;
            SpaceGame._hud._UIElements.Remove(this);
            SpaceGame._hud._UIElements.Remove(SpaceGame._hud._cyberneticsWindow);
            SpaceGame._hud._UIElements.Add(SpaceGame._hud._cyberneticsWindow); //gotta take it out of the list temporarily so it gets drawn above the other gump



        }
        /// <summary>
        /// Builds the stats panel text from the local player's equipment, status-effect modifiers
        /// and active status effects. Lines are collected into three groups (effects, resistances,
        /// special notes). Each group is sorted alphabetically, so lines appear in label order
        /// rather than in the order they were checked. A group with no lines adds neither a header
        /// nor lines, and with nothing active at all the result is an empty string.
        /// </summary>
        public static string GetStatsDisplayString()
        {
            Equipment equipment = SpaceGame._playerEntity.Equipment;
            LivingEntityStatusEffects statusEffects = SpaceGame._playerEntity.LivingEntityStatusEffects;
            StringBuilder sb = new StringBuilder();

            // The encumbrance line comes first and has no header, and it appears only when
            // encumbrance is positive.
            if (SpaceGame._playerEntity.Equipment.Encumbrance > 0)
            {
                sb.Append("Encumbrance: ").Append(SpaceGame._playerEntity.Equipment.Encumbrance);
            }
            
         

            // Effect lines are short "Label: value" strings, while special lines are full
            // sentences; the two groups are formatted differently further down.
            List<string> tempEffectStrings = new List<string>();
            List<string> tempSpecialStrings = new List<string>();

            // Multiplier fields are shown as percent above 1: for example, JumpHeightModifier 1.25
            // gives (int)(125 - 100) = "+25%". The int cast drops any fraction.
            if (statusEffects.JumpHeightModifier > 1)
            {
                tempEffectStrings.Add("Jump Height: +" + ((int)(statusEffects.JumpHeightModifier * 100 - 100)) + "%");//Jump Height
            }
            if (statusEffects.MaxEnergyMod > 0)
            {
                tempEffectStrings.Add("Max Energy: +" + statusEffects.MaxEnergyMod);//Max Energy
            }
            if (statusEffects.MaxHealthMod > 0)
            {
                tempEffectStrings.Add("Max Health: +" + statusEffects.MaxHealthMod);//Max Health
            }
            if (statusEffects.MaxStaminaMod > 0)
            {
                tempEffectStrings.Add("Max Stamina: +" + statusEffects.MaxStaminaMod);//Max Stamina
            }
            if (statusEffects.MeleeDamageBonus > 0)
            {
                tempEffectStrings.Add("Melee DMG: +" + statusEffects.MeleeDamageBonus);//Melee Damage
            }
            if (statusEffects.MeleeDamagePercent > 1)
            {
                tempEffectStrings.Add("Melee DMG: +" + ((int)(statusEffects.MeleeDamagePercent * 100 - 100)) + "%");//Melee Damage
            }
            if (statusEffects.MeleeSpeedMod > 1)
            {
                tempEffectStrings.Add("Melee SPD: +" + ((int)(statusEffects.MeleeSpeedMod * 100 - 100)) +"%");//Melee Speed
            }
            if (statusEffects.SpeedMod > 1)
            {
                tempEffectStrings.Add("Speed: +" + ((int)(statusEffects.SpeedMod * 100 - 100)) + "%");//Speed
            }
            if (statusEffects.SoulEffectMod > 1)
            {
                tempEffectStrings.Add("Soul DMG: +" + ((int)(statusEffects.SoulEffectMod * 100 - 100)) + "%");//Soul Effects
            }
            if (statusEffects.SoulDrainMod > 1)
            {
                tempEffectStrings.Add("Soul Drain: +" + ((int)(statusEffects.SoulDrainMod * 100 - 100)) + "%");//Soul Drain
            }
            // This check uses not-equal-to-1, so reductions show too: a modifier of 0.5 gives
            // (int)(50 - 100) = "-50%", and the sign comes from the number.
            if (statusEffects.FallDamageModifier != 1)
            {
                tempEffectStrings.Add("Fall DMG: " + ((int)(statusEffects.FallDamageModifier * 100 - 100)) + "%");//Fall Damage
            }

           

            if (statusEffects.ThrowPowerModifier != 1)
            {
                tempEffectStrings.Add("Throw Power: +" + ((int)(statusEffects.ThrowPowerModifier * 100 - 100)) + "%");//Throwing Power
            }
            // Timed effects count as active while their remaining time is above zero.
            if (statusEffects._trajectoryComputerTime > 0)
            {
                tempSpecialStrings.Add("A projected trajectory will display when you throw items and use bows.");//Trajectory Computer
            }

            
           
            // Vulnerability 1.3 reads "30% more damage". Protection, in contrast, is a plain
            // fraction: 0.15 reads "15% less damage".
            if (statusEffects.Vulnerability > 1)
            {
                tempSpecialStrings.Add("You will take " + ((int)(statusEffects.Vulnerability * 100 - 100)) + "% more damage from all sources.");//Vulnerability
            }
            if (statusEffects.Protection > 0)
            {
                tempSpecialStrings.Add("You will take " + ((int)(statusEffects.Protection * 100)) + "% less damage from all sources.");//Protection
            }
            if (statusEffects._hudMobHealthTime > 0)
            {
                tempSpecialStrings.Add("Health of creatures is displayed.");//Reveal Mob Health
            }
            if (statusEffects.StaticCapacitorIntensity > 0)
            {
                tempSpecialStrings.Add("You occasionally shock things that you hit for " + (int)(statusEffects.StaticCapacitorIntensity * 100) + "% additional damage.");//Static Capacitor
            }
            if (statusEffects.ChargeOnStep > 0)
            {
                tempSpecialStrings.Add("You charge any battery equipped in your MEG tool by " + statusEffects.ChargeOnStep + " energy every time you take a step.");//Electroreceptor
            }
            // The jumpjet note depends on the type of item worn on the back, and only two item
            // types qualify. The key name is looked up from the current binding for JUMP, so
            // rebinding the key changes the text.
            if (SpaceGame._playerEntity.Equipment.Back != null)
            {
                InventoryItemType invType = SpaceGame._playerEntity.Equipment.Back.NewInventoryItemType; 
                if (invType == InventoryItemType.MINING_SUIT_JUMPJET_MK2 || invType == InventoryItemType.PROTOTYPE_MINING_SUIT_JUMPJET)
                {
                    tempSpecialStrings.Add("You have a jumpjet that you can activate by pressing " + KeyBindingsHandler.GetBindableActionLabel(BindableAction.JUMP) + ".");
                }
            }
            // Each matching effect adds its own line, so two THORNS effects give two "Touch DMG"
            // lines instead of one summed value.
            foreach (StatusEffect effect in SpaceGame._playerEntity._statusEffects)
            {
                if (effect.EffectType == StatusEffectType.THORNS)
                {
                    tempEffectStrings.Add("Touch DMG: " + effect.Intensity);
                    //Thorns Amount
                }
                else if (effect.EffectType == StatusEffectType.ENERGY_OVER_TIME)
                {
                    tempEffectStrings.Add("Energy Regen: +" + effect.Intensity + "/s");
                    //Energy Over Time
                }
                else if (effect.EffectType == StatusEffectType.CHARGE_ALIEN_ENERGY)
                {
                    tempEffectStrings.Add("Strange Regen: +" + effect.Intensity + "/s");
                    //Strange Energy Over Time
                }
            }
            
            // Resistance lines get their own group and header, and they are sorted the same way as
            // the effect lines.
            List<string> tempResistanceStrings = new List<string>();

            // When Armored is positive, the line shows the total and, in brackets, the part
            // Armored adds: flat 3 plus Armored 2 gives "Phys DMG: -5 (+2)".
            if (SpaceGame._playerEntity.LivingEntityStatusEffects.Armored > 0 || SpaceGame._playerEntity.DamageReductionFlat > 0)
            {
                if (SpaceGame._playerEntity.LivingEntityStatusEffects.Armored > 0)
                {
                    tempResistanceStrings.Add("Phys DMG: -" + (SpaceGame._playerEntity.DamageReductionFlat + SpaceGame._playerEntity.LivingEntityStatusEffects.Armored) + " (+" + SpaceGame._playerEntity.LivingEntityStatusEffects.Armored + ")");//Physical Reduction
                }
                else
                {
                    tempResistanceStrings.Add("Phys DMG: -" + SpaceGame._playerEntity.DamageReductionFlat);//Phys Dmg Resist
                }
            }
            // Xenite resistance subtracts 100 after scaling, so 0.8 shows as "-20%". The other
            // percent resistances below show the scaled value directly, so FireResistPercent 0.25
            // shows as "25%".
            if (statusEffects.XeniteResistPercent > 0)
            {
                tempResistanceStrings.Add("Strange DMG: " + ((int)(statusEffects.XeniteResistPercent * 100 - 100)) + "%");//Strange Dmg
            }
            if (statusEffects.CorrosiveResistPercent > 0)
            {
                tempResistanceStrings.Add("Corrosive DMG: " + ((int)(statusEffects.CorrosiveResistPercent * 100)) + "%");//Corrosive Dmg
            }
            if (statusEffects.BleedResistPercent > 0)
            {
                tempResistanceStrings.Add("Bleed DMG: " + ((int)(statusEffects.BleedResistPercent * 100)) + "%");//Bleed Dmg
            }
            if (statusEffects.FireResistPercent > 0)
            {
                tempResistanceStrings.Add("Fire DMG: " + ((int)(statusEffects.FireResistPercent * 100)) + "%");//Fire Dmg
            }
            if (statusEffects.FireResist > 0)
            {
                tempResistanceStrings.Add("Fire DMG: -" + statusEffects.FireResist);//Fire Dmg Resist
            }
            
            if (statusEffects.PoisonGasResistPercent > 0)
            {
                tempResistanceStrings.Add("Poison Gas DMG: " + ((int)(statusEffects.PoisonGasResistPercent * 100)) + "%");//Poison Gas Dmg
            }
            if (statusEffects.PoisonResistPercent > 0)
            {
                tempResistanceStrings.Add("Poison DMG: " + ((int)(statusEffects.PoisonResistPercent * 100)) + "%");//Poison Dmg
            }

            // A second pass over the active effects; it adds to the special group, which is sorted
            // later, so its place among the notes is decided by the sort.
            foreach (StatusEffect effect in SpaceGame._playerEntity._statusEffects)
            {
                if (effect.EffectType == StatusEffectType.HARD_LIKE_ROCK)
                {
                    tempSpecialStrings.Add("Your fists have become as hard as rocks.");
                }
            }


            // The extra newline is added only when text already exists, which leaves a blank line
            // between sections; when the effects header comes first, the string starts with a
            // single newline.
            if (tempEffectStrings.Count > 0)
            {
                if (sb.Length != 0)
                {
                    sb.Append("\n");
                }
                sb.Append("\n[ ACTIVE EFFECTS ]");
            }
            // Sorting is plain ordinal string order, so for example "Fall DMG" comes before "Jump
            // Height".
            tempEffectStrings.Sort();
            foreach (string s in tempEffectStrings)
            {       
                sb.Append("\n");
                sb.Append(s);
            }

            if (tempResistanceStrings.Count > 0)
            {
                if (sb.Length != 0)
                {
                    sb.Append("\n");
                }
                sb.Append("\n[ RESISTANCES ]");
            }
            tempResistanceStrings.Sort();
            foreach (string s in tempResistanceStrings)
            {
                sb.Append("\n");
                sb.Append(s);
            }

            if (tempSpecialStrings.Count > 0)
            {
                if (sb.Length != 0)
                {
                    sb.Append("\n");
                }
                sb.Append("\n[ SPECIAL ]");
            }
            // Special notes are sorted as full sentences, so their order follows each sentence's
            // first words.
            tempSpecialStrings.Sort();
            foreach (string s in tempSpecialStrings)
            {
                sb.Append("\n");
                // Each note gets a dash prefix and its own trailing newline; together with the
                // leading newline this leaves a blank line between notes.
                sb.Append("-").Append(s).Append("\n");
            }

            // The string is returned as built; it is not trimmed, so leading and trailing newlines
            // stay in the result.
            return sb.ToString();
        }

        /// <summary>
        /// Rebuilds the stats text once and writes that same string into both this window's panel
        /// and the cybernetics window's panel. Both boxes are cleared first, so old lines do not
        /// pile up.
        /// </summary>
        public void CalculateStatistics()
        {
            // The flag is reset before the rebuild starts.
            DoCalcStats = false;

            _detailsTextBox.Clear();
            SpaceGame._hud._cyberneticsWindow._detailsTextBox.Clear();
            LastStatString = GetStatsDisplayString();
            _detailsTextBox.AddChatLine(LastStatString, ContentHandler.SpriteFont);
            SpaceGame._hud._cyberneticsWindow._detailsTextBox.AddChatLine(LastStatString, ContentHandler.SpriteFont);
        }

        /// <summary>
        /// Checks slots 1 to 5 in order and stops at the first empty one; it returns false only
        /// when all five are filled.
        /// </summary>
        public bool HasAccessorySlotFree()
        {
            if (SpaceGame._playerEntity.Equipment.Accessory1 == null)
            {
                return true;
            }
            if (SpaceGame._playerEntity.Equipment.Accessory2 == null)
            {
                return true;

            }
            if (SpaceGame._playerEntity.Equipment.Accessory3 == null)
            {
                return true;
            }
            if (SpaceGame._playerEntity.Equipment.Accessory4 == null)
            {
                return true;

            }
            if (SpaceGame._playerEntity.Equipment.Accessory5 == null)
            {
                return true;

            }
            return false;
        }
        /// <summary>
        /// Uses the same 1-to-5 order as SetAccessoryInFreeSlot, so the rectangle returned here is
        /// the slot that method would fill, as long as equipment does not change between the two
        /// calls.
        /// </summary>
        public Rectangle GetFreeAccessoryBounds()
        {
            if (SpaceGame._playerEntity.Equipment.Accessory1 == null)
            {
                return _equipAccessory1Bounds;
            }
            if (SpaceGame._playerEntity.Equipment.Accessory2 == null)
            {
                return _equipAccessory2Bounds;

            }
            if (SpaceGame._playerEntity.Equipment.Accessory3 == null)
            {
                return _equipAccessory3Bounds;
            }
            if (SpaceGame._playerEntity.Equipment.Accessory4 == null)
            {
                return _equipAccessory4Bounds;

            }
            if (SpaceGame._playerEntity.Equipment.Accessory5 == null)
            {
                return _equipAccessory5Bounds;

            }
            // Rectangle.Empty means all five accessory slots are full.
            return Rectangle.Empty;
        }
        /// <summary>
        /// Puts the accessory in the lowest-numbered empty slot. If all five are full it does
        /// nothing, so HasAccessorySlotFree should be checked first when that matters.
        /// </summary>
        public void SetAccessoryInFreeSlot(Accessory accessory)
        {
            if (SpaceGame._playerEntity.Equipment.Accessory1 == null)
            {
                SpaceGame._playerEntity.Equipment.Accessory1 = accessory;
                return;
            }
            if (SpaceGame._playerEntity.Equipment.Accessory2 == null)
            {
                SpaceGame._playerEntity.Equipment.Accessory2 = accessory;
                return;

            }
            if (SpaceGame._playerEntity.Equipment.Accessory3 == null)
            {
                SpaceGame._playerEntity.Equipment.Accessory3 = accessory;
                return;
            }
            if (SpaceGame._playerEntity.Equipment.Accessory4 == null)
            {
                SpaceGame._playerEntity.Equipment.Accessory4 = accessory;
                return;

            }
            if (SpaceGame._playerEntity.Equipment.Accessory5 == null)
            {
                SpaceGame._playerEntity.Equipment.Accessory5 = accessory;
                return;
            }
            

            
        }

        /// <summary>
        /// Matches by reference and clears only the first slot that holds this instance; it returns
        /// false on every path.
        /// </summary>
        public bool RemoveAccessoryFromEquipment(Accessory accessory)
        {
            if (SpaceGame._playerEntity.Equipment.Accessory1 == accessory)
            {
                SpaceGame._playerEntity.Equipment.Accessory1 = null;
                return false;
            }
            if (SpaceGame._playerEntity.Equipment.Accessory2 == accessory)
            {
                SpaceGame._playerEntity.Equipment.Accessory2 = null;
                return false;

            }
            if (SpaceGame._playerEntity.Equipment.Accessory3 == accessory)
            {
                SpaceGame._playerEntity.Equipment.Accessory3 = null;
                return false;
            }
            if (SpaceGame._playerEntity.Equipment.Accessory4 == accessory)
            {
                SpaceGame._playerEntity.Equipment.Accessory4 = null;
                return false;

            }
            if (SpaceGame._playerEntity.Equipment.Accessory5 == accessory)
            {
                SpaceGame._playerEntity.Equipment.Accessory5 = null;
                return false;
            }
            return false;
        }

        /// <summary>
        /// Runs the base update first, then updates the stats display and each child control with
        /// the mouse position in window-local space.
        /// </summary>
        public override void Update(GameTime gameTime, Hud hud)
        {
            base.Update(gameTime, hud);
            _statsDisplay.Update(gameTime);

            // Subtracting the window origin gives the same coordinate space as the slot
            // rectangles: a mouse at screen (300, 200) over a window at (100, 50) becomes (200,
            // 150).
            float localMouseX = GameInput._currentMouseState.X - X;
            float localMouseY = GameInput._currentMouseState.Y - Y;
            _detailsTextBox.Update(gameTime, localMouseX, localMouseY);
            _detailsScrollUpButton.Update(gameTime, localMouseX, localMouseY);
            _detailsScrollDownButton.Update(gameTime, localMouseX, localMouseY);

            _equipMenuButtonButton.Update(gameTime, localMouseX, localMouseY);
        }

        /// <summary>
        /// Gives hover state to the base gump first, then to each child, all with the same local
        /// coordinates.
        /// </summary>
        public override void MouseMove(float localMouseX, float localMouseY)
        {
            base.MouseMove(localMouseX, localMouseY);
            _detailsTextBox.MouseMove(localMouseX, localMouseY);
            _detailsScrollUpButton.MouseMove(localMouseX, localMouseY);
            _detailsScrollDownButton.MouseMove(localMouseX, localMouseY);

            _equipMenuButtonButton.MouseMove(localMouseX, localMouseY);
        }

        /// <summary>
        /// A press goes to every child and not just the one under the cursor; each control decides
        /// for itself whether it was hit.
        /// </summary>
        public override void MousePressed(float localMouseX, float localMouseY)
        {
            base.MousePressed(localMouseX, localMouseY);

            _detailsTextBox.MousePressed(localMouseX, localMouseY);
            _detailsScrollUpButton.MouseDown(localMouseX, localMouseY);
            _detailsScrollDownButton.MouseDown(localMouseX, localMouseY);

            _equipMenuButtonButton.MouseDown(localMouseX, localMouseY);
        }

        /// <summary>
        /// The text box's release takes no position, while the buttons get one so they can tell
        /// whether the release happened over them.
        /// </summary>
        public override void MouseUp(float localMouseX, float localMouseY)
        {
            base.MouseUp(localMouseX, localMouseY);

            _detailsTextBox.MouseReleased();
            _detailsScrollUpButton.MouseUp(localMouseX, localMouseY);
            _detailsScrollDownButton.MouseUp(localMouseX, localMouseY);

            _equipMenuButtonButton.MouseUp(localMouseX, localMouseY);
        }

        /// <summary>
        /// The child controls are checked first, and the base gump's answer is used only when none
        /// of them contains the point.
        /// </summary>
        public override bool IsButtonAtPoint(float localMouseX, float localMouseY)
        {
            if (_detailsTextBox.IsButtonAtPoint(localMouseX, localMouseY))
            {
                return true;
            }
            if (_detailsScrollUpButton.IsAtPoint(localMouseX, localMouseY))
            {
                return true;
            }
            if (_detailsScrollDownButton.IsAtPoint(localMouseX, localMouseY))
            {
                return true;
            }

            if (_equipMenuButtonButton.IsAtPoint(localMouseX, localMouseY))
            {
                return true;
            }

            return base.IsButtonAtPoint(localMouseX, localMouseY);
        }

        /// <summary>
        /// Drawing order: the base gump and its items, then a batch with the name label, buttons,
        /// stats and lock icons, then the text box after that batch ends.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch, InventoryItem item, bool selected)
        {
            
            
            
            // The base draw runs outside this method's Begin and End pair, so it must not be left
            // inside an open batch.
            base.Draw(spriteBatch, item, selected);

            spriteBatch.Begin();
            DrawLabel(spriteBatch, SpaceGame._playerEntity.MachineName, null, _iconDisplayBounds);

            _detailsScrollUpButton.Draw(spriteBatch, X, Y, 1);
            _detailsScrollDownButton.Draw(spriteBatch, X, Y, 1);

            _equipMenuButtonButton.Draw(spriteBatch, X, Y, 1);
            _statsDisplay.Draw(spriteBatch, new Vector2(X, Y));


            // A lock icon is drawn over each slot in _lockedEquipSlots, so this matches what
            // VerifyLockedSlots last computed.
            foreach (EquipSlot eq in _lockedEquipSlots)
            {
                Rectangle slotLocation = GetEquipSlotBounds(eq);
                // Centres the lock horizontally and lines up its bottom 7 pixels below the slot's
                // bottom. For the helmet slot (175, 78, 54, 54) with a lock of size w by h, this
                // gives X = 202 - w/2 and Y = 139 - h.
                Vector2 lockPosition = new Vector2(slotLocation.X + (slotLocation.Width / 2) - (_lockedBounds.Width / 2), slotLocation.Y + slotLocation.Height - _lockedBounds.Height + 7);
                spriteBatch.Draw(_compiledTexture, new Vector2(X, Y) + lockPosition, _lockedBounds, Color.White);
            }


            spriteBatch.End();

            // The text box is drawn only after End, because it receives the sprite batch and
            // handles its own drawing pass.
            _detailsTextBox.Draw(spriteBatch, new Vector2(X, Y), null);
        }

        /// <summary>
        /// Covers only armor and clothing slots. SHIELD, accessory and cybernetic slots fall
        /// through to Rectangle.Empty, which would put a lock at the window's top-left area.
        /// </summary>
        public Rectangle GetEquipSlotBounds(EquipSlot equipSlot)
        {
            switch (equipSlot)
            {
                case EquipSlot.HELMET:
                    return _equipHelmetBounds;
                case EquipSlot.TORSO:
                    return _equipTorsoBounds;
                case EquipSlot.ARM:
                    return _equipArmBounds;
                case EquipSlot.LEG:
                    return _equipLegBounds;
                case EquipSlot.GLOVE:
                    return _equipGloveBounds;
                case EquipSlot.BOOT:
                    return _equipBootBounds;
                case EquipSlot.BACK:
                    return _equipBackBounds;
                case EquipSlot.HAT:
                    return _equipHatBounds;
                case EquipSlot.SHIRT:
                    return _equipShirtBounds;
                case EquipSlot.PANTS:
                    return _equipPantsBounds;
                case EquipSlot.SHOES:
                    return _equipShoesBounds;
                case EquipSlot.BELT:
                    return _equipBeltBounds;
            }
            return Rectangle.Empty;
        }

        /// <summary>
        /// The drop position is ignored, so the type alone decides. Armor is refused only when its
        /// slot is locked, shields and accessories are always accepted, and every other item is
        /// refused.
        /// </summary>
        public override bool CanDropAt(InventoryItem item, float mouseX, float mouseY)
        {
            ArmorItem a = item as ArmorItem;

            if (a != null)
            {
                if (_lockedEquipSlots.Contains(a.EquipSlot))
                {
                    return false;
                }
                return true;
            }

            if (item is Shield || item is Accessory)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Adds no behavior of its own; equipping is handled in other methods, for example
        /// TryEquipAccessory.
        /// </summary>
        public override void ItemAdded(InventoryItem item, bool addingMany = false)
        {
            base.ItemAdded(item, addingMany);
        }

        /// <summary>
        /// Removes the item from the gump first, then clears the matching equipment state: armor
        /// unequips itself from the player, an accessory clears its slot, and a shield clears the
        /// shield slot.
        /// </summary>
        public override void RemoveItem(InventoryItem item, bool transmitOverNetwork = true, int itemIndex = -1, bool removingMany = false)
        {
            base.RemoveItem(item, transmitOverNetwork, itemIndex, removingMany);
            // The type checks go in order armor, then accessory, then shield, so an item that
            // matches more than one type is handled by its first match only.
            ArmorItem a = item as ArmorItem;
            if (a != null)
            {
                a.unEquipPlayer(SpaceGame._playerEntity, true);
            }
            else if (item is Accessory accessory)
            {
                RemoveAccessoryFromEquipment(accessory);
                SpaceGame._playerEntity.Equipment.CalculateEffects = true;
            }
            else if (item is Shield)
            {
                SpaceGame._playerEntity.Equipment.Shield = null;
            }
            
            // Recalculation is requested after every removal, including items that matched none of
            // the three branches.
            SpaceGame._playerEntity.Equipment.CalculateEffects = true;
        }

        /// <summary>
        /// Checks the item against all 18 slots by reference: 12 armor and clothing slots, 5
        /// accessories and the shield. Passing null returns true whenever any slot is empty.
        /// </summary>
        public bool IsEquipped(InventoryItem item)
        {
            if (SpaceGame._playerEntity.Equipment.Helmet == item)
            {
                return true;
            }
            if (SpaceGame._playerEntity.Equipment.Torso == item)
            {
                return true;
            }
            if (SpaceGame._playerEntity.Equipment.Legs == item)
            {
                return true;
            }
            if (SpaceGame._playerEntity.Equipment.Back == item)
            {
                return true;
            }
            if (SpaceGame._playerEntity.Equipment.Gloves == item)
            {
                return true;
            }
            if (SpaceGame._playerEntity.Equipment.Boots == item)
            {
                return true;
            }
            if (SpaceGame._playerEntity.Equipment.Arms == item)
            {
                return true;
            }
            if (SpaceGame._playerEntity.Equipment.Hat == item)
            {
                return true;
            }
            if (SpaceGame._playerEntity.Equipment.Shirt == item)
            {
                return true;
            }
            if (SpaceGame._playerEntity.Equipment.Pants == item)
            {
                return true;
            }
            if (SpaceGame._playerEntity.Equipment.Shoes == item)
            {
                return true;
            }
            if (SpaceGame._playerEntity.Equipment.Belt == item)
            {
                return true;
            }
            if (SpaceGame._playerEntity.Equipment.Accessory1 == item)
            {
                return true;
            }
            if (SpaceGame._playerEntity.Equipment.Accessory2 == item)
            {
                return true;
            }
            if (SpaceGame._playerEntity.Equipment.Accessory3 == item)
            {
                return true;
            }
            if (SpaceGame._playerEntity.Equipment.Accessory4 == item)
            {
                return true;
            }
            if (SpaceGame._playerEntity.Equipment.Accessory5 == item)
            {
                return true;
            }
            if (SpaceGame._playerEntity.Equipment.Shield == item)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Collects the items that are not null, in a fixed order: armor, then clothing, then
        /// accessories 1 to 5, then the shield. An empty list means nothing is equipped.
        /// </summary>
        public List<InventoryItem> GetAllEquipment()
        {
            List<InventoryItem> gear = new List<InventoryItem>();
            if (SpaceGame._playerEntity.Equipment.Helmet != null)
            {
                gear.Add(SpaceGame._playerEntity.Equipment.Helmet);
            }
            if (SpaceGame._playerEntity.Equipment.Torso != null)
            {
                gear.Add(SpaceGame._playerEntity.Equipment.Torso);
            }
            if (SpaceGame._playerEntity.Equipment.Legs != null)
            {
                gear.Add(SpaceGame._playerEntity.Equipment.Legs);
            }
            if (SpaceGame._playerEntity.Equipment.Gloves != null)
            {
                gear.Add(SpaceGame._playerEntity.Equipment.Gloves);
            }
            if (SpaceGame._playerEntity.Equipment.Boots != null)
            {
                gear.Add(SpaceGame._playerEntity.Equipment.Boots);
            }
            if (SpaceGame._playerEntity.Equipment.Back != null)
            {
                gear.Add(SpaceGame._playerEntity.Equipment.Back);
            }
            if (SpaceGame._playerEntity.Equipment.Arms != null)
            {
                gear.Add(SpaceGame._playerEntity.Equipment.Arms);
            }
            if (SpaceGame._playerEntity.Equipment.Hat != null)
            {
                gear.Add(SpaceGame._playerEntity.Equipment.Hat);
            }
            if (SpaceGame._playerEntity.Equipment.Shirt != null)
            {
                gear.Add(SpaceGame._playerEntity.Equipment.Shirt);
            }
            if (SpaceGame._playerEntity.Equipment.Pants != null)
            {
                gear.Add(SpaceGame._playerEntity.Equipment.Pants);
            }
            if (SpaceGame._playerEntity.Equipment.Shoes != null)
            {
                gear.Add(SpaceGame._playerEntity.Equipment.Shoes);
            }
            if (SpaceGame._playerEntity.Equipment.Belt != null)
            {
                gear.Add(SpaceGame._playerEntity.Equipment.Belt);
            }
            if (SpaceGame._playerEntity.Equipment.Accessory1 != null)
            {
                gear.Add(SpaceGame._playerEntity.Equipment.Accessory1);
            }
            if (SpaceGame._playerEntity.Equipment.Accessory2 != null)
            {
                gear.Add(SpaceGame._playerEntity.Equipment.Accessory2);
            }
            if (SpaceGame._playerEntity.Equipment.Accessory3 != null)
            {
                gear.Add(SpaceGame._playerEntity.Equipment.Accessory3);
            }
            if (SpaceGame._playerEntity.Equipment.Accessory4 != null)
            {
                gear.Add(SpaceGame._playerEntity.Equipment.Accessory4);
            }
            if (SpaceGame._playerEntity.Equipment.Accessory5 != null)
            {
                gear.Add(SpaceGame._playerEntity.Equipment.Accessory5);
            }
            if (SpaceGame._playerEntity.Equipment.Shield != null)
            {
                gear.Add(SpaceGame._playerEntity.Equipment.Shield);
            }

            return gear;
        }

        /// <summary>
        /// Equips an accessory into the slot under the mouse, swapping out any accessory already
        /// there. It returns false without changing anything when the cursor is not over an
        /// accessory slot.
        /// </summary>
        public bool TryEquipAccessory(InventoryItem item)
        {
            // The current mouse state is used here, not a passed-in drop point, so this must run
            // while the cursor is still over the target slot.
            int mouseX = (int)(GameInput._currentMouseState.X - X);
            int mouseY = (int)(GameInput._currentMouseState.Y - Y);

            int count = _accessoryBounds.Count;
            int selectedIndex = -1;
            Rectangle selectedBounds = Rectangle.Empty;
            // The first slot that contains the cursor wins; the slots do not overlap, so at most
            // one can match.
            for (var i = 0; i < count; i++)
            {
                Rectangle localBounds = _accessoryBounds[i];
                if (GeomUtils.IsWithinBounds(mouseX, mouseY, localBounds))
                {
                    selectedIndex = i;
                    selectedBounds = localBounds;
                    break;
                }
            }

            // selectedIndex stays -1 when the cursor hit no slot, and this check skips every
            // change in that case.
            if (selectedIndex != -1)
            {
                InventoryItem existing = GetAccessoryAtIndex(selectedIndex);
                if (existing != null)
                {
                    // A loop is used because Contents may hold the same instance more than once.
                    // Each RemoveItem also clears the accessory slot and sets CalculateEffects.
                    while (Contents.Contains(existing))
                    {
                        RemoveItem(existing);
                    }
                    // The replaced accessory is placed into the player's inventory, so a swap
                    // never loses an item.
                    SpaceGame._playerEntity.GetInventory().AddItemRandom(existing);
                }

                // The new item is added to the gump's contents before its slot is set. Because of
                // the as cast in EquipItemInAccessoryIndex, an item that is not an Accessory
                // leaves the slot null.
                AddItem(item);
                EquipItemInAccessoryIndex(selectedIndex, item);
                // Centres the item in the slot: in slot 1 (27, 86, 42, 42), a 32x32 item gets
                // LocalX = 27 + 21 - 16 = 32 and LocalY = 86 + 21 - 16 = 91.
                item.LocalX = selectedBounds.X + (selectedBounds.Width / 2) -(item.Width/2);
                item.LocalY = selectedBounds.Y + (selectedBounds.Height / 2) -(item.Height/2);

                // Equipping does not pass through RemoveItem, so recalculation has to be requested
                // here directly.
                SpaceGame._playerEntity.Equipment.CalculateEffects = true;

                return true;
            }
            return false;
        }

        /// <summary>
        /// Index 0 to 4 sets Accessory1 to Accessory5, in line with the order of _accessoryBounds;
        /// any other index changes nothing.
        /// </summary>
        private void EquipItemInAccessoryIndex(int index, InventoryItem item)
        {
            switch (index)
            {
                case 0:
                    SpaceGame._playerEntity.Equipment.Accessory1 = item as Accessory;
                    break;
                case 1:
                    SpaceGame._playerEntity.Equipment.Accessory2 = item as Accessory;
                    break;
                case 2:
                    SpaceGame._playerEntity.Equipment.Accessory3 = item as Accessory;
                    break;
                case 3:
                    SpaceGame._playerEntity.Equipment.Accessory4 = item as Accessory;
                    break;
                case 4:
                    SpaceGame._playerEntity.Equipment.Accessory5 = item as Accessory;
                    break;
            }
        }

        /// <summary>
        /// Reads the slot for a list index, using the same mapping as EquipItemInAccessoryIndex;
        /// any index outside 0 to 4 returns null.
        /// </summary>
        private InventoryItem GetAccessoryAtIndex(int selectedIndex)
        {
            switch (selectedIndex)
            {
                case 0:
                    return SpaceGame._playerEntity.Equipment.Accessory1;
                case 1:
                    return SpaceGame._playerEntity.Equipment.Accessory2;
                case 2:
                    return SpaceGame._playerEntity.Equipment.Accessory3;
                case 3:
                    return SpaceGame._playerEntity.Equipment.Accessory4;
                case 4:
                    return SpaceGame._playerEntity.Equipment.Accessory5;
            }
            return null;
        }

        /// <summary>
        /// Empties the gump's contents directly without calling RemoveItem, so the Equipment slots
        /// are left untouched and CalculateEffects is not set here.
        /// </summary>
        public void ClearAllEquipment()
        {
            Contents.Clear();
        }
    }
}
