/*
 * Builds and runs the game's heads-up display: the pop-up windows, open containers, the minimap
 * gump, item detail popups, the grabbed-item preview and chat. The constructor creates each window
 * centred and hidden. SetPlayer must run before Update or Draw, because both read the stored
 * player. Every frame, Update ticks chat lines, the caret timers and each visible element, and
 * closes temporary containers whose world object has gone out of grab range. Draw then paints the
 * elements in list order, the tinted grabbed item, the primary and secondary detail popups, and
 * chat. Hit tests walk the same list backwards, so the element drawn last wins.
 */
using System.Collections.Generic;
using FontStashSharp;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SignsOfLife.Crafting;
using SignsOfLife.Entities;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.Accessories;
using SignsOfLife.Entities.Items.Armor;
using SignsOfLife.Maps;
using SignsOfLife.UI.Containers;
using SignsOfLife.UI.Gumps;
using SignsOfLife.Utils;

namespace SignsOfLife.UI;

class Hud
{

    /// <summary>
    /// Draw order and z-order together: index 0 is drawn first (bottom), and the hit tests scan
    /// from the end, so the last element is treated as topmost.
    /// </summary>
    public List<UIElement> _UIElements = new List<UIElement>();

    /// <summary>
    /// Subset of _UIElements, such as opened containers and the floating minimap, that
    /// RemoveElement takes off the list rather than just hiding.
    /// </summary>
    public List<UIElement> _tempUIElements = new List<UIElement>();
    private static string _compiledTexturePath = "SpriteSheets/UISpriteSheet_new";
    private static string _textureMapPath = "SpriteSheets/UISpriteSheetMap_new";

    /// <summary>
    /// Saved minimap position shared across instances; -1 means unset, and ToggleMinimap then picks
    /// a default corner.
    /// </summary>
    public static float MapX = -1;
    public static float MapY = -1;


    public static bool _hideChat = false;
    private PlayerEntity _playerEntity;
    private Texture2D _tileSheet;
    /// <summary>
    /// A 1x1 source region of the tile sheet that DrawChat stretches with a scale vector and tints
    /// to draw the translucent black boxes.
    /// </summary>
    private Rectangle _whiteBoxBounds = new Rectangle(194, 4, 1, 1);

    public static SpriteFontBase _spriteFont2;
    private int bottomBuffer = 10;

    private int leftBuffer = 10;

    public NewEquipWindow _equipWindow;
    public CyberneticsWindow _cyberneticsWindow;
    public GumpMEG _gumpMEG;
    public CraftingWindow _craftingWindow;
    public Bestiary _bestiary;
    public GUMP_HelpMenu _helpMenu;
    private InventoryItem _grabbedItem;
    private InventoryItem _hoveringOverItem;

    private int rightBuffer = 10;
    private bool _takingChatInput;
    private ItemDetailPopup _itemDetailPopup;

    public ItemDetailPopup _secondaryItemDetailPopup;
    private int _lineDelayTime;

    public static List<Recipe> _allRecipes;
    public static Dictionary<string,Recipe> _recipeByNameDict;
    
    public List<PlayerChatLine> ChatLines = new List<PlayerChatLine>();
    /// <summary>
    /// Its starting position is replaced by MapX/MapY whenever ToggleMinimap adds it.
    /// </summary>
    public GUMP_Minimap _gumpMap = new GUMP_Minimap(20, 20);

    private string _currentChatLine = "";

    private string _chatLog = "";
    /// <summary>
    /// Caret blink timers in milliseconds: Update counts the visible time down, then starts the
    /// delay, then restarts the visible time, so the "|" shows for 200 ms and hides for 200 ms.
    /// </summary>
    public int _lineThingVisibleTime = 200;

    private int _lineThingVisibleTimeVal = 200;

    private int _lineDelayTimeVal = 200;

    /// <summary>
    /// While above zero, Draw skips both detail popups; Update lowers it by one per call.
    /// </summary>
    public int _hideItemDetailsForTicks;

