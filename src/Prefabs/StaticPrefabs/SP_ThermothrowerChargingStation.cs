/*
 * A placeable station that refills the local player's Thermothrower. A right-click while the
 * station is idle or default records the clicking player, holsters the gun if it is held and
 * switches to the networked "charge" state. When the charge animation finishes,
 * KeyframeTriggerEvent returns the station to idle on the host and refills ammo on the machine
 * whose local player started the charge. Each Update, an empty Thermothrower near the station
 * keeps an outline timer running, and Draw paints a silhouette outline while that timer is
 * positive. Save and network overrides only defer to the base class.
 */
using System.IO;
using System.Xml;
using System.Xml.Linq;
using Demina;
using log4net;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using ProjectMercury;
using ProjectMercury.Renderers;
using SignsOfLife.Entities;
using SignsOfLife.Entities.Enemies;
using SignsOfLife.Entities.HeldItems;
using SignsOfLife.Entities.HeldItems.Guns;
using SignsOfLife.Entities.Items;
using SignsOfLife.Network;
using SignsOfLife.Prefabs;
using SignsOfLife.UI;
using SignsOfLife.Utils;

namespace SignsOfLife.Prefabs.StaticPrefabs
{
    class SP_ThermothrowerChargingStation : RiggedStaticPrefab
    {
        // normal tile data
        // start point is bottom center (the X on the image)
        // need to include both adjacent tiles
        static private int[,] _tileData = new int[3, 3] {
                                                            {TILE_TYPE_FLOOR, TILE_TYPE_FLOOR, TILE_TYPE_FLOOR},
                                                            {TILE_TYPE_FLOOR, TILE_TYPE_FLOOR, TILE_TYPE_FLOOR},
                                                            {TILE_TYPE_SOLID, TILE_TYPE_SOLID, TILE_TYPE_SOLID}
                                                        };

        private static string _textureDictionaryPath = "Animations/Prefabs/StaticPrefabs/ThermothrowerChargingStation/thermothrowerChargingStationDict";

        /// <summary>
        /// Counts down in Update, and Draw shows the outline only while it is positive. Update
        /// resets it to 100 each frame the gun qualifies, so the outline lasts about 100 ms after
        /// that stops.
        /// </summary>
        private float _showOutlineTimeMS = 0;
        private Texture2D _texture;
        private TextureBounds _outlineBounds;
        /// <summary>
        /// Set in RightClicked and compared with the local player when the charge animation ends.
        /// It is cleared afterwards.
        /// </summary>
        private PlayerEntity _chargingPlayer;

        public SP_ThermothrowerChargingStation() : base("Thermothrower Charging Station", _tileData, StaticPrefabType.THERMOTHROWER_CHARGING_STATION)
        {
            _cutOutBounds = true;

            _density = 256;

            AnimationPlayer.AddAnimation("idle", ContentHandler.GetAnimation("Animations/Prefabs/StaticPrefabs/ThermothrowerChargingStation/thermothrower_charging_station_idle"));
            AnimationPlayer.AddAnimation("idleBattery", ContentHandler.GetAnimation("Animations/Prefabs/StaticPrefabs/ThermothrowerChargingStation/thermothrower_charging_station_idleBattery"));
            AnimationPlayer.AddAnimation("charge", ContentHandler.GetAnimation("Animations/Prefabs/StaticPrefabs/ThermothrowerChargingStation/thermothrower_charging_station_charge"));
            AnimationPlayer.AddAnimation("charged", ContentHandler.GetAnimation("Animations/Prefabs/StaticPrefabs/ThermothrowerChargingStation/thermothrower_charging_station_charged"));

            AnimationPlayer.StartAnimation("idle", false);

            // Added to Position when Draw places the animation.
            _animationOffset.X = 43;
            _animationOffset.Y = 48;

            HasCursorOverride = true;
            Description = "This is a charging station for the Thermothrower.";

            TextureDictionary textureDict = ContentHandler.getTextureDictionary(_textureDictionaryPath);
            _texture = textureDict.Texture;
            // A region of the same texture dictionary, drawn as the outline in Draw.
            _outlineBounds = ContentHandler.getTextureBounds("base_outline", _textureDictionaryPath);

            CodexCategory = "Hephaestus Technology";
        }

        protected override void KeyframeTriggerEvent(object sender, Demina.KeyframeTriggerEventArgs e)
        {
            // Reacts only to the end of the charge animation; completions of other animations are
            // ignored.
            if (e.TriggerString == "animationComplete" && _animationPlayer.CurrentAnimation == "charge")
            {
                // Only the host moves the station back to idle, with a network update.
                if (NetworkUtils.IsHost)
                {
                    SetState("idle", true);
                }

                // Ammo is refilled only where the local player is the one recorded by
                // RightClicked, so a charge started by another player fills nothing here.
                if (_chargingPlayer == SpaceGame._playerEntity)
                {
                    InventoryItem playerInvItem = SpaceGame._playerEntity.GetInventory().FindMatchingItem(InventoryItemType.THERMOTHROWER);
                    Thermothrower gun = playerInvItem as Thermothrower;
                    if (gun != null)
                    {
                        gun.FillAmmo();
                    }
                }
                // Cleared so that a later animation completion cannot refill the gun again.
                _chargingPlayer = null;
            }
        }

