/*
 * Runs an alien altar on the map as a string-named state machine. A keystone moves it from
 * "default" to "keystoneInserted", and a mnemonic item then moves it to "activated". Activation
 * plays a timed sequence in Update. An additive overlay fades in, then glyph pixels fly from the
 * keystone slots to three orb points. After a delay, pixels from the linked device stream out and
 * are thinned away. When no pixels remain, the altar switches to "deactivated", closes open
 * xenolith room doors in every chunk and sets map and player flags. Draw layers the base sprite,
 * the discharged fade and the device sprites, then adds the overlay and pixels in additive
 * batches.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Audio;
using SignsOfLife.Entities;
using SignsOfLife.Entities.Items;
using SignsOfLife.Maps;
using SignsOfLife.Particles;
using SignsOfLife.UI.Gumps;
using SignsOfLife.Utils;
using System;
using System.Collections.Generic;

namespace SignsOfLife.Prefabs.StaticPrefabs
{
    internal class SP_XenoidActivationAltar : SpriteStaticPrefab
    {
        /// <summary>
        /// Looks up every sprite rectangle once: altar states and device overlays from the intro
        /// prefab sheet, and glyph shapes from the compiled pixelize map. It also reserves five
        /// particle IDs so Update can re-trigger the same persistent effects every frame.
        /// _cutOutBounds is false, so Draw skips the scissor clipping path.
        /// </summary>
        public SP_XenoidActivationAltar() : base("Xenoid Activation Altar", _tileData, StaticPrefabType.XENOID_ACTIVATION_ALTAR, "SpriteSheets/introPrefabSpriteSheet")
        {
            this._cutOutBounds = false;
            this.State = "default";
            this._defaultBounds = ContentHandler.GetIntroPrefabTextureBounds("xenoid_activation_altar");
            this._currentBounds = this._defaultBounds;
            this._activeBounds = ContentHandler.GetIntroPrefabTextureBounds("xenoid_activation_altar_active");
            this._dischargedBounds = ContentHandler.GetIntroPrefabTextureBounds("xenoid_activation_altar_discharged");
            this._overlayBounds = ContentHandler.GetIntroPrefabTextureBounds("xenoid_activation_altar_key_overlay");
            this._alienDeviceBounds = ContentHandler.GetIntroPrefabTextureBounds("matter_mnemonic_unlinked");
            this._blowoutOverlayBounds = ContentHandler.GetIntroPrefabTextureBounds("keystoneOverlay");
            this._activeDeviceBounds = ContentHandler.GetIntroPrefabTextureBounds("matter_mnemonic_linked");
            this._pixelizeTexture = ContentHandler.GetTexture("SpriteSheets/pixelizeTexture");
            this._pxlKeystoneLeftBounds = ContentHandler.GetCompiledRectangle(_pixelizeTextureMapPath, "asteroid_xenite_keystone_left");
            this._pxlKeystoneRightBounds = ContentHandler.GetCompiledRectangle(_pixelizeTextureMapPath, "asteroid_xenite_keystone");
            this._pxlKeystoneLargeBounds = ContentHandler.GetCompiledRectangle(_pixelizeTextureMapPath, "asteroid_xenoid_keystone_large");
            this._pxlActiveAlienDeviceBounds = ContentHandler.GetCompiledRectangle(_pixelizeTextureMapPath, "matter_mnemonic_linked");
            this._pIDHotOrb0 = ParticleHandler.GetNextParticleID();
            this._pIDHotOrb1 = ParticleHandler.GetNextParticleID();
            this._pIDHotOrb2 = ParticleHandler.GetNextParticleID();
            this._pIDLeftEye = ParticleHandler.GetNextParticleID();
            this._pIDRightEye = ParticleHandler.GetNextParticleID();
            this._requiresFloor = false;
            this.CanFlip = false;
            this.CanAcceptItem = true;
            this._density = 512;
            this.HasCursorOverride = true;
            this.Description = "My scans cannot deduce the purpose or composition of this device. There are 2 conspicuous slots, but their purpose is also unknown.";
            this.CodexCategory = "Alien Technology";
        }

        /// <summary>
        /// Converts the mouse point to altar-local space and tests it against Width and Height with
        /// strict inequalities. Points exactly on an edge return NULL. For example, with X = 100, a
        /// global X of 100 gives local 0 and is outside.
        /// </summary>
        public override CursorType GetCursorOverrideAtPoint(Vector2 globalPoint)
        {
            Vector2 localPoint = new Vector2(globalPoint.X - (float)this.X, globalPoint.Y - (float)this.Y);

            if (localPoint.X > 0f && localPoint.X < (float)this.Width &&
                localPoint.Y > 0f && localPoint.Y < (float)this.Height)
            {
                return CursorType.USE;
            }

            return CursorType.NULL;
        }

        /// <summary>
        /// Handles a dragged inventory item. Only the keystone branch returns true. The mnemonic
        /// branch changes state or shows the device but still returns false.
        /// </summary>
        public override bool ItemDroppedOnMe(InventoryItem item, Vector2 globalMousePosition)
        {
            // A keystone is taken only in "default". It is marked dead so it leaves the inventory,
            // and the altar switches to "keystoneInserted" with a network update.
            if(this.State == "default" && item.NewInventoryItemType == InventoryItemType.XENITE_KEYSTONE)
            {
                AudioHandler.PlayPositionalSoundFX("xenolith_altar_input", this.GlobalCenter, 0f);
                item.IsDead = true;
                this._keystoneInserted = true;
                GameInput._hackyReturnValue = true;
                this.SetState("keystoneInserted", true);
                return true;
            }
            // With no keystone yet, the mnemonic is shown for 1000 ms, after which Update hides it
            // and the AI remarks that nothing happened. With the keystone in place, the altar
            // switches straight to "activated".
            if ((this.State == "default" || this.State == "keystoneInserted") &&
                item.NewInventoryItemType == InventoryItemType.ALIEN_MNEMONIC)
            {
                AudioHandler.PlayPositionalSoundFX("xenolith_altar_input", this.GlobalCenter, 0f);

                if (!this._keystoneInserted)
                {
                    this._alienDeviceInserted = true;
                    this._removeAlienDeviceTimeMS = 1000f;
                }
                else
                {
                    this._alienDeviceInserted = true;
                    this.SetState("activated", true);
                }
            }

            return false;
        }

        /// <summary>
        /// State is assigned before the switch, so the base call and later Update checks see the
        /// new value. An unrecognised state name only changes State and is forwarded to the base.
        /// </summary>
        public override void SetState(string state, bool networkUpdate, int alternateID = 0)
        {
            this.State = state;
            switch (state)
            {
                // Resets every flag, fade and timer to the untouched look so the sequence can run
                // again, for example from the debug right-click.
                case "default":
                    this._transitionToDeactivated = false;
                    this._alienDeviceInserted = false;
                    this._keystoneInserted = false;
                    this._blowoutOverlay = false;
                    this._emittingActiveDevice = false;
                    this._deactivatedAlpha = 0f;
                    this._removeAlienDeviceTimeMS = 0f;
                    this._blowoutOverlayAlpha = 0f;
                    this._hotOrbParticleTimeMS = 0f;
                    this._timeTillHotOrbsMS = 0f;
                    this._activeDeviceAlpha = 0f;
                    this._currentBounds = this._defaultBounds;
                    break;
                case "keystoneInserted":
                    this._currentBounds = this._activeBounds;
                    this._keystoneInserted = true;
                    break;
                // Setting _blowoutOverlay starts the chain in Update: overlay fade, then glyph
                // pixels, then the hot-orb countdown.
                case "activated":
                    this._currentBounds = this._activeBounds;
                    this._blowoutOverlay = true;
                    this._keystoneInserted = true;
                    break;
                // If the device is still showing, it is hidden after 2000 ms. Because State is
                // "deactivated" by then, the AI stays silent. _deactivatedAlpha restarts at 0, so
                // the discharged layer fades back in.
                case "deactivated":
                    if(this._alienDeviceInserted)
                    {
                        this._removeAlienDeviceTimeMS = 2000f;
                    }
                    this._deactivatedAlpha = 0f;
                    this._currentBounds = this._dischargedBounds;
                    this._keystoneInserted = true;
                    break;
            }
            base.SetState(state, networkUpdate, alternateID);
        }

        /// <summary>
        /// With the debug view open, a right-click always resets the altar to "default" and does
        /// nothing else.
        /// </summary>
        public override void RightClicked(float globalMouseX, float globalMouseY)
        {
            base.RightClicked(globalMouseX, globalMouseY);

            if (GameInput.DebugOpen)
            {
                this.SetState("default", true);
                return;
            }

            // A mnemonic in the player's inventory acts like dropping it on the altar, but the
            // item itself is not consumed here.
            if ((this.State == "default" || this.State == "keystoneInserted") &&
                SpaceGame._playerEntity.GetKeyItemIfExists(InventoryItemType.ALIEN_MNEMONIC) != null)
            {
                if (this._keystoneInserted)
                {
                    this._alienDeviceInserted = true;
                    this.SetState("activated", true);
                }else
                {
                    this._alienDeviceInserted = true;
                    this._removeAlienDeviceTimeMS = 1000f;
                }
                return;
            }
            // Without the mnemonic, the AI gives a hint in the two pre-activation states, but only
            // if it can interrupt what it is saying.
            if (this.State == "default" || this.State == "keystoneInserted")
            {
                if (SpaceGame._playerEntity.AIEntity.CanInterrupt())
                {
                    SpaceGame._playerEntity.AIEntity.SayQuiet(AIEmotionalStateType.AI_DISTRESSED, "You don't seem to have the item that fits there. It must be around here somewhere.", 1f);
                }
            }
        }

        /// <summary>
        /// Builds flying pixels from one glyph rectangle of the pixelize texture. colorArray must
        /// be that texture's data, because rows are indexed with _pixelizeTexture.Width. Each
        /// opaque pixel starts at offset plus its position in the glyph and heads first to the
        /// initial destination, then to the final one.
        /// </summary>
        private void AddSymbolPixels(Color[] colorArray, Rectangle bounds, Vector2 offset, Vector2 initialLocalDestionation, Vector2 finalLocalDestination, int speed)
        {
            int midX = bounds.Width / 2;
            int midY = bounds.Height / 2;
            for (int xAxis = 0; xAxis < bounds.Width; xAxis++)
            {
                for (int yAxis = 0; yAxis < bounds.Height; yAxis++)
                {
                    Color pixelColor = TextureUtils.GetPixelColor(colorArray, _pixelizeTexture.Width, bounds, xAxis, yAxis);
                    if (pixelColor.A > 0)
                    {
                        // Next(4) - 2 gives a horizontal drift of -2, -1, 0 or 1, so the glyph
                        // pixels spread a little as they travel.
                        Vector2 drift = new Vector2((float)(MathUtils.random.Next(4) - 2), 0f);
                        SpellBindPixel newPixel = new SpellBindPixel(pixelColor,
                            new Vector2(offset.X + (float)xAxis, offset.Y + (float)yAxis),
                            initialLocalDestionation, finalLocalDestination, drift, speed);
                        
                        // Only the glyph's centre pixel carries a light, and only if that pixel is
                        // opaque. For a glyph 15 wide and 9 tall, the centre is (7, 4).
                        if(xAxis == midX && yAxis == midY)
                        {
                            newPixel.EmitsLight = true;
                        }

                        this._spellBindPixels.Add(newPixel);
                    }
                }
            }
        }

        /// <summary>
        /// Steps run in a fixed order each frame, and the sequence depends on it. The countdowns
        /// feed the pixel lists, and the lists' emptiness decides when the altar deactivates.
        /// UpdatePixels runs last so pixels added this frame move at once.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            // The 3000 ms countdown set when the overlay finishes. On expiry, the device particle
            // burst plays at its centre, the orbs glow for 5000 ms, and every opaque pixel of the
            // linked-device glyph is queued.
            if(this._timeTillHotOrbsMS > 0f)
            {
                this._timeTillHotOrbsMS -= (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                if (this._timeTillHotOrbsMS <= 0f)
                {
                    AudioHandler.PlayPositionalSoundFX("xenoid_altar_mnemonic_activate", this.GlobalCenter, 0f);
                    Vector2 particlePosition = this.Position + _alienDeviceOffset + new Vector2((float)(this._alienDeviceBounds.Width / 2), (float)(this._alienDeviceBounds.Height / 2));
                    ParticleHandler.TriggerManagedOnce("ParticleEffects/xenoid_activation_altar_activateMnemonic", particlePosition, ParticleDepth.OVER_LIGHTING);
                    this._hotOrbParticleTimeMS = 5000f;
                    Color[] pixelArray = TextureUtils.GetTextureColorArray(this._pixelizeTexture);
                    for (int xAxis = 0; xAxis < this._pxlActiveAlienDeviceBounds.Width; xAxis++)
                    {
                        for (int yAxis = 0; yAxis < this._pxlActiveAlienDeviceBounds.Height; yAxis++)
                        {
                            Color pixelColor = TextureUtils.GetPixelColor(pixelArray, this._pixelizeTexture.Width, this._pxlActiveAlienDeviceBounds, xAxis, yAxis);
                            if (pixelColor.A > 0)
                            {
                                // Each device pixel targets a randomly chosen orb centre, jittered
                                // by -3 to 2 on each axis, so the three orbs receive a scattered
                                // stream.
                                Vector2 localDest = this._hotOrbCenterOffsets[MathUtils.random.Next(this._hotOrbCenterOffsets.Count)] +
                                    new Vector2((float)(MathUtils.random.Next(6) - 3), (float)(MathUtils.random.Next(6) - 3));
                                Vector2 startPos = this._alienDeviceOffset + new Vector2((float)xAxis, (float)yAxis);
                                SpellBindPixel newPixel = new SpellBindPixel(pixelColor,
                                    localDest,
                                    startPos, 50, 6500);
                                this._queuedSpellBindPixels.Add(newPixel);
                            }
                        }
                    }
                    // Shuffling the queue means the two-per-frame release below takes pixels from
                    // random spots in the glyph rather than column by column.
                    this._queuedSpellBindPixels = CollectionUtils.Randomize<SpellBindPixel>(this._queuedSpellBindPixels);
                    this._emittingActiveDevice = true;
                }
            }
            // Releases at most two queued pixels per frame from the end of the list. A queue of
            // 300 pixels therefore needs 150 frames to empty.
            for(int i = 0; i < 2; i++)
            {
                if(this._queuedSpellBindPixels.Count > 0)
                {
                    this._spellBindPixels.Add(this._queuedSpellBindPixels[this._queuedSpellBindPixels.Count - 1]);
                    this._queuedSpellBindPixels.RemoveAt(this._queuedSpellBindPixels.Count - 1);
                }
            }
            // Once the device stream is fully released, up to four random live pixels are also
            // removed each frame. This works alongside pixels dying in UpdatePixels, so the list
            // reaches zero and the altar can finish.
            if(this._emittingActiveDevice && this._queuedSpellBindPixels.Count == 0 && this._spellBindPixels.Count > 0)
            {
                for(int i = 0; i < 4; i ++)
                {
                    if (this._spellBindPixels.Count == 0)
                    {
                        break;
                    }
                    int removeIndex = MathUtils.random.Next(this._spellBindPixels.Count);
                    this._spellBindPixels.RemoveAt(removeIndex);
                }
            }
            if (this._emittingActiveDevice)
            {
                // The linked-device layer fades in over three seconds. A 16.7 ms frame adds about
                // 0.0056, and the value is clamped at 1.
                this._activeDeviceAlpha += (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0) / 3f;
                if (this._activeDeviceAlpha > 1f)
                {
                    this._activeDeviceAlpha = 1f;
                }
            }
            // The altar finishes when, while activated, the device stream has started and both the
            // queue and the live list are empty. This branch runs once, because SetState leaves
            // "activated".
            if (this.State == "activated" && this._emittingActiveDevice && this._queuedSpellBindPixels.Count == 0 && this._spellBindPixels.Count == 0)
            {
                this.SetState("deactivated", true);
                Console.WriteLine("deactivated");
                // Walks every chunk between the array's lower and upper bounds in both dimensions,
                // so doors anywhere on the map are found.
                Chunk[,] chunkArray = this.Map.GetChunks();
                int upperBoundX = chunkArray.GetUpperBound(0);
                int upperBoundY = chunkArray.GetUpperBound(1);
                for (int xAxis = chunkArray.GetLowerBound(0); xAxis <= upperBoundX; xAxis++)
                {
                    for (int yAxis = chunkArray.GetLowerBound(1); yAxis <= upperBoundY; yAxis++)
                    {
                        // close all open xenolith room doors
                        foreach (StaticPrefab prefab in chunkArray[xAxis, yAxis].StaticPrefabs)
                        {
                            if (prefab.StaticPrefabType == StaticPrefabType.XENOLITH_ROOM_DOOR && prefab.State == "open")
                            {
                                prefab.SetState("closing", true, 0);
                            }
                        }
                    }
                }
                // Records completion on both the map and the player so other code can react to it.
                this.Map.SetFlagValue("DEVICE_STARTED", true);
                SpaceGame._playerEntity.SetFlagValue("DEVICE_LINKED", true);
            }
            // For the 5000 ms glow, the persistent orb and eye effects are re-triggered every
            // frame under their reserved IDs, each with a small light of radius 3.
            if(this._hotOrbParticleTimeMS > 0f)
            {
                this._hotOrbParticleTimeMS -= (float)gameTime.ElapsedGameTime.Milliseconds;
                ParticleHandler.TriggerManagedPersistent(this._pIDHotOrb0, "ParticleEffects/xenoid_spellAltar_spellOrbActive", this.Position + new Vector2(120f, 248f), ParticleDepth.OVER_LIGHTING);
                this.Map.LightRadiusSimple(this.Position + new Vector2(120f, 240f), 3f);
                ParticleHandler.TriggerManagedPersistent(this._pIDHotOrb1, "ParticleEffects/xenoid_spellAltar_spellOrbActive", this.Position + new Vector2(161f, 204f), ParticleDepth.OVER_LIGHTING);
                this.Map.LightRadiusSimple(this.Position + new Vector2(161f, 204f), 3f);
                ParticleHandler.TriggerManagedPersistent(this._pIDHotOrb2, "ParticleEffects/xenoid_spellAltar_spellOrbActive", this.Position + new Vector2(201f, 246f), ParticleDepth.OVER_LIGHTING);
                this.Map.LightRadiusSimple(this.Position + new Vector2(201f, 246f), 3f);
                ParticleHandler.TriggerManagedPersistent(this._pIDLeftEye, "ParticleEffects/xenoid_activation_altar_leftEye", this.Position + this._leftEyeOffset, ParticleDepth.OVER_LIGHTING);
                this.Map.LightRadiusSimple(this.Position + this._leftEyeOffset, 3f);
                ParticleHandler.TriggerManagedPersistent(this._pIDRightEye, "ParticleEffects/xenoid_activation_altar_rightEye", this.Position + this._rightEyeOffset, ParticleDepth.OVER_LIGHTING);
                this.Map.LightRadiusSimple(this.Position + this._rightEyeOffset, 3f);
            }
            // The overlay alpha rises by 0.5 per second and reaches full after about two seconds.
            // Because _blowoutOverlay is then cleared, the completion block below runs only once.
            if (this._blowoutOverlay)
            {
                this._blowoutOverlayAlpha += (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0) / 2f;
                if (this._blowoutOverlayAlpha >= 1f)
                {
                    this._blowoutOverlayAlpha = 1f;
                    this._blowoutOverlay = false;
                    ParticleHandler.TriggerManagedOnce("ParticleEffects/xenoid_spellAltar_spellruneTransition", this.Position + new Vector2(118f, 149f), ParticleDepth.OVER_LIGHTING);
                    ParticleHandler.TriggerManagedOnce("ParticleEffects/xenoid_spellAltar_spellruneTransition", this.Position + new Vector2(161f, 113f), ParticleDepth.OVER_LIGHTING);
                    ParticleHandler.TriggerManagedOnce("ParticleEffects/xenoid_spellAltar_spellruneTransition", this.Position + new Vector2(203f, 150f), ParticleDepth.OVER_LIGHTING);
                    // Clears any leftover pixels, then sends the left, right and large keystone
                    // glyphs, at speed 28, to orb centres 0, 1 and 2 by way of their start points.
                    this._spellBindPixels.Clear();
                    Color[] pixelArray = TextureUtils.GetTextureColorArray(this._pixelizeTexture);
                    this.AddSymbolPixels(pixelArray, this._pxlKeystoneLeftBounds, this._keystoneLeftOffset, new Vector2(120f, 168f), _hotOrbCenterOffsets[0], 28);
                    this.AddSymbolPixels(pixelArray, this._pxlKeystoneRightBounds, this._keystoneRightOffset, new Vector2(202f, 168f), _hotOrbCenterOffsets[1], 28);
                    this.AddSymbolPixels(pixelArray, this._pxlKeystoneLargeBounds, this._keystoneLargeOffset, new Vector2(161f, 140f), _hotOrbCenterOffsets[2], 28);
                    // Starts the device countdown and the discharged fade at the same moment as
                    // the glyph pixels leave.
                    this._timeTillHotOrbsMS = 3000f;
                    this._transitionToDeactivated = true;
                }
            }
            // Every frame while not yet activated, the sprite is forced to the active look
            // whenever the keystone flag is set, even if _currentBounds was changed elsewhere.
            if(this.State == "default" || this.State == "keystoneInserted")
            {
                if(this._keystoneInserted && this._currentBounds != this._activeBounds)
                {
                    this._currentBounds = this._activeBounds;
                }
            }
            // When this timer runs out, the device sprite is hidden. Outside "deactivated", the AI
            // first says the device did nothing, if it can interrupt.
            if (this._removeAlienDeviceTimeMS > 0f)
            {
                this._removeAlienDeviceTimeMS -= (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                if (this._removeAlienDeviceTimeMS <= 0f)
                {
                    if (this.State != "deactivated")
                    {
                        if (SpaceGame._playerEntity.AIEntity.CanInterrupt())
                        {
                            SpaceGame._playerEntity.AIEntity.SayQuiet(AIEmotionalStateType.AI_DISTRESSED, "That does not seem to do anything right now.", 1f);
                        }
                    }
                    this._alienDeviceInserted = false;
                }
            }
            if (this._transitionToDeactivated)
            {
                // The discharged layer fades in at a rate of one per second, reaching full about
                // one second after the overlay completes.
                this._deactivatedAlpha += (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0);
                if (this._deactivatedAlpha > 1f)
                {
                    this._deactivatedAlpha = 1f;
                }
            }
            this.UpdatePixels(gameTime);
        }

        /// <summary>
        /// deltaMS holds seconds, not milliseconds. Each pixel gets two step sizes: half and all of
        /// its Speed times that value. At speed 28 and a 16.7 ms frame, these are about 0.23 and
        /// 0.47.
        /// </summary>
        public void UpdatePixels(GameTime gameTime)
        {
            float deltaMS = (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0);
            // The list is walked backwards so RemoveAt does not skip the next pixel. A pixel
            // removed this frame still lights once if it emits light.
            for (int pIndex = this._spellBindPixels.Count - 1; pIndex >= 0; pIndex--)
            {
                SpellBindPixel pixel = this._spellBindPixels[pIndex];
                pixel.Update(gameTime, deltaMS * pixel.Speed / 2f, deltaMS * pixel.Speed);
                if (pixel.IsDead)
                {
                    this._spellBindPixels.RemoveAt(pIndex);
                }
                if (pixel.EmitsLight)
                {
                    this.Map.LightRadiusSimple(this.Position + pixel.LocalPosition, 5f);
                }
            }
        }

        /// <summary>
        /// The first batch draws, in order, the base sprite, the discharged layer at
        /// _deactivatedAlpha, the unlinked device and the linked device at _activeDeviceAlpha. The
        /// scissor rectangle is saved so it can be restored after HandleScissorRect changes it.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch, Matrix transformMatrix)
        {
            spriteBatch.Begin(SpriteSortMode.FrontToBack, BlendState.AlphaBlend, null, null, StaticPrefab._scissorRasterizerState, null, transformMatrix);
            Rectangle scissorRectangle = spriteBatch.GraphicsDevice.ScissorRectangle;
            if (this._cutOutBounds)
            {
                this.HandleScissorRect(spriteBatch);
            }
            // draw prefab
            spriteBatch.Draw(_texture, this.Position, _currentBounds, (Color.White));

            if(this._deactivatedAlpha > 0f)
            {
                spriteBatch.Draw(this._texture, this.Position, _dischargedBounds, (Color.White * this._deactivatedAlpha));
            }

            if (this._alienDeviceInserted)
            {
                spriteBatch.Draw(this._texture, this.Position + _alienDeviceOffset, _alienDeviceBounds, (Color.White));
                if(this._activeDeviceAlpha > 0f)
                {
                    spriteBatch.Draw(this._texture, this.Position + _alienDeviceOffset, _activeDeviceBounds, (Color.White * this._activeDeviceAlpha));
                }
            }
            if (this._cutOutBounds)
            {
                spriteBatch.GraphicsDevice.ScissorRectangle = scissorRectangle;
            }
            spriteBatch.End();
            // The overlay is drawn additively, only while it is still fading in, because Update
            // clears _blowoutOverlay at full alpha.
            if (this._blowoutOverlay && this._blowoutOverlayAlpha > 0f)
            {
                spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Additive);
                spriteBatch.Draw(this._texture, this.Position + this._blowoutOverlayOffset, this._blowoutOverlayBounds, (Color.White * this._blowoutOverlayAlpha));
                spriteBatch.End();
            }
            // Pixels are drawn relative to the altar's X and Y. A second pass adds a centred,
            // half-scale gradient glow at 30% of the pixel colour, for pixels whose TargetPlayer
            // is set and whose _delayTime has run out.
            if (this._spellBindPixels.Count > 0)
            {
                spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Additive);
                if(this._spellBindPixels.Count > 0)
                {
                    foreach (SpellBindPixel pixel in this._spellBindPixels)
                    {
                        pixel.Draw(spriteBatch, this.X, this.Y);
                    }
                    foreach(SpellBindPixel pixel in this._spellBindPixels)
                    {
                        if(pixel.TargetPlayer != null && pixel._delayTime <= 0f)
                        {
                            spriteBatch.Draw(Graphics._circularGradient, new Vector2((float)this.X + pixel.LocalPosition.X,
                                (float)this.Y + pixel.LocalPosition.Y), Graphics._circularGradient.Bounds, (pixel.PixelColor * .3f), 0f,
                                new Vector2((float)(Graphics._circularGradient.Bounds.Width / 2),
                                (float)(Graphics._circularGradient.Bounds.Height / 2)), new Vector2(.5f, .5f), SpriteEffects.None, 0f);
                        }
                    }
                }
                spriteBatch.End();
            }
        }
        /// <summary>
        /// Draws only the current base sprite at the given screen position, in its own batch. The
        /// color argument is not used.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch, float screenX, float screenY, Color color, Matrix transformMatrix)
        {
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, null, null, null, null, transformMatrix);
            // draw prefab
            spriteBatch.Draw(this._texture, new Vector2(screenX, screenY), this._currentBounds, (Color.White));
            spriteBatch.End();
        }


        private Rectangle _defaultBounds;

        private Rectangle _activeBounds;

        private Rectangle _dischargedBounds;

        private Rectangle _overlayBounds;

        private Rectangle _alienDeviceBounds;

        private Rectangle _blowoutOverlayBounds;

        private Rectangle _activeDeviceBounds;

        /// <summary>
        /// Alpha of the discharged layer drawn over the base sprite, from 0 to 1.
        /// </summary>
        private float _deactivatedAlpha;

        private bool _transitionToDeactivated;

        /// <summary>
        /// Controls whether the device sprite is drawn. It is cleared again by the removal timer in
        /// Update.
        /// </summary>
        private bool _alienDeviceInserted;

        private bool _keystoneInserted;

        private bool _blowoutOverlay;

        private bool _emittingActiveDevice;

        /// <summary>
        /// Live pixels that are updated, lit and drawn each frame. _queuedSpellBindPixels holds
        /// device pixels waiting to be released two per frame.
        /// </summary>
        List<SpellBindPixel> _spellBindPixels = new List<SpellBindPixel>();

        List<SpellBindPixel> _queuedSpellBindPixels = new List<SpellBindPixel>();

        private Texture2D _pixelizeTexture;

        private const string _pixelizeTextureMapPath = "SpriteSheets/pixelizeTextureMap";

        private Rectangle _pxlKeystoneLeftBounds;

        private Rectangle _pxlKeystoneRightBounds;

        private Rectangle _pxlKeystoneLargeBounds;

        private Rectangle _pxlActiveAlienDeviceBounds;

        /// <summary>
        /// Offsets in pixels from Position. The three keystone offsets place the glyph pixels over
        /// their slots.
        /// </summary>
        private Vector2 _keystoneLeftOffset = new Vector2(108f, 138f);

        private Vector2 _keystoneRightOffset = new Vector2(195f, 136f);

        private Vector2 _keystoneLargeOffset = new Vector2(149f, 92f);

        private Vector2 _alienDeviceOffset = new Vector2(149f, 235f);

        private Vector2 _blowoutOverlayOffset = new Vector2(108f, 92f);

        private Vector2 _leftEyeOffset = new Vector2(27f, 86f);

        private Vector2 _rightEyeOffset = new Vector2(300f, 75f);

        /// <summary>
        /// Index 0 receives the left keystone glyph, index 1 the right one and index 2 the large
        /// one. The device pixels pick from all three.
        /// </summary>
        private List<Vector2> _hotOrbCenterOffsets = new List<Vector2> { 
            new Vector2(120f, 261f), new Vector2(202f, 261f), new Vector2(161f, 217f)
        };

        /// <summary>
        /// Countdowns in milliseconds. Update acts only when a value is above zero and then steps
        /// it down by the frame time.
        /// </summary>
        private float _removeAlienDeviceTimeMS;

        private float _blowoutOverlayAlpha;

        private float _hotOrbParticleTimeMS;

        private float _timeTillHotOrbsMS;

        private float _activeDeviceAlpha;

        private int _pIDHotOrb0;

        private int _pIDHotOrb1;

        private int _pIDHotOrb2;

        private int _pIDLeftEye;

        private int _pIDRightEye;

        /// <summary>
        /// A 9-by-10 tile layout passed to the base constructor.
        /// </summary>
        private static int[,] _tileData = new int[9, 10] {
            { 0, 0, 1, 3, 3, 1, 1, 4, 0, 0 },
            { 0, 0, 3, 1, 1, 1, 0, 0, 0, 0 },
            { 1, 3, 1, 0, 0, 1, 2, 0, 4, 4 },
            { 3, 1, 0, 0, 0, 0, 1, 0, 0, 4 },
            { 3, 1, 0, 0, 0, 0, 1, 0, 4, 4 },
            { 1, 1, 1, 0, 0, 0, 2, 0, 4, 4 },
            { 1, 0, 1, 1, 0, 2, 1, 1, 4, 4 },
            { 4, 0, 0, 2, 0, 0, 0, 0, 0, 4 },
            { 4, 4, 4, 4, 4, 4, 4, 4, 4, 4 }
        };
    }
}