    public Hud()
    {
        // The font is stored statically, so every Hud instance shares whichever font was assigned
        // last.
        _spriteFont2 = ContentHandler.SpriteFont;
        _tileSheet = ContentHandler.GetTexture("tilesheet");


        // Each window follows the same pattern: build it, centre it with integer halves of screen
        // and window size, register it, then hide it. Registration order sets z-order, so the help
        // menu sits below the windows added after it.
        _helpMenu = new GUMP_HelpMenu(0, 0);
        _helpMenu.X = SpaceGame.SCREEN_WIDTH / 2 - _helpMenu.Width / 2;
        _helpMenu.Y = SpaceGame.SCREEN_HEIGHT / 2 - _helpMenu.Height / 2;
        AddUIElement(_helpMenu);
        _helpMenu.Hidden = true;

        _bestiary = new Bestiary(0, 0);
        _bestiary.X = SpaceGame.SCREEN_WIDTH / 2 - _bestiary.Width / 2;
        _bestiary.Y = SpaceGame.SCREEN_HEIGHT / 2 - _bestiary.Height / 2;
        AddUIElement(_bestiary);
        _bestiary.Hidden = true;
        
        // The constructor position is replaced straight away by the centring below.
        _craftingWindow = new CraftingWindow(SpaceGame.SCREEN_WIDTH - 432 - 140, SpaceGame.SCREEN_HEIGHT - 314 - 20);
        _craftingWindow.X = SpaceGame.SCREEN_WIDTH / 2 - _craftingWindow.Width / 2;
        _craftingWindow.Y = SpaceGame.SCREEN_HEIGHT / 2 - _craftingWindow.Height / 2;
        AddUIElement(_craftingWindow);
        _craftingWindow.Hidden = true;
        _equipWindow = new NewEquipWindow(20, 90);
        _equipWindow.X = SpaceGame.SCREEN_WIDTH / 2 - _equipWindow.Width / 2;
        _equipWindow.Y = SpaceGame.SCREEN_HEIGHT / 2 - _equipWindow.Height / 2;
        AddUIElement(_equipWindow);
        _equipWindow.Hidden = true;
        _cyberneticsWindow = new CyberneticsWindow(20, 90);
        _cyberneticsWindow.X = SpaceGame.SCREEN_WIDTH / 2 - _cyberneticsWindow.Width / 2;
        _cyberneticsWindow.Y = SpaceGame.SCREEN_HEIGHT / 2 - _cyberneticsWindow.Height / 2;
        AddUIElement(_cyberneticsWindow);
        _cyberneticsWindow.Hidden = true;
        _gumpMEG = new GumpMEG(20, 90);
        _gumpMEG.X = SpaceGame.SCREEN_WIDTH / 2 - _gumpMEG.Width / 2;
        _gumpMEG.Y = SpaceGame.SCREEN_HEIGHT / 2 - _gumpMEG.Height / 2;
        AddUIElement(_gumpMEG);
        _gumpMEG.Hidden = true;
        // The creative container lives in a static on SpaceGame but is drawn and updated through
        // this HUD like any other element.
        SpaceGame._creativeContainer = new CreativeContainer();
        AddUIElement(SpaceGame._creativeContainer);
        SpaceGame._creativeContainer.Hidden = true;
        _itemDetailPopup = new ItemDetailPopup(null);
        _secondaryItemDetailPopup = new ItemDetailPopup(null);
        // With minimap type 1 the map starts as a temporary element, shown at 20,20 and removable
        // like an opened container.
        if(SignsOfLife.IO.Settings.MinimapType == 1) 
        {
           _tempUIElements.Add(_gumpMap);
           AddUIElement(_gumpMap);
        }

    }
    
    /// <summary>
    /// Minimap type 0 uses the player's own toggle flag. Type 1 counts as open only while the gump
    /// is registered as temporary and not hidden; any other type returns false.
    /// </summary>
    public bool IsMinimapOpen()
    {
        if (SignsOfLife.IO.Settings.MinimapType == 0 && SpaceGame._playerEntity._mapToggledOn)
            return true;
        else if(SignsOfLife.IO.Settings.MinimapType == 1 && _tempUIElements.Contains(_gumpMap) && ! _gumpMap.Hidden)
            return true;
        
        return false;

    }
    
    /// <summary>
    /// A second call flips the gump's Hidden flag instead of adding it again. The first call shows
    /// it at the saved position, or at (SCREEN_WIDTH - 200, 200) if either coordinate is still
    /// negative.
    /// </summary>
    public void ToggleMinimap()
    {
        if (_tempUIElements.Contains(_gumpMap))
            _gumpMap.Hidden = !_gumpMap.Hidden;
        else
        {
            _gumpMap.Hidden = false;
            if (MapX < 0 || MapY < 0)
            {
                MapX = SpaceGame.SCREEN_WIDTH - 200;
                MapY = 200;
            }
                
            _gumpMap.X = MapX;
            _gumpMap.Y = MapY;
            // Goes through the global HUD rather than this instance, which only matters if more
            // than one Hud exists.
            SpaceGame._hud.AddTempUIElement(_gumpMap); 
        }
    }

    /// <summary>
    /// Display time is 150 ms per character with a 5000 ms floor: a 20-character message gets 3000,
    /// raised to 5000, and a 50-character one gets 7500. The 60000 is passed to PlayerChatLine
    /// unchanged.
    /// </summary>
    public void AddChatLine(string message)
    {
        int time = message.Length * 150;
        if (time < 5000)
            time = 5000;
        ChatLines.Add(new PlayerChatLine(message, time, 60000));
    }

    /// <summary>
    /// Returns the primary popup only when it is pinned (Clicked), holds an item, and covers the
    /// point; otherwise null. The secondary popup is never returned.
    /// </summary>
    public ItemDetailPopup GetItemDetailAtPoint(float mouseX, float mouseY, Hud hud, SignsOfLife.Maps.Map map)
    {
        if (_itemDetailPopup != null && _itemDetailPopup.Item != null &&
            _itemDetailPopup.Clicked && _itemDetailPopup.IsAtPoint(mouseX, mouseY))
        {
            return _itemDetailPopup;
        }

        return null;
    }

    public void LoadContent()
    {
        // Categories start collapsed; this has to wait until the crafting window exists, which the
        // constructor guarantees.
        _craftingWindow.CollapseAllCategories();
    }

    public static void GetUIElements() {
    }

    /// <summary>
    /// Iterates backwards so that RemoveAt on an expired line does not shift the lines still to be
    /// visited. Lines receive the chat-input flag so they can age differently while chat is open.
    /// </summary>
    private void UpdateChatLines(GameTime gameTime)
    {
        for (int i = ChatLines.Count - 1; i >= 0; i--)
        {
            PlayerChatLine line = ChatLines[i];
            line.Update(gameTime, SpaceGame._hud.TakingChatInput);
            if (line.TimeRemaining <= 0)
                ChatLines.RemoveAt(i);
        }
    }

