/*
 * Drives the window for a steel turret item: one ammo sub-container where the player drops rounds,
 * a power button that deploys or stows the turret, and a minimize button. Drops are routed by
 * testing positions against each rectangle in _itemSubContainers, and grabbing an item pulls it
 * from all of them. A local power press sends the new state to peers before toggling the turret,
 * while ReceivedPressedButton applies a state sent from elsewhere. The turret draws rounds through
 * TakeAmmo, which changes the stack only when not connected to a remote server and reports the new
 * amount to peers.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;
using SignsOfLife.Entities.Items;
using SignsOfLife.Network;
using SignsOfLife.Entities.Items.RiggedItems;
using SignsOfLife.Entities;
using SignsOfLife.Entities.Items.Weapons.Guns.Projectiles;
using SignsOfLife.UI.Containers;

namespace SignsOfLife.UI.Gumps
{
    class GUMP_Turret : PrefabGump
    {
        private static string powerSocketSpriteSheetPath = "SpriteSheets/Gumps/gump_generic_power_socketCompiled";
        private static string powerSocketSpriteSheetMapPath = "SpriteSheets/Gumps/gump_generic_power_socketDict";
        private Texture2D _spritesTexture;
        private GraphicalButton _powerButton;
        /// <summary>
        /// Gump-local rectangle that holds the turret's rounds; it is also listed in
        /// _itemSubContainers so the shared drop and grab code covers it.
        /// </summary>
        protected SubContainer _ammoSC;

        private static string _spriteSheetPath = "SpriteSheets/hudSpriteSheet";
        private static string _spriteSheetMapPath = "SpriteSheets/hudSpriteSheetMap";

        protected List<SubContainer> _itemSubContainers = new List<SubContainer>();


        public GUMP_Turret() : base(0, 0, ContentHandler.GetTexture("Sprites/Gumps/gump_steel_miniturret_buttontest_withoutbattery"))
        {
            _spritesTexture = ContentHandler.GetTexture(powerSocketSpriteSheetPath);
            _powerButton = new GraphicalButton(new Vector2(72, 42), powerSocketSpriteSheetPath, powerSocketSpriteSheetMapPath, "power_button_unpowered", "power_button_unpowered_press", "power_button", "power_button_press");
            _powerButton.Pressed += PowerButtonPressed;

            _closeButtonCenter = new Vector2(175, 17);
            _closeButtonRadius = 16;
            _itemBounds = new Rectangle(0, 0, _spriteBounds.Width, _spriteBounds.Height);

            // Placed 14 px up and left of the close-button center, at (161, 3); the tooltip region
            // below reuses the same rectangle.
            _minimizeButton = new GraphicalButton(new Vector2(_closeButtonCenter.X - 14, _closeButtonCenter.Y - 14), _spriteSheetPath, _spriteSheetMapPath, "menu_min", "menu_min_press", "menu_min_hover", "menu_min", "menu_min_press", "menu_min_hover");
            _minimizeButton.Pressed += MinimizeButtonPressed;
            _tooltipRegions.Add(new TooltipRegion(new Rectangle((int)_minimizeButton.X, (int)_minimizeButton.Y, _minimizeButton.Width, _minimizeButton.Height), TooltipRegionType.MENU_CLOSE));

            // Spans local x 62..130 and y 114..168 inside the gump sprite.
            _ammoSC = new SubContainer(new Rectangle(62, 114, 68, 54));
            _itemSubContainers.Add(_ammoSC);
        }

        public override void HandleItemAddedToSubContainer(InventoryItem item, int localX, int localY)
        {
            item.LocalX = localX;
            item.LocalY = localY;

            // The first sub-container whose region contains the item's center wins; if none does,
            // the item keeps the new local position and is not moved into any.
            foreach (SubContainer subContainer in _itemSubContainers)
            {
                // The item's center is tested against the bounds shifted up and left by half the
                // item, with width and height grown by the same half, so the right and bottom
                // edges stay where they were. For a 20x20 item at (50, 110) and the ammo area (62,
                // 114, 68, 54), the center is (60, 120) and the test area is x 52..130, y
                // 104..168, so the item is accepted.
                if (IsWithinBounds(item.LocalX + item.Width / 2, item.LocalY + item.Height / 2, new Rectangle(subContainer.Bounds.X - item.Width / 2, subContainer.Bounds.Y - item.Height / 2, subContainer.Bounds.Width + item.Width / 2, subContainer.Bounds.Height + item.Height / 2)))
                {
                    MoveWithinBounds(item, subContainer.Bounds, subContainer);
                    return;
                }
            }
        }

        public override void GrabbedItem(InventoryItem item)
        {
            // Removes the item from every sub-container, so the caller need not know which one
            // held it.
            foreach (SubContainer subContainer in _itemSubContainers)
            {
                subContainer.RemoveItem(item);
            }
        }

        public override bool CanDropAt(InventoryItem item, float mouseX, float mouseY)
        {
            // Mouse coordinates arrive in screen space; subtracting the gump position makes them
            // comparable with the gump-local sub-container bounds. Unlike
            // HandleItemAddedToSubContainer, the raw bounds are used, so the cursor itself must be
            // inside.
            float localMouseX = mouseX - X;
            float localMouseY = mouseY - Y;

            foreach (SubContainer subContainer in _itemSubContainers)
            {
                if (IsWithinBounds(localMouseX, localMouseY, subContainer.Bounds))
                {
                    return true;
                }
            }

            return false;
        }

        protected void PowerButtonPressed(object sender, EventArgs e)
        {
            if (GetPhysicalItem() is TurretSteel)
            {
                TurretSteel physicalItem = (GetPhysicalItem() as TurretSteel);
                // Presses are ignored while the turret is not placed in the world or is
                // mid-transform.
                if (physicalItem.IsInWorld && !physicalItem._transforming)
                {
                    // The state sent is the target one: true when currently stowed, false when
                    // deployed. Peers receive it before the local toggle runs.
                    bool onOrOff = true;
                    if (physicalItem._deployed)
                    {
                        onOrOff = false;
                    }
                    SteamNetworkClient.SendPlayerPressedGUMPButton(SpaceGame._playerEntity, this, onOrOff);
                    physicalItem.ToggleDeploy();
                }
            }
        }

        public override void ReceivedPressedButton(bool on)
        {
            base.ReceivedPressedButton(on);

            // Passes the received state through to ToggleDeploy, unlike the local press, which
            // calls it with no argument.
            if(GetPhysicalItem() is TurretSteel)
            {
                (GetPhysicalItem() as TurretSteel).ToggleDeploy(on);
            }
        }

        private bool IsTurretDeployed()
        {
            if (GetPhysicalItem() is TurretSteel)
            {
                if ((GetPhysicalItem() as TurretSteel).IsActive())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Comparisons are strict, so a point exactly on any edge counts as outside.
        /// </summary>
        protected bool IsWithinBounds(float mouseX, float mouseY, Rectangle bounds)
        {
            if (mouseX > bounds.X && mouseX < bounds.X + bounds.Width &&
                    mouseY > bounds.Y && mouseY < bounds.Y + bounds.Height)
            {
                return true;
            }

            return false;
        }

        public override void Update(GameTime gameTime, Hud hud)
        {
            base.Update(gameTime, hud);

            if (GetPhysicalItem() is TurretSteel)
            {
                TurretSteel physicalItem = (GetPhysicalItem() as TurretSteel);
                // Mirrors the turret's IsActive state into the button each frame, before the
                // button updates at the gump's position.
                _powerButton.Active = physicalItem.IsActive();
            }

            _powerButton.UpdateNew(gameTime, X, Y);
        }


        public InventoryItemType TakeAmmo()
        {
            // Only an offline or hosting game changes ammo; a client connected to a remote server
            // gets NULL here.
            if (!NetworkUtils.IsConnectedToRemoteServer)
            {
                foreach (InventoryItem item in _ammoSC.Contents)
                {
                    // Consumes one round from the first 9mm stack of either kind in the
                    // sub-container.
                    if (item is Ammo_9mm || item is Ammo_9mmHighVelocity)
                    {
                        item.Amount--;
                        if (item.Amount <= 0)
                        {
                            // An emptied stack is removed from the gump, the sub-container list
                            // and the item dictionary. Changing Contents inside the foreach works
                            // only because the method returns right after, without iterating
                            // further.
                            RemoveItem(item);
                            _ammoSC.Contents.Remove(item);
                            InventoryItem.RemoveInventoryItemFromDictionaryRecursively(item);
                        }
                        else
                        {
                            SteamNetworkServer.SendItemAmountToPeers(SpaceGame._playerEntity, item);
                        }
                        // Returns the consumed item's type even when the stack was just emptied.
                        return item.NewInventoryItemType;
                    }
                }
            }
            return InventoryItemType.NULL;
        }

        public bool HasAmmoRemaining()
        {
            // Checks presence only, with no network condition, so a client can see ammo that
            // TakeAmmo would not take.
            foreach (InventoryItem item in _ammoSC.Contents)
            {
                if (item is Ammo_9mm || item is Ammo_9mmHighVelocity)
                {
                    return true;
                }
            }
            return false;
        }

        public override void Draw(SpriteBatch spriteBatch, InventoryItem item, bool selected)
        {
            base.Draw(spriteBatch, item, selected);

            // The buttons get their own Begin/End pair after the base draw and are offset by the
            // gump position.
            spriteBatch.Begin();
            _powerButton.Draw(spriteBatch, X, Y, 1f);
            if (_minimizeButton != null)
            {
                _minimizeButton.Draw(spriteBatch, X, Y, 1f);
            }
            spriteBatch.End();
        }
    }
}
