/*
 * Models a grill with a lid, a coal load and a lit flag, kept in step between players. Local input
 * goes through Use for the lid and ItemDroppedOnMe for coal; both change state at once and then
 * send an item action. DoItemAction applies incoming LIGHT, EXTINGUISH, ADD_COAL, OPEN and CLOSE
 * actions only on the host or when they come from the server. Update burns coal while lit, and on
 * the host it broadcasts EXTINGUISH when the coal runs out. The three state fields travel in
 * network snapshots and XML attributes in a fixed order, and the draw methods pick sprites from
 * them.
 */
using System;
using SignsOfLife.Utils;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoGame;
using Microsoft.Xna.Framework.Input;
using SignsOfLife.Maps;
using System.Globalization;
using SignsOfLife.Particles;
using SignsOfLife.UI.Containers;
using System.Xml;
using System.Xml.Linq;
using System.IO;
using Steamworks;
using SignsOfLife.Network;
using SignsOfLife.Entities.Items.Materials;
using SignsOfLife.UI;
using SignsOfLife.Audio;

namespace SignsOfLife.Entities.Items.Furniture
{
    class IronGrill : FurnitureItem
    {
        /// <summary>
        /// Lid state; the coal and fire overlays are drawn only while this is true.
        /// </summary>
        public bool Open = false;
        /// <summary>
        /// Coal load in units. ItemDroppedOnMe adds no more than _maxCoal allows, and Update burns
        /// it down but never below 0.
        /// </summary>
        public float CurCoal = 0f;
        public bool Lit = false;

        private Rectangle _openSprite;
        private Rectangle _coalUnlitSprite;
        private Rectangle _coalLitSprite;
        private Rectangle _coalDepletedUnlitSprite;
        private Rectangle _coalDepletedLitSprite;

        /// <summary>
        /// Amount added by the latest coal action, kept in a field so WriteItemActionAdditionalData
        /// can send it with the action.
        /// </summary>
        private int _coalAdded = 0;
        private float _maxCoal = 10f;

        /// <summary>
        /// Coal units burned per second of game time: one unit lasts 20 seconds and a full load of
        /// 10 lasts 200 seconds.
        /// </summary>
        private float COAL_BURN_PER_SECOND = 0.05f;

        /// <summary>
        /// Particle ID owned by this instance, so each grill's fire is tracked as its own managed
        /// persistent effect.
        /// </summary>
        private int _pIDFire = ParticleHandler.GetNextParticleID();

        public IronGrill() : base("iron_grill_closed")
        {
            Name = "Iron Grill";
            Description = "More convenient than a camp fire, but cooks animal flesh just as well. Open the lid, drop some coal on the grill and light it with a firestarter (or laser pistol if you're cool) in order to create a heat source.";

            NewInventoryItemType = InventoryItemType.IRON_GRILL;
            _openSprite = ContentHandler.GetItemTextureBounds("iron_grill_open");
            _coalUnlitSprite = ContentHandler.GetItemTextureBounds("iron_grill_charcoalOverlay_unlit");
            _coalLitSprite = ContentHandler.GetItemTextureBounds("iron_grill_charcoalOverlay_lit");
            _coalDepletedUnlitSprite = ContentHandler.GetItemTextureBounds("iron_grill_charcoalOverlay_unlit_depleted");
            _coalDepletedLitSprite = ContentHandler.GetItemTextureBounds("iron_grill_charcoalOverlay_lit_depleted");

            ProjectileCollisions = true;
            CanAcceptItem = true;
        }

        public override void Update(GameTime gameTime, Map map)
        {
            base.Update(gameTime, map);

            // Flames appear only when the grill is both lit and open. A closed lit grill still
            // burns coal below but shows no fire.
            if (Lit && Open)
            {
                ParticleHandler.TriggerManagedPersistent(_pIDFire, "ParticleEffects/iron_grill_fire", Pos + new Vector2(31, 22), ParticleDepth.OVER_LIGHTING);
            }

            if (Lit)
            {
                // Elapsed milliseconds are turned into seconds before being scaled by the burn
                // rate; a 16.7 ms frame burns about 0.00083 units.
                CurCoal -= (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000d) * COAL_BURN_PER_SECOND;
                if (CurCoal <= 0f)
                {
                    // Clamped to 0 so the last frame's overshoot never leaves a negative load,
                    // which CanIgnite and the draw code would otherwise see.
                    CurCoal = 0f;
                    Lit = false;
                    // Only the host sends EXTINGUISH to peers; every machine still clears Lit
                    // locally in the lines above.
                    if (NetworkUtils.IsHost)
                    {
                        SteamNetworkServer.SendItemActionToPeers(SpaceGame._playerEntity, this, ItemAction.EXTINGUISH, Vector2.Zero, 0);
                    }
                }
            }
        }

