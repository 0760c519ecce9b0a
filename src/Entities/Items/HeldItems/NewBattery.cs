/*
 * Models a battery item with a charge and a capacity. Every draw entry point works out a screen or
 * world position and calls the shared Draw method. Draw can swap in a depleted sprite, draw an
 * optional charge-bar backdrop, and scale the charge bar by the charge ratio. ParseJson caches the
 * sprite rectangles from names that must already be set. Charge and capacity are saved as XML
 * attributes and sent over the network after the base item's data. Use passes the battery to the
 * HUD MEG equip only from the local player's inventory.
 */
using System.Linq;
using SignsOfLife.Maps;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using SignsOfLife.UI;
using SignsOfLife.UI.Containers;
using System.Xml.Linq;
using System.Xml;

namespace SignsOfLife.Entities.Items.HeldItems
{
	class NewBattery : LoadedInventoryItem
	{
		public string ChargeBarBackdropSpriteName { get; set; }
		public string ChargeBarSpriteName { get; set; }
		public string DepletedSpriteName { get; set; }

		public Rectangle ChargeBarBackdropSpriteBounds;
		public Rectangle ChargeBarSpriteBounds;
		public Rectangle DepletedSpriteBounds;

		/// <summary>
		/// Draw reads indexes 0 and 1 whenever a backdrop or bar sprite name is set, so this must
		/// then hold at least two values: the x and y pixel offsets from the item's top-left.
		/// </summary>
		public int[] ChargeBarDrawOffset { get; set; }

		public float BatteryCharge { get; set; }
		public float BatteryCapacity { get; set; }

		// Keep track of the battery's default sprite dimensions
		private Rectangle _defaultSpriteBounds;

		public NewBattery() : base()
		{
			InventoryCursorOverrideType = CursorType.USE;
		}

		public override InventoryItem Clone()
		{
			// MemberwiseClone copies shallowly, so the Rectangle structs are copied but a clone
			// shares this instance's ChargeBarDrawOffset array.
			return MemberwiseClone() as NewBattery;
		}

		public override void Update(GameTime gameTime, Map map)
		{
			base.Update(gameTime, map);
		}

		public override void UpdateInInventory(GameTime gameTime)
		{
			base.UpdateInInventory(gameTime);
		}

		public override void DrawInGridlessContainer(SpriteBatch spriteBatch, Container container, Color tintColor, Color behindTint)
		{
			// The local position is scaled by the UI scale and then shifted by the container
			// origin.
			Vector2 drawPosition = new Vector2((_localPosX * UIElement.UIELEMENT_SCALE_VECTOR.X) + container.X, (_localPosY * UIElement.UIELEMENT_SCALE_VECTOR.Y) + container.Y);
			// If the stack holds more than one, a copy shifted right by MULTIPLE_QUANTITY_SHIFT is
			// drawn first with the behind tint, so the front copy overlaps it.
			if (_amount == 1)
			{
				Draw(spriteBatch, drawPosition, Color.White);
				return;
			}
			Draw(spriteBatch, drawPosition + new Vector2(MULTIPLE_QUANTITY_SHIFT, 0), behindTint, true);
			Draw(spriteBatch, drawPosition, Color.White);
		}

		public override void DrawInSimpleContainer(SpriteBatch spriteBatch, Container container, Color tintColor, Color behindTint, Rectangle localItemCellBounds)
		{
			// This centres the item in its cell using integer halves. For a cell at X 10 with
			// width 32 and an item 16 wide: 10 + 16 - 8 = 18, before scaling.
			Vector2 drawPosition = new Vector2(((float)(localItemCellBounds.X + localItemCellBounds.Width / 2 - Width / 2) * UIElement.UIELEMENT_SCALE_VECTOR.X) + container.X, ((float)(localItemCellBounds.Y + localItemCellBounds.Height / 2 - Height / 2) * UIElement.UIELEMENT_SCALE_VECTOR.Y) + container.Y);
			if (_amount == 1)
			{
				Draw(spriteBatch, drawPosition, Color.White);
				return;
			}
			Draw(spriteBatch, drawPosition + new Vector2(MULTIPLE_QUANTITY_SHIFT, 0), behindTint, true);
			Draw(spriteBatch, drawPosition, Color.White);
		}