    /// <summary>
    /// The player centre is taken from the stored _playerEntity plus its animation offset, so
    /// SetPlayer must have run first.
    /// </summary>
    public void Update(GameTime gameTime, PlayerEntity playerEntity)
    {
        UpdateChatLines(gameTime);
        float playerGlobalCenterX = _playerEntity.X + _playerEntity._animationOffsetX;
        float playerGlobalCenterY = _playerEntity.Y + _playerEntity._animationOffsetY;
        if (_hideItemDetailsForTicks > 0)
            _hideItemDetailsForTicks--;

        // The two timers hand over to each other: when one reaches zero it is clamped and the
        // other is reloaded, so exactly one is running at a time unless TypedKey resets them.
        if (_lineThingVisibleTime > 0)
        {
            _lineThingVisibleTime -= gameTime.ElapsedGameTime.Milliseconds;
            if (_lineThingVisibleTime <= 0)
            {
                _lineThingVisibleTime = 0;
                _lineDelayTime = _lineDelayTimeVal;
            }
        }
        if (_lineDelayTime > 0)
        {
            _lineDelayTime -= gameTime.ElapsedGameTime.Milliseconds;
            if (_lineDelayTime <= 0)
            {
                _lineDelayTime = 0;
                _lineThingVisibleTime = _lineThingVisibleTimeVal;
            }
        }
        // Walks from the end so that RemoveTempUIElement on a dead element does not disturb the
        // indices still to be visited.
        for (int i = _UIElements.Count - 1; i >= 0; i--)
        {
            UIElement uiElement = _UIElements[i];
            // While the menu is closed, elements not flagged ShowOutOfMenu are neither updated nor
            // distance-checked, and meeting any such element unpins both detail popups.
            if (!_playerEntity.IsMenuOpen && !uiElement.ShowOutOfMenu)
            {
                _itemDetailPopup.Clicked = false;
                _secondaryItemDetailPopup.Clicked = false;
            }
            else
            {
                uiElement.Update(gameTime, this);
                if (uiElement.IsDead)
                {
                    RemoveTempUIElement(uiElement);
                }
                // Temporary containers tied to something in the world close themselves once the
                // player walks away. The anchor is checked in order: a world item, then a static
                // prefab, then a mob.
                if (IsTempUIElement(uiElement) && uiElement is Container)
                {
                    Container container = (Container)uiElement;
                    InventoryItem itemAttachedToContainer = container.GetPhysicalItem();
                    if (itemAttachedToContainer != null && (itemAttachedToContainer.IsInWorld))
                    {
                        Vector2 itemAttachedPoint = new Vector2(itemAttachedToContainer.CurGlobalCenter.X, itemAttachedToContainer.CurGlobalCenter.Y);
                        // If the item sits inside another container, distance is measured to the
                        // root container's physical item, so a bag inside a chest closes when the
                        // player leaves the chest.
                        Container grandParentContainer = itemAttachedToContainer.GetRootContainer();
                        if (grandParentContainer != null && grandParentContainer.GetPhysicalItem() != null)
                        {
                            itemAttachedPoint = grandParentContainer.GetPhysicalItem().CurGlobalCenter;
                        }
                        float distance = GeomUtils.distance(playerGlobalCenterX, playerGlobalCenterY, itemAttachedPoint.X, itemAttachedPoint.Y);
                        // A distance within GrabRange of the full world width has the world width
                        // subtracted, so an object near the far edge counts as close. With width
                        // 8000 and range 100, a raw 7950 becomes -50 and the container stays open.
                        if (distance > _playerEntity.Map.GetWorldBounds().Width - _playerEntity.GrabRange)
                        {
                            distance -= _playerEntity.Map.GetWorldBounds().Width;
                        }
                        float maxLength;
                        if (itemAttachedToContainer.Width > itemAttachedToContainer.Height)
                        {
                            maxLength = itemAttachedToContainer.Width;
                        }
                        else
                        {
                            maxLength = itemAttachedToContainer.Height;
                        }
                        // The allowed reach is GrabRange plus half the longer side: range 100 and
                        // a 32x16 item give 116.
                        if (distance > _playerEntity.GrabRange + maxLength / 2)
                        {
                            container.Close(this,true);
                        }
                    }
                    else // is static container
                    {
                        // No world item is attached, so the container may belong to a static
                        // prefab, measured from its rectangle centre with the same wrap and reach
                        // rules.
                        Prefabs.StaticPrefabs.StaticPrefab staticPrefab = container.GetPhysicalStaticPrefab();
                        if (staticPrefab != null)
                        {
                            float distance = GeomUtils.distance(playerGlobalCenterX, playerGlobalCenterY, staticPrefab.X + staticPrefab.Width / 2, staticPrefab.Y + staticPrefab.Height / 2);
                            if (distance > _playerEntity.Map.GetWorldBounds().Width - _playerEntity.GrabRange)
                            {
                                distance -= _playerEntity.Map.GetWorldBounds().Width;
                            }
                            float maxLength;
                            if (staticPrefab.Width > staticPrefab.Height)
                            {
                                maxLength = staticPrefab.Width;
                            }
                            else
                            {
                                maxLength = staticPrefab.Height;
                            }
                            if (distance > _playerEntity.GrabRange + maxLength / 2)
                            {
                                container.Close(this,true);
                            }
                        }
                        else // is mob
                        {
                            // Neither an item nor a prefab, so try a mob; a container with none of
                            // the three is never closed here.
                            LivingEntity mob = container.GetPhysicalMob();
                            if (mob != null)
                            {
                                float distance = GeomUtils.distance(playerGlobalCenterX, playerGlobalCenterY, mob.CurGlobalCenter.X, mob.CurGlobalCenter.Y);
                                if (distance > _playerEntity.Map.GetWorldBounds().Width - _playerEntity.GrabRange)
                                {
                                    distance -= _playerEntity.Map.GetWorldBounds().Width;
                                }
                                float maxLength;
                                if (mob.Width > mob.Height)
                                {
                                    maxLength = mob.Width;
                                }
                                else
                                {
                                    maxLength = mob.Height;
                                }
                                if (distance > _playerEntity.GrabRange + maxLength / 2)
                                {
                                    container.Close(this,true);
                                }
                            }
                        }
                    }
                }
            }
        }
        // Only the primary popup is updated here; the secondary one is refreshed by Draw.
        _itemDetailPopup.Update(gameTime);
    }

