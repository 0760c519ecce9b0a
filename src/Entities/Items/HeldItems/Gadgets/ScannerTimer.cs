/*
 * A progress bar for scanning one creature or one static prefab. Each Scanning call refills a 500
 * ms fade timer and advances the fill by elapsed time divided by ScanSeconds. At full, it marks
 * the target Scanned and grants its rewards: a bestiary entry for a creature, or for a prefab its
 * matching scan recipes plus a special bestiary entry or hacking. Update drains the fade timer and
 * sets IsDead once no Scanning call has refilled it for 500 ms, with the alpha following the
 * remaining fraction. Draw centers either the holder and fill bar, or a checkbox once scanned, on
 * the target.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Prefabs.StaticPrefabs;

namespace SignsOfLife.Entities.Items.HeldItems.Gadgets
{
    class ScannerTimer
    {
        static string _effectTexturePath = "SpriteSheets/EffectsSpriteSheet";
        static string _effectTextureMapPath = "SpriteSheets/EffectsSpriteSheetMap";

        /// <summary>
        /// Fill fraction from 0 to 1, clamped at 1 when the scan completes.
        /// </summary>
        public float _percentFilled;
        public bool Filled;
        /// <summary>
        /// Source rectangles inside the effects sprite sheet, looked up by name in the sheet map.
        /// </summary>
        Rectangle _holderBounds;
        Rectangle _innerBounds;
        Rectangle _checkBoxBounds;
        public bool IsDead;
        /// <summary>
        /// Each constructor sets only one of these two targets. Scanning and Draw check the
        /// creature first.
        /// </summary>
        public LivingEntity AttachedCreature;
        public StaticPrefab AttachedPrefab;
        PlayerEntity _myPlayer;
        public bool RequiresEncryptionKey;

        /// <summary>
        /// At 60 frames per second (about 16.7 ms each), each Scanning call adds about 0.0056,
        /// reaching full after 3 s.
        /// </summary>
        public float ScanSeconds = 3f;

        /// <summary>
        /// Measured in milliseconds, since Update subtracts TotalMilliseconds.
        /// </summary>
        float _timeTillFadeOut = 500f;
        float _maxTimeTillFadeOut = 500f;
        float _alpha = 1f;


        /// <summary>
        /// The player is kept only to position the completion sound.
        /// </summary>
        public ScannerTimer(LivingEntity attachedCreature, PlayerEntity playerEntity)
        {
            AttachedCreature = attachedCreature;
            _myPlayer = playerEntity;
            _holderBounds = ContentHandler.GetCompiledRectangle(_effectTextureMapPath, "wipScanTimerHolder");
            _innerBounds = ContentHandler.GetCompiledRectangle(_effectTextureMapPath, "wipScanTimerInner");
            _checkBoxBounds = ContentHandler.GetCompiledRectangle(_effectTextureMapPath, "checkbox");

        }

        public ScannerTimer(StaticPrefab staticPrefab)
        {
            // Starts the prefab's scan before anything else; this constructor leaves _myPlayer
            // null.
            staticPrefab.StartScan();
            AttachedPrefab = staticPrefab;
            _holderBounds = ContentHandler.GetCompiledRectangle(_effectTextureMapPath, "wipScanTimerHolder");
            _innerBounds = ContentHandler.GetCompiledRectangle(_effectTextureMapPath, "wipScanTimerInner");
            _checkBoxBounds = ContentHandler.GetCompiledRectangle(_effectTextureMapPath, "checkbox");
        }

        public void Scanning(GameTime gameTime)
        {
            // Refilled before the early returns, so the bar or checkbox stays fully visible for as
            // long as scanning continues.
            _timeTillFadeOut = _maxTimeTillFadeOut;
            if(AttachedCreature != null)
            {
                // An already-scanned creature makes no further progress.
                if (AttachedCreature.Scanned)
                    return;
                // Elapsed seconds divided by ScanSeconds; with 3 s, a 100 ms frame adds about
                // 0.033.
                _percentFilled += (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0 / ScanSeconds);
                if(_percentFilled >= 1f)
                {
                    _percentFilled = 1f;
                    Filled = true;

                    AttachedCreature.Scanned = true;
                    // Registers the creature type in the bestiary with an empty item list.
                    SignsOfLife.SpaceGame._hud._bestiary.AddCreature(AttachedCreature.LivingEntityType, new List<InventoryItemType>(), false);

                    // The sound plays only when a player was given.
                    if (_myPlayer != null)
                    {
                        Audio.AudioHandler.PlayPositionalSoundFX("megScan_complete", _myPlayer.CurGlobalCenter);
                    }
                }
            }
            else if(AttachedPrefab != null)
            {
                if (AttachedPrefab.Scanned)
                    return;
                _percentFilled += (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0 / ScanSeconds);
                if(_percentFilled >= 1f)
                {
                    _percentFilled = 1f;
                    Filled = true;

                    AttachedPrefab.Scanned = true;

                    // Adds every scan-acquired recipe whose first result item has this prefab's
                    // type. It reads ResultItems[0], so each such recipe needs at least one
                    // result.
                    foreach(var recipe in XML.Config.GetRecipes())
                    {
                        if(recipe.AcquireThroughScan)
                        {
                            if(recipe.ResultItems[0].StaticPrefabType == AttachedPrefab.StaticPrefabType)
                                SignsOfLife.SpaceGame._hud._craftingWindow.AddNewRecipe(recipe);
                        }
                    }

                    // The utility arm adds a bestiary entry instead. Because of the else-if, it is
                    // never hacked here.
                    if (AttachedPrefab.StaticPrefabType == SignsOfLife.Prefabs.StaticPrefabs.StaticPrefabType.HEPHAESTUS_UTILITY_ARM)
                    {
                        SignsOfLife.SpaceGame._hud._bestiary.AddCreature(LivingEntityType.CHICKEN, new List<InventoryItemType>(), false);
                    }
                    else if(AttachedPrefab.Hackable && SpaceGame._playerEntity.GetFlagValue("HAS_DOWNLOADED_ENCRYPTION_KEY"))
                    {
                        AttachedPrefab.SetHacked(true);
                    }
                }
            }
        }

        public void Update(GameTime gameTime)
        {
            // Once dead, the timer stops changing and the alpha stays where it was.
            if (IsDead)
                return;
            _timeTillFadeOut -= (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            if (_timeTillFadeOut <= 0f)
                IsDead = true;

            // The alpha is the remaining fraction of the fade timer. On the frame that kills the
            // timer, it is zero or below.
            _alpha = _timeTillFadeOut / _maxTimeTillFadeOut;
        }

        public void Draw(Texture2D effectsTexture, SpriteBatch spriteBatch)
        {
            if(AttachedCreature != null)
            {
                if(AttachedCreature.Scanned)
                {
                    // The checkbox is centered on the target by offsetting half its size, using
                    // integer division.
                    spriteBatch.Draw(effectsTexture, AttachedCreature.CurGlobalCenter + new Vector2(-_checkBoxBounds.Width / 2, -_checkBoxBounds.Height / 2),
                          _checkBoxBounds, Color.White * _alpha);

                    return;
                }

                spriteBatch.Draw(effectsTexture, AttachedCreature.CurGlobalCenter + new Vector2(-_holderBounds.Width / 2, -_holderBounds.Height / 2),
                  _holderBounds, Color.White * _alpha);

                if( _percentFilled > 0f)
                {
                    // The fill starts 1 px inside the holder's left edge and is vertically
                    // centered via an origin at half the inner height. Its x scale reduces to
                    // _percentFilled, so 0.5 draws a half-width bar growing from the left.
                    spriteBatch.Draw(effectsTexture, AttachedCreature.CurGlobalCenter +
                                     new Vector2(-_holderBounds.Width / 2, -_holderBounds.Height / 2) + 
                                     new Vector2(1, (int)(_holderBounds.Height / 2.0)),
                                     _innerBounds, Color.White * _alpha, 0f, 
                                     new Vector2(0, (int)(_innerBounds.Height / 2.0)), 
                                     new Vector2(_innerBounds.Width * _percentFilled / _innerBounds.Width, 1), SpriteEffects.None, 0f);
                }
            }
            else if(AttachedPrefab != null)
            {
                Vector2 drawPosition = Vector2.Zero;
                // Hackable prefabs anchor the bar at their hack position; other prefabs use their
                // scan offset position.
                if (AttachedPrefab.Hackable)
                    drawPosition = AttachedPrefab.GetGlobalHackPosition();
                else
                    drawPosition = AttachedPrefab.GetGlobalScanOffsetPosition();



                if (AttachedPrefab.Scanned)
                {
                    spriteBatch.Draw(effectsTexture, drawPosition + new Vector2(-_checkBoxBounds.Width / 2, -_checkBoxBounds.Height / 2),
                          _checkBoxBounds, Color.White * _alpha);

                    return;
                }

                spriteBatch.Draw(effectsTexture, drawPosition + new Vector2(-_holderBounds.Width / 2, -_holderBounds.Height / 2),
                      _holderBounds, Color.White * _alpha);

                if (_percentFilled > 0f)
                {
                    spriteBatch.Draw(effectsTexture, drawPosition +
                                     new Vector2(-_holderBounds.Width / 2, -_holderBounds.Height / 2) +
                                     new Vector2(1, (int)(_holderBounds.Height / 2.0)),
                                     _innerBounds, Color.White * _alpha, 0f,
                                     new Vector2(0, (int)(_innerBounds.Height / 2.0)),
                                     new Vector2(_innerBounds.Width * _percentFilled / _innerBounds.Width, 1), SpriteEffects.None, 0f);
                }
            }
        }

    }
}
