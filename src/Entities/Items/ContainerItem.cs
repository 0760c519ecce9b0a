using Microsoft.Xna.Framework;
using SignsOfLife.Entities.Items.Containers;
using SignsOfLife.UI.Containers;

namespace SignsOfLife.Entities.Items
{
    /// <summary>
    /// An item that holds other items: its Container is the window that shows them. Using it in
    /// the world or in a bag opens that window.
    /// </summary>
    abstract class ContainerItem : InventoryItem
    {
        Container _containerUI;

        public ContainerItem()
        {
            CanOpen = true;
            Category = "containers";
        }

        public ContainerItem(float x, float y, Container containerUI, Rectangle spriteBounds) : base(x, y, spriteBounds)
        {
            CanOpen = true;
            Category = "containers";
            SetContainerUI(containerUI);
        }

        public bool CanOpen { get; set; }

        public SpecialContainerType SpecialContainerType { get; set; }

        public Container GetContainerUI()
        {
            return _containerUI;
        }

        public void SetContainerUI(Container containerUI)
        {
            _containerUI = containerUI;
            if (_containerUI != null)
            {
                _containerUI.SetPhysicalItem(this);
            }
        }

        public override void Use(PlayerEntity playerEntity)
        {
            base.Use(playerEntity);
            if (!CanOpen || _containerUI == null || playerEntity != SpaceGame._playerEntity)
            {
                return;
            }
            if (SpaceGame._hud.IsTempUIElement(_containerUI))
            {
                _containerUI.Close(SpaceGame._hud, true);
                return;
            }
            Vector2 openLocation;
            if (IsInWorld)
            {
                openLocation = SpaceGame.GetCamera().WorldToScreen(CurGlobalCenter);
            }
            else if (getContainer() != null)
            {
                openLocation = new Vector2(getContainer().X + LocalX, getContainer().Y + LocalY);
            }
            else
            {
                openLocation = new Vector2(SpaceGame._playerEntity._inventory.X, SpaceGame._playerEntity._inventory.Y);
            }
            // Windows are drawn only in menu mode, so opening one opens the menu.
            if (!playerEntity.IsMenuOpen)
            {
                playerEntity.IsMenuOpen = true;
            }
            Open(openLocation);
        }

        /// <summary>
        /// Shows the window centred on the given screen point.
        /// </summary>
        public virtual void Open(Vector2 openLocation)
        {
            if (_containerUI == null)
            {
                return;
            }
            _containerUI.Open(openLocation);
            Opened();
        }

        /// <summary>
        /// Called when the window opens; the window calls Closed when it shuts.
        /// </summary>
        public virtual void Opened()
        {
        }

        public virtual void Closed()
        {
        }

        public override void RemovedFromWorld(Maps.Map map)
        {
            base.RemovedFromWorld(map);
            if (_containerUI != null && SpaceGame._hud != null && SpaceGame._hud.IsTempUIElement(_containerUI))
            {
                _containerUI.Close(SpaceGame._hud, true);
            }
        }
    }
}