    #region Getter/Setters

    public ItemDetailPopup ItemDetailPopup
    {
        get => _itemDetailPopup;
        set => _itemDetailPopup = value;
    }

    public bool TakingChatInput
    {
        get => _takingChatInput;
        set => _takingChatInput = value;
    }

    public string CurrentChatLine
    {
        get => _currentChatLine;
        set => _currentChatLine = value;
    }

    public string ChatLog
    {
        get => _chatLog;
        set => _chatLog = value;
    }

    #endregion

    /// <summary>
    /// Clears and unpins whichever popup, primary, secondary or both, shows the item with this ID,
    /// so a consumed or moved item does not leave a stale popup.
    /// </summary>
    public void CloseDetailsIfItemIdSelected(uint itemId)
    {
        if (_itemDetailPopup.Item != null && _itemDetailPopup.Item.ItemID == itemId)
        {
            _itemDetailPopup.Item = null;
            _itemDetailPopup.Clicked = false;
        }

        if (_secondaryItemDetailPopup.Item != null && _secondaryItemDetailPopup.Item.ItemID == itemId)
        {
            _secondaryItemDetailPopup.Item = null;
            _secondaryItemDetailPopup.Clicked = false;
        }
    }

    /// <summary>
    /// Keeps the caret solid for 500 ms after each keystroke by restarting the visible phase and
    /// cancelling the delay; the key itself is not used.
    /// </summary>
    public void TypedKey(Keys key)
    {
        _lineThingVisibleTime = 500;
        _lineDelayTime = 0;
    }

