/*
 * Gives a static prefab a battery compartment whose battery is kept as the first item of a
 * power-socket gump. Battery reads it from there, and HasPower and ConsumePower charge against it.
 * ChargeStarted and ChargeStoppedByPlayer set the gump's powered flag and raise PowerStarted or
 * PowerStopped, while ConsumePower raises PowerInterrupted when it drains the charge to zero. The
 * socket's hit area follows a bone once Attach names one on a rigged prefab, and the prefab's
 * centre otherwise. WriteXMLElements and ReadXMLElements round-trip battery type, charge and
 * powered flag through a single PowerSocket element.
 */
using System;
using System.Globalization;
using System.Xml;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.HeldItems;
using SignsOfLife.Maps;
using SignsOfLife.UI.Gumps;

namespace SignsOfLife.Prefabs.StaticPrefabs
{
    /// <summary>
    /// Battery compartment pinned to a bone of its structure. The battery sits in a power socket
    /// gump; the structure draws its charge from it and hears when power starts or stops.
    /// </summary>
    class PinnedPowerSocket
    {
        /// <summary>
        /// Side of the square hit area around GlobalPosition; IsAtPoint allows half of it, 16
        /// pixels, on each axis.
        /// </summary>
        private const int SOCKET_SIZE = 32;

        private StaticPrefab _staticPrefab;
        private string _boneName;
        /// <summary>
        /// Overwritten by Attach.
        /// </summary>
        private bool _showPowerDisplay = true;
        /// <summary>
        /// One white texture serves both the backing and the fill, tinted per draw.
        /// </summary>
        private Texture2D _displayTexture;

        /// <summary>
        /// PowerStarted comes from ChargeStarted, PowerStopped from ChargeStoppedByPlayer, and
        /// PowerInterrupted from ConsumePower when the battery reaches zero.
        /// </summary>
        public event EventHandler PowerStarted;
        public event EventHandler PowerStopped;
        public event EventHandler PowerInterrupted;

        public PinnedPowerSocket(StaticPrefab staticPrefab)
        {
            _staticPrefab = staticPrefab;
            PowerSocketGUMP = new GUMP_PowerSocket();
            // The gump is flagged as pinned and bound to this prefab before anything is put into
            // it.
            PowerSocketGUMP.IsPinnedSocket = true;
            PowerSocketGUMP.SetPhysicalStaticPrefab(staticPrefab);
            _displayTexture = SignsOfLife.Graphics.GetColorTexture(Color.White);
        }

        public GUMP_PowerSocket PowerSocketGUMP { get; private set; }

        /// <summary>
        /// Charge bar, relative to the structure's position; it fills from the bottom.
        /// </summary>
        public Rectangle PowerDisplayRectOffset { get; set; }

        public NewBattery Battery
        {
            get
            {
                // With no battery inserted this is null. Anything in slot 0 that is not a
                // NewBattery also reads as null because of the 'as' cast.
                if (!PowerSocketGUMP.HasContents())
                {
                    return null;
                }
                return PowerSocketGUMP.Contents[0] as NewBattery;
            }
        }

        /// <summary>
        /// Until this is called, or when boneName is null, GlobalPosition is the prefab's centre.
        /// </summary>
        public void Attach(string boneName, bool showPowerDisplay)
        {
            _boneName = boneName;
            _showPowerDisplay = showPowerDisplay;
        }

        public Vector2 GlobalPosition
        {
            get
            {
                RiggedStaticPrefab riggedPrefab = _staticPrefab as RiggedStaticPrefab;
                if (riggedPrefab != null && _boneName != null)
                {
                    return riggedPrefab.GetGlobalBonePosition(_boneName);
                }
                return _staticPrefab.GlobalCenter;
            }
        }

        public bool IsAtPoint(Vector2 globalPoint)
        {
            Vector2 position = GlobalPosition;
            // The bounds are inclusive. For a socket at (100,200), the point (116,184) is inside
            // and the point (117,200) is outside.
            return Math.Abs(globalPoint.X - position.X) <= SOCKET_SIZE / 2 && Math.Abs(globalPoint.Y - position.Y) <= SOCKET_SIZE / 2;
        }

        public CursorType GetCursorOverrideAtPoint(Vector2 globalPoint)
        {
            return IsAtPoint(globalPoint) ? CursorType.CONTAINER : CursorType.NULL;
        }

        public bool HasPower(float powerCost)
        {
            NewBattery battery = Battery;
            // A charge exactly equal to the cost is enough; with no battery this is false.
            return battery != null && battery.BatteryCharge >= powerCost;
        }

        /// <summary>
        /// Draws from the battery; running it flat cuts the power.
        /// </summary>
        public void ConsumePower(float powerCost)
        {
            NewBattery battery = Battery;
            if (battery == null)
            {
                return;
            }
            battery.BatteryCharge -= powerCost;
            // The charge is clamped at zero. For example, a charge of 3 and a cost of 5 gives -2,
            // which becomes 0; the gump is then unpowered and PowerInterrupted fires.
            if (battery.BatteryCharge <= 0)
            {
                battery.BatteryCharge = 0;
                PowerSocketGUMP.SetPowered(false);
                if (PowerInterrupted != null)
                {
                    PowerInterrupted(this, EventArgs.Empty);
                }
            }
        }

