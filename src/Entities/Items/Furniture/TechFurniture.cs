/*
 * Defines tech-themed furniture: three standable tables that differ only in sprite, text and
 * inventory type; a toilet container that a player can sit on; and a wall frame showing an overlay
 * picked by an integer display ID. Using the toilet may make the AI companion speak, but only when
 * every item inside is a dung type. The toilet's network messages carry the seated player's Steam
 * ID so other clients can re-seat that player. The frame's display ID is written to and read back
 * from both XML saves and network messages, and every path that sets it goes through SetDisplayID
 * so that the matching texture is loaded.
 */
using System;
using System.IO;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Steamworks;
using SignsOfLife.Entities.Items.Armor;
using SignsOfLife.Entities.Items.Containers;
using SignsOfLife.Entities.Plants;
using SignsOfLife.Entities.Player;
using SignsOfLife.Maps;
using SignsOfLife.Network;
using SignsOfLife.UI.Containers;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.Items.Furniture {
    /// <summary>
    /// All three tables set StandOn together with StandOnOptional, so they share the same standing
    /// behaviour.
    /// </summary>
    class TechTable : FurnitureItem {
        public TechTable() : base(sheetItemName: "tech_table_round") {
            Name = "Round Tech Table";
            Description = "A sweet techmological table.";

            StandOn = true;
            StandOnOptional = true;

            NewInventoryItemType = InventoryItemType.TECH_TABLE;
        }
    }

    class TechTableLarge : FurnitureItem {
        public TechTableLarge() : base(sheetItemName: "tech_table_large") {
            Name = "Large Tech Table";
            Description = "A sweet (large) techmological table.";

            StandOn = true;
            StandOnOptional = true;

            NewInventoryItemType = InventoryItemType.TECH_TABLE_LARGE;
        }
    }

    class TechTableSmall : FurnitureItem {
        public TechTableSmall() : base(sheetItemName: "tech_table_small") {
            Name = "Small Tech Table";
            Description = "A sweet (small) techmological table.";

            StandOn = true;
            StandOnOptional = true;

            NewInventoryItemType = InventoryItemType.TECH_TABLE_SMALL;
        }
    }



    class TechToilet : ContainerItem {
        /// <summary>
        /// The container UI is pointed back at this item right after the base constructor builds
        /// it, so UI actions can reach the physical toilet.
        /// </summary>
        public TechToilet() : base(0.0f, 0.0f, new ToiletContainer(100, 100), ContentHandler.GetItemTextureBounds("tech_toilet")) {
            Name = "Tech Toilet";
            Description = "My scrolls seem to suggest that this is some sort of religious shrine.";
            NewInventoryItemType = InventoryItemType.TECH_TOILET;
            GetContainerUI().SetPhysicalItem(this);

            HasCustomItemCollisions = true;
            // With custom collisions on, only this rectangle in sprite-local pixels collides, not
            // the whole sprite bounds.
            _itemCollisionRects.Add(new Rectangle(35, 0, 15, 7));
            IsFlippable = true;


            UseAnimationOffset = new Vector2(-3, 0);

            WorldCursorOverrideType = CursorType.USE;
        }

        public override void Use(PlayerEntity playerEntity) {
            base.Use(playerEntity);
            HandleAGISMessage(playerEntity);
        }

        /// <summary>
        /// Runs only when the AI can be interrupted. It walks the contents and stops at the first
        /// item that is not FECES, ANT_DUNG or TURD. For example, [FECES, TURD] leaves both flags
        /// true, so the flag is set and the line is spoken. [FECES, apple] clears the second flag,
        /// and an empty toilet never sets the first flag, so neither case speaks.
        /// </summary>
        private void HandleAGISMessage(PlayerEntity playerEntity) {
            if (playerEntity.AIEntity.CanInterrupt()) {
                bool somethingInContainer = false;
                bool inContainerAreEmptyOrPoo = true;

                foreach (InventoryItem curItem in GetContainerUI().Contents) {
                    if (curItem.NewInventoryItemType == InventoryItemType.FECES || curItem.NewInventoryItemType == InventoryItemType.ANT_DUNG || curItem.NewInventoryItemType == InventoryItemType.TURD) {
                        somethingInContainer = true;
                    } else {
                        inContainerAreEmptyOrPoo = false;
                        break;
                    }
                }

                // Both conditions must hold, because an empty container leaves
                // inContainerAreEmptyOrPoo true on its own.
                if (somethingInContainer & inContainerAreEmptyOrPoo) {
                    playerEntity.SetFlagValue("CHECKED_POOPY_TOILET", true);
                    playerEntity.AIEntity.SayQuiet(AIEmotionalStateType.AI_CONFUSED, "Well, I don't know what I expected...", 2);
                }
            }
        }

        /// <summary>
        /// Reaching the toilet seats a player with the sit, get-in and get-out animation names.
        /// Other entity types are ignored.
        /// </summary>
        public override void Reached(Entity entity) {
            if (entity is PlayerEntity) {
                ((PlayerEntity)entity).Mount(this, "sitToilet", "getInChair", "getOutChair");
            }
        }

        public override void RemovedFromWorld(Map map) {
            base.RemovedFromWorld(map);
            // The seated player is stood up so they are not left mounted on an item that is no
            // longer in the world.
            if (EntitySittingOnMe is PlayerEntity) {
                (EntitySittingOnMe as PlayerEntity).Stand();
            }
        }

        /// <summary>
        /// Wire layout after the base data is a bool for whether a player is seated, followed by
        /// the 64-bit Steam ID only when that bool is true. NetworkDeserialize reads the fields
        /// back in this same order.
        /// </summary>
        public override void NetworkSerialize(BinaryWriter outmsg) {
            base.NetworkSerialize(outmsg);
            PlayerEntity sittingEntity = EntitySittingOnMe as PlayerEntity;
            if (sittingEntity != null) {
                outmsg.Write(true);
                outmsg.Write((ulong)sittingEntity.SteamID);
            } else {
                outmsg.Write(false);
            }
        }

        public override void NetworkDeserialize(BinaryReader inmsg) {
            base.NetworkDeserialize(inmsg);
            if (inmsg.ReadBoolean()) {
                // The ID is read even when no matching player is found, which keeps the stream
                // aligned. In that case the null-conditional call simply skips the mount.
                NetworkUtils.GetPlayer(new CSteamID(inmsg.ReadUInt64()))?.Mount(this, "sitToilet", "getInChair", "getOutChair");
            }
        }
    }

    class TechWallDisplayFrame : Placeable {
        private static string _myName = "Small Wall Frame";
        private Texture2D _displayTexture;
        private int _displayID;

        public TechWallDisplayFrame() : base(_myName, sheetItemName: "wall_display_frame") {
            Name = _myName;
            Description = "A small wall display.";
            NewInventoryItemType = InventoryItemType.TECH_WALL_DISPLAY_FRAME;

            CanAttachBackground = true;

            // Every attachment state uses the same sprite bounds, so attaching the frame to the
            // background, the ground or the right side never changes the sprite.
            _defaultBounds = _spriteBounds;
            _attachedBackgroundBounds = _spriteBounds;
            _attachedGroundBounds = _spriteBounds;
            _attachedRight = _spriteBounds;

            _currentBounds = _defaultBounds;
        }

        public override void Update(GameTime gameTime, Map map) {
            base.Update(gameTime, map);
            // Each update adds a small dynamic light of radius 2 at the frame's centre.
            map.NaiveLightRadiusDynamic(CurGlobalCenter, 2.0f);
        }

        public override void DrawInWorld(SpriteBatch spriteBatch) {
            base.DrawInWorld(spriteBatch);

            if (_displayTexture != null) {
                // Color.White scaled by a random value between 0.8 and 1.0, including alpha, is
                // chosen anew on each draw, so the overlay flickers.
                spriteBatch.Draw(_displayTexture, Pos, _displayTexture.Bounds, Color.White * ((float)MathUtils.random.NextDouble() * 0.2f + 0.8f));
            }
        }

        public override void DrawInGridlessContainer(SpriteBatch spriteBatch, Container container, Color tintColor, Color behindTint) {
            base.DrawInGridlessContainer(spriteBatch, container, tintColor, behindTint);

            if (_displayTexture != null) {
                // The overlay is placed at the item's local position scaled by the UI scale and
                // offset by the container origin, and is drawn at that same scale.
                spriteBatch.Draw(_displayTexture, new Vector2(_localPosX * UI.UIElement.UIELEMENT_SCALE_VECTOR.X + container.X, _localPosY * UI.UIElement.UIELEMENT_SCALE_VECTOR.Y + container.Y), _displayTexture.Bounds, tintColor, 0, Vector2.Zero, UI.UIElement.UIELEMENT_SCALE_VECTOR, SpriteEffects.None, 0);
            }
        }

        public override void NetworkSerialize(BinaryWriter outmsg) {
            base.NetworkSerialize(outmsg);
            // Written as an Int32 after the base data, to match ReadInt32 in NetworkDeserialize.
            outmsg.Write(GetDisplayID());
        }

        public override void NetworkDeserialize(BinaryReader inmsg) {
            base.NetworkDeserialize(inmsg);
            SetDisplayID(inmsg.ReadInt32());
        }

        public override void WriteXMLAttributes(System.Xml.XmlWriter xmlWriter) {
            base.WriteXMLAttributes(xmlWriter);
            xmlWriter.WriteStartAttribute("DisplayID");
            xmlWriter.WriteString(GetDisplayID().ToString());
            xmlWriter.WriteEndAttribute();
        }

        public override void ReadXMLAttributes(XElement itemXMLData) {
            base.ReadXMLAttributes(itemXMLData);
            // The DisplayID attribute is expected to be present. The value goes through
            // SetDisplayID so the texture is reloaded, not just the field.
            int displayID = int.Parse(itemXMLData.Attribute("DisplayID").Value, System.Globalization.CultureInfo.InvariantCulture);

            SetDisplayID(displayID);
        }

        /// <summary>
        /// A null path clears the texture, and both draw methods then skip the overlay.
        /// </summary>
        private void SetDisplay(string displayTexturePath) {
            if (displayTexturePath != null) {
                _displayTexture = ContentHandler.GetTexture(displayTexturePath);
            } else {
                _displayTexture = null;
            }
        }

        public int GetDisplayID() {
            return _displayID;
        }

        /// <summary>
        /// The ID is stored even when it is unknown. Only IDs 1 to 8 map to a texture. For example,
        /// 3 loads the medbay overlay, while 0 or 9 clears it but is still saved and sent as given.
        /// </summary>
        public void SetDisplayID(int displayID) {
            _displayID = displayID;
            switch (displayID) {
                case 1:
                    SetDisplay("Sprites/Displays/wall_display_frame_mess");
                    break;
                case 2:
                    SetDisplay("Sprites/Displays/wall_display_frame_engineering");
                    break;
                case 3:
                    SetDisplay("Sprites/Displays/wall_display_frame_medbay");
                    break;
                case 4:
                    SetDisplay("Sprites/Displays/wall_display_frame_barracks");
                    break;
                case 5:
                    SetDisplay("Sprites/Displays/wall_display_frame_supplies");
                    break;
                case 6:
                    SetDisplay("Sprites/Displays/wall_display_frame_maintenance");
                    break;
                case 7:
                    SetDisplay("Sprites/Displays/wall_display_frame_suggestions");
                    break;
                case 8:
                    SetDisplay("Sprites/Displays/wall_display_frame_comm");
                    break;
                default:
                    SetDisplay(null);
                    break;
            }
        }
    }
}