    public void Draw(SpriteBatch spriteBatch)
    {
        // Nothing is drawn, chat included, until SetPlayer has supplied a player.
        if (_playerEntity == null)
        {
            return;
        }

        InventoryItem grabbedItem = GameInput.GetGrabbedItem();

        // Forward order paints later elements over earlier ones, which matches the backward hit
        // tests. The selected flag is true only for GameInput's selected container.
        foreach (UIElement uiElement in _UIElements)
        {
            if (_playerEntity.IsMenuOpen || uiElement.ShowOutOfMenu)
            {
                if (!uiElement.Hidden)
                {
                    uiElement.Draw(spriteBatch, grabbedItem, uiElement == GameInput._selectedContainer);
                }
            }
        }



        if (_playerEntity.IsMenuOpen)
        {
            // A grabbed item that is not in the world is drawn following the mouse. It is half
            // transparent when dropping it there would fail.
            if (grabbedItem != null && !grabbedItem.IsInWorld)
            {
                Vector2 mousePosition = GameInput.GetGlobalMousePosition();
                Color c = Color.White;
                    UIElement uiAtPoint = getUIElementAtPoint(GameInput._currentMouseState.X, GameInput._currentMouseState.Y);
                    // Placement checks apply only when the cursor is over the world; over a UI
                    // element the item keeps full colour.
                    if (uiAtPoint == null)
                {
                    // Beyond grab range it dims with no further checks; within range, fit, line of
                    // sight from the laser origin, and block attachment for placeables are each
                    // checked in turn.
                    if (GeomUtils.distance(mousePosition.X, mousePosition.Y, _playerEntity.CurGlobalCenter.X, _playerEntity.CurGlobalCenter.Y) > _playerEntity.GrabRange)
                    {
                        c = Color.White * 0.5f;
                    }
                    else
                    {
                        // The item's screen position comes from the grabbed-item container offset
                        // plus the item's local position, converted to world coordinates, so it
                        // matches where the item would land.
                        Vector2 gridlessPosition = new Vector2(grabbedItem.LocalX + GameInput.GetGrabbedItemContainer().X, grabbedItem.LocalY + GameInput.GetGrabbedItemContainer().Y);
                        gridlessPosition = SpaceGame.GetCamera().ScreenToWorld(gridlessPosition);
                        if (!_playerEntity._map.CanEntityFitPrecise(grabbedItem, gridlessPosition))
                        {
                            c = Color.White * 0.5f;
                        }
                        else if (!_playerEntity._map.IsLineOfSight(_playerEntity._laserGlobalCenter, new Vector2(gridlessPosition.X + grabbedItem.Width / 2, gridlessPosition.Y + grabbedItem.Height / 2), null, false))
                        {
                            c = Color.White * 0.5f;
                        }
                        if (grabbedItem is Placeable)
                        {
                            Placeable placeable = grabbedItem as Placeable;
                            Container container = placeable.getContainer();
                            if (container != null)
                            {
                                Vector2 midpointPlaceableVector = new Vector2(container.X + placeable.LocalX + placeable.Width / 2, container.Y + placeable.LocalY + placeable.Height / 2);
                                midpointPlaceableVector = SpaceGame.GetCamera().ScreenToWorld(midpointPlaceableVector);
                                if (!placeable.CanStickToBlocks(_playerEntity.Map, midpointPlaceableVector, placeable.AttachedDirection))
                                {
                                    c = Color.White * 0.5f;
                                }
                            }
                            // A tree tap over a tappable plant spot in the current chunk is forced
                            // back to full colour, overriding any earlier dimming from fit, sight
                            // or attachment.
                            if (placeable is SignsOfLife.Entities.Items.Placeables.RiggedPlaceables.TreeTap && container != null)
                            {
                                Vector2 midpointPlaceableVector = new Vector2(container.X + placeable.LocalX + placeable.Width / 2, container.Y + placeable.LocalY + placeable.Height / 2);
                                midpointPlaceableVector = SpaceGame.GetCamera().ScreenToWorld(midpointPlaceableVector);
                                Chunk currentChunk = _playerEntity._map.GetChunkAtPoint(midpointPlaceableVector);
                                if (currentChunk != null)
                                {
                                    foreach (Flora.SpriterPlant spriterPlant in currentChunk.NearbySpriterPlants)
                                    {
                                        if (spriterPlant.IsLocationTappable(midpointPlaceableVector))
                                        {
                                            c = Color.White;
                                            break;
                                        }
                                    }
                                }
                            }
                        }

                    }
                }

                // Over the world the item is drawn at camera zoom so its preview matches its world
                // size; the old scale is restored after drawing.
                float oldScale2 = grabbedItem.Scale;
                if (uiAtPoint == null)
                {
                    grabbedItem.Scale = SpaceGame.GetCamera().Zoom;
                }
                // Immediate mode with the colour shader; this batch is begun and ended here,
                // separate from the element batches.
                spriteBatch.Begin(SpriteSortMode.Immediate, null, null, null, null, Graphics.ColorShader);
                if (GameInput.GetGrabbedItemContainer() != null && GameInput.GetGrabbedItemContainer().DisplayingSimple)
                {
                    grabbedItem.DrawInGridlessContainer(spriteBatch, GameInput.GetGrabbedItemContainer(), c);
                }
                else
                {
                    GameInput.GetGrabbedItem().DrawInGridlessContainer(spriteBatch, GameInput.GetGrabbedItemContainer(), c);
                }
                grabbedItem.Scale = oldScale2;
                spriteBatch.End();
            }
            // A pinned (Clicked) primary popup keeps its item while the hovered item goes to the
            // secondary popup for comparison. If nothing is pinned, the primary popup follows the
            // hover.
            UIElement itemContainerOne = null;
            UIElement itemContainerTwo = null;
            if (_itemDetailPopup.Clicked)
            {

                // An item with no container is looked up as equipped, first in the MEG window and
                // then in the equip window, so the popup is placed beside the right window.
                if (_itemDetailPopup.Item.getContainer() == null && SpaceGame._hud._gumpMEG.IsEquipped(_itemDetailPopup.Item))
                {
                    itemContainerOne = _gumpMEG;
                }
                else if (_itemDetailPopup.Item.getContainer() == null && SpaceGame._hud._equipWindow.IsEquipped(_itemDetailPopup.Item))
                {
                    itemContainerOne = _equipWindow;
                }
                else
                {
                    itemContainerOne = _itemDetailPopup.Item.getContainer();
                }

                // The secondary popup is emptied each frame and refilled only when the hover is on
                // a different item from the pinned one.
                InventoryItem oldItem = _secondaryItemDetailPopup.Item;
                _secondaryItemDetailPopup.Item = null;
                if (_hoveringOverItem != null && _hoveringOverItem != _itemDetailPopup.Item)
                {
                    itemContainerTwo = _hoveringOverItem.getContainer();
                    // On gamepad, the controller vibrates once when the hovered item changes,
                    // compared with last frame's item.
                    if (oldItem != _hoveringOverItem && GameInput.ControlState == ControlState.GAMEPAD)
                        SignsOfLife.Steam.SteamHandler.ControllerHapticVibration(1500);
                    _secondaryItemDetailPopup.Item = _hoveringOverItem;
                    // For an item with no container, gems and the listed material types map to the
                    // MEG window and anything else to the equip window. The equipped checks below
                    // then override this when the item is actually equipped.
                    if (_secondaryItemDetailPopup.Item.getContainer() == null)
                    {
                        if (_secondaryItemDetailPopup.Item is SignsOfLife.Entities.Items.Materials.Minerals.Gems.Gem
                            || _itemDetailPopup.Item is SignsOfLife.Entities.Items.Materials.Lens
                            || _itemDetailPopup.Item is SignsOfLife.Entities.Items.Materials.AccessCard)
                        {
                            itemContainerTwo = _gumpMEG;
                        }
                        else
                        {
                            itemContainerTwo = _equipWindow;
                        }
                    }
                    else
                    {
                        itemContainerTwo = _secondaryItemDetailPopup.Item.getContainer();
                    }
                    if (_hoveringOverItem.getContainer() == null)
                    {
                        if (_equipWindow.IsEquipped(_hoveringOverItem))
                        {
                            itemContainerTwo = _equipWindow;
                        }
                        else if (_gumpMEG.IsEquipped(_hoveringOverItem))
                        {
                            itemContainerTwo = _gumpMEG;
                        }
                    }
                    if(_hideItemDetailsForTicks <= 0)
                    {
                        _secondaryItemDetailPopup.Draw(spriteBatch, itemContainerTwo, _playerEntity);
                    }
                }
                // The pinned popup is drawn after the secondary one, so it sits on top.
                if(_hideItemDetailsForTicks <= 0)
                {
                    _itemDetailPopup.Draw(spriteBatch, itemContainerOne, _playerEntity);
                }


            }
            else
            {
                // The primary popup is cleared each frame, so with no hover it disappears.
                InventoryItem oldItem = _itemDetailPopup.Item;
                _itemDetailPopup.Item = null;
                if (_hoveringOverItem != null)
                {
                    itemContainerOne = _hoveringOverItem.getContainer();
                    if (oldItem != _hoveringOverItem && GameInput.ControlState == ControlState.GAMEPAD)
                        SignsOfLife.Steam.SteamHandler.ControllerHapticVibration(1500);
                    _itemDetailPopup.Item = _hoveringOverItem;
                    if (_hoveringOverItem.getContainer() == null)
                    {
                        if (_equipWindow.IsEquipped(_hoveringOverItem))
                        {
                            itemContainerOne = _equipWindow;
                        }
                        else if (_gumpMEG.IsEquipped(_hoveringOverItem))
                        {
                            itemContainerOne = _gumpMEG;
                        }
                    }
                    if (_hideItemDetailsForTicks <= 0)
                    {
                        _itemDetailPopup.Draw(spriteBatch, itemContainerOne, _playerEntity);
                    }
                }
            }
        }
        // Chat is drawn last, over everything else.
        DrawChat(spriteBatch);
    }

