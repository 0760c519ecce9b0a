/*
 * Runs the cybernetics panel. It is a container window that shows the player's six implant slots
 * (eyes, arms, legs, lungs, heart, stomach), any pending replacement beside each slot, and the
 * ability items that installed implants grant. Pressing Install at a cybernetics station queues
 * three surgery actions (remove, append, fuse) for each pending implant. Update hands each action
 * to the station as a state name once the station has left "recline", and FinishedSurgeryAction
 * advances the queue; InstallPendingImplant performs the actual swap when the current action is a
 * fuse. Installed and pending implants live in the player's Equipment and are read and written
 * through static per-slot switch helpers, and SetImplant rebuilds the list of per-slot power
 * toggles. Every frame HandleAbilities reconciles the ability items with the installed implants
 * and powers the held ability from its slot's toggle.
 */
using FontStashSharp;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SignsOfLife.Audio;
using SignsOfLife.Entities;
using SignsOfLife.Entities.HeldItems;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.Armor;
using SignsOfLife.Entities.Player;
using SignsOfLife.Network;
using SignsOfLife.Prefabs;
using SignsOfLife.Prefabs.StaticPrefabs;
using SignsOfLife.UI.Containers;
using System;
using System.Collections.Generic;

namespace SignsOfLife.UI.Gumps
{
    /// <summary>
    /// Extends the prefab container window, so Contents, AddItem and RemoveItem come from the base;
    /// only implants and ability items are kept in Contents.
    /// </summary>
    class CyberneticsWindow : PrefabGump
    {
        static string _spriteSheetPath = "SpriteSheets/Gumps/cyberneticsGumpCompiled";              //key into ContentHandler's dictionary for retrieving textures
        /// <summary>
        /// Lookup table of named sub-rectangles inside the compiled sheet; every
        /// GetCompiledRectangle call and every button sprite name in this window is resolved
        /// against it.
        /// </summary>
        static string _spriteSheetMapPath = "SpriteSheets/Gumps/cyberneticsGumpDict";

        /// <summary>
        /// The compiled sheet texture, drawn directly in DrawBetweenBackgroundAndItems for the
        /// boxes, warning marks and arrows around pending implants.
        /// </summary>
        Texture2D _compiledTexture;

        //equip slots
        public static Rectangle _equipEyesBounds = new Rectangle(316, 112, 54, 54);      //distance from X of main gump
        public static Rectangle _equipArmsBounds = new Rectangle(316, 200, 54, 54);      //distance from X of main gump
        public static Rectangle _equipLegsBounds = new Rectangle(316, 288, 54, 54);      //distance from X of main gump

        /// <summary>
        /// Left column (lungs, heart, stomach) sits at X 34 and the right column at X 316, with
        /// rows at Y 112, 200 and 288, each 54 pixels square. Pending implants are drawn on the
        /// side facing the window centre, chosen from this left/right split.
        /// </summary>
        public static Rectangle _equipLungsBounds = new Rectangle(34, 112, 54, 54);      //distance from X of main gump
        public static Rectangle _equipHeartBounds = new Rectangle(34, 200, 54, 54);      //distance from X of main gump
        public static Rectangle _equipStomachBounds = new Rectangle(34, 288, 54, 54);      //distance from X of main gump

        //encumbrance
        Rectangle _encumbranceBarBounds;
        Rectangle _encumbranceHeavyBarBounds;

        //message display
        Rectangle _displayBorderBounds;
        Rectangle _whiteSquareBounds;

        public TextBox _detailsTextBox;
        /// <summary>
        /// The same rectangles are passed to the details TextBox and used to position its arrow
        /// buttons, so the buttons sit exactly on the box's scroll regions.
        /// </summary>
        static Rectangle _detailsScrollUpBounds = new Rectangle(608, 51, 22, 22);
        static Rectangle _detailsScrollDownBounds = new Rectangle(608, 277, 22, 22);
        GraphicalButton _detailsScrollDownButton;
        GraphicalButton _detailsScrollUpButton;

        public bool DoCalcStats = false;
        /// <summary>
        /// Location of the button labelled "Install"; pressing it runs InstallButtonPressed.
        /// </summary>
        static Rectangle _craftButtonBounds = new Rectangle(88, 358, 231, 41);
        GraphicalButton _craftButton;

        //generic slot border data
        Rectangle _slotBackgroundBounds;
        /// <summary>
        /// Source rectangles in the compiled sheet for the box drawn around a pending implant:
        /// background, border, warning overlay and the arrow pointing back to the slot.
        /// </summary>
        Rectangle _slotBorderBounds;
        Rectangle _slotWarningBounds;
        Rectangle _arrowBounds;

        //surgery action queue
        int _surgeryQueueIndex;
        /// <summary>
        /// Ordered surgery steps, three per pending implant. _surgeryQueueIndex points at the step
        /// in progress, and both are reset together in InstallButtonPressed and SurgeryFinished.
        /// </summary>
        List<SurgeryAction> _queuedSurgeryActions = new List<SurgeryAction>();
        /// <summary>
        /// Set when Update hands a step to the station and cleared in FinishedSurgeryAction, so
        /// each step is dispatched once rather than on every frame.
        /// </summary>
        bool _performingSurgeryAction;

        /// <summary>
        /// Chosen in InstallButtonPressed as the closest station; Update sends steps only while
        /// this is set.
        /// </summary>
        SP_CyberneticsStation _cyberneticsStation;

        /// <summary>
        /// Grid for ability items: 194 by 94 pixels split into 4 columns and 2 rows, giving 48 by
        /// 47 pixel cells.
        /// </summary>
        Rectangle _abilityGridBounds = new Rectangle(421, 343, 194, 94);
        int _abilityNumWidth = 4,
            _abilityNumHeight = 2;

        SimpleText _abilityLabel;
        /// <summary>
        /// Ability items created from installed implants. Each one is also held in Contents and
        /// registered with the player as a derived held item, and HandleAbilities keeps all three
        /// in step.
        /// </summary>
        public List<InventoryItem> AbilityItems = new List<InventoryItem>();

        /// <summary>
        /// Draws the player's vital stats, is updated each frame, and is drawn with this window's
        /// offset.
        /// </summary>
        VitalStatsDisplay _statsDisplay;

        //Equipment shortcut buttons
        GraphicalButton _equipMenuButtonButton;

        //slot toggles
        GraphicalButton _eyesToggle;
        /// <summary>
        /// One power toggle per slot. Its Active flag decides whether that slot's implant counts:
        /// it sets the power of the held ability and is checked by
        /// IgnoreCyberneticsEquipmentEffectsColoring.
        /// </summary>
        GraphicalButton _armsToggle;
        GraphicalButton _legsToggle;
        GraphicalButton _heartToggle;
        GraphicalButton _lungsToggle;
        GraphicalButton _stomachToggle;

        /// <summary>
        /// Only the toggles whose slot has an installed implant. VerifyToggleButtons rebuilds it,
        /// and only members receive mouse input, hit tests and drawing; it stays empty until the
        /// first rebuild.
        /// </summary>
        List<GraphicalButton> _cyberneticsButtons = new List<GraphicalButton>();