        public override void DroppedInBag()
        {
            base.DroppedInBag();

            // Putting the grill in a bag puts the fire out but keeps the coal load.
            Lit = false;
        }

        public override bool CanIgnite()
        {
            // Lighting is refused when the grill is already burning or has no coal left; a load of
            // 0.3 still counts as fuel.
            if (Lit || CurCoal <= 0f)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        public override void DoItemAction(ItemAction itemAction, bool fromServer, Vector2 additionalVector, int additionalInt, PlayerEntity fromPlayer = null)
        {
            // On a machine that is neither host nor handling a server message, the switch is
            // skipped and only the base call below runs.
            if (NetworkUtils.IsHost || fromServer)
            {
                switch (itemAction)
                {
                    case ItemAction.LIGHT:
                        Lit = true;
                        break;
                    case ItemAction.EXTINGUISH:
                        Lit = false;
                        break;
                    case ItemAction.ADD_COAL:
                        // The received count replaces _coalAdded and is added to the load without
                        // the _maxCoal limit that ItemDroppedOnMe applies.
                        _coalAdded = additionalInt;
                        CurCoal += _coalAdded;
                        break;
                    case ItemAction.OPEN:
                        Open = true;
                        break;
                    case ItemAction.CLOSE:
                        Open = false;
                        break;
                    default:
                        break;
                }
            }

            // The base class gets Vector2.Zero in place of additionalVector, and fromPlayer is not
            // passed on.
            base.DoItemAction(itemAction, fromServer, Vector2.Zero, additionalInt);
        }

        public override void DrawInGridlessContainer(SpriteBatch spriteBatch, Container container, Color tintColor, Color behindTint)
        {
            // Turns the item's local position in the container into screen space by scaling with
            // the UI scale and adding the container origin.
            Vector2 pos = new Vector2(_localPosX * UIElement.UIELEMENT_SCALE_VECTOR.X + container.X, _localPosY * UIElement.UIELEMENT_SCALE_VECTOR.Y + container.Y);

            if (Open)
            {
                // The open sprite is moved down by the height difference so that its bottom edge
                // lines up with the closed sprite's bottom.
                spriteBatch.Draw(UIElement.UI_ELEMENT_TEXTURE, pos + new Vector2(0, _spriteBounds.Height - _openSprite.Height), _openSprite, tintColor, 0f, Vector2.Zero, UIElement.UIELEMENT_SCALE_VECTOR, SpriteEffects.None, 0f);
                if (CurCoal > 0f)
                {
                    // In the container view, any coal at all shows the full unlit overlay,
                    // whatever the amount and whether or not it is lit.
                    spriteBatch.Draw(UIElement.UI_ELEMENT_TEXTURE, pos + new Vector2(13, 16), _coalUnlitSprite, tintColor, 0f, Vector2.Zero, UIElement.UIELEMENT_SCALE_VECTOR, SpriteEffects.None, 0f);
                    return;
                }
            }
            else
            {
                spriteBatch.Draw(UIElement.UI_ELEMENT_TEXTURE, pos, _spriteBounds, tintColor, 0f, Vector2.Zero, UIElement.UIELEMENT_SCALE_VECTOR, SpriteEffects.None, 0f);
            }
        }

        public override void DrawInGridlessContainer(SpriteBatch spriteBatch, Container container, Color color)
        {
            // Unlike the tinted overload, this one runs the base drawing first and then draws the
            // grill sprites on top.
            base.DrawInGridlessContainer(spriteBatch, container, color);

            Vector2 pos = new Vector2(_localPosX * UIElement.UIELEMENT_SCALE_VECTOR.X + container.X, _localPosY * UIElement.UIELEMENT_SCALE_VECTOR.Y + container.Y);

            if (Open)
            {
                spriteBatch.Draw(UIElement.UI_ELEMENT_TEXTURE, pos + new Vector2(0, _spriteBounds.Height - _openSprite.Height), _openSprite, color, 0f, Vector2.Zero, UIElement.UIELEMENT_SCALE_VECTOR, SpriteEffects.None, 0f);
                if (CurCoal > 0f)
                {
                    spriteBatch.Draw(UIElement.UI_ELEMENT_TEXTURE, pos + new Vector2(13, 16), _coalUnlitSprite, color, 0f, Vector2.Zero, UIElement.UIELEMENT_SCALE_VECTOR, SpriteEffects.None, 0f);
                    return;
                }
            }
            else
            {
                spriteBatch.Draw(UIElement.UI_ELEMENT_TEXTURE, pos, _spriteBounds, color, 0f, Vector2.Zero, UIElement.UIELEMENT_SCALE_VECTOR, SpriteEffects.None, 0f);
            }
        }

        public override void DrawInWorld(SpriteBatch spriteBatch)
        {
            // Horizontal offset that the map supplies for this entity, added to the display
            // position below.
            float newGlobalOffsetX = _map.DetermineEntityLoopOffsetX(this);
            // The draw position is the entity's centre. Paired with a centre origin, it makes
            // _rotation turn the sprite about its middle.
            Vector2 drawPos = new Vector2(newGlobalOffsetX + DisplayPos.X + (Width / 2), DisplayPos.Y + (Height / 2));

            if (Open)
            {
                spriteBatch.Draw(UIElement.UI_ELEMENT_TEXTURE, drawPos + new Vector2(0, _spriteBounds.Height - _openSprite.Height), _openSprite, Color.White, _rotation, new Vector2(Width / 2, Height / 2), 1f, SpriteEffects.None, 0f);
                if (CurCoal > 0f)
                {
                    // At 4 units or more the full coal overlay is drawn at (13,16); below 4, for
                    // example 3.9, the smaller depleted overlay is drawn at (20,20).
                    if (CurCoal >= 4)
                    {
                        spriteBatch.Draw(UIElement.UI_ELEMENT_TEXTURE, drawPos + new Vector2(13, 16), _coalUnlitSprite, Color.White, _rotation, new Vector2(Width / 2, Height / 2), 1f, SpriteEffects.None, 0f);
                    }
                    else
                    {
                        spriteBatch.Draw(UIElement.UI_ELEMENT_TEXTURE, drawPos + new Vector2(20, 20), _coalDepletedUnlitSprite, Color.White, _rotation, new Vector2(Width / 2, Height / 2), 1f, SpriteEffects.None, 0f);
                    }

                    if (Lit)
                    {
                        // A random alpha between 0.5 and 1.0, picked anew on every draw, makes the
                        // lit overlay flicker.
                        float alphaChange = 0.5f + (float)(MathUtils.random.NextDouble() * 0.5);
                        if (CurCoal >= 4)
                        {
                            spriteBatch.Draw(UIElement.UI_ELEMENT_TEXTURE, drawPos + new Vector2(4, 1), _coalLitSprite, Color.White * alphaChange, _rotation, new Vector2(Width / 2, Height / 2), 1f, SpriteEffects.None, 0f);
                            return;
                        }
                        else
                        {
                            spriteBatch.Draw(UIElement.UI_ELEMENT_TEXTURE, drawPos + new Vector2(12, 14), _coalDepletedLitSprite, Color.White * alphaChange, _rotation, new Vector2(Width / 2, Height / 2), 1f, SpriteEffects.None, 0f);
                            return;
                        }
                    }
                }
            }
            else
            {
                spriteBatch.Draw(UIElement.UI_ELEMENT_TEXTURE, drawPos, _spriteBounds, Color.White, _rotation, new Vector2(Width / 2, Height / 2), 1f, SpriteEffects.None, 0f);
            }
        }

        public override void Use(PlayerEntity playerEntity)
        {
            base.Use(playerEntity);

            // The lid flips locally first, and then the new state is sent as OPEN or CLOSE.
            Open = !Open;
            if (Open)
            {
                SteamNetworkClient.SendItemAction(SpaceGame._playerEntity, this, ItemAction.OPEN, Vector2.Zero);
            }
            else
            {
                SteamNetworkClient.SendItemAction(SpaceGame._playerEntity, this, ItemAction.CLOSE, Vector2.Zero);
            }
        }

        public override bool ItemDroppedOnMe(InventoryItem item)
        {
            // Only items of the coal type are taken, and only when they really are a Coal
            // instance.
            if (item.NewInventoryItemType == InventoryItemType.COAL)
            {
                Coal coal = item as Coal;
                if (coal != null)
                {
                    // Free space is cut down to whole units: with 7.3 loaded, 10 - 7.3 = 2.7 gives
                    // 2. At 9.5 or more it gives 0, so nothing is added.
                    int maxAmount = (int)(_maxCoal - CurCoal);
                    if (maxAmount > 0)
                    {
                        // Example: a stack of 5 with room for 2 keeps 3, raises the load by 2, and
                        // returns false because the stack still exists.
                        if (coal.Amount > maxAmount)
                        {
                            coal.Amount -= maxAmount;

                            _coalAdded = maxAmount;
                            CurCoal += _coalAdded;

                            SteamNetworkClient.SendItemAction(SpaceGame._playerEntity, this, ItemAction.ADD_COAL, Vector2.Zero, _coalAdded);

                            return false;
                        }
                        else
                        {
                            // A stack that fits completely is marked dead and added in full; this
                            // is the only path that returns true.
                            coal.IsDead = true;

                            _coalAdded = coal.Amount;
                            CurCoal += _coalAdded;

                            SteamNetworkClient.SendItemAction(SpaceGame._playerEntity, this, ItemAction.ADD_COAL, Vector2.Zero, _coalAdded);
                            return true;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            return false;
        }

        public override void WriteItemActionAdditionalData(BinaryWriter binWriter)
        {
            // Sends only the coal count, as one Int32; ReadItemActionAdditionalData must read back
            // exactly this value.
            binWriter.Write(_coalAdded);
        }

        public override void ReadItemActionAdditionalData(BinaryReader binReader)
        {
            _coalAdded = binReader.ReadInt32();
        }

        public override void NetworkSerialize(BinaryWriter outmsg)
        {
            base.NetworkSerialize(outmsg);

            // Written after the base fields in the order CurCoal, Lit, Open; NetworkDeserialize
            // must read them back in that same order.
            outmsg.Write(CurCoal);
            outmsg.Write(Lit);
            outmsg.Write(Open);
        }

        public override void NetworkDeserialize(BinaryReader inmsg)
        {
            base.NetworkDeserialize(inmsg);

            CurCoal = inmsg.ReadSingle();
            Lit = inmsg.ReadBoolean();
            Open = inmsg.ReadBoolean();
        }

        public override void WriteXMLAttributes(XmlWriter xmlWriter)
        {
            base.WriteXMLAttributes(xmlWriter);

            xmlWriter.WriteStartAttribute("CurCoal");
            // The invariant culture keeps the decimal separator as '.', so the float parses back
            // the same way on any locale.
            xmlWriter.WriteString(CurCoal.ToString(CultureInfo.InvariantCulture));
            xmlWriter.WriteEndAttribute();
            xmlWriter.WriteStartAttribute("Lit");
            // bool.ToString writes True or False, which Boolean.Parse in ReadXMLAttributes
            // accepts.
            xmlWriter.WriteString(Lit.ToString());
            xmlWriter.WriteEndAttribute();
            xmlWriter.WriteStartAttribute("Open");
            xmlWriter.WriteString(Open.ToString());
            xmlWriter.WriteEndAttribute();
        }

        public override void ReadXMLAttributes(XElement itemXMLData)
        {
            base.ReadXMLAttributes(itemXMLData);

            // Each attribute is optional; if one is missing, the field keeps its current value.
            if (itemXMLData.Attribute("CurCoal") != null)
            {
                CurCoal = float.Parse(itemXMLData.Attribute("CurCoal").Value, System.Globalization.CultureInfo.InvariantCulture);
            }
            if (itemXMLData.Attribute("Lit") != null)
            {
                Lit = Boolean.Parse(itemXMLData.Attribute("Lit").Value);
            }
            if (itemXMLData.Attribute("Open") != null)
            {
                Open = Boolean.Parse(itemXMLData.Attribute("Open").Value);
            }
        }
    }
}