    private void DrawChat(SpriteBatch spriteBatch)
    {
        // Closed chat only shows recent lines at the bottom. Open chat stacks, from the bottom up:
        // the input line with caret, the chat log, then the chat lines.
        if(_hideChat) return;
        if (!TakingChatInput)
        {
            spriteBatch.Begin();
            DrawChatLines(spriteBatch, SpaceGame.SCREEN_HEIGHT - bottomBuffer);
            spriteBatch.End();
            return;
        }
        spriteBatch.Begin();
        if (GameInput.DebugOpen)
        {
            // Help panel of debug commands, drawn only while both chat input and the debug flag
            // are on. It is wrapped to 300 pixels and boxed with a 10-pixel margin.
            string text = "Debug Commands:\n" 
            + "\nCheat/Creative Menu:"
            + "\n/creative"
            + "\n"
            + "\nTIME:"
            + "\n/time [day/night]"
            + "\n" 
            + "\nSPAWN MOB:"
            + "\n/spawn [mob name]"
            + "\nMob Names:"
            + "\nchicken, hog, buffmechington, geoguy, popper, puncher, spitter, kangit, deer, sheep, ant, springtail, crawler, dog, duglette, larvalegg, pupa, steelspiderbot, sulphurpolyp, antegg, volatileantegg, antlarva, antqueen, soldierant, volatileant"
            + "\n" 
            + "\nTeleport:"
            + "\n/tp [x] [y]"
            + "\n-Teleports you to a specific block"
            + "\n/tp [left/right/up/down] [number of blocks]"
            + "\n-Teleports you in a relative direction from your current position."
            + "\n" 
            + "\nMisc:"
            + "\n/clearinventory"
            + "\n/heal"
            + "\n/energy"
            + "\n/ghost"
            + "\n/full"
            + "\n/hungry"
            + "\n/giveallrecipes"
            + "\n/toggledropitems"
            + "\n/togglemobdestruction"
            + "\n/loadschematic <path> OR /ls <path>"
            + "\n/loadimageschematic <path> OR /lis <path>"
            ;
            text = StringUtils.WrapText3(ContentHandler.SpriteFontSmall, text, (float)(300));
            Vector2 position = new Vector2(SpaceGame.SCREEN_WIDTH / 2 + 32, 32);
            Vector2 testSize = Graphics.Font.MeasureString(text);
            Rectangle rectangleButton = new Rectangle((int)(position.X - 10),
                (int)(position.Y - 10),
                (int)(testSize.X + 20),
                (int)(testSize.Y + 20));
            spriteBatch.Draw(_tileSheet,
                new Vector2(rectangleButton.X, rectangleButton.Y),
                _whiteBoxBounds,
                Color.Black * 0.5f,
                0.0f,
                Vector2.Zero,
                new Vector2(rectangleButton.Width, rectangleButton.Height),
                SpriteEffects.None,
                0f);

            Graphics.DrawString(spriteBatch, text, position, DrawStringParams.Create(false,Color.Cyan, ContentHandler.SpriteFontSmall, ""));
        }
        // The caret is appended before wrapping, so it stays at the end of the last wrapped line.
        string currentChatText = _currentChatLine;
        if(_lineThingVisibleTime > 0)
            currentChatText += "|";

        currentChatText = StringUtils.WrapText(_spriteFont2, currentChatText, (float)(SpaceGame.SCREEN_WIDTH - leftBuffer - rightBuffer));
        Vector2 size = _spriteFont2.MeasureString(currentChatText);
        
        // Top of the input block: with a 720 screen, 10 bottom buffer and 24-high text this is
        // 686. The box and text start at 690 and the box reaches the bottom of the screen.
        int height = (int)(SpaceGame.SCREEN_HEIGHT - bottomBuffer - size.Y);
        spriteBatch.Draw(_tileSheet,
            new Vector2(0, height + 4),
            _whiteBoxBounds,
            Color.Black * 0.5f,
            0.0f,
            Vector2.Zero,
            new Vector2(SpaceGame.SCREEN_WIDTH, (SpaceGame.SCREEN_HEIGHT - height)),
            SpriteEffects.None,
            0f);
        spriteBatch.DrawString(_spriteFont2, currentChatText, new Vector2(leftBuffer, height + 4), Color.White);
       
        string chatLogText = StringUtils.WrapText3(ContentHandler.SpriteFont, ChatLog, (float)(SpaceGame.SCREEN_WIDTH - leftBuffer - rightBuffer));
        Vector2 size2 = _spriteFont2.MeasureString(chatLogText);
        // The log sits directly above the input text: with a 48-high log this gives 720 - 10 - 24
        // - 48 = 638, drawn at 642. The chat lines then stack upward from there.
        int height2 = (int)(SpaceGame.SCREEN_HEIGHT - bottomBuffer - size.Y - size2.Y);
        FontStashSharp.SpriteBatchExtensions.DrawString(spriteBatch, ContentHandler.SpriteFont, chatLogText, new Vector2(leftBuffer, height2 + 4), Color.White, 0);
        DrawChatLines(spriteBatch, height2 + 4);
        spriteBatch.End();
    }