        /// <summary>
        /// Builds every widget in window-local coordinates and registers tooltip regions for the
        /// minimise, equipment and toggle buttons. All six toggles start switched on.
        /// </summary>
        public CyberneticsWindow(int posX, int posY) : base(posX, posY, ContentHandler.GetTexture("Sprites/Gumps/gump_cybernetics_base_male"))
        {
            _iconDisplayBounds = ContentHandler.GetCompiledRectangle(_simpleSpriteSheetMapPath, "icon_equip");

            _minimizeButton = new GraphicalButton(new Vector2(589, 3), _spriteSheetPath, _spriteSheetMapPath, "button_min_simple", "button_min_simple_press", "button_min_simple_hover",
                "button_min_simple", "button_min_simple_press", "button_min_simple_hover", UIElement.UIELEMENT_SCALE_VECTOR);
            _minimizeButton.Pressed += MinimizeButtonPressed;
            // Tooltip region takes its size from the button just built, so it tracks the sprite's
            // scaled size.
            _tooltipRegions.Add(new TooltipRegion(new Rectangle((int)_minimizeButton.X, (int)_minimizeButton.Y,
                _minimizeButton.Width, _minimizeButton.Height), TooltipRegionType.MENU_CLOSE));

            _equipMenuButtonButton = new GraphicalButton(new Vector2(547, 4), _spriteSheetPath, _spriteSheetMapPath, "button_equipment", "button_equipment_press", "button_equipment_hover",
                "button_equipment", "button_equipment_press", "button_equipment_hover", UIElement.UIELEMENT_SCALE_VECTOR);
            _equipMenuButtonButton.Pressed += EquipmentButtonPressed;
            _tooltipRegions.Add(new TooltipRegion(new Rectangle((int)_equipMenuButtonButton.X, (int)_equipMenuButtonButton.Y,
                _equipMenuButtonButton.Width, _equipMenuButtonButton.Height), TooltipRegionType.EQUIPMENT_BUTTON));

            _compiledTexture = ContentHandler.GetTexture(_spriteSheetPath);

            HasOrganizeButton = false;
            HasLootAllButton = false;
            HasOrganizeButton = false;
            CanBeSimple = false;

            ItemBounds = _spriteBounds;

            // Text area of 209 by 246 at (402, 54), the two arrow rectangles, and two narrower
            // rectangles along the right edge, all relative to the window.
            _detailsTextBox = new TextBox(new Rectangle(402, 54, 209, 246), _detailsScrollUpBounds, _detailsScrollDownBounds, new Rectangle(611, 53, 22, 246), new Rectangle(611, 74, 22, 205), true);
            _detailsScrollUpButton = new GraphicalButton(new Vector2(_detailsScrollUpBounds.X, _detailsScrollUpBounds.Y), _spriteSheetPath, _spriteSheetMapPath, "upArrow_big", "upArrow_press_big", "upArrow_hover_big",
                "upArrow_big", "upArrow_press_big", "upArrow_hover_big");
            _detailsScrollDownButton = new GraphicalButton(new Vector2(_detailsScrollDownBounds.X, _detailsScrollDownBounds.Y), _spriteSheetPath, _spriteSheetMapPath, "downArrow_big", "downArrow_press_big", "downArrow_hover_big",
                "downArrow_big", "downArrow_press_big", "downArrow_hover_big");

            _detailsTextBox.AddChatLine("Lorem ipsum dolor sit amet, consectetur adipiscing elit." +
                 "Integer sollicitudin scelerisque ante quis consequat." +
                 "In pellentesque porttitor augue, vel cursus orci pharetra ut." +
                 "Integer accumsan ligula at nulla tempus congue." +
                 "Ut facilisis, purus nec tempus dapibus, neque dolor consectetur mauris, sit amet blandit urna velit vel ante." +
                 "Sed at leo fringilla, interdum ex id, commodo nibh." +
                 "Donec justo urna, mattis eget purus eu, rutrum feugiat ex." +
                 "Fusce cursus leo semper nulla gravida blandit." +
                 "Donec imperdiet odio vel nisl pretium imperdiet." +
                 "Mauris non suscipit dui.", ContentHandler.SpriteFont);

            // Only two sprite names are given, unlike the other buttons, so hover reuses the
            // normal and pressed images.
            _craftButton = new GraphicalButton(new Vector2(_craftButtonBounds.X, _craftButtonBounds.Y), _spriteSheetPath, _spriteSheetMapPath, "button", "buttonDepressed", "button", "buttonDepressed");
            _craftButton.Pressed += InstallButtonPressed;
            _craftButton.SetLabel("Install", Color.Cyan, new Color(0, 153, 255), ContentHandler.SpriteFontLarge);

            // These rectangles are read once here and reused for every pending implant drawn each
            // frame.
            _slotBackgroundBounds = ContentHandler.GetCompiledRectangle(_spriteSheetMapPath, "itemBoxBackground");
            _slotBorderBounds = ContentHandler.GetCompiledRectangle(_spriteSheetMapPath, "itemBoxBounds");
            _slotWarningBounds = ContentHandler.GetCompiledRectangle(_spriteSheetMapPath, "itemBoxSwap");
            _arrowBounds = ContentHandler.GetCompiledRectangle(_spriteSheetMapPath, "itemBoxSwapDesignator");

            // Places a text label for each slot using that slot's rectangle.
            AddRectLabel("Eyes", _equipEyesBounds);
            AddRectLabel("Arms", _equipArmsBounds);
            AddRectLabel("Legs", _equipLegsBounds);
            AddRectLabel("Lungs", _equipLungsBounds);
            AddRectLabel("Heart", _equipHeartBounds);
            AddRectLabel("Stomach", _equipStomachBounds);

            _statsDisplay = new VitalStatsDisplay(this, _spriteSheetPath, _spriteSheetMapPath);

            SpriteFontBase font = ContentHandler.SpriteFont;
            // Heading placed above the ability grid, which starts at Y 343.
            _abilityLabel = new SimpleText("Abilities", new Vector2(517, 324), font, Color.Cyan, shadow: true, boldShadow: true);
            AddSimpleText(_abilityLabel);

            #region buttons
            // Each toggle stores its slot, gets its own handler, and starts active, so a newly
            // seen implant is powered until the player switches it off.
            _eyesToggle = CreateSlotToggle(EquipSlot.CYBERNETIC_EYES);
            _eyesToggle.Pressed += EyesTogglePressed;
            _eyesToggle.Active = true;

            _armsToggle = CreateSlotToggle(EquipSlot.CYBERNETIC_ARMS);
            _armsToggle.Pressed += ArmsTogglePressed;
            _armsToggle.Active = true;

            _legsToggle = CreateSlotToggle(EquipSlot.CYBERNETIC_LEGS);
            _legsToggle.Pressed += LegsTogglePressed;
            _legsToggle.Active = true;

            _heartToggle = CreateSlotToggle(EquipSlot.CYBERNETIC_HEART);
            _heartToggle.Pressed += HeartTogglePressed;
            _heartToggle.Active = true;

            _lungsToggle = CreateSlotToggle(EquipSlot.CYBERNETIC_LUNGS);
            _lungsToggle.Pressed += LungsTogglePressed;
            _lungsToggle.Active = true;

            _stomachToggle = CreateSlotToggle(EquipSlot.CYBERNETIC_STOMACH);
            _stomachToggle.Pressed += StomachTogglePressed;
            _stomachToggle.Active = true;

            #endregion buttons
        }

        /// <summary>
        /// Empties the ability list and both container collections. Because AbilityItems is then
        /// empty, the next HandleAbilities call creates fresh ability items for every installed
        /// implant that has an ability.
        /// </summary>
        public void CleanUp()
        {
            AbilityItems.Clear();
            Contents.Clear();
            _gridContents.Clear();
        }

        /// <summary>
        /// Places the slider 1 pixel in from the slot's left edge and 11 pixels above its bottom;
        /// for the eyes slot (316, 112, 54, 54) that is (317, 155). The slot number is stored in
        /// DataInt so Update can map the button back to its implant. The tooltip region is
        /// registered here once, whether or not an implant is installed.
        /// </summary>
        private GraphicalButton CreateSlotToggle(EquipSlot equipSlot)
        {
            Rectangle slotBounds = GetSlotBounds(equipSlot);
            int margin = 1;
            GraphicalButton toggle = new GraphicalButton(new Vector2(slotBounds.X + margin, slotBounds.Y + slotBounds.Height - 11), _spriteSheetPath, _spriteSheetMapPath,
                "toggleSlider_inactive", "toggleSlider_hover_inactive", "toggleSlider_hover_inactive",
                "toggleSlider_active", "toggleSlider_hover_active", "toggleSlider_hover_active", UIElement.UIELEMENT_SCALE_VECTOR);
            toggle.DataInt = (int)equipSlot;
            _tooltipRegions.Add(new TooltipRegion(new Rectangle((int)toggle.X, (int)toggle.Y, toggle.Width, toggle.Height), TooltipRegionType.TOGGLE_CYBERNETIC));
            return toggle;
        }

        /// <summary>
        /// Any slot that is not one of the six cybernetic slots reports inactive.
        /// </summary>
        public bool IsSlotActive(EquipSlot equipSlot)
        {
            switch (equipSlot)
            {
                case EquipSlot.CYBERNETIC_EYES:
                    return _eyesToggle.Active;
                case EquipSlot.CYBERNETIC_ARMS:
                    return _armsToggle.Active;
                case EquipSlot.CYBERNETIC_LEGS:
                    return _legsToggle.Active;
                case EquipSlot.CYBERNETIC_HEART:
                    return _heartToggle.Active;
                case EquipSlot.CYBERNETIC_LUNGS:
                    return _lungsToggle.Active;
                case EquipSlot.CYBERNETIC_STOMACH:
                    return _stomachToggle.Active;
            }
            return false;
        }

        /// <summary>
        /// Slots outside the six cybernetic ones are ignored.
        /// </summary>
        public void SetSlotActive(EquipSlot equipSlot, bool active)
        {
            switch (equipSlot)
            {
                case EquipSlot.CYBERNETIC_EYES:
                    _eyesToggle.Active = active;
                    break;
                case EquipSlot.CYBERNETIC_ARMS:
                    _armsToggle.Active = active;
                    break;
                case EquipSlot.CYBERNETIC_LEGS:
                    _legsToggle.Active = active;
                    break;
                case EquipSlot.CYBERNETIC_HEART:
                    _heartToggle.Active = active;
                    break;
                case EquipSlot.CYBERNETIC_LUNGS:
                    _lungsToggle.Active = active;
                    break;
                case EquipSlot.CYBERNETIC_STOMACH:
                    _stomachToggle.Active = active;
                    break;
            }
        }