        public void ChargeStarted()
        {
            PowerSocketGUMP.SetPowered(true);
            if (PowerStarted != null)
            {
                PowerStarted(this, EventArgs.Empty);
            }
        }

        public void ChargeStoppedByPlayer()
        {
            PowerSocketGUMP.SetPowered(false);
            if (PowerStopped != null)
            {
                PowerStopped(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Opens the socket's gump centred on the mouse.
        /// </summary>
        public void Interact()
        {
            // Marks the player's menu as open, then adds the gump and centres it on the mouse.
            if (!SpaceGame._playerEntity.IsMenuOpen)
            {
                SpaceGame._playerEntity.IsMenuOpen = true;
            }
            SpaceGame._hud.AddTempUIElement(PowerSocketGUMP);
            PowerSocketGUMP.X = GameInput._currentMouseState.X - (PowerSocketGUMP.Width / 2);
            PowerSocketGUMP.Y = GameInput._currentMouseState.Y - (PowerSocketGUMP.Height / 2);
        }

        public void DropContents(Map map, Vector2 position)
        {
            NewBattery battery = Battery;
            if (battery != null)
            {
                // Removed from the gump before being popped into the map, so the battery is not
                // held in both places.
                PowerSocketGUMP.RemoveItem(battery);
                map.PopItemAt(position.X, position.Y, battery, 3f, 6f);
            }
        }

        /// <summary>
        /// Dark backing of the charge bar, drawn under the structure's art.
        /// </summary>
        public void DrawUnder(SpriteBatch spriteBatch)
        {
            // An empty offset rectangle means no bar is configured.
            if (!_showPowerDisplay || PowerDisplayRectOffset == Rectangle.Empty)
            {
                return;
            }
            spriteBatch.Draw(_displayTexture, GetDisplayRect(), Color.Black * 0.75f);
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            NewBattery battery = Battery;
            // Skipped when capacity is zero or less, so the fill ratio is never computed over
            // zero.
            if (!_showPowerDisplay || PowerDisplayRectOffset == Rectangle.Empty || battery == null || battery.BatteryCapacity <= 0)
            {
                return;
            }
            Rectangle displayRect = GetDisplayRect();
            // For example, a bar 40 high with charge 25 of 100 fills 10 pixels, drawn upward from
            // the bottom edge; it is green while the gump is powered and orange otherwise.
            int filledHeight = (int)(displayRect.Height * MathHelper.Clamp(battery.BatteryCharge / battery.BatteryCapacity, 0f, 1f));
            Color color = PowerSocketGUMP.Powered() ? Color.LimeGreen : Color.Orange;
            spriteBatch.Draw(_displayTexture, new Rectangle(displayRect.X, displayRect.Bottom - filledHeight, displayRect.Width, filledHeight), color);
        }

        private Rectangle GetDisplayRect()
        {
            // The prefab's position is truncated before the offset is added: a prefab at (320.7,
            // 96) with offset (8,-4,6,40) gives the rectangle (328,92,6,40).
            return new Rectangle((int)_staticPrefab.X + PowerDisplayRectOffset.X, (int)_staticPrefab.Y + PowerDisplayRectOffset.Y, PowerDisplayRectOffset.Width, PowerDisplayRectOffset.Height);
        }

        public void WriteXMLElements(XmlWriter xmlWriter)
        {
            NewBattery battery = Battery;
            if (battery == null)
            {
                // With no battery nothing is written, so a load finds no element and leaves the
                // socket empty.
                return;
            }
            xmlWriter.WriteStartElement("PowerSocket");
            // Invariant culture keeps the number format the same as the one ReadXMLElements
            // parses.
            xmlWriter.WriteAttributeString("ItemType", ((int)battery.NewInventoryItemType).ToString(CultureInfo.InvariantCulture));
            xmlWriter.WriteAttributeString("Charge", battery.BatteryCharge.ToString(CultureInfo.InvariantCulture));
            // bool.ToString writes "True" or "False", which bool.Parse reads back.
            xmlWriter.WriteAttributeString("Powered", PowerSocketGUMP.Powered().ToString());
            xmlWriter.WriteEndElement();
        }

        public void ReadXMLElements(XElement prefabElement)
        {
            XElement socketElement = prefabElement.Element("PowerSocket");
            if (socketElement == null)
            {
                return;
            }
            // Builds a fresh item from the saved type; any type that is not a battery is dropped.
            NewBattery battery = InventoryItemHandler.GetNewItemByItemType((InventoryItemType)int.Parse(socketElement.Attribute("ItemType").Value, CultureInfo.InvariantCulture)) as NewBattery;
            if (battery == null)
            {
                return;
            }
            battery.BatteryCharge = float.Parse(socketElement.Attribute("Charge").Value, CultureInfo.InvariantCulture);
            PowerSocketGUMP.moveItem(battery, 0, 0, true);
            // The powered flag is restored only after the battery is in place.
            PowerSocketGUMP.SetPowered(bool.Parse(socketElement.Attribute("Powered").Value));
        }
    }
}