    // Lines from AddChatLine stack upwards from bottomY; with chat closed only those still visible show, fading.
    private void DrawChatLines(SpriteBatch spriteBatch, float bottomY)
    {
        for (int i = ChatLines.Count - 1; i >= 0; i--)
        {
            PlayerChatLine line = ChatLines[i];
            if (!TakingChatInput && !line.IsVisible())
                continue;
            bottomY -= ContentHandler.SpriteFont.MeasureString(line.Message).Y;
            FontStashSharp.SpriteBatchExtensions.DrawString(spriteBatch, ContentHandler.SpriteFont, line.Message, new Vector2(leftBuffer, bottomY), Color.White * line.Alpha, 0);
        }
    }

    public InventoryItem GrabbedItem
    {
        get
        {
            return _grabbedItem;
        }
        set
        {
            _grabbedItem = value;
        }
    }

    /// <summary>
    /// Call once before Update or Draw. It registers the player's inventory as an element and
    /// repopulates the equip and cybernetics windows from what the player already has.
    /// </summary>
    public void SetPlayer(PlayerEntity playerEntity)
    {
        _playerEntity = playerEntity;
        _UIElements.Add(_playerEntity._inventory);
        // The worn items go into the equip window, as wearing them put them there: armour and the
        // shield centred in their slots, accessories where their slot placed them.
        foreach (InventoryItem item in _equipWindow.GetAllEquipment())
        {
            if (!(item is Accessory))
            {
                // Non-accessories are centred in their slot: with a slot at x 40, width 48, and an
                // item 32 wide, LocalX = 40 + 24 - 16 = 48. Items that are not armour use the
                // shield slot.
                Rectangle slot = item is ArmorItem armor ? _equipWindow.GetEquipSlotBounds(armor.EquipSlot) : _equipWindow._equipShieldBounds;
                item.LocalX = slot.X + slot.Width / 2 - item.Width / 2;
                item.LocalY = slot.Y + slot.Height / 2 - item.Height / 2;
            }
            _equipWindow.AddItem(item);
        }
        // Installed implants go into the cybernetics window centred in their slots, as surgery put
        // them there; SetImplant locks the armour slots they cover and shows their toggles again.
        foreach (CyberneticImplant implant in _cyberneticsWindow.GetAllCybernetics(playerEntity))
        {
            Rectangle slot = CyberneticsWindow.GetSlotBounds(implant.EquipSlot);
            implant.LocalX = slot.X + slot.Width / 2 - implant.Width / 2;
            implant.LocalY = slot.Y + slot.Height / 2 - implant.Height / 2;
            _cyberneticsWindow.AddItem(implant);
            CyberneticsWindow.SetImplant(playerEntity, implant, implant.EquipSlot);
        }
    }
    /// <summary>
    /// Containers that can switch to simple display get their mode first. A manual choice made
    /// since the last settings change wins; otherwise setting GridlessDefault 1 means not simple
    /// and any other value means simple.
    /// </summary>
    public void AddTempUIElement(UIElement uiElement)
    {
        if ((uiElement is Container) && ((Container)uiElement).CanBeSimple)
        {
            if (((Container)uiElement).ManuallySetSinceLastSettingsChange)
            {
                if (((Container)uiElement).ManuallySetSimple)
                {
                    ((Container)uiElement).IsSimple = true;
                }
                else
                {
                    ((Container)uiElement).IsSimple = false;
                }
            }
            else
            {
                if (SignsOfLife.IO.Settings.GridlessDefault == 1)
                {
                    ((Container)uiElement).IsSimple = false;
                }
                else
                {
                    ((Container)uiElement).IsSimple = true;
                }
            }
        }
        // Opening something unpins both detail popups.
        _itemDetailPopup.Clicked = false;
        _secondaryItemDetailPopup.Clicked = false;
        // Re-adding removes the element first, so it ends up at the end of both lists: drawn on
        // top and hit-tested first.
        if(_tempUIElements.Contains(uiElement))
        {
            RemoveTempUIElement(uiElement);
        }
        _tempUIElements.Add(uiElement);
        AddUIElement(uiElement);
    }
    public void RemoveTempUIElement(UIElement uiElement)
    {
        _tempUIElements.Remove(uiElement);
        RemoveUIElement(uiElement);
    }
    /// <summary>
    /// Takes every temporary element off the draw list and empties the temporary list. Permanent
    /// windows stay.
    /// </summary>
    public void RemoveAllTempUIElements()
    {
        foreach (UIElement tempElement in _tempUIElements)
        {
            _UIElements.Remove(tempElement);
        }
        _tempUIElements.Clear();
    }

