/*
 * Runs the window for a single-slot power socket. It decides which item may be dropped in, centres
 * that item in the slot, and keeps an on/off power state that the power button toggles. What a
 * button press does depends on the static prefab the window belongs to and on the
 * IsHephBatteryCharger and IsPinnedSocket flags; it may set a charger's animation state or tell a
 * pinned socket that charging started or stopped. Each change made by the button is sent over the
 * network, and ReceivedPressedButton applies a state that arrives from there. Update switches
 * power off whenever the slot counts as empty and fades a glow overlay in or out, which Draw
 * paints over the window.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.HeldItems;
using SignsOfLife.Entities.Items.HeldItems.Consumables.Potions;
using SignsOfLife.Network;
using SignsOfLife.Prefabs.StaticPrefabs;
using SignsOfLife.Utils;
using System;
using System.Collections.Generic;
using SignsOfLife.UI.Containers;

namespace SignsOfLife.UI.Gumps
{
    internal class GUMP_PowerSocket : PrefabGump
    {
        // Sprite Sheet
        private static string powerSocketSpriteSheetPath = "SpriteSheets/Gumps/gump_generic_power_socketCompiled";
        private static string powerSocketSpriteSheetMapPath = "SpriteSheets/Gumps/gump_generic_power_socketDict";
        /// <summary>
        /// Source rectangle in _spritesTexture for the glow drawn over the window at its origin
        /// while powered.
        /// </summary>
        private Rectangle _overlay0Bounds;

        //Animation Variables
        private float _overlayActiveMinAlpha = .75f;
        /// <summary>
        /// Overlay opacity, held between 0 and 1 by Update; at 0 Draw skips the overlay entirely.
        /// </summary>
        private float _overlayAlpha;
        private bool _overlayBounce = false;
        private Texture2D _spritesTexture;

        private GraphicalButton _powerButton;

        /// <summary>
        /// Set by the power button, by ReceivedPressedButton through SetPowered, and cleared by
        /// Update whenever HasContents is false.
        /// </summary>
        private bool _powered;

        /// <summary>
        /// These two public flags pick the branch used by CanDropAt and PowerButtonPressed, but
        /// both methods test for a hangar pod bay first, so a pod bay ignores them; in
        /// PowerButtonPressed IsHephBatteryCharger is checked before IsPinnedSocket.
        /// </summary>
        public bool IsHephBatteryCharger;
        public bool IsPinnedSocket;

        /// <summary>
        /// Consulted only when the window belongs to an SP_HephaestusHangarPodBay; every other
        /// socket limits drops to batteries instead.
        /// </summary>
        public List<InventoryItemType> AllowedItems = new List<InventoryItemType>();

        /// <summary>
        /// HUD sheet that holds the minimize button's sprites, separate from the socket's own
        /// sheet.
        /// </summary>
        private static string _spriteSheetPath = "SpriteSheets/hudSpriteSheet";

        private static string _spriteSheetMapPath = "SpriteSheets/hudSpriteSheetMap";

        public GUMP_PowerSocket() : base(0, 0, ContentHandler.GetTexture("Sprites/Gumps/gump_generic_power_socket"))
        {
            _spritesTexture = ContentHandler.GetTexture(powerSocketSpriteSheetPath);
            _overlay0Bounds = ContentHandler.GetCompiledRectangle(powerSocketSpriteSheetMapPath, "powered_overlay");

            _powerButton = new GraphicalButton(new Vector2(72, 115),
                powerSocketSpriteSheetPath, powerSocketSpriteSheetMapPath,
                "power_button_unpowered", "power_button_unpowered_press", "power_button", "power_button_press");
            _powerButton.Pressed += PowerButtonPressed;

            // Close hit area is a circle of radius 16 around (175, 17) in window coordinates.
            _closeButtonCenter = new Vector2(175, 17);
            _closeButtonRadius = 16;

            // The item area spans the whole window sprite, so a drop anywhere on the window lands
            // in the slot.
            _itemBounds = new Rectangle(0, 0, _spriteBounds.Width, _spriteBounds.Height);

            // Placed 14 pixels up and left of the close centre, at (161, 3); the tooltip region
            // below reuses the button's own rectangle.
            _minimizeButton = new GraphicalButton(new Vector2(_closeButtonCenter.X - 14, _closeButtonCenter.Y - 14),
                _spriteSheetPath, _spriteSheetMapPath, "menu_min", "menu_min_press", "menu_min_hover", "menu_min", "menu_min_press", "menu_min_hover");
            _minimizeButton.Pressed += MinimizeButtonPressed;
            _tooltipRegions.Add(new TooltipRegion(new Rectangle((int)_minimizeButton.X, (int)_minimizeButton.Y, _minimizeButton.Width, _minimizeButton.Height), TooltipRegionType.MENU_CLOSE));
        }

        /// <summary>
        /// Checks the item type first, by socket kind, then the one-item rule; a false from either
        /// refuses the drop.
        /// </summary>
        public override bool CanDropAt(InventoryItem item, float mouseX, float mouseY)
        {
            StaticPrefab _staticPrefab = GetPhysicalStaticPrefab();
            if (_staticPrefab is SP_HephaestusHangarPodBay)
            {
                if (!AllowedItems.Contains(item.NewInventoryItemType))
                    return false;
            }
            else if (IsHephBatteryCharger || IsPinnedSocket)
            {
                if (item is NewBattery == false)
                    return false;
            }
            else
            {
                if (item is NewBattery == false)
                    return false;
                // A socket on a cricket drone accepts only the power core type; any other battery
                // makes the player's AI companion say a distressed line and the drop is refused.
                if (GetPhysicalMob()?.LivingEntityType == LivingEntityType.CRICKET_DRONE && item != null && item.NewInventoryItemType != InventoryItemHandler.GetNewInventoryItemTypeByUUID("sol.power_core"))
                {
                    SpaceGame._playerEntity.AIEntity.SayQuiet(AIEmotionalStateType.AI_DISTRESSED, "You can only insert a power core in that slot.", 1);
                    return false;
                }
            }
            // The slot holds one item: with anything inside, the drop succeeds only when every
            // item there is the dropped item itself, as when the player puts back what was just
            // lifted. Battery A inside: dropping A returns true, dropping battery B returns false.
            if (Contents.Count > 0)
            {
                foreach (InventoryItem i in Contents)
                {
                    if (i != item)
                        return false;
                }
                return true;
            }
            return true;
        }

        /// <summary>
        /// With adjustPosition the item is centred on (96, 74) in window coordinates: a 32×20 item
        /// goes to (80, 64). Otherwise the given coordinates pass through unchanged.
        /// </summary>
        public override void moveItem(InventoryItem item, int localX, int localY, bool adjustPosition, int itemIndex = -1)
        {
            int x = localX;
            int y = localY;
            if (adjustPosition)
            {
                x = 96 - item.Width / 2;
                y = 74 - item.Height / 2;
            }
            base.moveItem(item, x, y, adjustPosition, itemIndex);
        }

        public void SetPowered(bool powered)
        {
            _powered = powered;
        }

        /// <summary>
        /// The first item does not count while the player is dragging it, so lifting it out makes
        /// the socket empty before the item leaves Contents.
        /// </summary>
        public bool HasContents()
        {
            if (Contents.Count > 0 && Contents[0] != GameInput.GetGrabbedItem())
                return true;
            return false;
        }

        public bool Powered()
        {
            return _powered;
        }

        /// <summary>
        /// Reads Contents[0] directly, so call it only with an item in the slot; a battery is
        /// filled to its capacity, anything else is left alone.
        /// </summary>
        public void FinishedCharge()
        {
            if (Contents[0] != null)
            {
                NewBattery battery = Contents[0] as NewBattery;
                if (battery != null)
                {
                    battery.BatteryCharge = battery.BatteryCapacity;
                }
            }
        }

        protected void PowerButtonPressed(object sender, EventArgs e)
        {
            // Snapshot of the state before the press, compared at the end to decide whether to
            // send anything.
            bool t = _powered;
            StaticPrefab _staticPrefab = GetPhysicalStaticPrefab();
            if (_staticPrefab is SP_HephaestusHangarPodBay)
            {
                // Pod bay: switching off is always allowed, switching on needs an undragged power
                // core in the slot.
                if (_powered)
                {
                    _powered = false;
                }
                else
                {
                    if (HasContents() && Contents[0].NewInventoryItemType == InventoryItemHandler.GetNewInventoryItemTypeByUUID("sol.power_core"))
                    {
                        _powered = true;
                    }
                }
            }
            else if (IsHephBatteryCharger)
            {
                SP_HephaestusBatteryCharger charger = _staticPrefab as SP_HephaestusBatteryCharger;
                // If the prefab is not an SP_HephaestusBatteryCharger the press changes nothing;
                // otherwise the charger's state follows the power state, "charge" on and "idle"
                // off.
                if (charger != null)
                {
                    if (_powered)
                    {
                        _powered = false;
                        charger.SetState("idle");
                    }
                    else
                    {
                        if (HasContents() && Contents[0] is NewBattery)
                        {
                            _powered = true;
                            charger.SetState("charge");
                        }
                    }
                }
            }
            else if (IsPinnedSocket)
            {
                SP_ChargingStation station = _staticPrefab as SP_ChargingStation;
                if (station != null)
                {
                    // Charging station: the press toggles only while a battery sits in the slot,
                    // so with no battery it cannot switch off either; the pinned socket, when
                    // present, hears about each change.
                    if (HasContents() && Contents[0] is NewBattery)
                    {
                        if (_powered)
                        {
                            _powered = false;
                            if (station._pinnedPowerSocket != null)
                                station._pinnedPowerSocket.ChargeStoppedByPlayer();
                        }
                        else
                        {
                            _powered = true;
                            if (station._pinnedPowerSocket != null)
                                station._pinnedPowerSocket.ChargeStarted();
                        }
                    }
                }
                else
                {
                    // Here the slot contents are not checked; switching on needs the pinned socket
                    // to report enough power for this prefab's power cost, and switching off stops
                    // the charge first.
                    StaticPrefab sp = _staticPrefab;
                    if (sp != null)
                    {
                        if (_powered)
                        {
                            sp._pinnedPowerSocket.ChargeStoppedByPlayer();
                            _powered = false;
                        }
                        else
                        {
                            if (sp._pinnedPowerSocket.HasPower(sp.GetPowerCost()))
                            {
                                sp._pinnedPowerSocket.ChargeStarted();
                                _powered = true;
                            }
                        }
                    }
                }
            }
            else
            {
                // Plain socket: on needs contents, off is always allowed.
                if (_powered)
                    _powered = false;
                else
                {
                    if (HasContents())
                        _powered = true;
                }
            }

            // Sends only a real change, so a refused press produces no network message.
            if (t != _powered)
                SteamNetworkClient.SendPlayerPressedGUMPButton(SpaceGame._playerEntity, this, _powered);
        }

        public override void Update(GameTime gameTime, Hud hud)
        {
            base.Update(gameTime, hud);
            // Runs before the visibility check, so power drops as soon as the slot empties even
            // while the window is hidden.
            if (!HasContents())
            {
                _powered = false;
            }

            // Button input and overlay fading happen only while the window is among the HUD's
            // temporary UI elements.
            if (!hud._tempUIElements.Contains(this))
                return;

            _powerButton.UpdateNew(gameTime, X, Y);
            if (_powered)
                _powerButton.Active = true;
            else
                _powerButton.Active = false;

            if (_powered)
            {
                // Fades at 1 per second, so the overlay goes from 0 to full in one second and back
                // to 0 in one second once power is off.
                _overlayAlpha += (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0);
                if (_overlayAlpha > 1)
                {
                    _overlayAlpha = 1;
                    return;
                }
            }
            else
            {
                _overlayAlpha -= (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0);
                if (_overlayAlpha < 0)
                {
                    _overlayAlpha = 0;
                }
            }
        }

        public override void Draw(SpriteBatch spriteBatch, InventoryItem item, bool selected)
        {
            base.Draw(spriteBatch, item, selected);
            // A separate batch after the base drawing puts these sprites on top of the window; the
            // overlay is drawn after the power button and so covers it.
            spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null);

            _powerButton.Draw(spriteBatch, X, Y, 1);
            if (_overlayAlpha > 0)
                spriteBatch.Draw(_spritesTexture, new Vector2(X, Y), _overlay0Bounds, Color.White * _overlayAlpha);
            if (_minimizeButton != null)
                _minimizeButton.Draw(spriteBatch, X, Y, 1);

            spriteBatch.End();
        }

        /// <summary>
        /// SetPowered only stores the value and sends nothing, so a state received from the network
        /// is not sent back out.
        /// </summary>
        public override void ReceivedPressedButton(bool on)
        {
            SetPowered(on);
        }
    }
}