        /// <summary>
        /// Order each frame: base container, stats, child widgets, toggles, ability reconciliation,
        /// then dispatch of the next surgery step.
        /// </summary>
        public override void Update(GameTime gameTime, Hud hud)
        {
            base.Update(gameTime, hud);
            _statsDisplay.Update(gameTime);
            // Converts screen mouse coordinates to window-local ones by subtracting the window's
            // position, matching the local rectangles every widget was built with.
            float localMouseX = GameInput._currentMouseState.X - X;
            float localMouseY = GameInput._currentMouseState.Y - Y;
            _detailsTextBox.Update(gameTime, localMouseX, localMouseY);
            _detailsScrollUpButton.Update(gameTime, localMouseX, localMouseY);
            _detailsScrollDownButton.Update(gameTime, localMouseX, localMouseY);
            _craftButton.Update(gameTime, localMouseX, localMouseY);
            _equipMenuButtonButton.Update(gameTime, localMouseX, localMouseY);

            //loop over cybernetics toggle buttons and if there is no cybernetic in the corresponding slot, hide it

            foreach (GraphicalButton cyberneticToggle in _cyberneticsButtons)
            {
                // Turns DataInt back into the slot. The toggle is updated and shown only while
                // that slot has an installed implant; otherwise it is hidden and skips its update.
                EquipSlot slot = (EquipSlot)cyberneticToggle.DataInt;
                CyberneticImplant implant = GetImplant(SpaceGame._playerEntity, slot);
                if (implant != null)
                {
                    cyberneticToggle.Update(gameTime, localMouseX, localMouseY);
                    cyberneticToggle.Visible = true;
                }
                else
                {
                    cyberneticToggle.Visible = false;
                }
            }

            HandleAbilities(gameTime);

            // Dispatches the current step only when a queue exists, a station is set, the station
            // is not in its "recline" state, and no step is in flight. FinishedSurgeryAction
            // clears the queue as soon as the index passes the end, which keeps the index in range
            // here.
            if (_queuedSurgeryActions.Count > 0 && _cyberneticsStation != null && _cyberneticsStation.State != "recline" && !_performingSurgeryAction)
            {
                SurgeryAction curSurgeryAction = _queuedSurgeryActions[_surgeryQueueIndex];
                _performingSurgeryAction = true;
                // Each of the eighteen action types maps to a station state of the same name in
                // lower case. The in-flight flag is already set before this mapping runs.
                if (curSurgeryAction.SurgeryActionType == SurgeryActionType.REMOVE_FRONT_LEG)
                {
                    _cyberneticsStation.SetState("remove_front_leg");
                }
                else if (curSurgeryAction.SurgeryActionType == SurgeryActionType.APPEND_FRONT_LEG)
                {
                    _cyberneticsStation.SetState("append_front_leg");
                }
                else if (curSurgeryAction.SurgeryActionType == SurgeryActionType.FUSE_FRONT_LEG)
                {
                    _cyberneticsStation.SetState("fuse_front_leg");
                }
                else if (curSurgeryAction.SurgeryActionType == SurgeryActionType.REMOVE_FRONT_ARM)
                {
                    _cyberneticsStation.SetState("remove_front_arm");
                }
                else if (curSurgeryAction.SurgeryActionType == SurgeryActionType.APPEND_FRONT_ARM)
                {
                    _cyberneticsStation.SetState("append_front_arm");
                }
                else if (curSurgeryAction.SurgeryActionType == SurgeryActionType.FUSE_FRONT_ARM)
                {
                    _cyberneticsStation.SetState("fuse_front_arm");
                }
                else if (curSurgeryAction.SurgeryActionType == SurgeryActionType.REMOVE_HEART)
                {
                    _cyberneticsStation.SetState("remove_heart");
                }
                else if (curSurgeryAction.SurgeryActionType == SurgeryActionType.APPEND_HEART)
                {
                    _cyberneticsStation.SetState("append_heart");
                }
                else if (curSurgeryAction.SurgeryActionType == SurgeryActionType.FUSE_HEART)
                {
                    _cyberneticsStation.SetState("fuse_heart");
                }
                else if (curSurgeryAction.SurgeryActionType == SurgeryActionType.REMOVE_STOMACH)
                {
                    _cyberneticsStation.SetState("remove_stomach");
                }
                else if (curSurgeryAction.SurgeryActionType == SurgeryActionType.APPEND_STOMACH)
                {
                    _cyberneticsStation.SetState("append_stomach");
                }
                else if (curSurgeryAction.SurgeryActionType == SurgeryActionType.FUSE_STOMACH)
                {
                    _cyberneticsStation.SetState("fuse_stomach");
                }
                else if (curSurgeryAction.SurgeryActionType == SurgeryActionType.REMOVE_LUNGS)
                {
                    _cyberneticsStation.SetState("remove_lungs");
                }
                else if (curSurgeryAction.SurgeryActionType == SurgeryActionType.APPEND_LUNGS)
                {
                    _cyberneticsStation.SetState("append_lungs");
                }
                else if (curSurgeryAction.SurgeryActionType == SurgeryActionType.FUSE_LUNGS)
                {
                    _cyberneticsStation.SetState("fuse_lungs");
                }
                else if (curSurgeryAction.SurgeryActionType == SurgeryActionType.REMOVE_EYES)
                {
                    _cyberneticsStation.SetState("remove_eyes");
                }
                else if (curSurgeryAction.SurgeryActionType == SurgeryActionType.APPEND_EYES)
                {
                    _cyberneticsStation.SetState("append_eyes");
                }
                else if (curSurgeryAction.SurgeryActionType == SurgeryActionType.FUSE_EYES)
                {
                    _cyberneticsStation.SetState("fuse_eyes");
                }
            }
        }

