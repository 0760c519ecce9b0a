/*
 * The order of _contents is the drawing order of the free view, with the last item drawn on top,
 * while _gridContents is the cell order of the simple view. Adding runs through AddToContentsSafe,
 * which lists the item, links it to this window and marks it dirty, then
 * HandleItemAddedToSubContainer and ItemAdded; removal runs through RemoveFromContentsSafe, an
 * optional network message and ItemRemoved, with the list changes under LockObject. Windows nest
 * through their physical item: a bag's window belongs to an item sitting in another container, and
 * GetRootContainer, MarkDirty, the recursive searches and the ammo and recipe bookkeeping all
 * follow that chain upward or downward. Per-type totals are recounted by UnDirty while the dirty
 * flag is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Audio;
using SignsOfLife.Entities;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.HeldItems;
using SignsOfLife.Entities.Items.Materials;
using SignsOfLife.Network;
using SignsOfLife.Prefabs.StaticPrefabs;
using SignsOfLife.UI.Gumps;
using SignsOfLife.Utils;
using SignsOfLife.XML;

namespace SignsOfLife.UI.Containers
{
    /// <summary>
    /// A window that holds items. Items sit freely inside the item bounds (the gridless view) or,
    /// in the simple view, in a grid of cells in list order. Contents change through AddItem and
    /// RemoveItem, which keep the item's container link, the dirty flag and the network in step.
    /// </summary>
    abstract class Container : UIElement
    {
        /// <summary>
        /// Layout texture names from the container data are appended to this folder.
        /// </summary>
        protected static string _containerRootTexturePath = "Sprites/ContainerGumps/";
        /// <summary>
        /// Sheet for the free-view buttons; the map beside it names each button image's rectangle.
        /// </summary>
        protected static string _spriteSheetPath = "SpriteSheets/hudSpriteSheet";
        protected static string _spriteSheetMapPath = "SpriteSheets/hudSpriteSheetMap";

        /// <summary>
        /// Name of the layout in the container data; LoadConfig also makes it the window name.
        /// </summary>
        protected string _configName;
        /// <summary>
        /// Stays null for the default and artwork constructors, and SetSimple(false) then keeps
        /// whatever artwork and item area the window has.
        /// </summary>
        private ContainerConfigData _config;
        /// <summary>
        /// Replaced as a whole by the Contents setter; everything else goes through the Safe
        /// methods.
        /// </summary>
        protected List<InventoryItem> _contents = new List<InventoryItem>();
        //Order of the items in the simple (grid) view.
        protected List<InventoryItem> _gridContents = new List<InventoryItem>();
        /// <summary>
        /// Filled by UnDirty with the amount of each item type held here and in every bag inside.
        /// </summary>
        protected Dictionary<InventoryItemType, int> _itemTypeTotalQuantity = new Dictionary<InventoryItemType, int>();
        //Where each item sat in the gridless view before the simple view was shown.
        private Dictionary<InventoryItem, Vector2> _gridlessPositions = new Dictionary<InventoryItem, Vector2>();

        /// <summary>
        /// Local pixel area where items may sit in the free view; zero width or height means no
        /// area, so KeepWithinItemBounds leaves items alone and CanDropAt refuses every drop.
        /// </summary>
        protected Rectangle _itemBounds;
        /// <summary>
        /// Area of the simple view's item panels, in local pixels.
        /// </summary>
        protected Rectangle _simpleItemBounds;
        /// <summary>
        /// Bag icon on the simple sheet, drawn in the heading when the window has no physical item.
        /// </summary>
        protected Rectangle _iconDisplayBounds;
        /// <summary>
        /// Cells per panel row in the simple view.
        /// </summary>
        protected int _numCellsWide;
        protected ItemPanelBoxHolder _itemPanelBoxHolder;

        protected Vector2 _closeButtonCenter;
        protected float _closeButtonRadius;
        /// <summary>
        /// How far below the close button the grid, organize and loot-all buttons sit.
        /// </summary>
        protected float _smallButtonOffsetY = 32f;

        protected GraphicalButton _gridButton, _separateButton, _lootAllButton;
        protected GraphicalButton _simpleMinimizeButton, _simpleOrganizeButton, _simpleGridButton;

        /// <summary>
        /// What this window belongs to in the world: a bag item, a placed object or a creature;
        /// only the item is followed to find a parent container.
        /// </summary>
        private InventoryItem _physicalItem;
        private StaticPrefab _physicalStaticPrefab;
        private LivingEntity _physicalMob;

        private List<string> _rectLabels = new List<string>();
        private List<Rectangle> _rectLabelBounds = new List<Rectangle>();
        private List<SimpleText> _simpleTexts = new List<SimpleText>();

        /// <summary>
        /// Guards _contents, _gridContents and _gridlessPositions.
        /// </summary>
        public readonly object LockObject = new object();
        /// <summary>
        /// Set by MarkDirty on this window and its root; cleared by UnDirty when the totals are
        /// recounted.
        /// </summary>
        public bool dirty = true;
        /// <summary>
        /// A category name; when set, items of other categories are drawn faded and sorted after
        /// the matching ones.
        /// </summary>
        public string _filterString;
        public float CurItemWeight;
        /// <summary>
        /// Read from the layout; nothing in this class sets CurItemWeight.
        /// </summary>
        public float MaxItemWeight;
        /// <summary>
        /// Sorting tag of this window; AddAutoStack sends tagged items into a bag whose tag
        /// matches.
        /// </summary>
        public string AutoOrganizeString;
        public bool HasOrganizeButton = true;
        public bool HasLootAllButton = true;
        /// <summary>
        /// False hides the grid buttons, so the view cannot be switched from the window.
        /// </summary>
        public bool CanBeSimple = true;
        public bool DisplayingSimple;
        /// <summary>
        /// Record the player's own switch of view through the grid button.
        /// </summary>
        public bool ManuallySetSimple;
        public bool ManuallySetSinceLastSettingsChange;

        //*************************************
        //  Constructors
        //*************************************
        public Container() : base(0, 0)
        {
            // No layout is loaded, so _config stays null and the artwork, size and item area are
            // left at their defaults.
            _name = "Container";
            _containerSoundType = ContainerSoundType.SOFT;
            InitializeContainer();
        }

        public Container(int posX, int posY, string configName) : base(posX, posY)
        {
            _containerSoundType = ContainerSoundType.SOFT;
            // The layout must be loaded before InitializeContainer, because the buttons are placed
            // from the close button centre and the window width it sets.
            LoadConfig(configName);
            InitializeContainer();
        }

        /// <summary>
        /// The last value places the grid, organize and loot-all buttons below the close button.
        /// </summary>
        public Container(int posX, int posY, string configName, int smallButtonOffsetY) : base(posX, posY)
        {
            _containerSoundType = ContainerSoundType.SOFT;
            _smallButtonOffsetY = smallButtonOffsetY;
            LoadConfig(configName);
            InitializeContainer();
        }

        /// <summary>
        /// A window drawn from its own artwork; it makes its own buttons, has no free item area and
        /// keeps no simple view.
        /// </summary>
        public Container(int posX, int posY, Texture2D texture, Rectangle spriteBounds) : base(posX, posY, texture, spriteBounds)
        {
            _containerSoundType = ContainerSoundType.HARD;
            // A close button of radius 16 in the top-right corner of the artwork.
            // InitializeContainer is not called, so the button fields and the panel holder stay
            // null unless a subclass sets them; the null checks elsewhere allow for that.
            _closeButtonCenter = new Vector2(spriteBounds.Width - 16, 16);
            _closeButtonRadius = 16;
            CanBeSimple = false;
        }

        /// <summary>
        /// Only a missing layout name is caught; that case logs a warning and falls back to the
        /// plain layout, while any other exception from the lookup reaches the caller.
        /// </summary>
        private void LoadConfig(string configName)
        {
            _configName = configName;
            _name = configName;
            ContainerConfigData config;
            try
            {
                config = Config.GetContainerConfigData(configName);
            }
            catch (KeyNotFoundException)
            {
                Logger.Warn("No container layout named \"{0}\" in the container data; using the plain layout", configName);
                // The fallback's item area is the same rectangle as the simple view's panel area
                // set in InitializeSimpleInventory.
                config = new ContainerConfigData("simple_inventory_secondary_clean", new Rectangle(12, 54, 265, 212), new Vector2(270, 20), 16, null, 100);
            }
            _config = config;
            _texture = ContentHandler.GetTexture(_containerRootTexturePath + config.TextureName);
            // The window takes the full size of the layout texture.
            _spriteBounds = _texture.Bounds;
            _width = _spriteBounds.Width;
            _height = _spriteBounds.Height;
            _itemBounds = config.ItemBounds;
            _closeButtonCenter = config.CloseButtonCenter;
            _closeButtonRadius = config.CloseButtonRadius;
            AutoOrganizeString = config.AutoOrganizeString;
            MaxItemWeight = config.MaxItemWeight;
        }

        private void InitializeContainer()
        {
            // Heading pieces come from the simple sheet named in the base class.
            _headingTexture = ContentHandler.GetTexture(_simpleSpriteSheetPath);
            _titleBoxMidBounds = ContentHandler.GetCompiledRectangle(_simpleSpriteSheetMapPath, "titleBoxMid");
            // The middle piece is cut down to a single column, one pixel in from its left edge.
            _titleBoxMidBounds.X++;
            _titleBoxMidBounds.Width = 1;
            _titleBoxEndBounds = ContentHandler.GetCompiledRectangle(_simpleSpriteSheetMapPath, "titleBoxEnd");
            _iconDisplayBounds = ContentHandler.GetCompiledRectangle(_simpleSpriteSheetMapPath, "icon_bag");
            // Buttons come before tooltips, because the tooltip regions are read from the button
            // positions.
            InitializeButtons();
            InitializeSimpleInventory();
            InitializeTooltips();
        }

        //*************************************
        //  Properties
        //*************************************
        public List<InventoryItem> Contents
        {
            get { return _contents; }
            // Replaces the list itself; grid order, item links, saved positions and the dirty flag
            // are not touched.
            set { _contents = value; }
        }

        public Rectangle ItemBounds
        {
            get { return _itemBounds; }
            set { _itemBounds = value; }
        }

        /// <summary>
        /// Setting it places the close, grid, organize and loot-all buttons around it again.
        /// </summary>
        public Vector2 CloseButtonCenter
        {
            get { return _closeButtonCenter; }
            // Every button is rebuilt as a new object with new handlers around the new centre,
            // then the tooltips follow the new positions.
            set
            {
                _closeButtonCenter = value;
                InitializeButtons();
                InitializeTooltips();
            }
        }

        public float CloseButtonRadius
        {
            get { return _closeButtonRadius; }
            set { _closeButtonRadius = value; }
        }

        public bool IsSimple
        {
            get { return DisplayingSimple; }
            set
            {
                // Setting the current value does nothing; calling SetSimple directly with it still
                // reloads the artwork.
                if (value != DisplayingSimple)
                {
                    SetSimple(value);
                }
            }
        }

        //*************************************
        //  Set up
        //*************************************
        public virtual void InitializeButtons()
        {
            // Sits 24 pixels up and left of the close button centre; with a centre of (270, 20)
            // that is (246, -4).
            _minimizeButton = new GraphicalButton(new Vector2(CloseButtonCenter.X - 24f, CloseButtonCenter.Y - 24f), _spriteSheetPath, _spriteSheetMapPath, null,
                "bag_min_press", "bag_min_hover", null, "bag_min_press", "bag_min_hover");
            _minimizeButton.Pressed += MinimizeButtonPressed;

            // Placed from the width of whatever artwork is loaded when this runs.
            _simpleMinimizeButton = new GraphicalButton(new Vector2(_width - 36f, 3f), _simpleSpriteSheetPath, _simpleSpriteSheetMapPath, "button_min_simple", "button_min_simple_press", "button_min_simple_hover",
                "button_min_simple", "button_min_simple_press", "button_min_simple_hover");
            _simpleMinimizeButton.Pressed += MinimizeButtonPressed;

            // Grid button 84 pixels left of the close centre, organize 52 left, loot-all 20 right,
            // all 15 up plus the offset; a centre of (270, 20) with offset 32 gives (186, 37),
            // (218, 37) and (290, 37).
            _gridButton = new GraphicalButton(new Vector2((int)(CloseButtonCenter.X - 20f - 32f - 32f), (int)(CloseButtonCenter.Y - 15f + _smallButtonOffsetY)), _spriteSheetPath, _spriteSheetMapPath, "gridInventoryToggle_button",
                "gridInventoryToggle_button_press", "gridInventoryToggle_button_hover", "gridInventoryToggle_button", "gridInventoryToggle_button_press", "gridInventoryToggle_button_hover");
            _gridButton.Pressed += GridButtonPressed;

            _separateButton = new GraphicalButton(new Vector2((int)(CloseButtonCenter.X - 20f - 32f), (int)(CloseButtonCenter.Y - 15f + _smallButtonOffsetY)), _spriteSheetPath, _spriteSheetMapPath, "organize_button",
                "organize_min_press", "organize_min_hover", "organize_button", "organize_min_press", "organize_min_hover");
            // The free-view separate button and the simple-view sort button both run Organize.
            _separateButton.Pressed += SeparateButtonPressed;

            _lootAllButton = new GraphicalButton(new Vector2((int)(CloseButtonCenter.X + 20f), (int)(CloseButtonCenter.Y - 15f + _smallButtonOffsetY)), _spriteSheetPath, _spriteSheetMapPath, "lootAll_button",
                "lootAll_min_press", "lootAll_min_hover", "lootAll_button", "lootAll_min_press", "lootAll_min_hover");
            _lootAllButton.Pressed += LootAllButtonPressed;

            // Simple-view buttons sit at fixed spots in the top strip of the shared artwork.
            _simpleGridButton = new GraphicalButton(new Vector2(12f, 0f), _simpleSpriteSheetPath, _simpleSpriteSheetMapPath, "button_grid",
                "button_grid_press", "button_grid_hover", "button_grid", "button_grid_press", "button_grid_hover");
            _simpleGridButton.Pressed += GridButtonPressed;

            _simpleOrganizeButton = new GraphicalButton(new Vector2(50f, 0f), _simpleSpriteSheetPath, _simpleSpriteSheetMapPath, "button_sort",
                "button_sort_press", "button_sort_hover", "button_sort", "button_sort_press", "button_sort_hover");
            _simpleOrganizeButton.Pressed += OrganizeButtonPressed;
        }

        protected virtual void InitializeSimpleInventory()
        {
            // The simple view has 5 cells per row and starts with 20 rows; LayOutSimpleCells asks
            // the holder for as many cells as there are items on each update.
            _numCellsWide = 5;
            _simpleItemBounds = new Rectangle(12, 54, 265, 212);
            _itemPanelBoxHolder = new ItemPanelBoxHolder(new Vector2(_simpleItemBounds.X, _simpleItemBounds.Y), _simpleItemBounds.Width, _simpleItemBounds.Height, "Items", this);
            for (int i = 0; i < 20; i++)
                _itemPanelBoxHolder.AddPanel(_numCellsWide);
        }

        public override void InitializeTooltips()
        {
            // The regions depend on the current view, which is why SetSimple rebuilds them after
            // every switch.
            base.InitializeTooltips();
            if (DisplayingSimple)
            {
                if (_simpleMinimizeButton != null)
                    _tooltipRegions.Add(new TooltipRegion(new Rectangle((int)_simpleMinimizeButton.X, (int)_simpleMinimizeButton.Y, _simpleMinimizeButton.Width, _simpleMinimizeButton.Height), TooltipRegionType.CONTAINER_CLOSE));
                if (_simpleGridButton != null)
                    _tooltipRegions.Add(new TooltipRegion(new Rectangle((int)_simpleGridButton.X, (int)_simpleGridButton.Y, _simpleGridButton.Width, _simpleGridButton.Height), TooltipRegionType.GRID_BUTTON));
                if (_simpleOrganizeButton != null)
                    _tooltipRegions.Add(new TooltipRegion(new Rectangle((int)_simpleOrganizeButton.X, (int)_simpleOrganizeButton.Y, _simpleOrganizeButton.Width, _simpleOrganizeButton.Height), TooltipRegionType.CONTAINER_ORGANIZE));
            }
            else if (_closeButtonRadius > 0)
            {
                // Reached only in the free view with a close button of positive radius; the region
                // is the square around the close circle, so a centre of (270, 20) and radius 16
                // give (254, 4, 32, 32).
                _tooltipRegions.Add(new TooltipRegion(new Rectangle((int)(CloseButtonCenter.X - CloseButtonRadius), (int)(CloseButtonCenter.Y - CloseButtonRadius), (int)(CloseButtonRadius * 2f), (int)(CloseButtonRadius * 2f)), TooltipRegionType.CONTAINER_CLOSE));
                if (HasOrganizeButton && _separateButton != null)
                    _tooltipRegions.Add(new TooltipRegion(new Rectangle((int)_separateButton.X, (int)_separateButton.Y, _separateButton.Width, _separateButton.Height), TooltipRegionType.CONTAINER_ORGANIZE));
                if (HasLootAllButton && _lootAllButton != null)
                    _tooltipRegions.Add(new TooltipRegion(new Rectangle((int)_lootAllButton.X, (int)_lootAllButton.Y, _lootAllButton.Width, _lootAllButton.Height), TooltipRegionType.CONTAINER_LOOT_ALL));
            }
        }

        /// <summary>
        /// The simple view swaps in the shared clean artwork and lays the items out in cells; the
        /// gridless view restores the configured artwork, item area and the items' old places.
        /// </summary>
        public virtual void SetSimple(bool simple)
        {
            // Spots are saved only when switching from the free view, because LayOutSimpleCells
            // moves items into cells and a second save would replace the free spots with cell
            // positions.
            if (simple && !DisplayingSimple)
            {
                _gridlessPositions.Clear();
                foreach (InventoryItem item in _contents)
                    _gridlessPositions[item] = new Vector2(item.LocalX, item.LocalY);
            }
            DisplayingSimple = simple;
            if (simple)
            {
                // The item area keeps its value here; the simple view uses the panel area instead.
                _texture = ContentHandler.GetTexture(_containerRootTexturePath + "simple_inventory_secondary_clean");
                _spriteBounds = _texture.Bounds;
                _width = _spriteBounds.Width;
                _height = _spriteBounds.Height;
            }
            else
            {
                // Without a layout the current artwork and item area stay as they are.
                if (_config != null)
                {
                    _texture = ContentHandler.GetTexture(_containerRootTexturePath + _config.TextureName);
                    _spriteBounds = _texture.Bounds;
                    _width = _spriteBounds.Width;
                    _height = _spriteBounds.Height;
                    _itemBounds = _config.ItemBounds;
                }
            }
            // Positions are restored after the layout's item area is back, so new random spots
            // land inside it.
            if (!simple)
                RestoreGridlessPositions();
            InitializeTooltips();
        }

        /// <summary>
        /// Items that arrived while the simple view was shown have no saved spot and get a random
        /// one; the map is then emptied so it holds no removed items.
        /// </summary>
        private void RestoreGridlessPositions()
        {
            foreach (InventoryItem item in _contents)
            {
                Vector2 pos;
                if (_gridlessPositions.TryGetValue(item, out pos))
                {
                    item.LocalX = pos.X;
                    item.LocalY = pos.Y;
                }
                else
                {
                    IntPoint p = FindRandomPlaceablePosition(item);
                    item.LocalX = p.X;
                    item.LocalY = p.Y;
                }
            }
            _gridlessPositions.Clear();
        }

        //*************************************
        //  Physical owner
        //*************************************
        public InventoryItem GetPhysicalItem()
        {
            return _physicalItem;
        }

        public void SetPhysicalItem(InventoryItem item)
        {
            _physicalItem = item;
        }

        public StaticPrefab GetPhysicalStaticPrefab()
        {
            return _physicalStaticPrefab;
        }

        public void SetPhysicalStaticPrefab(StaticPrefab staticPrefab)
        {
            _physicalStaticPrefab = staticPrefab;
        }

        public LivingEntity GetPhysicalMob()
        {
            return _physicalMob;
        }

        public void SetPhysicalMob(LivingEntity mob)
        {
            _physicalMob = mob;
        }

        /// <summary>
        /// The outermost window: a bag in a chest in the backpack answers the backpack.
        /// </summary>
        public Container GetRootContainer()
        {
            Container container = this;
            int depth = 0;
            // Stops at an item with no container or one held by this very window; the depth
            // counter ends the walk after 64 steps, so a loop of bags returns a window on the loop
            // instead of hanging.
            while (container._physicalItem != null && container._physicalItem.getContainer() != null && container._physicalItem.getContainer() != container && depth++ < 64)
            {
                container = container._physicalItem.getContainer();
            }
            return container;
        }

        /// <summary>
        /// Shows the window centred on a screen point.
        /// </summary>
        public void Open(Vector2 openLocation)
        {
            // Width and Height come from the base element, so the window is centred on the point.
            X = openLocation.X - Width / 2;
            Y = openLocation.Y - Height / 2;
            // A closed window can be opened again: the dead and hidden flags are cleared and the
            // HUD takes it back as a temporary element.
            IsDead = false;
            Hidden = false;
            SpaceGame._hud.AddTempUIElement(this);
            // Rigid and soft windows sound different, chosen by the type set in the constructor.
            AudioHandler.PlaySoundFX(_containerSoundType == ContainerSoundType.HARD ? "rigid_container_open" : "soft_container_open");
        }

        //*************************************
        //  Adding and removing
        //*************************************
        public void AddToContentsSafe(InventoryItem item, int itemIndex = -1)
        {
            lock (LockObject)
            {
                // An item already listed is not added twice; an index outside 0 to Count appends,
                // and an index equal to Count also appends.
                if (!_contents.Contains(item))
                {
                    if (itemIndex >= 0 && itemIndex <= _contents.Count)
                        _contents.Insert(itemIndex, item);
                    else
                        _contents.Add(item);
                }
                if (!_gridContents.Contains(item))
                    _gridContents.Add(item);
            }
            // The link and the dirty mark are set even when the item was already listed, outside
            // the lock.
            item.SetContainer(this);
            MarkDirty();
        }

        public void RemoveFromContentsSafe(InventoryItem item, int itemIndex = -1)
        {
            lock (LockObject)
            {
                // The index is used only while it still points at this item; otherwise the item is
                // found by search.
                if (itemIndex >= 0 && itemIndex < _contents.Count && _contents[itemIndex] == item)
                    _contents.RemoveAt(itemIndex);
                else
                    _contents.Remove(item);
                _gridContents.Remove(item);
                // The saved free-view spot is dropped as well, so a later restore does not reach
                // for a removed item.
                _gridlessPositions.Remove(item);
            }
            // The link is cleared only if it still points here, so an item already added elsewhere
            // keeps its new container.
            if (item.getContainer() == this)
                item.SetContainer(null);
            MarkDirty();
        }

        public void ClearContentsSafe()
        {
            lock (LockObject)
            {
                // Links are cleared under the same rule as in RemoveFromContentsSafe before the
                // lists are emptied.
                foreach (InventoryItem item in _contents)
                {
                    if (item.getContainer() == this)
                        item.SetContainer(null);
                }
                _contents.Clear();
                _gridContents.Clear();
                _gridlessPositions.Clear();
            }
            MarkDirty();
        }

        /// <summary>
        /// Puts the item in at its current local position, kept inside the item area. It stays in any
        /// container it was in: callers that move it take it out there first.
        /// </summary>
        public virtual void AddItem(InventoryItem item, int itemIndex = -1)
        {
            if (item == null)
                return;
            // Order matters: list and link first, then the clamp, then the sub-container hook with
            // the clamped position, then the added bookkeeping.
            item.IsInWorld = false;
            AddToContentsSafe(item, itemIndex);
            KeepWithinItemBounds(item);
            HandleItemAddedToSubContainer(item, (int)item.LocalX, (int)item.LocalY);
            ItemAdded(item, false);
        }

        public void AddItemRandom(InventoryItem item, bool addingMany = false)
        {
            if (item == null)
                return;
            // The random spot is chosen from this window's item area before the item leaves its
            // old container.
            IntPoint position = FindRandomPlaceablePosition(item);
            item.LocalX = position.X;
            item.LocalY = position.Y;
            Container previous = item.getContainer();
            // Unlike AddItem, the item is taken out of its previous container here, with no
            // network message.
            if (previous != null && previous != this)
                previous.RemoveItem(item, false);
            item.IsInWorld = false;
            AddToContentsSafe(item);
            HandleItemAddedToSubContainer(item, (int)item.LocalX, (int)item.LocalY);
            ItemAdded(item, addingMany);
        }

        /// <summary>
        /// A stackable item joins a stack of its kind if one is here; autoOrganize first offers it
        /// to a bag inside whose sorting tag matches the item's.
        /// </summary>
        public void AddItemAutoStack(InventoryItem item, bool addingMany = false, bool autoOrganize = false)
        {
            AddAutoStack(item, addingMany, autoOrganize, false);
        }

        public void AddItemAutoStackRandom(InventoryItem item, bool addingMany = false, bool autoOrganize = false)
        {
            AddAutoStack(item, addingMany, autoOrganize, true);
        }

        private void AddAutoStack(InventoryItem item, bool addingMany, bool autoOrganize, bool random)
        {
            if (item == null)
                return;
            // Bags are not sent into other bags; the first bag in list order whose tag matches
            // gets the item, and the call there has autoOrganize off, so the item goes down one
            // level at most and still stacks inside that bag.
            if (autoOrganize && !string.IsNullOrEmpty(item.AutoOrganizeString) && !(item is ContainerItem))
            {
                foreach (InventoryItem content in _contents)
                {
                    ContainerItem bag = content as ContainerItem;
                    if (bag != null && bag.GetContainerUI() != null && bag.GetContainerUI() != this && bag.AutoOrganizeString == item.AutoOrganizeString)
                    {
                        bag.GetContainerUI().AddAutoStack(item, addingMany, false, true);
                        return;
                    }
                }
            }
            // When merging, the item leaves its old container and only its amount carries on: a
            // stack of 5 taking an item of 3 becomes 8, and the item object itself sits in no
            // container.
            InventoryItem stack = FindStackFor(item);
            if (stack != null)
            {
                Container previous = item.getContainer();
                if (previous != null)
                    previous.RemoveItem(item, false);
                stack.Amount += item.Amount;
                // The bookkeeping is run for the stack that grew, not for the merged item.
                ItemAdded(stack, addingMany);
                return;
            }
            if (random)
                AddItemRandom(item, addingMany);
            else
                AddItem(item);
        }

        private InventoryItem FindStackFor(InventoryItem item)
        {
            // A match needs the same item type, type id string and name, must not be dead and must
            // not be the item itself.
            if (!item.Stackable)
                return null;
            foreach (InventoryItem content in _contents)
            {
                if (content != item && content.Stackable && content.NewInventoryItemType == item.NewInventoryItemType && content.ItemTypeIDString == item.ItemTypeIDString && content.Name == item.Name && !content.IsDead)
                    return content;
            }
            return null;
        }

        /// <summary>
        /// transmitOverNetwork tells the other players that the local player took the item out.
        /// </summary>
        public virtual void RemoveItem(InventoryItem item, bool transmitOverNetwork = true, int itemIndex = -1, bool removingMany = false)
        {
            if (item == null)
                return;
            // The root is captured before the item is taken out and passed to ItemRemoved, so the
            // backpack it was in updates its ammo.
            Container previousRootContainer = GetRootContainer();
            bool contained = _contents.Contains(item);
            RemoveFromContentsSafe(item, itemIndex);
            // RemoveFromContentsSafe runs even for an item that was not listed, clearing its grid
            // entry, link and dirty flag, but the message and ItemRemoved run only for items that
            // were in the list.
            if (!contained)
                return;
            // Sent only in a networked game, with a local player, and only for windows that belong
            // to an item.
            if (transmitOverNetwork && SpaceGame._playerEntity != null && (NetworkUtils.IsHost || NetworkUtils.IsClient) && GetPhysicalItem() != null)
            {
                SteamNetworkClient.SendPlayerPickUpItemFromContainer(SpaceGame._playerEntity, this, item);
            }
            ItemRemoved(item, previousRootContainer, removingMany);
        }

        /// <summary>
        /// Moves an item already inside: it goes to the top of the pile, or in the simple view to
        /// the cell under its centre.
        /// </summary>
        public virtual void moveItem(InventoryItem item, int localX, int localY, bool adjustPosition, int itemIndex = -1)
        {
            // In the simple view only the grid order changes; positions and _contents stay, and
            // LayOutSimpleCells places the item on the next update.
            if (DisplayingSimple && _itemPanelBoxHolder != null)
            {
                int cell = _itemPanelBoxHolder.GetCellIndexAtPoint(localX + item.Width / 2, localY + item.Height / 2);
                lock (LockObject)
                {
                    _gridContents.Remove(item);
                    if (cell >= 0)
                        _gridContents.Insert(Math.Min(cell, _gridContents.Count), item);
                    else
                        _gridContents.Add(item);
                }
                return;
            }
            // In the free view the item goes to the end of _contents, which puts it on top of the
            // drawing order.
            item.LocalX = localX;
            item.LocalY = localY;
            lock (LockObject)
            {
                if (itemIndex >= 0 && itemIndex < _contents.Count && _contents[itemIndex] == item)
                    _contents.RemoveAt(itemIndex);
                else
                    _contents.Remove(item);
                _contents.Add(item);
            }
            if (adjustPosition)
                KeepWithinItemBounds(item);
            HandleItemAddedToSubContainer(item, (int)item.LocalX, (int)item.LocalY);
        }

        protected void KeepWithinItemBounds(InventoryItem item)
        {
            // With no item area nothing is clamped.
            if (_itemBounds.Width <= 0 || _itemBounds.Height <= 0)
                return;
            // Right and bottom are clamped before left and top, so an item larger than the area
            // ends up at the left or top edge; for an area from x 12 to 277, an item 300 wide at x
            // 50 goes to -23 and then to 12.
            if (item.LocalX + item.Width > _itemBounds.Right)
                item.LocalX = _itemBounds.Right - item.Width;
            if (item.LocalX < _itemBounds.X)
                item.LocalX = _itemBounds.X;
            if (item.LocalY + item.Height > _itemBounds.Bottom)
                item.LocalY = _itemBounds.Bottom - item.Height;
            if (item.LocalY < _itemBounds.Y)
                item.LocalY = _itemBounds.Y;
        }

        public virtual IntPoint FindRandomPlaceablePosition(InventoryItem item)
        {
            // Math.Max keeps the upper bound at least the lower for items bigger than the area,
            // and the +1 makes the last spot reachable because Next's upper bound is excluded; an
            // area from x 12 to 277 and an item 40 wide give x from 12 to 237.
            int maxX = Math.Max(_itemBounds.X, _itemBounds.Right - item.Width);
            int maxY = Math.Max(_itemBounds.Y, _itemBounds.Bottom - item.Height);
            return new IntPoint(MathUtils.random.Next(_itemBounds.X, maxX + 1), MathUtils.random.Next(_itemBounds.Y, maxY + 1));
        }

        /// <summary>
        /// Hook for subclasses, given the item's final local position after any clamping.
        /// </summary>
        public virtual void HandleItemAddedToSubContainer(InventoryItem item, int localX, int localY)
        {
        }

        /// <summary>
        /// Called after an item came in. The root player backpack counts its ammo and learns the
        /// recipes the item unlocks.
        /// </summary>
        public virtual void ItemAdded(InventoryItem item, bool addingMany = false)
        {
            MarkDirty();
            item.DroppedInBag();
            // Ammo and recipe bookkeeping runs only when the outermost window is an Inventory, and
            // recipes are unlocked only when that inventory is the local player's.
            Inventory root = GetRootContainer() as Inventory;
            if (root != null)
            {
                root.HandleAddAmmo(item);
                RefreshAmmoCount(root, item.NewInventoryItemType);
                if (SpaceGame._hud != null && SpaceGame._hud._craftingWindow != null && root == SpaceGame._playerEntity?.GetInventory())
                    SpaceGame._hud._craftingWindow.AddRecipesUnlockedBy(item, true);
            }
        }

        private static void RefreshAmmoCount(Inventory root, InventoryItemType itemType)
        {
            // The combined ammo count is recalculated only if the root keeps one for this item
            // type.
            CombinedAmmo ammo = root.GetCombinedAmmo(itemType);
            if (ammo != null)
                ammo.CalculateTotalQuantity();
        }

        public virtual void ItemRemoved(InventoryItem item, Container previousRootContainer, bool removingMany = false)
        {
            MarkDirty();
            // Uses the root from before the removal, since the item no longer sits in this window.
            Inventory root = previousRootContainer as Inventory;
            if (root != null)
                root.HandleRemoveAmmo(item);
        }

        public virtual bool CanDropAt(InventoryItem item, float mouseX, float mouseY)
        {
            // No item area means nothing can be dropped; the mouse position is not used here.
            if (_itemBounds.Width <= 0 || _itemBounds.Height <= 0)
                return false;
            ContainerItem bag = item as ContainerItem;
            if (bag != null && bag.GetContainerUI() != null)
            {
                //A bag may not go inside itself or anything it holds.
                Container container = this;
                int depth = 0;
                // Walks up from this window through each owner item's container, at most 64 steps,
                // refusing if the dragged bag's own window is met on the way.
                while (container != null && depth++ < 64)
                {
                    if (container == bag.GetContainerUI())
                        return false;
                    InventoryItem owner = container.GetPhysicalItem();
                    container = owner != null ? owner.getContainer() : null;
                }
            }
            return true;
        }

        public virtual bool CanPickUp(InventoryItem item)
        {
            return true;
        }

        public virtual void GrabbedItem(InventoryItem item)
        {
        }

        /// <summary>
        /// A gump button pressed by another player, received over the network.
        /// </summary>
        public virtual void ReceivedPressedButton(bool on)
        {
        }

        //*************************************
        //  Counting and searching
        //*************************************
        protected void MarkDirty()
        {
            dirty = true;
            // The root is marked too, because Update recounts totals only at the root and they
            // include every nested bag.
            Container root = GetRootContainer();
            if (root != this)
                root.dirty = true;
        }

        /// <summary>
        /// Recounts the totals of every item type held here and in the bags inside.
        /// </summary>
        public virtual void UnDirty()
        {
            dirty = false;
            _itemTypeTotalQuantity.Clear();
            // The totals cover nested bags, so a nested window's count repeats what its root
            // already holds.
            foreach (InventoryItem item in AllItemsRecursive())
            {
                int count;
                // A type met for the first time reads as 0.
                _itemTypeTotalQuantity.TryGetValue(item.NewInventoryItemType, out count);
                _itemTypeTotalQuantity[item.NewInventoryItemType] = count + item.Amount;
            }
        }

        public static void UpdateRecipeQuantities()
        {
            if (SpaceGame._hud != null && SpaceGame._hud._craftingWindow != null)
                SpaceGame._hud._craftingWindow.UpdateRecipeQuantities();
        }

        /// <summary>
        /// Every item inside, bags' contents included.
        /// </summary>
        public List<InventoryItem> AllItemsRecursive()
        {
            List<InventoryItem> items = new List<InventoryItem>();
            CollectItems(items, 0);
            return items;
        }

        private void CollectItems(List<InventoryItem> items, int depth)
        {
            // Stops more than 32 bag levels down.
            if (depth > 32)
                return;
            lock (LockObject)
            {
                // Each level copies its list under its own lock and takes the inner bag's lock
                // while still holding it, from outer to inner.
                foreach (InventoryItem item in _contents.ToList())
                {
                    items.Add(item);
                    ContainerItem bag = item as ContainerItem;
                    // A bag whose window is this window is listed but not entered again.
                    if (bag != null && bag.GetContainerUI() != null && bag.GetContainerUI() != this)
                        bag.GetContainerUI().CollectItems(items, depth + 1);
                }
            }
        }

        public float CalculateWeight()
        {
            float weight = 0;
            foreach (InventoryItem item in AllItemsRecursive())
                weight += item.Weight * item.Amount;
            return weight;
        }

        public int CountMatchingItemType(InventoryItemType itemType, int blockID = -1)
        {
            int count = 0;
            foreach (InventoryItem item in AllItemsRecursive())
            {
                if (item.NewInventoryItemType != itemType)
                    continue;
                // blockID narrows only block items; a negative value counts any block.
                if (blockID >= 0 && itemType == InventoryItemType.BLOCK_ITEM)
                {
                    BlockItem block = item as BlockItem;
                    if (block == null || block.TileData == null || block.TileData.ID != blockID)
                        continue;
                }
                count += item.Amount;
            }
            return count;
        }

        public InventoryItem FindMatchingItem(InventoryItem item, bool recursive = false)
        {
            foreach (InventoryItem content in recursive ? AllItemsRecursive() : _contents.ToList())
            {
                // The GUID test is skipped when the searched item's GUID is Guid.Empty, so such an
                // item matches only as the same object.
                if (content == item || (item.InventoryItemGuid != Guid.Empty && content.InventoryItemGuid == item.InventoryItemGuid))
                    return content;
            }
            return null;
        }

        public InventoryItem FindMatchingItem(InventoryItemType itemType)
        {
            // First match in depth-first order, where a bag's contents come right after the bag;
            // null when nothing matches.
            return AllItemsRecursive().FirstOrDefault(i => i.NewInventoryItemType == itemType);
        }

        public InventoryItem FindMatchingItem(string name)
        {
            return AllItemsRecursive().FirstOrDefault(i => i.Name == name);
        }

        public InventoryItem FindMatchingItem(Guid guid)
        {
            return AllItemsRecursive().FirstOrDefault(i => i.InventoryItemGuid == guid);
        }

        public SoulVessel FindSoulVessel(bool includeFull)
        {
            foreach (InventoryItem item in AllItemsRecursive())
            {
                SoulVessel vessel = item as SoulVessel;
                // Returns the first vessel found, skipping full ones unless includeFull is set;
                // null when there is none.
                if (vessel != null && (includeFull || vessel.GetFullness() < vessel.GetMaxFullness()))
                    return vessel;
            }
            return null;
        }

        /// <summary>
        /// Takes up to maxAmount pieces of a type out of this window and the bags inside; returns
        /// how many were taken.
        /// </summary>
        public int RecursivelyRemoveMatching(InventoryItemType itemType, int maxAmount)
        {
            int removed = 0;
            // Works on a copy because RemoveItem changes the list; with a limit of 10 and stacks
            // of 4 and 9, the 4 is removed whole, the 9 drops to 3 and the result is 10.
            foreach (InventoryItem item in _contents.ToList())
            {
                if (removed >= maxAmount)
                    break;
                if (item.NewInventoryItemType == itemType)
                {
                    int take = Math.Min(item.Amount, maxAmount - removed);
                    removed += take;
                    // A whole stack goes through RemoveItem, with its network message and ammo
                    // update; a partial take only lowers the amount and recounts the root's ammo.
                    if (take >= item.Amount)
                        RemoveItem(item, true, -1, true);
                    else
                    {
                        item.Amount -= take;
                        MarkDirty();
                        Inventory root = GetRootContainer() as Inventory;
                        if (root != null)
                            RefreshAmmoCount(root, itemType);
                    }
                }
                else
                {
                    // A bag is searched only when it is not itself of the wanted type; one that
                    // matches is taken out as an item.
                    ContainerItem bag = item as ContainerItem;
                    if (bag != null && bag.GetContainerUI() != null && bag.GetContainerUI() != this)
                        removed += bag.GetContainerUI().RecursivelyRemoveMatching(itemType, maxAmount - removed);
                }
            }
            return removed;
        }

        public void RecursivelyAddRecipeIfItemFound()
        {
            // Without the HUD or its crafting window nothing happens.
            if (SpaceGame._hud == null || SpaceGame._hud._craftingWindow == null)
                return;
            foreach (InventoryItem item in AllItemsRecursive())
                SpaceGame._hud._craftingWindow.AddRecipesUnlockedBy(item, false);
        }

        public void PrintCounted()
        {
            // Recounts first, then logs each type's total in order of the type's name.
            UnDirty();
            foreach (KeyValuePair<InventoryItemType, int> pair in _itemTypeTotalQuantity.OrderBy(p => p.Key.ToString()))
                Logger.WriteLine("{0}: {1}", pair.Key, pair.Value);
        }

        /// <summary>
        /// Sorts the items (those of the filter category first, then by category and name) and lines
        /// them up in rows from the top left of the item area.
        /// </summary>
        public void Organize()
        {
            List<InventoryItem> sorted;
            lock (LockObject)
            {
                // False sorts before true, so items of the filter category come first; with no
                // filter every item ties there. Null categories and names sort as empty text.
                sorted = _contents.OrderBy(i => _filterString != null && i.Category != _filterString)
                    .ThenBy(i => i.Category ?? "").ThenBy(i => i.Name ?? "").ToList();
                // The grid order is replaced even in the simple view, where LayOutSimpleCells does
                // the placing, so the method returns before moving anything.
                _gridContents = new List<InventoryItem>(sorted);
            }
            if (DisplayingSimple)
                return;
            float x = _itemBounds.X;
            float y = _itemBounds.Y;
            float rowHeight = 0;
            foreach (InventoryItem item in sorted)
            {
                // A new row starts when the item would cross the right edge, unless it is first in
                // its row, so an oversized item is still placed; items are 2 pixels apart.
                if (x + item.Width > _itemBounds.Right && x > _itemBounds.X)
                {
                    x = _itemBounds.X;
                    y += rowHeight + 2;
                    rowHeight = 0;
                }
                item.LocalX = x;
                // Rows past the bottom are held at the lowest spot where the item still fits; with
                // an area from y 54 to 266, an item 40 high goes no lower than 226.
                item.LocalY = Math.Min(y, Math.Max(_itemBounds.Y, _itemBounds.Bottom - item.Height));
                x += item.Width + 2;
                rowHeight = Math.Max(rowHeight, item.Height);
            }
            lock (LockObject)
            {
                // _contents takes the sorted order, so the drawing order matches the layout.
                _contents.Clear();
                _contents.AddRange(sorted);
            }
            AudioHandler.PlaySoundFX("inventory_rustle");
        }

        //*************************************
        //  Buttons
        //*************************************
        protected void GridButtonPressed(object sender, EventArgs e)
        {
            // Records that the player chose the view, not a settings change.
            ManuallySetSinceLastSettingsChange = true;
            ManuallySetSimple = !DisplayingSimple;
            SetSimple(!DisplayingSimple);
        }

        protected void SeparateButtonPressed(object sender, EventArgs e)
        {
            Organize();
        }

        protected void OrganizeButtonPressed(object sender, EventArgs e)
        {
            Organize();
        }

        /// <summary>
        /// Moves everything into the player's backpack.
        /// </summary>
        protected void LootAllButtonPressed(object sender, EventArgs e)
        {
            Inventory inventory = SpaceGame._playerEntity.GetInventory();
            // Nothing happens without a backpack or when this window is the backpack itself.
            if (inventory == null || inventory == this)
                return;
            foreach (InventoryItem item in _contents.ToList())
            {
                if (!CanPickUp(item))
                    continue;
                // Each item passing CanPickUp is removed with a network message, then added to the
                // backpack with stacking, auto-organize and a random spot.
                RemoveItem(item, true, -1, true);
                inventory.AddItemAutoStackRandom(item, true, true);
            }
            AudioHandler.PlaySoundFX("inventory_rustle");
        }

        private IEnumerable<GraphicalButton> ActiveButtons()
        {
            // The simple view has no loot-all button; the flags hide the rest.
            if (DisplayingSimple)
            {
                if (_simpleGridButton != null && CanBeSimple) yield return _simpleGridButton;
                if (_simpleOrganizeButton != null && HasOrganizeButton) yield return _simpleOrganizeButton;
            }
            else
            {
                if (_gridButton != null && CanBeSimple) yield return _gridButton;
                if (_separateButton != null && HasOrganizeButton) yield return _separateButton;
                if (_lootAllButton != null && HasLootAllButton) yield return _lootAllButton;
            }
        }

        public override bool IsButtonAtPoint(float localMouseX, float localMouseY)
        {
            // The simple minimize button is checked first and the base element's buttons last.
            if (DisplayingSimple && _simpleMinimizeButton != null && _simpleMinimizeButton.IsAtPoint(localMouseX, localMouseY))
                return true;
            foreach (GraphicalButton button in ActiveButtons())
            {
                if (button.IsAtPoint(localMouseX, localMouseY))
                    return true;
            }
            return base.IsButtonAtPoint(localMouseX, localMouseY);
        }

        public override void MousePressed(float localMouseX, float localMouseY)
        {
            if (DisplayingSimple)
            {
                // In the simple view only the minimize button sees presses; the base element's
                // handling is skipped.
                if (_simpleMinimizeButton != null)
                    _simpleMinimizeButton.MouseDown(localMouseX, localMouseY);
                return;
            }
            base.MousePressed(localMouseX, localMouseY);
        }

        public override void MouseUp(float localMouseX, float localMouseY)
        {
            if (DisplayingSimple)
            {
                if (_simpleMinimizeButton != null)
                    _simpleMinimizeButton.MouseUp(localMouseX, localMouseY);
                return;
            }
            base.MouseUp(localMouseX, localMouseY);
        }

        public override void MouseMove(float localMouseX, float localMouseY)
        {
            // The base element still sees mouse movement in both views.
            if (DisplayingSimple && _simpleMinimizeButton != null)
                _simpleMinimizeButton.MouseMove(localMouseX, localMouseY);
            base.MouseMove(localMouseX, localMouseY);
        }

        public override void ScrollUp()
        {
            // Scrolling moves the panels only in the simple view.
            if (DisplayingSimple && _itemPanelBoxHolder != null)
                _itemPanelBoxHolder.ScrollUp();
        }

        public override void ScrollDown()
        {
            if (DisplayingSimple && _itemPanelBoxHolder != null)
                _itemPanelBoxHolder.ScrollDown();
        }

        //*************************************
        //  Update
        //*************************************
        public override void Update(GameTime gameTime, Hud hud)
        {
            // The base update runs even while the window is hidden.
            base.Update(gameTime, hud);
            if (Hidden)
                return;
            foreach (GraphicalButton button in ActiveButtons())
                button.UpdateNew(gameTime, X, Y, this);
            // Totals are recounted only at the root, since they include every nested bag; an
            // Inventory skips this.
            if (dirty && !(this is Inventory) && GetRootContainer() == this)
                UnDirty();
            // Cell positions are set again on every update.
            if (DisplayingSimple)
                LayOutSimpleCells();
        }

        /// <summary>
        /// In the simple view each item's local position is its cell, so the mouse finds it there;
        /// items scrolled out of view are moved out of reach.
        /// </summary>
        private void LayOutSimpleCells()
        {
            if (_itemPanelBoxHolder == null)
                return;
            // The item under the mouse keeps the position the mouse gives it.
            InventoryItem grabbed = GameInput.GetGrabbedItem();
            lock (LockObject)
            {
                // Items gone from _contents leave the grid order and new ones are appended, so the
                // other items keep their cells.
                _gridContents.RemoveAll(i => !_contents.Contains(i));
                foreach (InventoryItem item in _contents)
                {
                    if (!_gridContents.Contains(item))
                        _gridContents.Add(item);
                }
                _itemPanelBoxHolder.EnsureCells(_gridContents.Count);
                for (int i = 0; i < _gridContents.Count; i++)
                {
                    InventoryItem item = _gridContents[i];
                    if (item == grabbed)
                        continue;
                    Rectangle cell = _itemPanelBoxHolder.GetCellBounds(i);
                    // An empty rectangle means the cell is scrolled out of view; the item is moved
                    // far off so the mouse cannot reach it.
                    if (cell == Rectangle.Empty)
                    {
                        item.LocalX = -10000;
                        item.LocalY = -10000;
                    }
                    else
                    {
                        // The item is centred in its cell; a cell centred at (60, 80) and an item
                        // 32 by 24 give (44, 68).
                        item.LocalX = cell.Center.X - item.Width / 2;
                        item.LocalY = cell.Center.Y - item.Height / 2;
                    }
                }
            }
        }

        //*************************************
        //  Labels
        //*************************************
        /// <summary>
        /// A faint name shown in an empty slot area.
        /// </summary>
        public void AddRectLabel(string label, Rectangle bounds)
        {
            // Labels and bounds are parallel lists that share one index.
            _rectLabels.Add(label);
            _rectLabelBounds.Add(bounds);
        }

        public void AddSimpleText(SimpleText simpleText)
        {
            _simpleTexts.Add(simpleText);
        }

        public int GetHeadingWidth(string label, InventoryItem physicalItem, Rectangle containerImageBounds)
        {
            Vector2 labelDimensions = ContentHandler.SpriteFontLarge.MeasureString(label);
            // The text starts half the icon's width plus 4 pixels in, and the end cap's width is
            // added after it.
            int labelStartOffset = physicalItem != null ? physicalItem.Width / 2 + 4 : containerImageBounds.Width / 2 + 4;
            return (int)labelDimensions.X + labelStartOffset + _titleBoxEndBounds.Width;
        }

        public void DrawLabel(SpriteBatch spriteBatch, string label, InventoryItem physicalItem, Rectangle containerImageBounds)
        {
            // Loads the heading pieces here for windows built without InitializeContainer.
            if (_headingTexture == null)
            {
                _headingTexture = ContentHandler.GetTexture(_simpleSpriteSheetPath);
                _titleBoxMidBounds = ContentHandler.GetCompiledRectangle(_simpleSpriteSheetMapPath, "titleBoxMid");
                _titleBoxMidBounds.X++;
                _titleBoxMidBounds.Width = 1;
                _titleBoxEndBounds = ContentHandler.GetCompiledRectangle(_simpleSpriteSheetMapPath, "titleBoxEnd");
            }
            DrawHeading(spriteBatch, label, physicalItem, containerImageBounds);
        }

        //*************************************
        //  Drawing
        //*************************************
        public override void Draw(SpriteBatch spriteBatch, InventoryItem item, bool selected)
        {
            if (Hidden)
                return;
            // Each window opens and closes its own batch, so the caller must not have one open.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, null, null, null, null);
            if (_texture != null)
                spriteBatch.Draw(_texture, new Vector2(X, Y), _spriteBounds, Color.White, 0f, Vector2.Zero, UIELEMENT_SCALE_VECTOR, SpriteEffects.None, 0f);
            // Order: background, subclass layer, slot labels, items, texts, buttons, labels, then
            // the simple-view heading on top.
            DrawBetweenBackgroundAndItems(spriteBatch);
            DrawRectLabels(spriteBatch);
            if (DisplayingSimple && _itemPanelBoxHolder != null)
                DrawSimpleItems(spriteBatch);
            else
                DrawGridlessItems(spriteBatch);
            foreach (SimpleText text in _simpleTexts)
                text.Draw(spriteBatch, new Vector2(X, Y));
            DrawButtons(spriteBatch);
            DrawLabels(spriteBatch);
            if (DisplayingSimple)
                DrawLabel(spriteBatch, Name, _physicalItem, _iconDisplayBounds);
            spriteBatch.End();
        }

        protected virtual void DrawBetweenBackgroundAndItems(SpriteBatch spriteBatch)
        {
        }

        protected virtual void DrawButtons(SpriteBatch spriteBatch)
        {
            if (DisplayingSimple)
            {
                if (_simpleMinimizeButton != null)
                    _simpleMinimizeButton.Draw(spriteBatch, X, Y, 1f);
            }
            else if (_minimizeButton != null)
            {
                _minimizeButton.Draw(spriteBatch, X, Y, 1f);
            }
            foreach (GraphicalButton button in ActiveButtons())
                button.Draw(spriteBatch, X, Y, 1f);
        }

        private void DrawRectLabels(SpriteBatch spriteBatch)
        {
            for (int i = 0; i < _rectLabels.Count; i++)
            {
                Rectangle bounds = _rectLabelBounds[i];
                bool occupied = false;
                foreach (InventoryItem item in _contents)
                {
                    // A label hides as soon as any item's centre lies inside its rectangle.
                    if (bounds.Contains((int)(item.LocalX + item.Width / 2), (int)(item.LocalY + item.Height / 2)))
                    {
                        occupied = true;
                        break;
                    }
                }
                if (!occupied)
                    Graphics.DrawString(spriteBatch, _rectLabels[i], new Vector2((int)(X + bounds.Center.X), (int)(Y + bounds.Center.Y)), DrawStringParams.Create(true, Color.Cyan * 0.4f, ContentHandler.SpriteFontSmall));
            }
        }

        private Color GetItemTint(InventoryItem item)
        {
            // Items outside the filter category are drawn at 30 percent.
            if (_filterString != null && item.Category != _filterString)
                return Color.White * 0.3f;
            return Color.White;
        }

        private void DrawGridlessItems(SpriteBatch spriteBatch)
        {
            InventoryItem grabbed = GameInput.GetGrabbedItem();
            // A copy of the list is drawn; hidden items and the grabbed one are skipped, and the
            // grabbed item is drawn last, on top, if it belongs here.
            foreach (InventoryItem item in _contents.ToList())
            {
                if (item == grabbed || item.HiddenFromPlayer)
                    continue;
                Color tint = GetItemTint(item);
                // The second colour is grey scaled by the tint's alpha, so faded items fade it
                // too.
                item.DrawInGridlessContainer(spriteBatch, this, tint, Color.Gray * (tint.A / 255f));
                // The amount is anchored at the item's bottom-right corner, scaled like the rest
                // of the window.
                DrawAmount(spriteBatch, item, new Vector2(X + (item.LocalX + item.Width) * UIELEMENT_SCALE_VECTOR.X, Y + (item.LocalY + item.Height) * UIELEMENT_SCALE_VECTOR.Y));
            }
            if (grabbed != null && grabbed.getContainer() == this)
                grabbed.DrawInGridlessContainer(spriteBatch, this, Color.White);
        }

        private void DrawSimpleItems(SpriteBatch spriteBatch)
        {
            _itemPanelBoxHolder.Draw(spriteBatch, new Vector2(X, Y));
            InventoryItem grabbed = GameInput.GetGrabbedItem();
            for (int i = 0; i < _gridContents.Count; i++)
            {
                InventoryItem item = _gridContents[i];
                if (item == grabbed || item.HiddenFromPlayer)
                    continue;
                Rectangle cell = _itemPanelBoxHolder.GetCellBounds(i);
                // Items in cells scrolled out of view are not drawn.
                if (cell == Rectangle.Empty)
                    continue;
                Color tint = GetItemTint(item);
                item.DrawInSimpleContainer(spriteBatch, this, tint, Color.Gray * (tint.A / 255f), cell);
                // The amount is anchored 2 pixels in from the cell's bottom-right corner.
                DrawAmount(spriteBatch, item, new Vector2(X + cell.Right - 2, Y + cell.Bottom - 2));
            }
            if (grabbed != null && grabbed.getContainer() == this)
                grabbed.DrawInGridlessContainer(spriteBatch, this, Color.White);
        }

        private void DrawAmount(SpriteBatch spriteBatch, InventoryItem item, Vector2 bottomRight)
        {
            // Amounts of 1 or less are not shown.
            if (item.Amount <= 1)
                return;
            string amount = item.Amount.ToString();
            Vector2 size = ContentHandler.SpriteFontSmall.MeasureString(amount);
            // The text's size is taken off the anchor, so the number ends at the corner.
            Graphics.DrawString(spriteBatch, amount, new Vector2((int)(bottomRight.X - size.X), (int)(bottomRight.Y - size.Y)), DrawStringParams.Create(false, Color.White, ContentHandler.SpriteFontSmall));
        }
    }
}
