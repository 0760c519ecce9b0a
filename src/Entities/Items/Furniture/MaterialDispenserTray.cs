/*
 * Implements a placeable tray that lights its surroundings, keeps a particle effect and a faint
 * glow running, and holds items given to AddHoveringItems floating above it with a slow bob. Four
 * parallel lists store each hovering item and its state at one shared index, so every add and
 * every removal must touch all four together. Each Update first advances every bob phase in
 * UpdateGraphics. It then pins each item that is still in the world and above the tray at a height
 * taken from that phase, and drops any that are not.
 */
using System;
using System.Collections.Generic;
using SignsOfLife.Utils;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoGame;
using Microsoft.Xna.Framework.Input;
using SignsOfLife.Maps;
using SignsOfLife.Particles;
using SignsOfLife.Network;
using SignsOfLife.UI;

namespace SignsOfLife.Entities.Items.Furniture
{
    class MaterialDispenserTray : Placeable
    {
        private static string _myName = "Material Dispenser Tray";

        private int _pID;
        private Rectangle _glowBounds;

        private List<InventoryItem> _hoveringItems = new List<InventoryItem>();
        private List<float> _hoveringOffsets = new List<float>();
        private List<bool> _hoveringStates = new List<bool>();
        /// <summary>
        /// X holds the phase in radians, between 0 and π; Y holds its cosine; Z holds the
        /// direction, +1 for rising and -1 for falling.
        /// </summary>
        private List<Vector3> _hoveringSinValues = new List<Vector3>();

        public MaterialDispenserTray()
            : base(_myName, "material_dispenser_tray")
        {
            Name = _myName;
            Description = "A precision manufactured plastic and steel desk.";
            StandOn = true;
            StandOnOptional = true;
            IsFlippable = false;
            NewInventoryItemType = InventoryItemType.MATERIAL_DISPENSER_TRAY;
            PlaceableLevel = PLACEABLE_LEVEL.REINFORCED_STEEL;
            CanAttachBackground = true;

            SetAllSprites(_spriteBounds);

            _pID = ParticleHandler.GetNextParticleID();
            _glowBounds = ContentHandler.GetItemTextureBounds("material_dispenser_trayFX");
        }

        public override void Update(GameTime gameTime, Map map)
        {
            base.Update(gameTime, map);

            UpdateGraphics(gameTime);

            map.LightRadiusSimple(CurGlobalCenter, 6);

            ParticleHandler.TriggerManagedPersistent(_pID, "ParticleEffects/material_dispenser_tray", new Vector2((X + (Width / 2)), Y), ParticleDepth.OVER_LIGHTING);

            // Runs backwards so that RemoveAt does not shift items that are still to be visited.
            for (int i = _hoveringItems.Count - 1; i >= 0; i--)
            {
                InventoryItem currentItem = _hoveringItems[i];
                // The capture zone spans the tray's width and runs from 128 units above its top
                // down to its bottom. An item whose centre leaves the zone, or that leaves the
                // world, is released.
                if (currentItem.IsInWorld && GeomUtils.IsWithinBounds(currentItem.CurGlobalCenter.X, currentItem.CurGlobalCenter.Y, new Rectangle((int)X, (int)Y - 128, Width, Height + 128)))
                {
                    float curStateOffset = _hoveringOffsets[i];
                    bool curState = _hoveringStates[i];
                    Vector3 sinVector = _hoveringSinValues[i];

                    float ypos = sinVector.Y;

                    _hoveringOffsets[i] = curStateOffset;
                    _hoveringStates[i] = curState;

                    // The item's bottom settles 10 units above the tray top, plus or minus
                    // cos(phase)/π times 10, which is about 3.2 units either way.
                    currentItem.Y = Y - currentItem.Height - 10 + (ypos / (float)Math.PI) * 10f;
                    currentItem.DisplayY = currentItem.Y;
                    // Zeroing the velocity and skipping gravity every frame keep physics from
                    // pulling the item down between placements.
                    currentItem.VelY = 0;
                    currentItem._ignoreGravityThisUpdate = true;
                }
                else
                {
                    _hoveringItems.RemoveAt(i);
                    _hoveringOffsets.RemoveAt(i);
                    _hoveringStates.RemoveAt(i);
                    _hoveringSinValues.RemoveAt(i);
                }
            }
        }

        public override void DrawInWorld(SpriteBatch spriteBatch)
        {
            base.DrawInWorld(spriteBatch);

            // The glow is drawn 33 units above the tray top at 35% opacity, after the base sprite.
            spriteBatch.Draw(UIElement.UI_ELEMENT_TEXTURE, new Vector2(X + 1, Y - 33), _glowBounds, Color.White * 0.35f);
        }

        public void AddHoveringItems(InventoryItem item)
        {
            _hoveringItems.Add(item);
            _hoveringOffsets.Add(10f);
            _hoveringStates.Add(true);
            // New entries start at phase 0 and rising; the π in Y is replaced by UpdateGraphics
            // before Update reads it.
            _hoveringSinValues.Add(new Vector3(0, (float)Math.PI, 1));
        }

        private void UpdateGraphics(GameTime gameTime)
        {
            float speed = 2f;

            int totalCount = _hoveringSinValues.Count;
            for (int j = 0; j < totalCount; j++)
            {
                Vector3 sinVector = _hoveringSinValues[j];
                float rads = sinVector.X;

                bool goingDown = false;
                if (sinVector.Z < 0)
                    goingDown = true;

                if (goingDown)
                {
                    // At speed 2 the phase takes about 1.57 seconds to cross from 0 to π, so a
                    // full bob cycle takes about 3.14 seconds.
                    rads -= (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000d * speed);
                    if (rads <= 0)
                    {
                        rads = 0;
                        goingDown = false;
                    }
                }
                else
                {
                    rads += (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000d * speed);
                    // Reaching π clamps the phase and turns it downward; reaching 0 above does the
                    // same in the other direction.
                    if (rads >= Math.PI)
                    {
                        rads = (float)Math.PI;
                        goingDown = true;
                    }
                }

                sinVector.X = rads;
                sinVector.Y = (float)Math.Cos(rads);
                if (goingDown)
                {
                    sinVector.Z = -1;
                }
                else
                    sinVector.Z = 1;

                _hoveringSinValues[j] = sinVector;
            }
        }
    }
}
