/*
 * Implements a drinkable potion that can also be thrown: the vessel holds a named fluid type,
 * looked up from the fluid config table when first needed, which sets its name, look, status
 * effect and whether it explodes. Drinking is an animation loop driven by keyframe completion
 * events: hold leads to raise, each chug consumes one sip, and after NumChugs sips one unit of the
 * stack is used up, a return item goes to the player's inventory and the arm lowers back to hold.
 * NumChugsRemaining is the counter shared by this loop, by the per-frame fluid update that eases
 * the fill height and HUD bar width toward the remaining fraction, and by the drawing code that
 * reads those eased values. Volatile fluids blow up the drinker on the first sip and shatter in an
 * explosion when thrown hard enough. Only FluidTypeString is written to XML and sent over the
 * network; the fluid object is rebuilt from it on the next update.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Demina;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ProjectMercury;
using SignsOfLife.Audio;
using SignsOfLife.Entities.Items.Armor;
using SignsOfLife.Entities.Items.Consumables.Potions;
using SignsOfLife.Entities.Items.HeldItems.Throwables;
using SignsOfLife.Entities.StatusEffects;
using SignsOfLife.Maps;
using SignsOfLife.Network;
using SignsOfLife.Particles;
using SignsOfLife.Steam;
using SignsOfLife.UI;
using SignsOfLife.UI.Containers;
using SignsOfLife.Utils;
using SignsOfLife.XML;
using Rectangle = Microsoft.Xna.Framework.Rectangle;

namespace SignsOfLife.Entities.Items.HeldItems.Consumables.Potions
{
    class ChugPotion : Throwable
    {
        /// <summary>
        /// Shared HUD sprite sheet and its rectangle map, used only by the ammo display.
        /// </summary>
        static string _texturePath = "SpriteSheets/hudSpriteSheet";
        static string _textureMapPath = "SpriteSheets/hudSpriteSheetMap";

        /// <summary>
        /// Sips per full drink. It divides the HUD width and the sprite height in HandleFluid and
        /// DrawAmmoDisplay, so it must be nonzero before those run.
        /// </summary>
        public int NumChugs { get; set; }

        public string VesselBackdropSpriteName { get; set; }
        public Rectangle VesselBackdropBounds { get; set; }
        /// <summary>
        /// X and Y offset of the fluid layer inside the vessel sprite; Draw reads both index 0 and
        /// index 1, so it needs at least two entries.
        /// </summary>
        public int[] VesselFluidDrawOffset { get; set; }

        [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public StatusEffectType StatusEffectType { get; set; }

        public float StatusEffectDuration { get; set; }
        public float StatusEffectIntensity { get; set; }
        public bool StatusEffectStacks { get; set; }

        int _pID = ParticleHandler.GetNextParticleID();

        /// <summary>
        /// Item type handed back after a full drink, resolved in PostClone from ReturnItemFullUID.
        /// </summary>
        protected InventoryItemType _returnItemType;
        /// <summary>
        /// Sips left in the current drink. It counts down in KeyframeTriggerEvent and is reset to
        /// NumChugs after a finished drink or a lower.
        /// </summary>
        public int NumChugsRemaining;
        /// <summary>
        /// Set when the player lets go of use, read at the end of each chug to stop the loop and go
        /// back to hold instead of taking another sip.
        /// </summary>
        bool _returnWhenPossible;

        public string ReturnItemFullUID { get; set; }

        /// <summary>
        /// Static, so the HUD texture and its three rectangles are loaded once by whichever
        /// instance is built first and then shared by all instances.
        /// </summary>
        private static Texture2D _hudTexture;
        private static Rectangle _overlayBounds;
        private static Rectangle _additiveOverlayBounds;
        private static Rectangle _dividerBounds;

        /// <summary>
        /// Full HUD bar length in pixels when every sip is left; it matches the width of 57 used in
        /// DrawAmmoDisplay.
        /// </summary>
        private int _hudDisplayMaxWidth = 57;
        /// <summary>
        /// Eased HUD bar width and eased fluid height in the item sprite; HandleFluid moves them
        /// toward their targets and the draw methods read them.
        /// </summary>
        float _curHudDisplayWidth;
        private float _curItemDisplayHeight;

        /// <summary>
        /// Milliseconds per frame of the fluid animation.
        /// </summary>
        private int _animFrameTime = 160;
        private int _curAnimFrame;
        private double _curFrameTime;

        /// <summary>
        /// Fluid name that is saved and networked; _fluidType is the config object looked up from
        /// it.
        /// </summary>
        public string FluidTypeString;
        private FluidType _fluidType;

        public ChugPotion() : base() {
            // NumChugs may not be set yet when the constructor runs, so PostClone copies it again.
            NumChugsRemaining = NumChugs;
            CraftSound = CraftSound.LIQUID;
            AmmoBoxWidth = 90;

            if (_hudTexture == null) {
                _hudTexture = ContentHandler.GetTexture(_texturePath);
                _overlayBounds = ContentHandler.GetCompiledRectangle(_textureMapPath, "ammo_display_fluid_overlay");
                _additiveOverlayBounds = ContentHandler.GetCompiledRectangle(_textureMapPath, "ammo_display_fluid_additiveOverlay");
                _dividerBounds = ContentHandler.GetCompiledRectangle(_textureMapPath, "ammo_display_fluid_overlay_divider");
            }
        }

        /// <summary>
        /// Applies one sip. A volatile fluid also removes one unit, strips the player's head, deals
        /// 2000 physical damage at the head position and leaves a blast decal. Any fluid then
        /// applies the status effect named by the fluid type, not by this item's own StatusEffect
        /// properties.
        /// </summary>
        void Consume() {
            if (_fluidType != null) {
                if (_fluidType.Volatile) {
                    if (!SteamHandler.GetAchievementAchieved("CHEEV_DRINK_EXP_POTION")) {
                        SteamHandler.SetAchievementAchieved("CHEEV_DRINK_EXP_POTION");
                    }
                    // The first volatile drink triggers a one-time spoken line and sets a player
                    // flag, but only if the AI can be interrupted; otherwise the flag stays unset
                    // and the line is tried again next time.
                    if (!CurPlayerEntity.GetFlagValue("DrinkBlastPotionWarning")) {
                        if (CurPlayerEntity.AIEntity.CanInterrupt()) {
                            CurPlayerEntity.AIEntity.SayQuiet(AIEmotionalStateType.AI_PUFFY, "What did we learn?", 1f);
                            CurPlayerEntity.SetFlagValue("DrinkBlastPotionWarning", true);
                        }
                    }
                    else {
                        // After the warning has been given, later volatile drinks have a 5 percent
                        // chance of a different line.
                        if (CurPlayerEntity.AIEntity.CanInterrupt() && MathUtils.random.NextDouble() < 0.05) {
                            CurPlayerEntity.AIEntity.SayQuiet(AIEmotionalStateType.AI_PUFFY, "Its... an acquired taste.", 1f);
                        }
                    }
                    Amount -= 1;
                    // The item leaves its container only when the last unit is gone and it sits in
                    // a container.
                    if (Amount == 0 && getContainer() != null) {
                        getContainer().RemoveItem(this);
                    }

                    CurPlayerEntity._missingHead = true;
                    Vector2 globalHeadPos = CurPlayerEntity.GetGlobalBonePosition("man_head", Vector2.Zero);
                    ParticleHandler.TriggerManagedOnce("ParticleEffects/explosion_potion", globalHeadPos, ParticleDepth.UNDER_LIGHTING);
                    CurPlayerEntity.DealDamage(2000, 0f, 1, this, DamageType.PHYSICAL, globalHeadPos, null, null);
                    CurPlayerEntity.Map.AddDecal("potion_blast_decal", globalHeadPos, 8000, 5000, 0);
                }

                if (_fluidType.StatusEffectType != StatusEffectType.NULL) {
                    _curPlayerEntity.AddStatusEffect(StatusEffect.GetStatusEffectByType(_fluidType.StatusEffectType, _curPlayerEntity, _fluidType.StatusEffectDuration, _fluidType.StatusEffectIntensity, _fluidType.StatusEffectStacks));
                }
            }
        }

        /// <summary>
        /// A volatile fluid shatters when the sum of the absolute last velocities is above 6; for
        /// example vx 4 and vy -3 give 7, which shatters, while 3 and 2 give 5, which does not. A
        /// client connected to a remote server skips the shatter step, and base collision handling
        /// always runs afterwards.
        /// </summary>
        public override void Collided(IntPoint collidedTileLoc, BoxSide collidedSide, Vector2 velocityAtImpact, Vector2 collisionPoint) {
            if (_fluidType != null && _fluidType.Volatile) {
                float shatterThreshold = 6;
                float numShattering = Math.Abs(_lastVelX);
                float numShattering1 = Math.Abs(_lastVelY);
                if (numShattering + numShattering1 > shatterThreshold) {
                    if (!NetworkUtils.IsConnectedToRemoteServer) {
                        Shatter(_map, CurGlobalCenter);
                    }
                }
            }
            base.Collided(collidedTileLoc, collidedSide, velocityAtImpact, collisionPoint);
        }

        /// <summary>
        /// Without a fluid there is nothing to explode and base.Shatter is skipped as well.
        /// Otherwise the explosion, particles, decal and sound all come from the fluid type, and
        /// base.Shatter runs last.
        /// </summary>
        public override void Shatter(Map map, Vector2 centerPos) {
            if (_fluidType == null) {
                return;
            }
            map.BetterExplosion(CurGlobalCenter, _fluidType.ExplosionPower, _fluidType.ExplosionRange, false, false, Owner);

            PlayParticleEffectOnce(_fluidType.ExplosionParticleEffectPath, centerPos, _fluidType.ExplosionParticleDepth);
            map.AddDecal(_fluidType.ExplosionDecalName, centerPos, 8000, 5000, 0);
            AudioHandler.PlayPositionalSoundFX(_fluidType.ExplosionSoundName, centerPos);

            base.Shatter(map, centerPos);
        }

        /// <summary>
        /// If the effect file exists under the mod directory, it is read into memory and parsed as
        /// a runtime effect. That effect, or null, is passed to the particle handler along with the
        /// mod zip archive.
        /// </summary>
        public void PlayParticleEffectOnce(string particleEffectPath, Vector2 emitPosition, ParticleDepth particleDepth) {
            ParticleEffect particleEffect = null;
            string modItemDir = ModDirectoryPath + particleEffectPath;
            if (File.Exists(modItemDir)) {
                using (Stream fileStream = File.OpenRead(modItemDir)) {
                    MemoryStream outStream = new MemoryStream();
                    fileStream.CopyTo(outStream);
                    particleEffect = ContentHandler.GetParticleEffectRuntime(outStream);
                }
            }
            ParticleHandler.TriggerManagedOnce(particleEffectPath, emitPosition, ParticleDepth.OVER_LIGHTING, 0f, particleEffect, null, ModZipArchive);
        }

        /// <summary>
        /// MemberwiseClone shares reference fields with the original, so the clone gets its own
        /// AnimationPlayer, and its animation state no longer follows the original. The Animation
        /// objects themselves are still shared.
        /// </summary>
        public override InventoryItem Clone() {
            ChugPotion c = MemberwiseClone() as ChugPotion;
            c._holdAnimationPlayer = new AnimationPlayer();
            int numAnimations = _holdAnimationPlayer.animations.Count;
            string[] keys = new string[numAnimations];
            Animation[] animations = new Animation[numAnimations];

            int j = 0;
            // A Dictionary lists Keys and Values in the same order, so keys[j] and animations[j]
            // stay paired.
            foreach (string s in _holdAnimationPlayer.animations.Keys) {
                keys[j] = s;
                j++;
            }
            j = 0;
            foreach (Animation anim in _holdAnimationPlayer.animations.Values) {
                animations[j] = anim;
                j++;
            }
            for (j = 0; j < numAnimations; j++) {
                c._holdAnimationPlayer.AddAnimation(keys[j], animations[j]);
            }
            c.FluidTypeString = FluidTypeString;
            _curFrameTime = 0;
            c._previousPositionsRotationsAndAlpha.Clear();
            
            return c;
        }

        /// <summary>
        /// Runs after cloning: it fills the sip counter and resolves the return item type from its
        /// UID.
        /// </summary>
        public override void PostClone() {
            base.PostClone();
            NumChugsRemaining = NumChugs;
            _returnItemType = InventoryItemHandler.GetNewInventoryItemTypeByUUID(ReturnItemFullUID);
        }

        /// <summary>
        /// The first seven entries are the throw animations; hold, raise, chug and lower make up
        /// the drinking loop that KeyframeTriggerEvent steps through.
        /// </summary>
        protected override void LoadAnimations() {
            AddAnimation("tossHold-High", ContentHandler.GetAnimation("Animations/Throwables/Generic throwable/_armTossHold-High"));
            AddAnimation("tossHold-Low", ContentHandler.GetAnimation("Animations/Throwables/Generic throwable/_armTossHold-Low"));
            AddAnimation("tossRelease-High", ContentHandler.GetAnimation("Animations/Throwables/Generic throwable/_armTossRelease-High"));
            AddAnimation("tossRelease-Low", ContentHandler.GetAnimation("Animations/Throwables/Generic throwable/_armTossRelease-Low"));
            AddAnimation("tossHold", ContentHandler.GetAnimation("Animations/Held Objects/_armTossHold"));
            AddAnimation("tossRelease", ContentHandler.GetAnimation("Animations/Held Objects/_armTossRelease"));
            AddAnimation("drop", ContentHandler.GetAnimation("Animations/Throwables/Generic throwable/_armDrop"));

            AddAnimation("hold", ContentHandler.GetAnimation("Animations/Throwables/NewPotions/_armDrinkHold"));
            AddAnimation("raise", ContentHandler.GetAnimation("Animations/Throwables/NewPotions/_armDrinkRaise"));
            AddAnimation("chug", ContentHandler.GetAnimation("Animations/Throwables/NewPotions/_armDrinkChugSingle"));
            AddAnimation("lower", ContentHandler.GetAnimation("Animations/Throwables/NewPotions/_armDrinkLower"));
        }

        /// <summary>
        /// Drink state machine, advanced each time an animation finishes. With NumChugs of 3: the
        /// end of raise sips once, then each chug end lowers the counter, 3 to 2 with a sip, 2 to 1
        /// with a sip, and 1 to 0 ends the drink. That makes three sips per drink.
        /// </summary>
        protected override void KeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e) {
            base.KeyframeTriggerEvent(sender, e);

            if (e.TriggerString == "animationComplete") {
                if (_holdAnimationPlayer.CurrentAnimation == "raise") {
                    if (_curPlayerEntity != null) {
                        AudioHandler.PlayPositionalSoundFX("drink_fluid", _curPlayerEntity.CurGlobalCenter);
                    }
                    // _fluidType is dereferenced without a check here; raise is started only by
                    // PrimaryAttackUpdate, which returns early when no fluid is set.
                    Consume();
                    // A volatile sip has already killed the drinker, so the loop does not continue
                    // into chug.
                    if (_fluidType.Volatile) {
                        return;
                    }
                    _holdAnimationPlayer.TransitionToAnimation("chug", 0.1f);
                } else if (_holdAnimationPlayer.CurrentAnimation == "chug") {
                    NumChugsRemaining--;
                    if (NumChugsRemaining <= 0) {
                        // A full drink uses up one unit of the stack.
                        Amount -= 1;
                        if (Amount <= 0) {
                            if (getContainer() != null) {
                                getContainer().RemoveItem(this);
                            }
                            // With the stack empty, every quick slot that points at this item is
                            // cleared, so none of them keeps a reference to it.
                            foreach (QuickSlot quickSlot in NewHUD._quickSlots) {
                                if (quickSlot.GetItem() == this) {
                                    quickSlot.SetItem(null);
                                }
                            }
                            QuickUsing = false;
                        }
                        else {
                            _holdAnimationPlayer.TransitionToAnimation("lower", 0.4f);
                            // A quick use ends after one drink: the counter is refilled here
                            // because lower's completion also refills it, and QuickUsing is
                            // cleared.
                            if (QuickUsing) {
                                NumChugsRemaining = NumChugs;
                                QuickUsing = false;
                            }
                        }
                        // Runs whether or not units remain, so every finished drink yields one
                        // return item in the local player's inventory.
                        InventoryItem newItem = InventoryItemHandler.GetNewItemByItemType(_returnItemType);
                        SpaceGame._playerEntity.GetInventory().AddItemAutoStackRandom(newItem);
                    }
                    else {
                        // Released mid-drink: back to hold with the counter left partial, so the
                        // next raise continues the same drink.
                        if (_returnWhenPossible) {
                            _holdAnimationPlayer.TransitionToAnimation("hold", 0.25f);
                            QuickUsing = false;
                        } else {
                            if (_curPlayerEntity != null) {
                                AudioHandler.PlayPositionalSoundFX("drink_fluid", _curPlayerEntity.CurGlobalCenter);
                            }
                            Consume();
                            _holdAnimationPlayer.TransitionToAnimation("chug", 0.1f);
                        }
                    }
                }
                else if (_holdAnimationPlayer.CurrentAnimation == "lower") {
                    // Refill after lowering so the next raise starts a fresh drink.
                    NumChugsRemaining = NumChugs;
                    _holdAnimationPlayer.TransitionToAnimation("hold", 0.1f);
                }
            }
        }

        public override void Update(GameTime gameTime, Map map) {
            base.Update(gameTime, map);
        }

        /// <summary>
        /// HandleFluid runs both in the inventory and while held, so the fluid is resolved and the
        /// fill level eases in either place.
        /// </summary>
        public override void UpdateInInventory(GameTime gameTime) {
            base.UpdateInInventory(gameTime);

            HandleFluid(gameTime);
        }

        public override void Update(GameTime gameTime, Map map, PlayerEntity playerEntity) {
            base.Update(gameTime, map, playerEntity);
            HandleFluid(gameTime);
        }

        /// <summary>
        /// Drives the drink from a quick slot through the same path as a held primary attack.
        /// </summary>
        public override void UpdateQuickSlot(GameTime gameTime, Map map, PlayerEntity playerEntity) {
            base.UpdateQuickSlot(gameTime, map, playerEntity);
            PrimaryAttackUpdate(gameTime, _curPlayerEntity);
        }

        /// <summary>
        /// Starts the hold animation only on the first call while QuickUsing is false, so repeated
        /// calls while held do not restart it.
        /// </summary>
        public override void QuickUse(GameTime gameTime) {
            if (!QuickUsing) {
                QuickUsing = true;
                StartHoldAnimation();
            }
        }

        public override void QuickUseReleased() {
            _returnWhenPossible = true;
        }

        /// <summary>
        /// Resolves the fluid as HandleFluid does, so an item dropped into a bag gets its name,
        /// description and quick-slot flags before any update runs.
        /// </summary>
        public override void DroppedInBag() {
            base.DroppedInBag();
            if (_fluidType == null && FluidTypeString != null && Config._dataFluidByName.ContainsKey(FluidTypeString)) {
                _fluidType = Config._dataFluidByName[FluidTypeString];
                Name = _fluidType.Name;
                Description = _fluidType.Description;
                Category = _fluidType.Category;
                OverrideAmmoDescriptionString = _fluidType.OverrideAmmoDescriptionString;
                _curItemDisplayHeight = _fluidType.SpriteBounds.Height;

                if (_fluidType != null) {
                    CanGoInQuickSlot = true;
                    QuickSlotOverrides = true;
                }
            }
        }

        /// <summary>
        /// Clearing both fields stops HandleFluid from resolving the fluid again, and it makes Draw
        /// skip the fluid layer.
        /// </summary>
        public void EmptyFluid() {
            _fluidType = null;
            FluidTypeString = null;
        }

        /// <summary>
        /// Looks the fluid up once by name; after that _fluidType is non-null and the lookup is
        /// skipped. An unknown name leaves the item without fluid, and the method returns before
        /// any animation or easing.
        /// </summary>
        public void HandleFluid(GameTime gameTime) {
            if (_fluidType == null && FluidTypeString != null && Config._dataFluidByName.ContainsKey(FluidTypeString)) {
                _fluidType = Config._dataFluidByName[FluidTypeString];
                Name = _fluidType.Name;
                Description = _fluidType.Description;
                Category = _fluidType.Category;
                OverrideAmmoDescriptionString = _fluidType.OverrideAmmoDescriptionString;
                _curItemDisplayHeight = _fluidType.SpriteBounds.Height;

                if (_fluidType != null) {
                    CanGoInQuickSlot = true;
                    QuickSlotOverrides = true;
                }
            }

            if (_fluidType == null) {
                return;
            }

            if (_fluidType.FluidAnimationSpriteBounds != null) {
                // Counts down by elapsed time; each time it drops below zero, 160 ms is added and
                // the frame advances, wrapping to 0 past the last frame.
                _curFrameTime -= gameTime.ElapsedGameTime.TotalMilliseconds;
                if (_curFrameTime < 0) {
                    _curFrameTime += _animFrameTime;
                    _curAnimFrame += 1;
                    if (_curAnimFrame >= _fluidType.FluidAnimationSpriteBounds.Count) {
                        _curAnimFrame = 0;
                    }
                }
            }

            // Integer division happens before the multiply: with NumChugs 3 and 2 sips left, 57 /
            // 3 = 19, then 19 * 2 = 38; a 20 pixel sprite gives 20 / 3 = 6, then 6 * 2 = 12.
            float desiredHUDFluidMaxWidth = _hudDisplayMaxWidth / NumChugs * NumChugsRemaining;
            float desiredItemDisplayHeight = (_fluidType.SpriteBounds.Height / NumChugs * NumChugsRemaining);

            // The bar moves toward its target at 100 pixels per second and is clamped so it does
            // not overshoot; at about 16.7 ms per frame that is about 1.67 pixels per step.
            if (_curHudDisplayWidth < desiredHUDFluidMaxWidth) {
                _curHudDisplayWidth += (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000f) * 100f;
                if (_curHudDisplayWidth > desiredHUDFluidMaxWidth) {
                    _curHudDisplayWidth = desiredHUDFluidMaxWidth;
                }
            }
            else if (_curHudDisplayWidth > desiredHUDFluidMaxWidth) {
                _curHudDisplayWidth -= (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000f) * 100f;
                if (_curHudDisplayWidth < desiredHUDFluidMaxWidth) {
                    _curHudDisplayWidth = desiredHUDFluidMaxWidth;
                }
            }

            // The fill height eases the same way at 25 pixels per second.
            if (_curItemDisplayHeight < desiredItemDisplayHeight) {
                _curItemDisplayHeight += (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000f) * 25f;
                if (_curItemDisplayHeight > desiredItemDisplayHeight) {
                    _curItemDisplayHeight = desiredItemDisplayHeight;
                }
            }
            else if (_curItemDisplayHeight > desiredItemDisplayHeight) {
                _curItemDisplayHeight -= (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000f) * 25f;
                if (_curItemDisplayHeight < desiredItemDisplayHeight) {
                    _curItemDisplayHeight = desiredItemDisplayHeight;
                }
            }
        }

        /// <summary>
        /// Moves to raise only from a settled hold, not during a transition. It clears the release
        /// flag so sipping continues while use is held.
        /// </summary>
        public override void PrimaryAttackUpdate(GameTime gameTime, PlayerEntity playerEntity) {
            if (_fluidType == null) {
                return;
            }
            if (!_holdAnimationPlayer.Transitioning && _holdAnimationPlayer.CurrentAnimation == "hold") {
                _returnWhenPossible = false;
                _holdAnimationPlayer.TransitionToAnimation("raise", 0.1f);
            }
        }

        /// <summary>
        /// Does not interrupt the current animation; the chug loop checks the flag at the next chug
        /// end.
        /// </summary>
        public override void PrimaryAttackStop(PlayerEntity playerEntity) {
            if (_fluidType == null) {
                return;
            }
            _returnWhenPossible = true;
        }

        /// <summary>
        /// A stack of more than one draws a tinted copy shifted by MULTIPLE_QUANTITY_SHIFT behind
        /// the main sprite; that copy is drawn full, ignoring the drain level.
        /// </summary>
        public override void DrawInGridlessContainer(SpriteBatch spriteBatch, Container container, Color tintColor, Color behindTint) {
            Vector2 drawPosition = new Vector2(
                _localPosX * UIElement.UIELEMENT_SCALE_VECTOR.X + container.X,
                _localPosY * UIElement.UIELEMENT_SCALE_VECTOR.Y + container.Y);

            if (_amount == 1) {
                Draw(spriteBatch, drawPosition, Color.White, false);
            }
            else {
                Draw(spriteBatch, drawPosition + new Vector2(MULTIPLE_QUANTITY_SHIFT, 0), behindTint, true);
                Draw(spriteBatch, drawPosition, Color.White, false);
            }
        }

        /// <summary>
        /// Centres the sprite in the cell in unscaled UI units, then scales and offsets by the
        /// container position.
        /// </summary>
        public override void DrawInSimpleContainer(SpriteBatch spriteBatch, Container container, Color tintColor, Color behindTint, Rectangle localItemCellBounds) {
            Vector2 drawPosition = new Vector2(
                (localItemCellBounds.X + (localItemCellBounds.Width / 2 - Width / 2)) * UIElement.UIELEMENT_SCALE_VECTOR.X + container.X,
                (localItemCellBounds.Y + (localItemCellBounds.Height / 2 - Height / 2)) * UIElement.UIELEMENT_SCALE_VECTOR.Y + container.Y);

            if (_amount == 1) {
                Draw(spriteBatch, drawPosition, Color.White, false);
            }
            else {
                Draw(spriteBatch, drawPosition + new Vector2(MULTIPLE_QUANTITY_SHIFT, 0), behindTint, true);
                Draw(spriteBatch, drawPosition, Color.White, false);
            }
        }

        /// <summary>
        /// The afterimage trail is drawn first at 35 percent of each stored alpha, rotated about
        /// the sprite centre. offsetXMultiplier shifts everything for a map that wraps
        /// horizontally.
        /// </summary>
        public override void DrawInWorld(SpriteBatch spriteBatch) {
            float offsetXMultiplier = _map.DetermineEntityLoopOffsetX(this);

            foreach (Vector4 posRotAlpha in _previousPositionsRotationsAndAlpha) {
                spriteBatch.Draw(Texture, 
                    new Vector2(offsetXMultiplier + posRotAlpha.X + Width / 2, posRotAlpha.Y + Height / 2), 
                    _spriteBounds, 
                    Color.White * posRotAlpha.W * 0.35f,
                    posRotAlpha.Z,
                    new Vector2(Width / 2, Height / 2), 1, SpriteEffects.None, 0);
            }

            Vector2 drawPosition = new Vector2(offsetXMultiplier + DisplayPos.X, DisplayPos.Y);

            if (_amount == 1) {
                Draw(spriteBatch, drawPosition, Color.White, false);
            }
            else {
                Draw(spriteBatch, drawPosition + new Vector2(MULTIPLE_QUANTITY_SHIFT, 0), Color.LightGray, true);
                Draw(spriteBatch, drawPosition, Color.White, false);
            }
        }

        public override void DrawScreenCentered(SpriteBatch spriteBatch, float screenX, float screenY, float scale, float alpha = 1, float rotation = 0) {
            Vector2 drawPosition = new Vector2(screenX - Width / 2, screenY - Height / 2);

            if (_amount == 1) {
                Draw(spriteBatch, drawPosition, Color.White, false);
            }
            else {
                Draw(spriteBatch, drawPosition + new Vector2(MULTIPLE_QUANTITY_SHIFT, 0), Color.LightGray, true);
                Draw(spriteBatch, drawPosition, Color.White, false);
            }
        }

        /// <summary>
        /// Draws in layers from back to front: the backdrop, then the fluid, then the vessel sprite
        /// over both.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, Vector2 drawPosition, Color tintColor, bool drawBehind = false) {
            if (VesselBackdropSpriteName != null) {
                spriteBatch.Draw(Texture, drawPosition, VesselBackdropBounds, tintColor);
            }

            if (_fluidType != null) {
                // Fraction of the full fluid height to show; for example, an eased height of 12 on
                // a 20 pixel sprite gives 0.6. The origin sits at the bottom centre, so the
                // vertical scale shrinks the fluid down toward the vessel's base.
                float height = _curItemDisplayHeight / (float)_fluidType.SpriteBounds.Height;
                if (drawBehind) {
                    height = 1f;
                }

                Rectangle bounds = _fluidType.SpriteBounds;
                // An animated fluid uses the current frame's rectangle in place of the static
                // sprite bounds.
                if (_fluidType.FluidAnimationSpriteBounds != null && _fluidType.FluidAnimationSpriteBounds.Count > 0) {
                    bounds = _fluidType.FluidAnimationSpriteBounds[_curAnimFrame];
                }

                spriteBatch.Draw(
                _fluidType.Texture,
                drawPosition + new Vector2(VesselFluidDrawOffset[0], VesselFluidDrawOffset[1]) + new Vector2(bounds.Width / 2, bounds.Height),
                bounds, tintColor,
                0f,
                new Vector2(bounds.Width / 2, bounds.Height),
                new Vector2(1, height),
                SpriteEffects.None,
                0f);
            }

            spriteBatch.Draw(Texture, drawPosition, SpriteBounds, tintColor);
        }

        /// <summary>
        /// Draws the player first, then the item under a matrix built from the front hand bone: the
        /// bone rotation is negated when not flipped, turned by 90 degrees toward the facing side
        /// and added to the hold rotation. The arm is drawn in a second batch under the player's
        /// own mirrored transform.
        /// </summary>
        public override void DrawHolding(SpriteBatch spriteBatch, Vector2 screenGameFieldPosition, Vector2 drawPosition, bool isFlipped, AnimationPlayer holdAnimationPlayer, PlayerEntity playerEntity, Texture2D manCompiledTexture) {

            int frontHandBoneIndex = playerEntity._animationPlayer.GetBoneTransformIndex(playerEntity._frontUpperArmBoneName);
            Vector2 handBonePos = playerEntity._animationPlayer.BoneTransformations[frontHandBoneIndex].Position;
            float playerHoldRotation = playerEntity.HoldRotation;

            Vector2 drawPosition2 = Vector2.Zero;
            if (isFlipped) {
                drawPosition2 = new Vector2(drawPosition.X + handBonePos.X, drawPosition.Y + handBonePos.Y);
            } else {
                drawPosition2 = new Vector2(drawPosition.X - handBonePos.X, drawPosition.Y + handBonePos.Y);
            }

            Matrix manWorldMatrix = Matrix.CreateScale(1f * (isFlipped ? 1 : -1), 1f, 1f) * Matrix.CreateRotationZ(playerHoldRotation) * Matrix.CreateTranslation(drawPosition2.X, drawPosition2.Y, 0);

            // Held item positions are worked out both before and after the player is drawn.
            CalculateHeldItemPositions(holdAnimationPlayer);
            playerEntity.DrawPlayer(spriteBatch, screenGameFieldPosition, !_hidesBackArm, !_hidesFrontArm);
            CalculateHeldItemPositions(holdAnimationPlayer);

            Matrix heldItemMatrix = Matrix.Identity;

            int handBoneID = _holdAnimationPlayer.GetBoneTransformIndex("man_hand_front");
            // The transform is built the same way whether or not the player is transitioning; if
            // the hand bone is missing, the identity matrix is kept.
            if (handBoneID != -1 && !_holdAnimationPlayer.Transitioning) {
                Vector2 bonePos1 = GetGlobalBonePosition(_curPlayerEntity, "man_hand_front", new Vector2(-4, 0));
                float boneRot1 = _holdAnimationPlayer.BoneTransformations[handBoneID].Rotation;
                if (!playerEntity.IsFlipped) {
                    boneRot1 *= -1;
                }
                if (playerEntity.IsFlipped) {
                    boneRot1 -= MathHelper.PiOver2;
                } else {
                    boneRot1 += MathHelper.PiOver2;
                }
                heldItemMatrix = Matrix.CreateScale(1f * (isFlipped ? 1 : -1), 1f, 1f) * Matrix.CreateRotationZ(playerHoldRotation + boneRot1) * Matrix.CreateTranslation(bonePos1.X, bonePos1.Y, 0);
            } else {
                handBoneID = _holdAnimationPlayer.GetBoneTransformIndex("man_hand_front");
                if (handBoneID != -1) {
                    Vector2 bonePos1 = GetGlobalBonePosition(_curPlayerEntity, "man_hand_front", new Vector2(-4, 0));
                    float boneRot1 = _holdAnimationPlayer.BoneTransformations[handBoneID].Rotation;
                    if (!playerEntity.IsFlipped) {
                        boneRot1 *= -1;
                    }
                    if (playerEntity.IsFlipped) {
                        boneRot1 -= MathHelper.PiOver2;
                    } else {
                        boneRot1 += MathHelper.PiOver2;
                    }
                    heldItemMatrix = Matrix.CreateScale(1f * (isFlipped ? 1 : -1), 1f, 1f) * Matrix.CreateRotationZ(playerHoldRotation + boneRot1) * Matrix.CreateTranslation(bonePos1.X, bonePos1.Y, 0);
                }
            }

            // Each batch is begun with its own world matrix times the camera transform, which is
            // why the item and the arm are drawn in separate passes.
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.LinearClamp, DepthStencilState.Default, RasterizerState.CullNone, null, heldItemMatrix * SpaceGame.GetCamera().get_transformation());
            if (_inFrontOfPlayer && !_inFrontOfHand) {
                DrawHeldItem(spriteBatch);
            }
            spriteBatch.End();

            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.LinearClamp, DepthStencilState.Default, RasterizerState.CullNone, null, manWorldMatrix * SpaceGame.GetCamera().get_transformation());
            if (_drawUnderTopHand) {
                DrawUnderTopHand(spriteBatch);
            }
            if (_hidesFrontArm) {
                playerEntity.DrawEquippedFrontArm(spriteBatch, this);
            }
            spriteBatch.End();
        }

        /// <summary>
        /// Centres the sprite on the origin so the hand matrix rotates it about its middle.
        /// </summary>
        protected override void DrawHeldItem(SpriteBatch spriteBatch) {
            Draw(spriteBatch, Vector2.Zero - new Vector2(SpriteBounds.Width / 2, SpriteBounds.Height / 2), Color.White, false);
        }

        /// <summary>
        /// Ends the caller's open batch, draws the fluid bar under scissor clipping, then opens a
        /// default batch again for the dividers, frame and text, leaving that batch open for the
        /// caller to end.
        /// </summary>
        public override void DrawAmmoDisplay(SpriteBatch spriteBatch, Vector2 drawPosition, int quantity) {
            Vector2 bgDrawPos = drawPosition + new Vector2(10, 7);
            spriteBatch.End();

            Vector2 multiTopLeft = bgDrawPos + new Vector2(1, 3);

            int width = 57;
            // Integer width of one sip section; with 3 sips, 57 / 3 = 19 puts dividers at x 0, 19
            // and 38.
            int divisionWidth = width / NumChugs;

            if (_fluidType != null) {
                Rectangle bounds = _fluidType.SpriteBounds;
                if (_fluidType.FluidAnimationSpriteBounds != null && _fluidType.FluidAnimationSpriteBounds.Count > 0) {
                    bounds = _fluidType.FluidAnimationSpriteBounds[_curAnimFrame];
                }

                spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, null, null, Graphics._scissorRasterizerState);
                int maxFluidHeight = 18;

                // The fluid art is rotated 90 degrees so its vertical sprite lies along the bar;
                // its width is scaled to the 18 pixel bar height and its height to the 57 pixel
                // bar length.
                float widthScaleMult = ((float)maxFluidHeight / bounds.Width);
                float heightScaleMult = ((float)width / bounds.Height);

                float desiredWidth = _curHudDisplayWidth;
                Vector2 pos1 = bgDrawPos + new Vector2(1, (bounds.Height / 2) + 3);
                Rectangle oldViewport = spriteBatch.GraphicsDevice.ScissorRectangle;
                // Clips to the eased bar width, so the bar shortens as sips are taken without
                // rescaling the art.
                Rectangle r = new Rectangle((int)multiTopLeft.X, (int)multiTopLeft.Y, (int)desiredWidth, 18);
                spriteBatch.GraphicsDevice.ScissorRectangle = r;
                spriteBatch.Draw(Texture, pos1, bounds,
                    Color.White, (float)(Math.PI / 2), new Vector2(bounds.Width / 2, bounds.Height), new Vector2(widthScaleMult, heightScaleMult),
                    SpriteEffects.None, 0f);

                spriteBatch.End();

                // The additive pass brightens the fluid and stays under the same scissor, which is
                // then restored to the caller's rectangle.
                spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Additive, null, null, Graphics._scissorRasterizerState);

                float heightScaleMult2 = ((float)maxFluidHeight / _additiveOverlayBounds.Height);
                float widthScaleMult2 = ((float)width / _additiveOverlayBounds.Width);
                spriteBatch.Draw(Texture, pos1, _additiveOverlayBounds,
                    Color.White, 0f, Vector2.Zero, new Vector2(widthScaleMult2, heightScaleMult2),
                    SpriteEffects.None, 0f);
                spriteBatch.GraphicsDevice.ScissorRectangle = oldViewport;
                spriteBatch.End();
            }

            spriteBatch.Begin();
            for (int i = 0; i < NumChugs; i++) {
                spriteBatch.Draw(_hudTexture, multiTopLeft + new Vector2(i * divisionWidth, 0), _dividerBounds, Color.White);
            }

            spriteBatch.Draw(_hudTexture, bgDrawPos, _overlayBounds, Color.White);

            string quantityString = quantity.ToString() ?? "";
            Vector2 textSize = ContentHandler.SpriteFontLarge.MeasureString(quantityString);

            // The quantity text sits to the right of the frame, vertically centred on it, and the
            // box width grows with the measured text width.
            Vector2 drawPosition2 = new Vector2((int)(drawPosition.X + _overlayBounds.Width + 16), (int)(drawPosition.Y + _overlayBounds.Height / 2 - textSize.Y / 2 + 8));
            Graphics.DrawString(spriteBatch, quantityString, drawPosition2, DrawStringParams.Create(false, Color.Cyan, ContentHandler.SpriteFontLarge, ""));
            AmmoBoxWidth = 98 + (int)textSize.X;
            AmmoBoxHeight = 36;
        }

        /// <summary>
        /// Turns the backdrop sprite name into a rectangle in the item's inventory texture
        /// dictionary; with no name set, VesselBackdropBounds keeps its current value.
        /// </summary>
        public static void ParseJson(ChugPotion chugPotion, string modDirectoryPath) {
            if (chugPotion.VesselBackdropSpriteName != null) {
                chugPotion.VesselBackdropBounds = ContentHandler.GetRuntimeCompiledRectangle(chugPotion.InventoryTextureDictionary, chugPotion.VesselBackdropSpriteName);
            }
        }

        public override void PostJSONInitialization(string uniqueModName) {
            base.PostJSONInitialization(uniqueModName);
        }

        public override void WriteXMLAttributes(System.Xml.XmlWriter xmlWriter) {
            base.WriteXMLAttributes(xmlWriter);

            // Only the fluid name is saved; on load the fluid is looked up again from it.
            if (FluidTypeString != null) {
                xmlWriter.WriteStartAttribute("FluidTypeString");
                xmlWriter.WriteString(FluidTypeString);
                xmlWriter.WriteEndAttribute();
            }
        }

        public override void ReadXMLAttributes(System.Xml.Linq.XElement itemXMLData) {
            base.ReadXMLAttributes(itemXMLData);
            if (itemXMLData.Attribute("FluidTypeString") != null) {
                FluidTypeString = itemXMLData.Attribute("FluidTypeString").Value;
            }
        }

        /// <summary>
        /// Writes a presence flag and then the string. NetworkDeserialize reads in the same order
        /// right after the base data, so both sides must stay in step.
        /// </summary>
        public override void NetworkSerialize(BinaryWriter outmsg) {
            base.NetworkSerialize(outmsg);
            if (FluidTypeString == null) {
                outmsg.Write(false);
            } else {
                outmsg.Write(true);
                outmsg.Write(FluidTypeString);
            }
        }

        public override void NetworkDeserialize(BinaryReader inmsg) {
            base.NetworkDeserialize(inmsg);
            // A false flag leaves FluidTypeString as it was instead of clearing it.
            if (inmsg.ReadBoolean()) {
                FluidTypeString = inmsg.ReadString();
            }
        }
    }
}