		public override void DrawInWorld(SpriteBatch spriteBatch)
		{
			// This adds the map's horizontal loop offset so the item is drawn at the right place
			// on a wrapping map.
			float x = _map.DetermineEntityLoopOffsetX(this);
			Vector2 drawPosition = new Vector2(x + DisplayPos.X, DisplayPos.Y);
			
			if (_amount == 1)
			{
				Draw(spriteBatch, drawPosition, Color.White);
				return;
			}
			Draw(spriteBatch, drawPosition + new Vector2(MULTIPLE_QUANTITY_SHIFT, 0), Color.LightGray, true);
			Draw(spriteBatch, drawPosition, Color.White);
		}

		public override void DrawScreenCentered(SpriteBatch spriteBatch, float screenX, float screenY, float scale, float alpha = 1, float rotation = 0)
		{
			Vector2 drawPosition = new Vector2(screenX - Width / 2, screenY - Height / 2);
			if (_amount == 1)
			{
				Draw(spriteBatch, drawPosition, Color.White, false, rotation);
				return;
			}
			Draw(spriteBatch, drawPosition + new Vector2(MULTIPLE_QUANTITY_SHIFT, 0), Color.LightGray, true, rotation);
			Draw(spriteBatch, drawPosition, Color.White, false, rotation);
		}

		public void Draw(SpriteBatch spriteBatch, Vector2 drawPosition, Color tintColor, bool drawBehind = false, float rotation = 0)
		{
			// The depleted case changes SpriteBounds only for this draw; the line at the end of
			// the method restores it so the swap does not persist.
			Rectangle defaultSpriteBounds = SpriteBounds;

			// Battery is depleted
			if (DepletedSpriteName != null && BatteryCharge <= 0)
				SpriteBounds = DepletedSpriteBounds;

			// Draw things like LED backdrop
			if (ChargeBarBackdropSpriteName != null)
			{
				// The sprite is placed at the offset plus half the item size, with half the item
				// size as origin, so it turns by the same rotation as the battery.
				spriteBatch.Draw(Texture, drawPosition + new Vector2(ChargeBarDrawOffset[0], ChargeBarDrawOffset[1]) + new Vector2(Width / 2, Height / 2), ChargeBarBackdropSpriteBounds, tintColor, rotation, new Vector2(Width / 2, Height / 2), Vector2.One, SpriteEffects.None, 0);
			}

			// Draw the actual LED charge bar
			if (ChargeBarSpriteName != null)
			{
				// Find actual draw position rotated vertical
				Vector2 rotatedDrawPos = drawPosition + new Vector2(ChargeBarDrawOffset[0], ChargeBarDrawOffset[1] + ChargeBarSpriteBounds.Height);
				// The bar is anchored at its bottom-left (origin 0, height). The anchor is
				// computed unrotated and then rotated about the item centre, so the bar follows
				// the battery's rotation.
				rotatedDrawPos = SignsOfLife.Utils.GeomUtils.rotatePoint(rotatedDrawPos, drawPosition + new Vector2(Width / 2, Height / 2), rotation);

				float chargeRatio = BatteryCharge / BatteryCapacity;
				// At a ratio of zero or less nothing is drawn. Otherwise the vertical scale
				// shrinks the bar toward its bottom anchor: a charge of 30 with a capacity of 120
				// gives 0.25, which draws a quarter-height bar.
				if (chargeRatio > 0)
				{
					spriteBatch.Draw(Texture, rotatedDrawPos, ChargeBarSpriteBounds, tintColor, rotation, new Vector2(0, ChargeBarSpriteBounds.Height), new Vector2(1, chargeRatio), SpriteEffects.None, 0);
				}
			}

			// Draw the battery itself
			spriteBatch.Draw(Texture, drawPosition + new Vector2(Width / 2, Height / 2), SpriteBounds, tintColor, rotation, new Vector2(Width / 2, Height / 2), Vector2.One, SpriteEffects.None, 0);

			SpriteBounds = defaultSpriteBounds;
		}

