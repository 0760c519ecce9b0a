/*
 * Records the one thing the cursor is currently over: an inventory item, a living entity, a static
 * prefab, a tile location or one of several UI widgets. An enum tag names the kind. Every
 * SetHovering overload calls Clear first, so setting one kind nulls the others and resets the tile
 * to IntPoint.Zero; the tag, not the field values, says which kind is live. IsHovering overloads
 * match a candidate only when the tag agrees. IsCrosshairBlocked reports whether the hovered kind
 * is a UI widget. The getters return the stored field, which is null for any other kind.
 */
using SignsOfLife.Entities;
using SignsOfLife.Entities.Items;

namespace SignsOfLife.Utils
{
    class HoveringWrapper
    {
        public enum HoveringWrapperType
        {
            /// <summary>
            /// NULL is the value Clear sets, and the enum default for a new wrapper.
            /// </summary>
            NULL = 0,
            INVENTORY_ITEM = 1,
            STATIC_PREFAB = 2,
            TILE_LOCATION = 3,
            UI_ELEMENT = 4,
            HUD_BUTTON = 5,
            QUICK_SLOT = 6,
            SCROLL_SLOT = 7,
            ITEM_DETAIL = 8,
            LIVING_ENTITY = 9,
            PLAYER = 10
        }

        private InventoryItem _hoveringItem;
        private LivingEntity _hoveringLivingEntity;
        private Prefabs.StaticPrefabs.StaticPrefab _hoveringStaticPrefab;
        /// <summary>
        /// Tile (0, 0) equals the cleared value, which is why IsHovering(IntPoint) also checks the
        /// tag.
        /// </summary>
        private IntPoint _hoveringTileLoc = IntPoint.Zero;
        private UI.UIElement _hoveringUIElement;

        private HoveringWrapperType _wrapperType;

        private UI.HUDButton _hoveringHudButton;
        private UI.QuickSlot _hoveringQuickSlot;
        private UI.NewScrollSlot _hoveringScrollSlot;
        private UI.ItemDetailPopup _hoveringItemDetail;

        public HoveringWrapper()
        {

        }

        /// <summary>
        /// A null argument still sets the tag, so IsHovering() then reports true with nothing
        /// stored.
        /// </summary>
        public void SetHovering(InventoryItem hoveringItem)
        {
            Clear();
            _hoveringItem = hoveringItem;
            _wrapperType = HoveringWrapperType.INVENTORY_ITEM;
        }

        public void SetHovering(LivingEntity hoveringLivingEntity)
        {
            Clear();
            _hoveringLivingEntity = hoveringLivingEntity;
            _wrapperType = HoveringWrapperType.LIVING_ENTITY;
        }

        public void SetHovering(Prefabs.StaticPrefabs.StaticPrefab staticPrefab)
        {
            Clear();
            _hoveringStaticPrefab = staticPrefab;
            _wrapperType = HoveringWrapperType.STATIC_PREFAB;
        }

        public void SetHovering(IntPoint tileLoc)
        {
            Clear();
            _hoveringTileLoc = tileLoc;
            _wrapperType = HoveringWrapperType.TILE_LOCATION;
        }

        public void SetHovering(UI.UIElement uiElement)
        {
            Clear();
            _hoveringUIElement = uiElement;
            _wrapperType = HoveringWrapperType.UI_ELEMENT;
        }

        public void SetHovering(UI.HUDButton hoveringHudButton)
        {
            Clear();
            _hoveringHudButton = hoveringHudButton;
            _wrapperType = HoveringWrapperType.HUD_BUTTON;
        }

        public void SetHovering(UI.QuickSlot hoveringQuickSlot)
        {
            Clear();
            _hoveringQuickSlot = hoveringQuickSlot;
            _wrapperType = HoveringWrapperType.QUICK_SLOT;
        }

        public void SetHovering(UI.NewScrollSlot hoveringScrollSlot)
        {
            Clear();
            _hoveringScrollSlot = hoveringScrollSlot;
            _wrapperType = HoveringWrapperType.SCROLL_SLOT;
        }

        public void SetHovering(UI.ItemDetailPopup hoveringItemDetail)
        {
            Clear();
            _hoveringItemDetail = hoveringItemDetail;
            _wrapperType = HoveringWrapperType.ITEM_DETAIL;
        }

        /// <summary>
        /// Resets every target field and the tag. It runs at the start of each SetHovering, so at
        /// most one target field is non-null.
        /// </summary>
        public void Clear()
        {
            _hoveringItem = null;
            _hoveringLivingEntity = null;
            _hoveringStaticPrefab = null;
            _hoveringTileLoc = IntPoint.Zero;
            _hoveringUIElement = null;
            _hoveringHudButton = null;
            _hoveringQuickSlot = null;
            _hoveringScrollSlot = null;
            _hoveringItemDetail = null;

            _wrapperType = HoveringWrapperType.NULL;
        }

        /// <summary>
        /// A UI element, HUD button, quick slot, scroll slot or item detail blocks the crosshair.
        /// Items, entities, prefabs, tiles and the cleared state do not.
        /// </summary>
        public bool IsCrosshairBlocked()
        {
            switch (_wrapperType)
            {
                case HoveringWrapperType.UI_ELEMENT:
                    return true;
                case HoveringWrapperType.HUD_BUTTON:
                    return true;
                case HoveringWrapperType.QUICK_SLOT:
                    return true;
                case HoveringWrapperType.SCROLL_SLOT:
                    return true;
                case HoveringWrapperType.ITEM_DETAIL:
                    return true;
            }
            return false;
        }

        public bool IsHovering()
        {
            if (_wrapperType == HoveringWrapperType.NULL)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Compares the stored reference only when the tag says a living entity is hovered, so
        /// passing null while another kind is hovered returns false.
        /// </summary>
        public bool IsHovering(LivingEntity livingEntity)
        {
            if (_wrapperType == HoveringWrapperType.LIVING_ENTITY && _hoveringLivingEntity == livingEntity)
            {
                return true;
            }
            return false;
        }

        public bool IsHovering(Prefabs.StaticPrefabs.StaticPrefab staticPrefab)
        {
            if (_wrapperType == HoveringWrapperType.STATIC_PREFAB && _hoveringStaticPrefab == staticPrefab)
            {
                return true;
            }
            return false;
        }

        public bool IsHovering(IntPoint tileLoc)
        {
            // Compares coordinates field by field after the tag check.
            if (_wrapperType == HoveringWrapperType.TILE_LOCATION && _hoveringTileLoc.X == tileLoc.X && _hoveringTileLoc.Y == tileLoc.Y)
            {
                return true;
            }
            return false;
        }

        public bool IsHovering(UI.UIElement uiElement)
        {
            if (_wrapperType == HoveringWrapperType.UI_ELEMENT && _hoveringUIElement == uiElement)
            {
                return true;
            }
            return false;
        }

        public HoveringWrapperType GetHoveringType()
        {
            return _wrapperType;
        }

        /// <summary>
        /// Returns null unless the last SetHovering call took an InventoryItem, since each call
        /// clears the other fields first.
        /// </summary>
        public InventoryItem GetHoveringItem()
        {
            return _hoveringItem;
        }

        public LivingEntity GetHoveringLivingEntity()
        {
            return _hoveringLivingEntity;
        }

        public Prefabs.StaticPrefabs.StaticPrefab GetHoveringPrefab()
        {
            return _hoveringStaticPrefab;
        }
    }


}