        public override CursorType GetCursorOverrideAtPoint(Vector2 globalPoint)
        {
            // Shows the USE cursor while the HUD reports this station as hovered, and no override
            // otherwise.
            if (NewHUD.IsHovering(this))
            {
                return CursorType.USE;
            }
            return CursorType.NULL;
        }

        public override void RightClicked(float globalMouseX, float globalMouseY)
        {
            // Clicks while charging or in any other state do nothing, so a charge cannot restart
            // mid-animation.
            if (State == "idle" || State == "default")
            {
                InventoryItem playerInvItem = SpaceGame._playerEntity.GetInventory().FindMatchingItem(InventoryItemType.THERMOTHROWER);
                Thermothrower gun = playerInvItem as Thermothrower;
                if (gun != null)
                {
                    _chargingPlayer = SpaceGame._playerEntity;
                    // The gun is put away before charging starts if it is the held item.
                    if (SpaceGame._playerEntity.HeldItem == gun)
                    {
                        SpaceGame._playerEntity.holster();
                    }
                    // Networked state change; finishing this animation drives
                    // KeyframeTriggerEvent.
                    SetState("charge", true);
                }
            }
        }

        public override void DropItems()
        {
            base.DropItems();
        }

        public override void Draw(SpriteBatch spriteBatch, Matrix transformMatrix)
        {
            // Opens its own batch with the scissor rasterizer state and closes it at the end of
            // Draw.
            spriteBatch.Begin(SpriteSortMode.FrontToBack, BlendState.AlphaBlend, null, null, _scissorRasterizerState, null, transformMatrix);

            _animationPlayer.Draw(ref spriteBatch, Color.White, new Vector2(Position.X + _animationOffset.X, Position.Y + _animationOffset.Y));

            // do highlight stuff
            if (_showOutlineTimeMS > 0)
            {
                Vector2 basePosition = GetGlobalBonePosition("hephaestus_charging_station_base");
                // Uses the AI entity's highlight alpha when there is one, otherwise full opacity.
                // The outline is then drawn at a fixed (18, 2) offset from Position.
                float alpha = 1.0f;

                if (SpaceGame._playerEntity.AIEntity != null)
                {
                    alpha = SpaceGame._playerEntity.AIEntity._highlightAlpha;
                }
                // draw sillohete outline
                spriteBatch.Draw(_texture, Position + new Vector2(18.0f, 2.0f), _outlineBounds.Location, Color.White * alpha);
            }
            spriteBatch.End();
        }

        public override void SetState(string state, bool networkUpdate, int alternateID = 0)
        {
            // The base call runs first, then State is set. A state name other than the four listed
            // only updates State and leaves the current animation running.
            base.SetState(state, networkUpdate, alternateID);

            State = state;
            
            if (state == "idle")
            {
                _animationPlayer.StartAnimation("idle", false);
            }
            else if (state == "idleBattery")
            {
                _animationPlayer.StartAnimation("idleBattery", false);
            }
            else if (state == "charge")
            {
                _animationPlayer.StartAnimation("charge", false);
            }
            else if (state == "charged")
            {
                _animationPlayer.StartAnimation("charged", false);
            }
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (_showOutlineTimeMS > 0)
            {
                // Example: with the timer at 100 and a 16 ms frame, it drops to 84.
                _showOutlineTimeMS -= (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            }
            {
                // Checked every frame, whatever the station's state.
                InventoryItem playerInvItem = SpaceGame._playerEntity.GetInventory().FindMatchingItem(InventoryItemType.THERMOTHROWER);
                Thermothrower gun = playerInvItem as Thermothrower;
                if (gun != null)
                {
                    // Counts only the ammo of the gun's current ammo type; zero or less counts as
                    // empty.
                    bool inactive = gun.GetAmmoRemaining(gun.CurAmmoType) <= 0;
                    if (inactive && GeomUtils.isWithin(SpaceGame._playerEntity.CurGlobalCenter, GlobalCenter, 200))
                    {
                        // Example: an empty gun while GeomUtils.isWithin reports the two centres
                        // within 200 sets the timer to 100 ms and asks the AI entity to highlight
                        // GlobalCenter.
                        _showOutlineTimeMS = 100;
                        if (SpaceGame._playerEntity.AIEntity != null)
                        {
                            SpaceGame._playerEntity.AIEntity.HighlightObject(GlobalCenter, 100);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This and the next three overrides add nothing to the base. The charging player and the
        /// outline timer are neither saved nor sent over the network.
        /// </summary>
        public override void WriteXMLAttributes(XmlWriter xmlWriter)
        {
            base.WriteXMLAttributes(xmlWriter);
        }

        public override void ReadXMLAttributes(XElement itemXMLData)
        {
            base.ReadXMLAttributes(itemXMLData);
        }

        public override void NetworkSerialize(BinaryWriter outmsg)
        {
            base.NetworkSerialize(outmsg);
        }

        public override void NetworkDeserializeProperties(BinaryReader binReader)
        {
            base.NetworkDeserializeProperties(binReader);
        }
    }
}