    public bool IsTempUIElement(UIElement uiElement)
    {
        if(_tempUIElements.Contains(uiElement))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Ignores duplicates, so an element is drawn and updated at most once per frame.
    /// </summary>
    public void AddUIElement(UIElement uiElement)
    {
        if (!_UIElements.Contains(uiElement))
        {
            _UIElements.Add(uiElement);
        }
    }
    public void RemoveUIElement(UIElement uiElement)
    {
        _UIElements.Remove(uiElement);
    }

    /// <summary>
    /// Elements marked Permanent are left visible.
    /// </summary>
    public void hideUIElement(UIElement uiElement)
    {
        if (!uiElement.Permanent)
        {
            uiElement.Hidden = true;
        }
    }

    /// <summary>
    /// Moving to the end makes the element drawn last and hit-tested first.
    /// </summary>
    public void MoveUIElementToTop(UIElement uiElement)
    {
        _UIElements.Remove(uiElement);
        _UIElements.Add(uiElement);
    }

    /// <summary>
    /// Same scan as getUIElementAtPoint but considers only draggable elements, so a non-draggable
    /// element lying on top does not block dragging one below it.
    /// </summary>
    public UIElement getDraggableUIElementAtPoint(int x, int y)
    {
        // for the order of the UIElements, need to check front to end (from highest z-value to lowest)
        for (int i = _UIElements.Count, iMax = 0; i - iMax > 0; iMax++)
        {
            // i stays at Count while iMax counts up, so the index runs from Count-1 down to 0.
            UIElement uiElement = _UIElements[i - iMax - 1];
            if (uiElement.Draggable)
            {
                // A cheap scaled bounding-box test with strict edges comes first, so points
                // exactly on an edge miss; IsAtPoint then gives the element's own shape test.
                if (!uiElement.Hidden && x > uiElement.X && x < uiElement.X + uiElement.Width * UIElement.UIELEMENT_SCALE_VECTOR.X && y > uiElement.Y && y < uiElement.Y + uiElement.Height * UIElement.UIELEMENT_SCALE_VECTOR.Y) 
                {
                    if (uiElement.IsAtPoint(x, y))
                    {
                        return uiElement;
                    }

                }
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the topmost visible element under the point, or null. Draw uses it to tell whether
    /// the cursor is over UI or over the world.
    /// </summary>
    public UIElement getUIElementAtPoint(int x, int y)
    {
        // for the order of the UIElements, need to check front to end (from highest z-value to lowest)
        for (int i = _UIElements.Count, iMax = 0; i - iMax > 0; iMax++)
        {
            UIElement uiElement = _UIElements[i - iMax - 1];
            if (!uiElement.Hidden)
            {
                if (x > uiElement.X && x < uiElement.X + uiElement.Width * UIElement.UIELEMENT_SCALE_VECTOR.X && y > uiElement.Y && y < uiElement.Y + uiElement.Height * UIElement.UIELEMENT_SCALE_VECTOR.Y)
                {
                    if (uiElement.IsAtPoint(x, y))
                    {
                        return uiElement;
                    }

                }
            }
        }
        return null;
    }

    /// <summary>
    /// Temporary elements are unregistered; all others are only hidden, and Permanent ones not even
    /// that.
    /// </summary>
    public void RemoveElement(UIElement uiElement)
    {
        if (IsTempUIElement(uiElement))
        {
            RemoveTempUIElement(uiElement);
        }
        else
        {
            hideUIElement(uiElement);
        }
    }

    public NewEquipWindow getEquipWindow()
    {
        return _equipWindow;
    }
    
    public CyberneticsWindow getCyberneticsWindow()
    {
        return _cyberneticsWindow;
    }

    public GumpMEG GetMegWindow()
    {
        return _gumpMEG;
    }
    
    /// <summary>
    /// Draw reads this item to choose what the detail popups show.
    /// </summary>
    public void HoveringOverItem(InventoryItem item)
    {
        _hoveringOverItem = item;
    }    
    /// <summary>
    /// Only the crafting window is told about a font change.
    /// </summary>
    public void HandlePossibleFontChange()
    {
        _craftingWindow.HandlePossibleFontChange();
    }
}