		public override void Use(PlayerEntity playerEntity)
		{
			// Equip the MEG with this battery
			if (!IsInWorld && GetRootContainer() == SpaceGame._playerEntity.GetInventory())
			{
				if (playerEntity == SpaceGame._playerEntity)
				{
					Container container = getContainer();
					if (SpaceGame._hud._gumpMEG.Equip(playerEntity, this) && container != null)
					{
						container.RemoveItem(this);
					}
				}
			}
			else if (SpaceGame._playerEntity.AIEntity.CanInterrupt())
			{
				SpaceGame._playerEntity.AIEntity.SayQuiet(AIEmotionalStateType.AI_NORMAL, "You can only equip that from your inventory.");
			}
		}

		// Used to load the cached rectangles for drawing
		public static void ParseJson(NewBattery newBattery, string modDirectoryPath)
		{
			// A null name skips the lookup and leaves that rectangle at its default.
			if (newBattery.ChargeBarBackdropSpriteName != null)
			{
				newBattery.ChargeBarBackdropSpriteBounds = ContentHandler.GetRuntimeCompiledRectangle(newBattery.InventoryTextureDictionary, newBattery.ChargeBarBackdropSpriteName);
			}
			if (newBattery.ChargeBarSpriteName != null)
			{
				newBattery.ChargeBarSpriteBounds = ContentHandler.GetRuntimeCompiledRectangle(newBattery.InventoryTextureDictionary, newBattery.ChargeBarSpriteName);
			}
			if (newBattery.DepletedSpriteName != null)
			{
				newBattery.DepletedSpriteBounds = ContentHandler.GetRuntimeCompiledRectangle(newBattery.InventoryTextureDictionary, newBattery.DepletedSpriteName);
			}
		}

		public override void PostJSONInitialization(string uniqueModName)
		{
			base.PostJSONInitialization(uniqueModName);
			// This records SpriteBounds once base initialisation has resolved it.
			_defaultSpriteBounds = SpriteBounds;
		}

		public override void WriteXMLAttributes(XmlWriter xmlWriter)
		{
			base.WriteXMLAttributes(xmlWriter);
			xmlWriter.WriteStartAttribute("BatteryCharge");
			// Invariant culture keeps the decimal separator the same across locales, matching the
			// parse in ReadXMLAttributes.
			xmlWriter.WriteString(BatteryCharge.ToString(System.Globalization.CultureInfo.InvariantCulture));
			xmlWriter.WriteEndAttribute();
			xmlWriter.WriteStartAttribute("BatteryCapacity");
			xmlWriter.WriteString(BatteryCapacity.ToString(System.Globalization.CultureInfo.InvariantCulture));
			xmlWriter.WriteEndAttribute();
		}

		public override void ReadXMLAttributes(XElement itemXMLData)
		{
			base.ReadXMLAttributes(itemXMLData);
			// A missing attribute leaves the current value unchanged.
			if (itemXMLData.Attribute("BatteryCharge") != null)
			{
				BatteryCharge = float.Parse(itemXMLData.Attribute("BatteryCharge").Value, System.Globalization.CultureInfo.InvariantCulture);
			}
			if (itemXMLData.Attribute("BatteryCapacity") != null)
			{
				BatteryCapacity = float.Parse(itemXMLData.Attribute("BatteryCapacity").Value, System.Globalization.CultureInfo.InvariantCulture);
			}
		}

		public override void NetworkSerialize(System.IO.BinaryWriter outmsg)
		{
			base.NetworkSerialize(outmsg);
			// The order must match NetworkDeserialize: base data first, then charge, then
			// capacity, each as a 4-byte float.
			outmsg.Write(BatteryCharge);
			outmsg.Write(BatteryCapacity);
		}

		public override void NetworkDeserialize(System.IO.BinaryReader inmsg)
		{
			base.NetworkDeserialize(inmsg);
			BatteryCharge = inmsg.ReadSingle();
			BatteryCapacity = inmsg.ReadSingle();
		}
	}
}