        /// <summary>
        /// Runs each frame in four passes: purge stray items, drop abilities whose implant is gone,
        /// add abilities for new implants, then power and lay out what remains.
        /// </summary>
        private void HandleAbilities(GameTime gameTime)
        {
            // Walks backwards because RemoveItem shrinks Contents. Anything that is neither an
            // ability item nor an implant is removed, and the removal is sent over the network.
            for (int i = Contents.Count - 1; i >= 0; i--)
            {
                InventoryItem item = Contents[i];
                if (!AbilityItems.Contains(item) && !(item is CyberneticImplant))
                {
                    RemoveItem(item, true, -1);
                }
            }

            //remove any ability items without cybernetics
            List<InventoryItem> removeItems = new List<InventoryItem>();
            // Collects first and removes afterwards, because removing from AbilityItems while
            // iterating it would break the enumeration. These removals are not sent over the
            // network.
            foreach (InventoryItem item in AbilityItems)
            {
                if (GetImplantMatchesAbilityItem(item) == null)
                {
                    removeItems.Add(item);
                }
            }
            foreach (InventoryItem item in removeItems)
            {
                System.Console.WriteLine("Removing" + item.Name);
                AbilityItems.Remove(item);
                RemoveItem(item, false);
            }

            // Ensures exactly one ability item exists for each distinct ability type among the
            // installed implants, matching by item type rather than by instance.
            foreach (CyberneticImplant implant in GetAllImplants(SpaceGame._playerEntity))
            {
                if (implant.HasAbility)
                {
                    InventoryItemType ait = implant.AbilityHeldItemType;
                    // The resolved type is written back to the implant, so the UUID lookup happens
                    // only while the stored type is zero.
                    if (ait == 0) // legacy inventory item type upgrade
                    {
                        ait = InventoryItemHandler.GetNewInventoryItemTypeByUUID(implant.AbilityHeldItemUUID);
                        implant.AbilityHeldItemType = ait;
                    }

                    bool found = false;
                    foreach (InventoryItem invItem in AbilityItems)
                    {
                        if (invItem.NewInventoryItemType == ait)
                        {
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                    {
                        //create a new instance and add it
                        InventoryItem item = InventoryItemHandler.GetNewItemByItemType(ait);
                        // A new ability item is placed in three places: this list, the player's
                        // derived held items (via an "as HeldItem" cast), and the container.
                        AbilityItems.Add(item);
                        SpaceGame._playerEntity.AddDerivedHeldItem(item as HeldItem);
                        AddItem(item);
                    }
                }
            }

            // Powers the player's held ability from its implant's slot toggle. For example, with
            // the arms toggle off, an ability granted by the arms implant is held unpowered.
            if (IsAbilityItem(SpaceGame._playerEntity.HeldItem))
            {
                CyberneticImplant implant = GetImplantMatchesAbilityItem(SpaceGame._playerEntity.HeldItem);
                if (implant != null)
                {
                    if (IsSlotActive(implant.EquipSlot))
                    {
                        SpaceGame._playerEntity.HeldItem.SetPowered(true);
                    }
                    else
                    {
                        SpaceGame._playerEntity.HeldItem.SetPowered(false);
                    }
                }
            }

            // Lays out ability items row by row. With 48 by 47 cells, i = 5 gives column 1 and row
            // 1, so X = 421 + 24 + 48 − Width/2 = 493 − Width/2 and Y = 343 + 23 + 47 − Height/2 =
            // 413 − Height/2. Items from i = 8 onward fall in row 2, which is below the grid's
            // 94-pixel height.
            int numAbilities = AbilityItems.Count;
            for (int i = 0; i < numAbilities; i++)
            {
                InventoryItem item = AbilityItems[i];
                // An item being dragged is skipped so it stays under the cursor instead of
                // snapping back into its cell.
                if (GameInput.GetGrabbedItem() != item)
                {
                    int itemXCoord = i % _abilityNumWidth;             //which item out of the width the current item is in
                    int itemYCoord = i / _abilityNumWidth;             //which height to start at
                    int colWidth = _abilityGridBounds.Width / _abilityNumWidth;      //each column slightly overlaps the edge of the next
                    int colHeight = _abilityGridBounds.Height / _abilityNumHeight;
                    int artifactX = _abilityGridBounds.X + (colWidth / 2) + itemXCoord * colWidth - item.Width / 2;
                    int artifactY = _abilityGridBounds.Y + (colHeight / 2) + itemYCoord * colHeight - item.Height / 2;
                    //don't have to worry about overlapped, because they are stacking automatcally
                    item.LocalX = artifactX;
                    item.LocalY = artifactY;
                }
            }
        }

        /// <summary>
        /// Returns the first installed implant that has an ability whose stored type equals the
        /// item's type, or null. It compares the stored type as-is, without the zero-type lookup
        /// done in HandleAbilities and IsAbilityItem.
        /// </summary>
        public CyberneticImplant GetImplantMatchesAbilityItem(InventoryItem abilityItem)
        {
            foreach (CyberneticImplant implant in GetAllImplants(SpaceGame._playerEntity))
            {
                if (implant.HasAbility)
                {
                    if (implant.AbilityHeldItemType == abilityItem.NewInventoryItemType)
                    {
                        return implant;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Requires that a queued step is current. Only fuse steps do anything: each installs the
        /// pending implant for its slot, while remove and append steps leave the equipment
        /// unchanged.
        /// </summary>
        public void InstallPendingImplant()
        {
            SurgeryAction curSurgeryAction = GetSurgeryAction();
            if (curSurgeryAction.SurgeryActionType == SurgeryActionType.FUSE_FRONT_LEG)
            {
                // Iterates a freshly built list, so InstallImplant clearing the pending field does
                // not change the loop.
                foreach (CyberneticImplant nextImplant in GetAllNextImplants(SpaceGame._playerEntity))
                {
                    if (nextImplant.EquipSlot == EquipSlot.CYBERNETIC_LEGS)
                    {
                        InstallImplant(SpaceGame._playerEntity, nextImplant);
                    }
                }
            }
            if (curSurgeryAction.SurgeryActionType == SurgeryActionType.FUSE_FRONT_ARM)
            {
                foreach (CyberneticImplant nextImplant in GetAllNextImplants(SpaceGame._playerEntity))
                {
                    if (nextImplant.EquipSlot == EquipSlot.CYBERNETIC_ARMS)
                    {
                        InstallImplant(SpaceGame._playerEntity, nextImplant);
                    }
                }
            }
            if (curSurgeryAction.SurgeryActionType == SurgeryActionType.FUSE_HEART)
            {
                foreach (CyberneticImplant nextImplant in GetAllNextImplants(SpaceGame._playerEntity))
                {
                    if (nextImplant.EquipSlot == EquipSlot.CYBERNETIC_HEART)
                    {
                        InstallImplant(SpaceGame._playerEntity, nextImplant);
                    }
                }
            }
            if (curSurgeryAction.SurgeryActionType == SurgeryActionType.FUSE_STOMACH)
            {
                foreach (CyberneticImplant nextImplant in GetAllNextImplants(SpaceGame._playerEntity))
                {
                    if (nextImplant.EquipSlot == EquipSlot.CYBERNETIC_STOMACH)
                    {
                        InstallImplant(SpaceGame._playerEntity, nextImplant);
                    }
                }
            }
            if (curSurgeryAction.SurgeryActionType == SurgeryActionType.FUSE_LUNGS)
            {
                foreach (CyberneticImplant nextImplant in GetAllNextImplants(SpaceGame._playerEntity))
                {
                    if (nextImplant.EquipSlot == EquipSlot.CYBERNETIC_LUNGS)
                    {
                        InstallImplant(SpaceGame._playerEntity, nextImplant);
                    }
                }
            }
            if (curSurgeryAction.SurgeryActionType == SurgeryActionType.FUSE_EYES)
            {
                foreach (CyberneticImplant nextImplant in GetAllNextImplants(SpaceGame._playerEntity))
                {
                    if (nextImplant.EquipSlot == EquipSlot.CYBERNETIC_EYES)
                    {
                        InstallImplant(SpaceGame._playerEntity, nextImplant);
                    }
                }
            }
        }

        /// <summary>
        /// Swaps the pending implant into its slot. It strips the old implant's ability from the
        /// player and the HUD, sets the new implant and turns its toggle on, positions its graphic,
        /// clears the pending field, equips it, and finally removes the old implant from the
        /// container.
        /// </summary>
        public void InstallImplant(PlayerEntity player, CyberneticImplant nextImplant)
        {
            nextImplant.HideOnPlayer = false;

            // The old implant is read before SetImplant overwrites the slot, because its ability
            // type is needed for the clean-up below.
            CyberneticImplant oldImplant = GetImplant(player, nextImplant.EquipSlot);
            if (oldImplant != null)
            {
                if (oldImplant.HasAbility)
                {
                    // Collected first so the player's derived weapon list is not changed while it
                    // is being enumerated.
                    List<HeldItem> abilitiesToRemove = new List<HeldItem>();
                    foreach (HeldItem item in player.getDerivedWeapons())
                    {
                        if (item.NewInventoryItemType == oldImplant.AbilityHeldItemType)
                        {
                            abilitiesToRemove.Add(item);
                        }
                    }
                    foreach (HeldItem item in abilitiesToRemove)
                    {
                        player.RemoveDerivedHeldItem(item);
                    }

                    // Any quick slot holding an item of the old ability's type is emptied.
                    foreach (QuickSlot slot in NewHUD._quickSlots)
                    {
                        if (slot.GetItem() != null)
                        {
                            if (slot.GetItem().NewInventoryItemType == oldImplant.AbilityHeldItemType)
                            {
                                slot.SetItem(null);
                            }
                        }
                    }
                    // A scroll slot is cleared entirely, with its selection reset, as soon as any
                    // nested item matches the old ability type. The inner break and the outer
                    // break stop the search at the first match.
                    foreach (NewScrollSlot slot in NewHUD._manualScrollSlots)
                    {
                        //check if any of the slots have this inventory item and if so clear the slot
                        bool foundMacroItem = false;
                        foreach (SlotItem slotItem in slot.Contents)
                        {
                            foreach (InventoryItem invItem in slotItem.Contents)
                            {
                                if (invItem.NewInventoryItemType == oldImplant.AbilityHeldItemType)
                                {
                                    foundMacroItem = true;
                                    break;
                                }
                            }
                            if (foundMacroItem)
                            {
                                break;
                            }
                        }
                        if (foundMacroItem)
                        {
                            slot.Contents.Clear();
                            slot.SelectedItem = null;
                        }
                    }
                }
            }

            // SetImplant also refreshes the equipment window's locked slots and rebuilds this
            // window's visible toggle list.
            SetImplant(player, nextImplant, nextImplant.EquipSlot);
            // A freshly installed implant always starts powered, whatever its slot's toggle was
            // before.
            switch (nextImplant.EquipSlot)
            {
                case EquipSlot.CYBERNETIC_ARMS:
                    _armsToggle.Active = true;
                    break;
                case EquipSlot.CYBERNETIC_LEGS:
                    _legsToggle.Active = true;
                    break;
                case EquipSlot.CYBERNETIC_EYES:
                    _eyesToggle.Active = true;
                    break;
                case EquipSlot.CYBERNETIC_HEART:
                    _heartToggle.Active = true;
                    break;
                case EquipSlot.CYBERNETIC_LUNGS:
                    _lungsToggle.Active = true;
                    break;
                case EquipSlot.CYBERNETIC_STOMACH:
                    _stomachToggle.Active = true;
                    break;
            }

            // Centres the item in the slot. For the legs slot (316, 288, 54, 54) and a 32-pixel
            // item: LocalX = 316 + 27 − 16 = 327 and LocalY = 288 + 27 − 16 = 299.
            Rectangle slotBounds = GetSlotBounds(nextImplant.EquipSlot);
            nextImplant.LocalX = slotBounds.X + (slotBounds.Width / 2) - (nextImplant.Width / 2);
            nextImplant.LocalY = slotBounds.Y + (slotBounds.Height / 2) - (nextImplant.Height / 2);         //no longer a button, so we have to set position of item graphic

            // Cleared only after SetImplant, so the pending and installed fields never both miss
            // the implant during the swap.
            SetNextImplant(player, null, nextImplant.EquipSlot);

            nextImplant.equipPlayer(player, true);


            // The old implant leaves the container only after the new one is in place, and the
            // removal is sent over the network.
            if (oldImplant != null)
            {
                RemoveItem(oldImplant, true);
            }

            player.UnHideAll();
        }

        public void CalculateStatistics()
        {
        }

        /// <summary>
        /// Reads the current step before advancing the index. Ends the surgery if there was no
        /// current step or if the index has reached the end. With one pending implant (3 steps),
        /// the third call moves the index to 3, which is at least 3, so the surgery finishes.
        /// </summary>
        public void FinishedSurgeryAction()
        {
            SurgeryAction curSurgeryAction = GetSurgeryAction();

            _surgeryQueueIndex++;
            _performingSurgeryAction = false;
            if (curSurgeryAction == null) 
            {
                SurgeryFinished();
                return;
            }

            if (_surgeryQueueIndex >= _queuedSurgeryActions.Count)
            {
                SurgeryFinished();
            }
        }

        /// <summary>
        /// Resets the queue and index, then tells the station the surgery is over and clears its
        /// data. The station reference is kept, but Update sends nothing while the queue is empty.
        /// </summary>
        private void SurgeryFinished()
        {
            _queuedSurgeryActions.Clear();
            _surgeryQueueIndex = 0;
            if (_cyberneticsStation != null)
            {
                _cyberneticsStation.SurgeryFinished();
                _cyberneticsStation.ClearData();
            }
        }

        /// <summary>
        /// Returns null once every step has been consumed or when no queue exists.
        /// </summary>
        public SurgeryAction GetSurgeryAction()
        {
            if (_surgeryQueueIndex < _queuedSurgeryActions.Count)
            {
                return _queuedSurgeryActions[_surgeryQueueIndex];
            }
            return null;
        }

        /// <summary>
        /// Besides the base class and the other widgets, only toggles in the visible list receive
        /// movement.
        /// </summary>
        public override void MouseMove(float localMouseX, float localMouseY)
        {
            base.MouseMove(localMouseX, localMouseY);
            _detailsTextBox.MouseMove(localMouseX, localMouseY);
            _detailsScrollUpButton.MouseMove(localMouseX, localMouseY);
            _detailsScrollDownButton.MouseMove(localMouseX, localMouseY);
            _craftButton.MouseMove(localMouseX, localMouseY);
            _equipMenuButtonButton.MouseMove(localMouseX, localMouseY);

            foreach (GraphicalButton cyberneticToggle in _cyberneticsButtons)
            {
                cyberneticToggle.MouseMove(localMouseX, localMouseY);
            }
        }

        public override void MousePressed(float localMouseX, float localMouseY)
        {
            base.MousePressed(localMouseX, localMouseY);
            _detailsTextBox.MousePressed(localMouseX, localMouseY);
            _detailsScrollUpButton.MouseDown(localMouseX, localMouseY);
            _detailsScrollDownButton.MouseDown(localMouseX, localMouseY);
            _craftButton.MouseDown(localMouseX, localMouseY);
            _equipMenuButtonButton.MouseDown(localMouseX, localMouseY);

            foreach (GraphicalButton cyberneticToggle in _cyberneticsButtons)
            {
                cyberneticToggle.MouseDown(localMouseX, localMouseY);
            }
        }

        /// <summary>
        /// The toggles receive the release before the base class and the other widgets.
        /// </summary>
        public override void MouseUp(float localMouseX, float localMouseY)
        {
            foreach (GraphicalButton cyberneticToggle in _cyberneticsButtons)
            {
                cyberneticToggle.MouseUp(localMouseX, localMouseY);
            }

            base.MouseUp(localMouseX, localMouseY);
            _detailsTextBox.MouseReleased();
            _detailsScrollUpButton.MouseUp(localMouseX, localMouseY);
            _detailsScrollDownButton.MouseUp(localMouseX, localMouseY);
            _craftButton.MouseUp(localMouseX, localMouseY);
            _equipMenuButtonButton.MouseUp(localMouseX, localMouseY);
        }

        /// <summary>
        /// Any item may be picked up from this window.
        /// </summary>
        public override bool CanPickUp(InventoryItem item)
        {
            return true;
        }

        /// <summary>
        /// Reports a button under the point if any of this window's widgets or visible toggles is
        /// there, checking these before the base class's own buttons.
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

            if (_craftButton.IsAtPoint(localMouseX, localMouseY))
            {
                return true;
            }

            if (_equipMenuButtonButton.IsAtPoint(localMouseX, localMouseY))
            {
                return true;
            }

            foreach (GraphicalButton cyberneticToggle in _cyberneticsButtons)
            {
                if (cyberneticToggle.IsAtPoint(localMouseX, localMouseY))
                {
                    return true;
                }
            }
            return base.IsButtonAtPoint(localMouseX, localMouseY);
        }

        /// <summary>
        /// Each toggle handler plays a click, flips its slot's power, and flags the player's
        /// equipment to recalculate its effects.
        /// </summary>
        protected void EyesTogglePressed(Object sender, System.EventArgs e)
        {
            AudioHandler.PlaySoundFX("ui_click");
            _eyesToggle.Active = !_eyesToggle.Active;
            SpaceGame._playerEntity.Equipment.CalculateEffects = true;
        }

        protected void ArmsTogglePressed(Object sender, System.EventArgs e)
        {
            AudioHandler.PlaySoundFX("ui_click");
            _armsToggle.Active = !_armsToggle.Active;
            SpaceGame._playerEntity.Equipment.CalculateEffects = true;
        }

        protected void LegsTogglePressed(Object sender, System.EventArgs e)
        {
            AudioHandler.PlaySoundFX("ui_click");
            _legsToggle.Active = !_legsToggle.Active;
            SpaceGame._playerEntity.Equipment.CalculateEffects = true;
        }

        protected void HeartTogglePressed(Object sender, System.EventArgs e)
        {
            AudioHandler.PlaySoundFX("ui_click");
            _heartToggle.Active = !_heartToggle.Active;
            SpaceGame._playerEntity.Equipment.CalculateEffects = true;
        }

        protected void LungsTogglePressed(Object sender, System.EventArgs e)
        {
            AudioHandler.PlaySoundFX("ui_click");
            _lungsToggle.Active = !_lungsToggle.Active;
            SpaceGame._playerEntity.Equipment.CalculateEffects = true;
        }

        protected void StomachTogglePressed(Object sender, System.EventArgs e)
        {
            AudioHandler.PlaySoundFX("ui_click");
            _stomachToggle.Active = !_stomachToggle.Active;
            SpaceGame._playerEntity.Equipment.CalculateEffects = true;
        }

        /// <summary>
        /// Swaps to the equipment window at this window's position. This window is hidden and
        /// removed from the HUD list; the equipment window is removed and re-added so it has
        /// exactly one entry, at the end of the list.
        /// </summary>
        protected void EquipmentButtonPressed(Object sender, System.EventArgs e)
        {
            AudioHandler.PlaySoundFX("ui_click");
            Hidden = true;

            SpaceGame._hud._equipWindow.Hidden = false;
            SpaceGame._hud._equipWindow.X = X;
            SpaceGame._hud._equipWindow.Y = Y;

            SpaceGame._hud._UIElements.Remove(this);
            SpaceGame._hud._UIElements.Remove(SpaceGame._hud._equipWindow);
            SpaceGame._hud._UIElements.Add(SpaceGame._hud._equipWindow);
        }

        /// <summary>
        /// Starts installation. It checks that the player is mounted on a cybernetics station and
        /// has pending implants, speaking a message and returning if either check fails. It then
        /// notifies the network, resets the queue, picks the closest station, and queues the
        /// surgery steps.
        /// </summary>
        private void InstallButtonPressed(Object sender, System.EventArgs e)
        {
            PlayerEntity player = SpaceGame._playerEntity;
            StaticPrefab mountedOn = player.GetPrefabMountedOn();
            // The "is" test also fails when the player is mounted on nothing, giving the same
            // message.
            if (!(mountedOn is SP_CyberneticsStation))
            {
                if (SpaceGame._playerEntity.AIEntity.CanInterrupt())
                {
                    SpaceGame._playerEntity.AIEntity.SayQuiet(AIEmotionalStateType.AI_NORMAL, "You will have to use a Cybernetics Station to install cybernetics.");
                }
                return;
            }
            List<CyberneticImplant> pendingInstalls = GetAllNextImplants(player);

            if (pendingInstalls.Count == 0)
            {
                if (SpaceGame._playerEntity.AIEntity.CanInterrupt())
                {
                    SpaceGame._playerEntity.AIEntity.SayQuiet(AIEmotionalStateType.AI_NORMAL, "You don't have any pending cybernetic implants to install.");
                }
                return;
            }
            // The network message targets the station the player is mounted on, while the station
            // used locally is chosen by distance below.
            SteamNetworkClient.SendPlayerCausedStaticPrefabBehavior(player, mountedOn, StaticPrefabBehavior.INSTALL_CYBERNETICS);
            AudioHandler.PlaySoundFX("cybernetics_install");

            player.UnHideAll();

            // Any earlier queue is discarded, so pressing Install again restarts from the first
            // step.
            _queuedSurgeryActions.Clear();
            _surgeryQueueIndex = 0;
            _performingSurgeryAction = false;

            //find nearest cybernetics station
            SP_CyberneticsStation cyberneticsStation = null;
            // Starts at the largest float so the first station found always wins; later ones
            // replace it only if strictly closer. If the chunk has no station, the method returns
            // with the queue left empty.
            float cyberneticsStationDistance = Single.MaxValue;
            foreach (StaticPrefab prefab in player.CurChunk.NearbyStaticPrefabs)
            {
                if (prefab.StaticPrefabType == StaticPrefabType.CYBERNETICS_STATION)
                {
                    float dist = Utils.GeomUtils.distance(player.CurGlobalCenter, prefab.GlobalCenter);
                    if (cyberneticsStation == null || dist < cyberneticsStationDistance)
                    {
                        cyberneticsStation = prefab as SP_CyberneticsStation;
                        cyberneticsStationDistance = dist;
                    }
                }
            }
            if (cyberneticsStation == null)
            {
                return;
            }
            _cyberneticsStation = cyberneticsStation;
            // The station is told to begin before any steps are queued; dispatch happens in later
            // Update calls.
            _cyberneticsStation.BeginInstall(player);

            // Queue order follows GetAllNextImplants: arms, eyes, legs, heart, lungs, stomach. For
            // pending arms and heart that gives REMOVE_FRONT_ARM, APPEND_FRONT_ARM,
            // FUSE_FRONT_ARM, REMOVE_HEART, APPEND_HEART, FUSE_HEART. Remove steps carry no
            // implant.
            foreach (CyberneticImplant nextImplant in pendingInstalls)
            {
                if (nextImplant.EquipSlot == EquipSlot.CYBERNETIC_LEGS)
                {
                    SurgeryAction removeAction = new SurgeryAction(SurgeryActionType.REMOVE_FRONT_LEG);
                    _queuedSurgeryActions.Add(removeAction);
                    SurgeryAction appendAction = new SurgeryAction(SurgeryActionType.APPEND_FRONT_LEG);
                    appendAction.Implant = nextImplant;
                    _queuedSurgeryActions.Add(appendAction);
                    SurgeryAction fuseAction = new SurgeryAction(SurgeryActionType.FUSE_FRONT_LEG);
                    fuseAction.Implant = nextImplant;
                    _queuedSurgeryActions.Add(fuseAction);
                }
                else if (nextImplant.EquipSlot == EquipSlot.CYBERNETIC_ARMS)
                {
                    SurgeryAction removeAction = new SurgeryAction(SurgeryActionType.REMOVE_FRONT_ARM);
                    _queuedSurgeryActions.Add(removeAction);
                    SurgeryAction appendAction = new SurgeryAction(SurgeryActionType.APPEND_FRONT_ARM);
                    appendAction.Implant = nextImplant;
                    _queuedSurgeryActions.Add(appendAction);
                    SurgeryAction fuseAction = new SurgeryAction(SurgeryActionType.FUSE_FRONT_ARM);
                    fuseAction.Implant = nextImplant;
                    _queuedSurgeryActions.Add(fuseAction);
                }
                else if (nextImplant.EquipSlot == EquipSlot.CYBERNETIC_HEART)
                {
                    SurgeryAction removeAction = new SurgeryAction(SurgeryActionType.REMOVE_HEART);
                    _queuedSurgeryActions.Add(removeAction);
                    SurgeryAction appendAction = new SurgeryAction(SurgeryActionType.APPEND_HEART);
                    appendAction.Implant = nextImplant;
                    _queuedSurgeryActions.Add(appendAction);
                    SurgeryAction fuseAction = new SurgeryAction(SurgeryActionType.FUSE_HEART);
                    fuseAction.Implant = nextImplant;
                    _queuedSurgeryActions.Add(fuseAction);
                }
                else if (nextImplant.EquipSlot == EquipSlot.CYBERNETIC_STOMACH)
                {
                    SurgeryAction removeAction = new SurgeryAction(SurgeryActionType.REMOVE_STOMACH);
                    _queuedSurgeryActions.Add(removeAction);
                    SurgeryAction appendAction = new SurgeryAction(SurgeryActionType.APPEND_STOMACH);
                    appendAction.Implant = nextImplant;
                    _queuedSurgeryActions.Add(appendAction);
                    SurgeryAction fuseAction = new SurgeryAction(SurgeryActionType.FUSE_STOMACH);
                    fuseAction.Implant = nextImplant;
                    _queuedSurgeryActions.Add(fuseAction);
                }
                else if (nextImplant.EquipSlot == EquipSlot.CYBERNETIC_LUNGS)
                {
                    SurgeryAction removeAction = new SurgeryAction(SurgeryActionType.REMOVE_LUNGS);
                    _queuedSurgeryActions.Add(removeAction);
                    SurgeryAction appendAction = new SurgeryAction(SurgeryActionType.APPEND_LUNGS);
                    appendAction.Implant = nextImplant;
                    _queuedSurgeryActions.Add(appendAction);
                    SurgeryAction fuseAction = new SurgeryAction(SurgeryActionType.FUSE_LUNGS);
                    fuseAction.Implant = nextImplant;
                    _queuedSurgeryActions.Add(fuseAction);
                }
                else if (nextImplant.EquipSlot == EquipSlot.CYBERNETIC_EYES)
                {
                    SurgeryAction removeAction = new SurgeryAction(SurgeryActionType.REMOVE_EYES);
                    _queuedSurgeryActions.Add(removeAction);
                    SurgeryAction appendAction = new SurgeryAction(SurgeryActionType.APPEND_EYES);
                    appendAction.Implant = nextImplant;
                    _queuedSurgeryActions.Add(appendAction);
                    SurgeryAction fuseAction = new SurgeryAction(SurgeryActionType.FUSE_EYES);
                    fuseAction.Implant = nextImplant;
                    _queuedSurgeryActions.Add(fuseAction);
                }
            }
        }

        /// <summary>
        /// Reads the installed implant for a slot from the player's Equipment; non-cybernetic slots
        /// give null.
        /// </summary>
        public static CyberneticImplant GetImplant(PlayerEntity p, EquipSlot equipSlot)
        {
            switch (equipSlot)
            {
                case EquipSlot.CYBERNETIC_ARMS:
                    return p.Equipment.ArmsImplant;
                case EquipSlot.CYBERNETIC_EYES:
                    return p.Equipment.EyesImplant;
                case EquipSlot.CYBERNETIC_LEGS:
                    return p.Equipment.LegsImplant;
                case EquipSlot.CYBERNETIC_HEART:
                    return p.Equipment.HeartImplant;
                case EquipSlot.CYBERNETIC_LUNGS:
                    return p.Equipment.LungsImplant;
                case EquipSlot.CYBERNETIC_STOMACH:
                    return p.Equipment.StomachImplant;

            }
            return null;
        }

        /// <summary>
        /// Same as GetImplant but for the pending implant waiting in each slot.
        /// </summary>
        public static CyberneticImplant GetNextImplant(PlayerEntity p, EquipSlot equipSlot)
        {
            switch (equipSlot)
            {
                case EquipSlot.CYBERNETIC_ARMS:
                    return p.Equipment.NextArmsImplant;
                case EquipSlot.CYBERNETIC_EYES:
                    return p.Equipment.NextEyesImplant;
                case EquipSlot.CYBERNETIC_LEGS:
                    return p.Equipment.NextLegsImplant;
                case EquipSlot.CYBERNETIC_HEART:
                    return p.Equipment.NextHeartImplant;
                case EquipSlot.CYBERNETIC_LUNGS:
                    return p.Equipment.NextLungsImplant;
                case EquipSlot.CYBERNETIC_STOMACH:
                    return p.Equipment.NextStomachImplant;
            }
            return null;
        }

        /// <summary>
        /// Order is arms, eyes, legs, heart, lungs, stomach. Empty slots are skipped, so the list
        /// is empty when nothing is installed.
        /// </summary>
        public static List<CyberneticImplant> GetAllImplants(PlayerEntity p)
        {
            List<CyberneticImplant> list = new List<CyberneticImplant>();
            if (p.Equipment.ArmsImplant != null)
            {
                list.Add(p.Equipment.ArmsImplant);
            }
            if (p.Equipment.EyesImplant != null)
            {
                list.Add(p.Equipment.EyesImplant);
            }
            if (p.Equipment.LegsImplant != null)
            {
                list.Add(p.Equipment.LegsImplant);
            }
            if (p.Equipment.HeartImplant != null)
            {
                list.Add(p.Equipment.HeartImplant);
            }
            if (p.Equipment.LungsImplant != null)
            {
                list.Add(p.Equipment.LungsImplant);
            }
            if (p.Equipment.StomachImplant != null)
            {
                list.Add(p.Equipment.StomachImplant);
            }
            return list;
        }

        /// <summary>
        /// Same order and null-skipping as GetAllImplants, over the pending fields; its order
        /// decides the surgery queue's order.
        /// </summary>
        public static List<CyberneticImplant> GetAllNextImplants(PlayerEntity p)
        {
            List<CyberneticImplant> list = new List<CyberneticImplant>();
            if (p.Equipment.NextArmsImplant != null)
            {
                list.Add(p.Equipment.NextArmsImplant);
            }
            if (p.Equipment.NextEyesImplant != null)
            {
                list.Add(p.Equipment.NextEyesImplant);
            }
            if (p.Equipment.NextLegsImplant != null)
            {
                list.Add(p.Equipment.NextLegsImplant);
            }
            if (p.Equipment.NextHeartImplant != null)
            {
                list.Add(p.Equipment.NextHeartImplant);
            }
            if (p.Equipment.NextLungsImplant != null)
            {
                list.Add(p.Equipment.NextLungsImplant);
            }
            if (p.Equipment.NextStomachImplant != null)
            {
                list.Add(p.Equipment.NextStomachImplant);
            }
            return list;
        }

        /// <summary>
        /// Writes only the pending field, with none of the refreshes SetImplant performs.
        /// </summary>
        public static void SetNextImplant(PlayerEntity p, CyberneticImplant implant, EquipSlot equipSlot)
        {
            switch (equipSlot)
            {
                case EquipSlot.CYBERNETIC_ARMS:
                    p.Equipment.NextArmsImplant = implant;
                    return;
                case EquipSlot.CYBERNETIC_EYES:
                    p.Equipment.NextEyesImplant = implant;
                    return;
                case EquipSlot.CYBERNETIC_LEGS:
                    p.Equipment.NextLegsImplant = implant;
                    return;
                case EquipSlot.CYBERNETIC_HEART:
                    p.Equipment.NextHeartImplant = implant;
                    return;
                case EquipSlot.CYBERNETIC_LUNGS:
                    p.Equipment.NextLungsImplant = implant;
                    return;
                case EquipSlot.CYBERNETIC_STOMACH:
                    p.Equipment.NextStomachImplant = implant;
                    return;
            }
        }

        /// <summary>
        /// After writing the slot, refreshes the equipment window's locked slots and the toggle
        /// list of the HUD's cybernetics window, not of any other instance.
        /// </summary>
        public static void SetImplant(PlayerEntity p, CyberneticImplant implant, EquipSlot equipSlot)
        {
            switch (equipSlot)
            {
                case EquipSlot.CYBERNETIC_ARMS:
                    p.Equipment.ArmsImplant = implant;
                    break;
                case EquipSlot.CYBERNETIC_EYES:
                    p.Equipment.EyesImplant = implant;
                    break;
                case EquipSlot.CYBERNETIC_LEGS:
                    p.Equipment.LegsImplant = implant;
                    break;
                case EquipSlot.CYBERNETIC_HEART:
                    p.Equipment.HeartImplant = implant;
                    break;
                case EquipSlot.CYBERNETIC_LUNGS:
                    p.Equipment.LungsImplant = implant;
                    break;
                case EquipSlot.CYBERNETIC_STOMACH:
                    p.Equipment.StomachImplant = implant;
                    break;
            }
            SpaceGame._hud._equipWindow.VerifyLockedSlots(p);
            VerifyToggleButtons(SpaceGame._hud._cyberneticsWindow);
        }

        /// <summary>
        /// Rebuilds the toggle list in the order eyes, arms, legs, heart, lungs, stomach; with no
        /// player entity the list is left empty.
        /// </summary>
        public static void VerifyToggleButtons(CyberneticsWindow window)
        {
            window._cyberneticsButtons.Clear();
            PlayerEntity playerEntity = SpaceGame._playerEntity;
            if (playerEntity != null)
            {
                if (playerEntity.Equipment.EyesImplant != null)
                {
                    window._cyberneticsButtons.Add(window._eyesToggle);
                }
                if (playerEntity.Equipment.ArmsImplant != null)
                {
                    window._cyberneticsButtons.Add(window._armsToggle);
                }
                if (playerEntity.Equipment.LegsImplant != null)
                {
                    window._cyberneticsButtons.Add(window._legsToggle);
                }
                if (playerEntity.Equipment.HeartImplant != null)
                {
                    window._cyberneticsButtons.Add(window._heartToggle);
                }
                if (playerEntity.Equipment.LungsImplant != null)
                {
                    window._cyberneticsButtons.Add(window._lungsToggle);
                }
                if (playerEntity.Equipment.StomachImplant != null)
                {
                    window._cyberneticsButtons.Add(window._stomachToggle);
                }
            }
        }

        /// <summary>
        /// Maps a slot to its fixed rectangle; any other slot gives Rectangle.Empty.
        /// </summary>
        public static Rectangle GetSlotBounds(EquipSlot equipSlot)
        {
            switch (equipSlot)
            {
                case EquipSlot.CYBERNETIC_ARMS:
                    return _equipArmsBounds;
                case EquipSlot.CYBERNETIC_EYES:
                    return _equipEyesBounds;
                case EquipSlot.CYBERNETIC_LEGS:
                    return _equipLegsBounds;
                case EquipSlot.CYBERNETIC_HEART:
                    return _equipHeartBounds;
                case EquipSlot.CYBERNETIC_LUNGS:
                    return _equipLungsBounds;
                case EquipSlot.CYBERNETIC_STOMACH:
                    return _equipStomachBounds;
            }
            return Rectangle.Empty;
        }

        /// <summary>
        /// Draws each pending implant's box, warning overlay and arrow 84 pixels from its slot
        /// toward the window centre, and sets the implant's local position so it is drawn inside
        /// that box.
        /// </summary>
        protected override void DrawBetweenBackgroundAndItems(SpriteBatch spriteBatch)
        {
            PlayerEntity p = SpaceGame._playerEntity;

            // Slots whose centre lies at or left of half the window width count as left-hand; all
            // others are right-hand.
            int horizontalSplit = (int)(Width * 0.5f);
            foreach (CyberneticImplant implant in GetAllNextImplants(p))
            {
                // A pending implant being dragged is neither repositioned nor boxed.
                if (implant != GameInput.GetGrabbedItem())
                {
                    // For the lungs slot, centre (61, 139), the box is centred at (145, 139); for
                    // the eyes slot, centre (343, 139), it is centred at (259, 139).
                    int equipWarningOffset = 84;

                    Rectangle slotBounds = GetSlotBounds(implant.EquipSlot);
                    Vector2 slotCenter = new Vector2(slotBounds.X + slotBounds.Width / 2, slotBounds.Y + slotBounds.Height / 2);

                    bool left = true;
                    if (slotCenter.X > horizontalSplit)
                    {
                        left = false;
                    }

                    //get in spot
                    if (left)
                    {
                        implant.LocalX = (int)slotCenter.X + equipWarningOffset - implant.Width / 2;
                        implant.LocalY = (int)slotCenter.Y - implant.Height / 2;
                        spriteBatch.Draw(_compiledTexture, new Vector2(X + slotCenter.X + equipWarningOffset - _slotBackgroundBounds.Width / 2, Y + slotCenter.Y - _slotBackgroundBounds.Height / 2), _slotBackgroundBounds, Color.White);
                        spriteBatch.Draw(_compiledTexture, new Vector2(X + slotCenter.X + equipWarningOffset - _slotBackgroundBounds.Width / 2, Y + slotCenter.Y - _slotBackgroundBounds.Height / 2), _slotBorderBounds, Color.White);
                        spriteBatch.Draw(_compiledTexture, new Vector2(X + slotCenter.X + equipWarningOffset, Y + slotCenter.Y),
                            _slotWarningBounds, Color.White, 0, new Vector2(_slotWarningBounds.Width / 2, _slotWarningBounds.Height / 2), Vector2.One, SpriteEffects.None, 0);
                        // The arrow sits halfway between slot and box, at 42 pixels, shifted 3
                        // pixels toward the slot. On the right-hand side it is flipped
                        // horizontally and shifted the other way.
                        spriteBatch.Draw(_compiledTexture, new Vector2(X + slotCenter.X + equipWarningOffset / 2 - _arrowBounds.Width / 2 - 3, Y + slotCenter.Y - _arrowBounds.Height / 2), _arrowBounds, Color.White);
                    }
                    else
                    {
                        implant.LocalX = (int)slotCenter.X - equipWarningOffset - implant.Width / 2;
                        implant.LocalY = (int)slotCenter.Y - implant.Height / 2;
                        spriteBatch.Draw(_compiledTexture, new Vector2(X + slotCenter.X - equipWarningOffset - _slotBackgroundBounds.Width / 2, Y + slotCenter.Y - _slotBackgroundBounds.Height / 2), _slotBackgroundBounds, Color.White);
                        spriteBatch.Draw(_compiledTexture, new Vector2(X + slotCenter.X - equipWarningOffset - _slotBackgroundBounds.Width / 2, Y + slotCenter.Y - _slotBackgroundBounds.Height / 2), _slotBorderBounds, Color.White);
                        spriteBatch.Draw(_compiledTexture, new Vector2(X + slotCenter.X - equipWarningOffset, Y + slotCenter.Y),
                            _slotWarningBounds, Color.White, 0, new Vector2(_slotWarningBounds.Width / 2, _slotWarningBounds.Height / 2), Vector2.One, SpriteEffects.None, 0);
                        spriteBatch.Draw(_compiledTexture, new Vector2(X + slotCenter.X - equipWarningOffset / 2 - _arrowBounds.Width / 2 + 3, Y + slotCenter.Y - _arrowBounds.Height / 2), _arrowBounds, Color.White, 0, Vector2.Zero, Vector2.One, SpriteEffects.FlipHorizontally, 0);
                    }
                }
            }
        }

        /// <summary>
        /// The base draws the window and items first. Then this method opens its own sprite batch
        /// for labels, buttons, visible toggles and stats, and calls the details box's Draw after
        /// that batch has ended.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch, InventoryItem item, bool selected)
        {
            base.Draw(spriteBatch, item, selected);

            spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, null, null);

            DrawLabel(spriteBatch, "Cybernetics", null, _iconDisplayBounds);

            _detailsScrollUpButton.Draw(spriteBatch, X, Y);
            _detailsScrollDownButton.Draw(spriteBatch, X, Y);

            foreach (GraphicalButton cyberneticToggle in _cyberneticsButtons)
            {
                if (cyberneticToggle.Visible)
                {
                    cyberneticToggle.Draw(spriteBatch, X, Y);
                }
            }

            _statsDisplay.Draw(spriteBatch, new Vector2(X, Y));
            _craftButton.Draw(spriteBatch, X, Y);
            _equipMenuButtonButton.Draw(spriteBatch, X, Y);

            spriteBatch.End();

            _detailsTextBox.Draw(spriteBatch, new Vector2(X, Y));
        }

        /// <summary>
        /// Only implants may be dropped here, wherever the mouse is.
        /// </summary>
        public override bool CanDropAt(InventoryItem item, float mouseX, float mouseY)
        {
            if (item is CyberneticImplant)
            {
                return true;
            }
            return false;
        }

        public override void ItemAdded(InventoryItem item, bool addingMany = false)
        {
            base.ItemAdded(item, addingMany);
        }

        /// <summary>
        /// When a pending implant leaves the container, its slot's pending field is cleared and the
        /// implant currently installed there is shown again.
        /// </summary>
        public override void ItemRemoved(InventoryItem item, Container previousRootContainer, bool removingMany = false)
        {
            base.ItemRemoved(item, previousRootContainer, removingMany);

            Equipment equip = SpaceGame._playerEntity.Equipment;
            if (IsQueuedImplant(item))
            {
                switch ((item as CyberneticImplant).EquipSlot)
                {
                    case EquipSlot.CYBERNETIC_LEGS:
                        equip.NextLegsImplant = null;
                        if (equip.LegsImplant != null)
                        {
                            equip.LegsImplant.HiddenFromPlayer = false;
                        }
                        break;
                    case EquipSlot.CYBERNETIC_EYES:
                        equip.NextEyesImplant = null;
                        if (equip.EyesImplant != null)
                        {
                            equip.EyesImplant.HiddenFromPlayer = false;
                        }
                        break;
                    case EquipSlot.CYBERNETIC_ARMS:
                        equip.NextArmsImplant = null;
                        if (equip.ArmsImplant != null)
                        {
                            equip.ArmsImplant.HiddenFromPlayer = false;
                        }
                        break;
                    case EquipSlot.CYBERNETIC_HEART:
                        equip.NextHeartImplant = null;
                        if (equip.HeartImplant != null)
                        {
                            equip.HeartImplant.HiddenFromPlayer = false;
                        }
                        break;
                    case EquipSlot.CYBERNETIC_LUNGS:
                        equip.NextLungsImplant = null;
                        if (equip.LungsImplant != null)
                        {
                            equip.LungsImplant.HiddenFromPlayer = false;
                        }
                        break;
                    case EquipSlot.CYBERNETIC_STOMACH:
                        equip.NextStomachImplant = null;
                        if (equip.StomachImplant != null)
                        {
                            equip.StomachImplant.HiddenFromPlayer = false;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// True for a null-free item that is either in AbilityItems or has the same type as the
        /// ability of any installed implant, so an ability item counts even before HandleAbilities
        /// has listed it.
        /// </summary>
        public bool IsAbilityItem(InventoryItem item)
        {
            if (item == null)
            {
                return false;
            }
            if (AbilityItems.Contains(item))
            {
                return true;
            }

            //also if the implant is installed, then the item is in the process of being installed
            foreach (CyberneticImplant implant in GetAllImplants(SpaceGame._playerEntity))
            {
                if (implant.HasAbility)
                {
                    InventoryItemType ait = implant.AbilityHeldItemType;
                    // The resolved type is stored on the implant so later checks compare against
                    // it directly.
                    if (ait == 0) // legacy inventory item type upgrade
                    {
                        ait = InventoryItemHandler.GetNewInventoryItemTypeByUUID(implant.AbilityHeldItemUUID);
                        implant.AbilityHeldItemType = ait;
                    }
                    if (ait == item.NewInventoryItemType)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public override void RemoveItem(InventoryItem item, bool transmitOverNetwork = true, int itemIndex = -1, bool removingMany = false)
        {
            base.RemoveItem(item, transmitOverNetwork, itemIndex, removingMany);
        }

        /// <summary>
        /// Compares the item by reference against the six pending fields.
        /// </summary>
        public bool IsQueuedImplant(InventoryItem item)
        {
            Equipment equip = SpaceGame._playerEntity.Equipment;
            if (item == equip.NextArmsImplant)
            {
                return true;
            }
            if (item == equip.NextEyesImplant)
            {
                return true;
            }
            if (item == equip.NextLegsImplant)
            {
                return true;
            }
            if (item == equip.NextHeartImplant)
            {
                return true;
            }
            if (item == equip.NextLungsImplant)
            {
                return true;
            }
            if (item == equip.NextStomachImplant)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Compares the item by reference against the six installed fields.
        /// </summary>
        public bool IsEquipped(InventoryItem item)
        {
            if (SpaceGame._playerEntity.Equipment.EyesImplant == item)
            {
                return true;
            }
            if (SpaceGame._playerEntity.Equipment.ArmsImplant == item)
            {
                return true;
            }
            if (SpaceGame._playerEntity.Equipment.LegsImplant == item)
            {
                return true;
            }
            if (SpaceGame._playerEntity.Equipment.HeartImplant == item)
            {
                return true;
            }
            if (SpaceGame._playerEntity.Equipment.LungsImplant == item)
            {
                return true;
            }
            if (SpaceGame._playerEntity.Equipment.StomachImplant == item)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Falls back to the game's player when none is given. The order here is eyes, arms, legs,
        /// heart, lungs, stomach, unlike GetAllImplants.
        /// </summary>
        public List<InventoryItem> GetAllCybernetics(PlayerEntity playerEntity = null)
        {
            if (playerEntity == null)
            {
                playerEntity = SpaceGame._playerEntity;
            }

            List<InventoryItem> list = new List<InventoryItem>();
            if (playerEntity.Equipment.EyesImplant != null)
            {
                list.Add(playerEntity.Equipment.EyesImplant);
            }
            if (playerEntity.Equipment.ArmsImplant != null)
            {
                list.Add(playerEntity.Equipment.ArmsImplant);
            }
            if (playerEntity.Equipment.LegsImplant != null)
            {
                list.Add(playerEntity.Equipment.LegsImplant);
            }
            if (playerEntity.Equipment.HeartImplant != null)
            {
                list.Add(playerEntity.Equipment.HeartImplant);
            }
            if (playerEntity.Equipment.LungsImplant != null)
            {
                list.Add(playerEntity.Equipment.LungsImplant);
            }
            if (playerEntity.Equipment.StomachImplant != null)
            {
                list.Add(playerEntity.Equipment.StomachImplant);
            }
            return list;
        }

        /// <summary>
        /// Returns false only for an installed implant whose slot toggle is off in the HUD's
        /// cybernetics window; every other item, including pending implants and non-implants, gives
        /// true.
        /// </summary>
        public bool IgnoreCyberneticsEquipmentEffectsColoring(InventoryItem item)
        {
            CyberneticImplant implant = item as CyberneticImplant;
            if (implant != null)
            {
                List<InventoryItem> cybernetics = SpaceGame._hud._cyberneticsWindow.GetAllCybernetics();
                if (cybernetics.Contains(implant))
                {
                    if (!SpaceGame._hud._cyberneticsWindow.IsSlotActive(implant.EquipSlot))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Assigns the six installed fields directly, so unlike SetImplant it neither refreshes
        /// locked slots nor rebuilds the toggle list, and the pending fields stay as they are.
        /// </summary>
        public void UnequipAllCybernetics()
        {
            SpaceGame._playerEntity.Equipment.EyesImplant = null;
            SpaceGame._playerEntity.Equipment.ArmsImplant = null;
            SpaceGame._playerEntity.Equipment.LegsImplant = null;
            SpaceGame._playerEntity.Equipment.HeartImplant = null;
            SpaceGame._playerEntity.Equipment.LungsImplant = null;
            SpaceGame._playerEntity.Equipment.StomachImplant = null;
        }

        /// <summary>
        /// Empties only the container's contents; AbilityItems and the player's equipment are left
        /// as they are.
        /// </summary>
        public void ClearAllEquipment()
        {
            Contents.Clear();
        }
    }
}
