/*
 * Holds the game's shared drawing resources and a set of per-frame debug and overlay draw queues
 * behind one static class. Initialize loads textures, shader effects and sprite-sheet rectangles
 * through ContentHandler, builds the render targets, and then builds the alpha-test and stencil
 * states. ChangeResolution and FixGraphicsDispose rebuild the size-dependent parts. Other code
 * calls the Add methods to queue points, rectangles and labels during a frame, and Draw renders
 * the queues and then clears them, apart from the permanent points and timed dialogue. Update
 * advances the global sprite animations and three sine pulse values that share state across
 * frames.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FontStashSharp;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using SignsOfLife;
using SignsOfLife.Entities;
using SignsOfLife.Types;
using SignsOfLife.Utils;

namespace SignsOfLife
{
    /// <summary>
    /// Every member is static, so one set of textures, targets and queues is shared by the whole
    /// program, and the loading methods must have run before any draw method reads these fields.
    /// </summary>
    internal class Graphics
    {
        /// <summary>
        /// Both rectangles are cut from the effects sprite sheet and adjusted in SafeLoadContent.
        /// The laser body loses one pixel at the top and one at the bottom, and the cap is forced
        /// to a height of 8.
        /// </summary>
        private static Rectangle _laserBounds;
        private static Rectangle _laserCapBounds;

        /// <summary>
        /// All targets except the stencil target are sized to the back buffer, and all are replaced
        /// wholesale by ResetRenderTargets. Code that keeps a reference must read the property
        /// again after a reset, or it will keep drawing into the old target.
        /// </summary>
        private static RenderTarget2D _foregroundRenderTarget;
        private static RenderTarget2D _stencilRenderTarget;
        private static RenderTarget2D _lightOverlayTarget;
        private static RenderTarget2D _tempRenderTarget;
        private static RenderTarget2D _hologramRenderTarget;
        private static RenderTarget2D _shaderPlayerRenderTarget;
        private static RenderTarget2D _wristScannerRT;
        /// <summary>
        /// Built by InitializeEffects with an orthographic pixel projection. KeepOpaque passes only
        /// pixels whose alpha is exactly 0, and KeepTransparent passes any pixel whose alpha is
        /// above 0.
        /// </summary>
        private static AlphaTestEffect _alphaTestEffectKeepOpaque;
        private static AlphaTestEffect _alphaTestEffectKeepTransparent;
        /// <summary>
        /// A mask drawn with _stencilAlways writes 1 into the stencil buffer. Afterwards, draws
        /// under _stencilKeepIfOne appear only inside that mask and draws under _stencilKeepIfZero
        /// appear only outside it, and neither of those two changes the buffer.
        /// </summary>
        private static DepthStencilState _stencilAlways;
        private static DepthStencilState _stencilKeepIfZero;
        private static DepthStencilState _stencilKeepIfOne;
        /// <summary>
        /// Built in SafeLoadContent, where the source's colour and alpha both contribute nothing
        /// and the destination alpha is scaled by one minus the source alpha.
        /// </summary>
        public static BlendState _shadowMaskBlendState;

        /// <summary>
        /// Loaded in SafeLoadContent with its alpha parameter set to 1, and public so other drawing
        /// code can change its parameters.
        /// </summary>
        public static Effect ColorShader;

        private static Effect _brightnessAndContrastFX;
        private static Effect _grayscaleFX;
        private static Effect _hologramColorFX;
        private static Effect _hologramNoiseFX;
        public static Effect OpticalCamoFX;

        private static Texture2D _targettingSprite;
        private static Texture2D _greenPixel;
        public static Texture2D _newTargetSprite;
        public static Texture2D _tileSpriteSheet;
        public static Texture2D _effectsTexture;
        public static Texture2D _hudTexture;
        public static Texture2D _creditsTexture;
        public static Texture2D _titleCrawlTexture;
        public static Texture2D _circularGradient;

        public static Texture2D _whiteSquare;
        /// <summary>
        /// Integer division truncates, so an odd tile width loses its half pixel: a width of 15
        /// would give 7.
        /// </summary>
        public const int _halfTile = SignsOfLife.Tiles.Tile.WIDTH / 2;
        public static Texture2D _whiteIris;
        public static Texture2D _entitySpriteSheet;
        public static Texture2D _circleSprite;

        public static Texture2D _dummyBackgroundImage;

        public static Texture2D Perlin_Color_Tile_256;

        public static Texture2D _redSquare;
        public static Texture2D _transparentTexture;

        public static Rectangle _antGooEndBounds;
        public static Rectangle _antGooMiddleBounds;
        public static Rectangle _grassCenterSprite;
        public static Rectangle _grassEdgeSprite;
        public static Rectangle _grassSingleSprite;
        public static Rectangle _grassSlopeSprite;
        public static Rectangle _dirtPlantedSprite;
        public static Rectangle _larvalOverlay;
        public static Rectangle _antTunnelOverlaySprite;
        public static Rectangle _acidNeutralizerCenterSprite;
        public static Rectangle _acidNeutralizerEdgeSprite;
        public static Rectangle _acidNeutralizerSingleSprite;
        public static Rectangle _acidNeutralizerSlopeSprite;
        public static Rectangle _antTunnelCenterSprite;
        public static Rectangle _antTunnelEdgeSprite;
        public static Rectangle _antTunnelSingleSprite;
        public static Rectangle _antTunnelSlopeSprite;
        public static Rectangle _larvalCenterSprite;
        public static Rectangle _larvalEdgeSprite;
        public static Rectangle _larvalSingleSprite;
        public static Rectangle _larvalSlopeSprite;

        /// <summary>
        /// The mid rectangles are narrowed to one pixel column and stretched along the line's
        /// length when drawn. The origins put the pivot on the vertical centre of each sprite.
        /// </summary>
        private static Rectangle _lightningEndCapBounds;
        private static Rectangle _lightningMidBounds;
        private static Vector2 _lightningEndCapOrigin;
        private static Vector2 _lightningMidOrigin;
        private static Rectangle _lightningBounds;

        public static Rectangle _copperOreOverlayBounds;
        public static Rectangle _ironOreOverlayBounds;
        public static Rectangle _leadOreOverlayBounds;
        public static Rectangle _tinOreOverlayBounds;
        public static Rectangle _silverOreOverlayBounds;
        public static Rectangle _anthraciteOreOverlayBounds;
        public static Rectangle _goldOreOverlayBounds;
        public static Rectangle _bauxiteOreOverlayBounds;
        public static Rectangle _coalOreOverlayBounds;
        public static Rectangle _boneOverlayBounds;
        public static Rectangle _borniteOreOverlayBounds;
        public static Rectangle _amberOverlayBounds;
        public static Rectangle _xeniteOreOverlayBounds;
        public static Rectangle _biofuelOverlayBounds;
        public static Rectangle _platinumOreOverlayBounds;

        public static Rectangle _lushGrass32;
        public static Rectangle _lushGrass64;
        public static Rectangle _lushGrass128;
        public static Rectangle _woodlandGrass32;
        public static Rectangle _woodlandGrass64;
        public static Rectangle _woodlandGrass128;

        public static Rectangle _hudMobHealthEnd;
        public static Rectangle _hudMobHealthMiddle;
        public static Rectangle _hudMobHealthFill;
        private static Rectangle _healOverTimeBounds;
        private static Rectangle _chargeOverTimeBounds;
        private static Rectangle _wellFedBounds;
        private static Rectangle _fireBounds;
        private static Rectangle _thornsBounds;
        private static Rectangle _corrosionBounds;
        private static Rectangle _hasteBounds;
        private static Rectangle _fireResistBounds;
        private static Rectangle _corrosionResistBounds;
        private static Rectangle _antGooBounds;
        private static Rectangle _stinkyBounds;
        private static Rectangle _projectileRepulsorBounds;
        private static Rectangle _opticalCamoBounds;
        private static Rectangle _slowBounds;
        private static Rectangle _bleedBounds;
        private static Rectangle _duglettePoisonBounds;
        private static Rectangle _stunBounds;
        private static Rectangle _vulnerabilityBounds;
        private static Rectangle _protectionBounds;
        private static Rectangle _meleeDamageBounds;
        private static Rectangle _lightAuraBounds;
        private static Rectangle _resistBleedBounds;
        private static Rectangle _jumpHeightBounds;
        private static Rectangle _maxHealthBounds;
        private static Rectangle _maxEnergyBounds;
        private static Rectangle _gasResistBounds;
        private static Rectangle _poisonResistBounds;
        private static Rectangle _spellCostBounds;
        private static Rectangle _spellDamageBounds;
        private static Rectangle _rangedDamageBounds;
        private static Rectangle _dodgeSpeedBounds;
        private static Rectangle _alienEnergyRegenBounds;

        /// <summary>
        /// The texture paths are passed to ContentHandler.GetTexture. The map paths are passed to
        /// GetCompiledRectangle together with a sprite name to look up a sub-rectangle of the
        /// matching sheet.
        /// </summary>
        private static string _effectTexturePath = "SpriteSheets/EffectsSpriteSheet";
        public static string _effectTextureMapPath = "SpriteSheets/EffectsSpriteSheetMap";
        public static string _hudSpriteSheetPath = "SpriteSheets/hudSpriteSheet";
        public static string _hudSpriteSheetMapPath = "SpriteSheets/hudSpriteSheetMap";
        public static string TILE_SPRITE_SHEET_PATH = "SpriteSheets/tileSpriteSheet";
        public static string TILE_SPRITE_SHEET_MAP_PATH = "SpriteSheets/tileSpriteSheetMap";

        /// <summary>
        /// The temporary lists live for one frame, since Draw clears them after rendering.
        /// _permanentDrawPoints is never cleared in this class, so each point added there is drawn
        /// every frame from then on.
        /// </summary>
        private static List<Vector2> _temporaryScreenDrawPoints = new List<Vector2>();
        private static List<Vector2> _temporaryDrawPoints = new List<Vector2>();
        private static List<Vector2> _permanentDrawPoints = new List<Vector2>();
        private static List<ColoredTemporaryDrawPoint> _coloredTemporaryDrawPoints = new List<ColoredTemporaryDrawPoint>();
        private static List<Rectangle> _temporaryDrawRects = new List<Rectangle>();

        /// <summary>
        /// These are parallel lists: index i of the points list is where the label at index i of
        /// the strings list is drawn, so the two lists must always be added to and cleared
        /// together.
        /// </summary>
        private static List<Vector2> _temporaryDrawLabelPoints = new List<Vector2>();
        private static List<string> _temporaryDrawLabels = new List<string>();

        private static List<Vector2> _temporaryScreenDrawLabelPoints = new List<Vector2>();
        private static List<string> _temporaryScreenDrawLabels = new List<string>();

        private static bool _drawLighting = true;

        public static bool DrawNonPlayerEntities = true;
        public static bool DrawPlayers = true;
        public static bool DrawTiles = true;
        public static bool DrawStructures = true;

        /// <summary>
        /// Enables the scissor test. ChangeResolution resets the device's ScissorRectangle to the
        /// whole new resolution, so batches using this state clip only to rectangles set after
        /// that.
        /// </summary>
        public static RasterizerState _scissorRasterizerState = new RasterizerState() { ScissorTestEnable = true };

        /// <summary>
        /// Update advances each animation and drops the ones no longer playing, while Draw renders
        /// those still in the list under the camera transform.
        /// </summary>
        public static List<CompiledSpriteAnimation> _currentlyPlayingGlobalCompiledSpriteAnimations = new List<CompiledSpriteAnimation>();

        /// <summary>
        /// These are three parallel lists, so one quiet dialogue entry is the string, world
        /// position and remaining milliseconds at the same index. Add and remove must always touch
        /// all three lists.
        /// </summary>
        private static List<string> _dialogueStrings = new List<string>();
        private static List<Vector2> _dialogueGlobalPositions = new List<Vector2>();
        private static List<int> _dialogueTimeRemainingMS = new List<int>();
        /// <summary>
        /// Created once and shared by every quiet dialogue line, so all of them are drawn with the
        /// same font, colour and centring settings.
        /// </summary>
        private static readonly DrawStringParams _quietStringParams = DrawStringParams.Create(true, Color.Cyan, null, "");

        /// <summary>
        /// Caches one 1x1 texture per distinct colour. Entries are never removed in this class.
        /// </summary>
        private static Dictionary<Color, Texture2D> _colorTextureDict = new Dictionary<Color, Texture2D>();

        /// <summary>
        /// Returns a 1x1 texture of the given colour, creating it only on the first request for
        /// that colour and handing back the cached instance afterwards. Colours that differ only in
        /// alpha are separate keys.
        /// </summary>
        public static Texture2D GetColorTexture(Color color)
        {
            Texture2D colorTexture;
            if (_colorTextureDict.TryGetValue(color, out colorTexture))
            {
                return colorTexture;
            }

            // Creating the texture needs a live graphics device, so the first call for any colour
            // must come after the device exists.
            colorTexture = new Texture2D(SpaceGame.GetGraphicsDevice(), 1, 1);
            colorTexture.SetData(new Color[] { color });
            _colorTextureDict.Add(color, colorTexture);
            return colorTexture;
        }

        /// <summary>
        /// Converts through ColorUtils.HsvToRgb and builds the colour from integer channels, which
        /// gives a fully opaque result.
        /// </summary>
        public static Color GetColorFromHSV(int hue, float saturation, float vibrance)
        {
            int r = 0;
            int g = 0;
            int b = 0;
            ColorUtils.HsvToRgb(hue, saturation, vibrance, out r, out g, out b);
            return new Color(r, g, b);
        }

        /// <summary>
        /// Computes HSV from the colour's red, green and blue channels. Saturation is 1 minus
        /// min/max and value is max/255. For (255, 128, 0) the hue is 30 after truncating 30.1, the
        /// saturation is 1 and the value is 1. Alpha is ignored.
        /// </summary>
        public static void GetHSVFromColor(Color color, out int hue, out float saturation, out float vibrance)
        {
            // The colour is rebuilt through System.Drawing only to use its GetHue, and the alpha
            // channel is dropped here.
            System.Drawing.Color fromColor = System.Drawing.Color.FromArgb(color.R, color.G, color.B);
            int max = Math.Max(fromColor.R, Math.Max(fromColor.G, fromColor.B));
            int min = Math.Min(fromColor.R, Math.Min(fromColor.G, fromColor.B));
            hue = (int)fromColor.GetHue();
            // Black has a max of 0, and this guard returns saturation 0 instead of dividing by
            // zero.
            saturation = (max == 0) ? 0 : 1f - (1f * min / max);
            vibrance = max / 255f;
        }

        /// <summary>
        /// Returns the sprite rectangle of the given status effect type.
        /// </summary>
        public static Rectangle GetStatusEffectSprite(Entities.StatusEffects.StatusEffectType statusEffectType)
        {
            // Any type without a case keeps Rectangle.Empty, a zero-sized rectangle that draws
            // nothing.
            Rectangle bounds = Rectangle.Empty;
            switch (statusEffectType)
            {
                case Entities.StatusEffects.StatusEffectType.HEAL_OVER_TIME:
                    bounds = _healOverTimeBounds;
                    break;

                case Entities.StatusEffects.StatusEffectType.ENERGY_OVER_TIME:
                case Entities.StatusEffects.StatusEffectType.SOLAR_CHARGE:
                    bounds = _chargeOverTimeBounds;
                    break;

                // Several status types share one icon. Fullness and all three parasite phases show
                // the same sprite, and later cases group the melee and ranged damage tiers in the
                // same way.
                case Entities.StatusEffects.StatusEffectType.WELL_FED:
                case Entities.StatusEffects.StatusEffectType.RIDICULOUSLY_FULL:
                case Entities.StatusEffects.StatusEffectType.PARASITE_PHASE_ONE:
                case Entities.StatusEffects.StatusEffectType.PARASITE_PHASE_TWO:
                case Entities.StatusEffects.StatusEffectType.PARASITE_PHASE_THREE:
                    bounds = _wellFedBounds;
                    break;

                case Entities.StatusEffects.StatusEffectType.FIRE:
                    bounds = _fireBounds;
                    break;

                case Entities.StatusEffects.StatusEffectType.THORNS:
                    bounds = _thornsBounds;
                    break;

                case Entities.StatusEffects.StatusEffectType.SPITTER_SPIT:
                    bounds = _corrosionBounds;
                    break;

                case Entities.StatusEffects.StatusEffectType.MOVE_SPEED:
                    bounds = _hasteBounds;
                    break;

                case Entities.StatusEffects.StatusEffectType.RESIST_FIRE:
                case Entities.StatusEffects.StatusEffectType.RESIST_FIRE_PERCENT:
                    bounds = _fireResistBounds;
                    break;

                case Entities.StatusEffects.StatusEffectType.RESIST_CORROSIVE_PERCENT:
                    bounds = _corrosionResistBounds;
                    break;

                case Entities.StatusEffects.StatusEffectType.ANTGOO:
                    bounds = _antGooBounds;
                    break;

                case Entities.StatusEffects.StatusEffectType.STINKY:
                    bounds = _stinkyBounds;
                    break;

                case Entities.StatusEffects.StatusEffectType.PROJECTILE_REPULSOR:
                    bounds = _projectileRepulsorBounds;
                    break;

                case Entities.StatusEffects.StatusEffectType.OPTICAL_CAMO:
                    bounds = _opticalCamoBounds;
                    break;

                case Entities.StatusEffects.StatusEffectType.SLOW:
                    bounds = _slowBounds;
                    break;

                case Entities.StatusEffects.StatusEffectType.BLEED:
                    bounds = _bleedBounds;
                    break;

                case Entities.StatusEffects.StatusEffectType.DUGLETTE_POISON:
                    bounds = _duglettePoisonBounds;
                    break;

                case Entities.StatusEffects.StatusEffectType.STUN:
                    bounds = _stunBounds;
                    break;

                case Entities.StatusEffects.StatusEffectType.VULNERABILITY:
                    bounds = _vulnerabilityBounds;
                    break;

                case Entities.StatusEffects.StatusEffectType.PROTECTION:
                    bounds = _protectionBounds;
                    break;

                case Entities.StatusEffects.StatusEffectType.MELEE_SPEED:
                case Entities.StatusEffects.StatusEffectType.SLIGHT_MELEE_DAMAGE:
                case Entities.StatusEffects.StatusEffectType.MEDIUM_MELEE_DAMAGE:
                case Entities.StatusEffects.StatusEffectType.GREAT_MELEE_DAMAGE:
                case Entities.StatusEffects.StatusEffectType.MELEE_DAMAGE_PERCENT:
                    bounds = _meleeDamageBounds;
                    break;

                case Entities.StatusEffects.StatusEffectType.LIGHT_AURA:
                    bounds = _lightAuraBounds;
                    break;

                case Entities.StatusEffects.StatusEffectType.RESIST_BLEED:
                    bounds = _resistBleedBounds;
                    break;

                case Entities.StatusEffects.StatusEffectType.JUMP_HEIGHT:
                    bounds = _jumpHeightBounds;
                    break;

                case Entities.StatusEffects.StatusEffectType.DODGE_SPEED:
                    bounds = _dodgeSpeedBounds;
                    break;

                case Entities.StatusEffects.StatusEffectType.MAX_HEALTH:
                    bounds = _maxHealthBounds;
                    break;

                case Entities.StatusEffects.StatusEffectType.MAX_STAMINA:  // Eh we don't really use stamina so I'm just doing health
                    bounds = _maxHealthBounds;
                    break;

                case Entities.StatusEffects.StatusEffectType.MAX_ENERGY:
                    bounds = _maxEnergyBounds;
                    break;

                case Entities.StatusEffects.StatusEffectType.RESIST_SULFUR_GAS_PERCENT:
                    bounds = _gasResistBounds;
                    break;

                case Entities.StatusEffects.StatusEffectType.RESIST_POISON_PERCENT:
                    bounds = _poisonResistBounds;
                    break;

                case Entities.StatusEffects.StatusEffectType.SPELL_COST:
                    bounds = _spellCostBounds;
                    break;

                case Entities.StatusEffects.StatusEffectType.SPELL_DAMAGE:
                    bounds = _spellDamageBounds;
                    break;

                case Entities.StatusEffects.StatusEffectType.SLIGHT_RANGED_DAMAGE:
                case Entities.StatusEffects.StatusEffectType.MEDIUM_RANGED_DAMAGE:
                case Entities.StatusEffects.StatusEffectType.GREAT_RANGED_DAMAGE:
                    bounds = _rangedDamageBounds;
                    break;

                case Entities.StatusEffects.StatusEffectType.CHARGE_ALIEN_ENERGY:
                    bounds = _alienEnergyRegenBounds;
                    break;

                // Unlisted types fall through here and return the empty rectangle set above.
                default:
                    break;
            }
            return bounds;
        }

        /// <summary>
        /// Loading must come first because the effects and textures must exist before the camo
        /// parameter is set. The render targets take their size from the device's presentation
        /// parameters.
        /// </summary>
        public static void Initialize(GraphicsDevice graphicsDevice)
        {
            SafeLoadContent();

            ResetRenderTargets(graphicsDevice);

            InitializeEffects(graphicsDevice);

            PresentationParameters p = graphicsDevice.PresentationParameters;
            Vector2 fullResolution = new Vector2(p.BackBufferWidth, p.BackBufferHeight);
            Vector2 lenseProfile = new Vector2(256, 256);
            // Sets the camo lens size as a fraction of the back buffer. On 1920x1080 the 256x256
            // lens gives a ratio of about (0.1333, 0.2370).
            OpticalCamoFX.Parameters["ratio"].SetValue(lenseProfile / fullResolution);

        }

        /// <summary>
        /// Advances three phase accumulators by elapsed seconds times their speed, in radians per
        /// second. Each accumulator is then turned into a sine value.
        /// </summary>
        private static void UpdateGraphics(GameTime gameTime)
        {
            // Alien animation values
            _sinXVal += gameTime.ElapsedGameTime.TotalMilliseconds / 1000d * _sinSpeed;
            // Wrapping by π keeps the phase in [0, π], so the sine never goes negative. For
            // example, 3.20 becomes about 0.058. Each value therefore pulses from 0 up to 1 and
            // back every π divided by its speed seconds.
            if (_sinXVal > Math.PI)
            {
                _sinXVal = _sinXVal - Math.PI;
            }

            _sinXValFast += gameTime.ElapsedGameTime.TotalMilliseconds / 1000d * _sinSpeedFast;
            if (_sinXValFast > Math.PI)
            {
                _sinXValFast = _sinXValFast - Math.PI;
            }

            _sinXValVFast += gameTime.ElapsedGameTime.TotalMilliseconds / 1000d * _sinSpeedVFast;
            if (_sinXValVFast > Math.PI)
            {
                _sinXValVFast = _sinXValVFast - Math.PI;
            }

            // The results lie in [0, 1]. At speeds 1, 6 and 12 each full pulse takes about 3.14 s,
            // 0.52 s and 0.26 s.
            AlienFXValue = (float)Math.Sin(_sinXVal);
            AlienFXValueFast = (float)Math.Sin(_sinXValFast);
            AlienFXValueVFast = (float)Math.Sin(_sinXValVFast);
        }

        /// <summary>
        /// Fetches every texture, effect and sprite-sheet rectangle this class uses through
        /// ContentHandler and stores them in the static fields. It also builds the shadow mask
        /// blend state. Initialize calls it before the render targets and effects are created.
        /// </summary>
        public static void SafeLoadContent()
        {
            _effectsTexture = ContentHandler.GetTexture(_effectTexturePath);

            _laserBounds = ContentHandler.GetCompiledRectangle(_effectTextureMapPath, "laser");
            // Dropping one pixel from the top and one from the bottom keeps the stretched laser
            // body from reaching the sheet's edge rows. The Height change compensates for the Y
            // shift.
            _laserBounds.Y += 1;
            _laserBounds.Height -= 2;
            _laserCapBounds = ContentHandler.GetCompiledRectangle(_effectTextureMapPath, "laserCap");
            // The cap's height is fixed at 8 whatever the sheet map says. DrawLaser uses this
            // height as the origin, so the cap is pivoted on its bottom edge.
            _laserCapBounds.Height = 8;

            ColorShader = ContentHandler.GetEffect("FX/ps_blendmode_softlight");
            // The soft-light shader starts fully opaque.
            ColorShader.Parameters["alpha"].SetValue(1f);

            _brightnessAndContrastFX = ContentHandler.GetEffect("FX/BrightnessAndContrast");
            _grayscaleFX = ContentHandler.GetEffect("FX/Grayscale");
            _hologramColorFX = ContentHandler.GetEffect("FX/Hologram");
            _hologramNoiseFX = ContentHandler.GetEffect("FX/Hologram2");
            OpticalCamoFX = ContentHandler.GetEffect("FX/OpticalCamo");

            Perlin_Color_Tile_256 = ContentHandler.GetTexture("FX/perlin");

            _redSquare = ContentHandler.GetTexture("Sprites/red");
            _transparentTexture = ContentHandler.GetTexture("Sprites/transparent");
            _targettingSprite = ContentHandler.GetTexture("Sprites/visibileCollisionThing");
            _greenPixel = ContentHandler.GetTexture("greenpixel");
            _newTargetSprite = ContentHandler.GetTexture("Sprites/newTargetSprite");
            _tileSpriteSheet = ContentHandler.GetTexture(TILE_SPRITE_SHEET_PATH);
            _entitySpriteSheet = ContentHandler.GetTexture("entitySpriteSheet");
            _circleSprite = ContentHandler.GetTexture("Sprites/circle");
            _whiteSquare = ContentHandler.GetTexture("Sprites/whiteSquare");
            _whiteIris = ContentHandler.GetTexture("Sprites/whiteIris");


            _dummyBackgroundImage = ContentHandler.GetTexture("Sprites/Background/background");

            _antGooEndBounds = ContentHandler.GetCompiledRectangle("SpriteSheets/EffectsSpriteSheetMap",
                                                                                    "ant_goo_end");
            _antGooMiddleBounds = ContentHandler.GetCompiledRectangle("SpriteSheets/EffectsSpriteSheetMap",
                                                                                        "ant_goo_middle");
            // Keeps a single pixel column one pixel in from the sprite's left edge. Stretching a
            // one-pixel column gives a uniform band of any width.
            _antGooMiddleBounds.X += 1;
            _antGooMiddleBounds.Width = 1;

            // Each covering type looks up its own slope and centre variation rectangles here, so
            // this loop must run after the content system can serve sprite-sheet maps.
            for (byte i = 0; i < CoveringType.TotalCoveringTypes; i++)
            {
                CoveringType coveringType = CoveringType.GetMaterialTypeByID(i);
                coveringType.RetrieveSlopeVariationBounds();
                coveringType.RetrieveCenterVariationBounds();
            }           

            _grassCenterSprite = ContentHandler.GetCompiledRectangle("SpriteSheets/" + "tileSpriteSheetMap",
                                                               "fringe_grass_center_var0");

            _grassEdgeSprite = ContentHandler.GetCompiledRectangle("SpriteSheets/" + "tileSpriteSheetMap",
                                                               "fringe_grass_edge");

            _grassSingleSprite = ContentHandler.GetCompiledRectangle("SpriteSheets/" + "tileSpriteSheetMap",
                                                               "fringe_grass_single");

            _grassSlopeSprite = ContentHandler.GetCompiledRectangle("SpriteSheets/" + "tileSpriteSheetMap",
                                                               "fringe_grass_slope");

            _acidNeutralizerCenterSprite = ContentHandler.GetCompiledRectangle("SpriteSheets/" + "tileSpriteSheetMap",
                                                               "fringe_acidNeutralizer_center");

            _acidNeutralizerEdgeSprite = ContentHandler.GetCompiledRectangle("SpriteSheets/" + "tileSpriteSheetMap",
                                                               "fringe_acidNeutralizer_edge");

            _acidNeutralizerSingleSprite = ContentHandler.GetCompiledRectangle("SpriteSheets/" + "tileSpriteSheetMap",
                                                               "fringe_acidNeutralizer_single");

            _acidNeutralizerSlopeSprite = ContentHandler.GetCompiledRectangle("SpriteSheets/" + "tileSpriteSheetMap",
                                                               "fringe_acidNeutralizer_slope");

            _antTunnelCenterSprite = ContentHandler.GetCompiledRectangle("SpriteSheets/" + "tileSpriteSheetMap",
                                                               "fringe_larval_center");

            _antTunnelEdgeSprite = ContentHandler.GetCompiledRectangle("SpriteSheets/" + "tileSpriteSheetMap",
                                                               "fringe_larval_edge");

            _antTunnelSingleSprite = ContentHandler.GetCompiledRectangle("SpriteSheets/" + "tileSpriteSheetMap",
                                                               "fringe_larval_single");

            _antTunnelSlopeSprite = ContentHandler.GetCompiledRectangle("SpriteSheets/" + "tileSpriteSheetMap",
                                                               "fringe_larval_slope");

            _larvalCenterSprite = ContentHandler.GetCompiledRectangle(TILE_SPRITE_SHEET_MAP_PATH,
                                                               "fringe_larval_center");

            _larvalEdgeSprite = ContentHandler.GetCompiledRectangle(TILE_SPRITE_SHEET_MAP_PATH,
                                                                "fringe_larval_edge");

            _larvalSingleSprite = ContentHandler.GetCompiledRectangle(TILE_SPRITE_SHEET_MAP_PATH,
                                                                "fringe_larval_single");

            _larvalSlopeSprite = ContentHandler.GetCompiledRectangle(TILE_SPRITE_SHEET_MAP_PATH,
                                                                "fringe_larval_slope");

            _dirtPlantedSprite = ContentHandler.GetCompiledRectangle(TILE_SPRITE_SHEET_MAP_PATH,
                                                                 "dirtPlanted");

            _larvalOverlay = ContentHandler.GetCompiledRectangle(TILE_SPRITE_SHEET_MAP_PATH,
                                                                 "fringe_larval_single");

            _antTunnelOverlaySprite = ContentHandler.GetCompiledRectangle(TILE_SPRITE_SHEET_MAP_PATH,
                                                                 "fringe_ant_tunnel_single");

            _copperOreOverlayBounds = ContentHandler.GetCompiledRectangle("SpriteSheets/" + "oreSpriteSheetMap",
                                                                          "copperBlob");

            _ironOreOverlayBounds = ContentHandler.GetCompiledRectangle("SpriteSheets/" + "oreSpriteSheetMap",
                                                                        "ironBlob");

            _leadOreOverlayBounds = ContentHandler.GetCompiledRectangle("SpriteSheets/" + "oreSpriteSheetMap",
                                                                        "leadBlob");
            _tinOreOverlayBounds = ContentHandler.GetCompiledRectangle("SpriteSheets/" + "oreSpriteSheetMap",
                                                                       "tinBlob");
            _silverOreOverlayBounds = ContentHandler.GetCompiledRectangle("SpriteSheets/" + "oreSpriteSheetMap",
                                                                          "silverBlob");
            _anthraciteOreOverlayBounds = ContentHandler.GetCompiledRectangle("SpriteSheets/" + "oreSpriteSheetMap",
                                                                             "anthracite_overlay");
            _goldOreOverlayBounds = ContentHandler.GetCompiledRectangle("SpriteSheets/" + "oreSpriteSheetMap",
                                                                        "ore_gold_overlay");
            _bauxiteOreOverlayBounds = ContentHandler.GetCompiledRectangle("SpriteSheets/" + "oreSpriteSheetMap",
                                                                           "bauxiteBlob");
            _coalOreOverlayBounds = ContentHandler.GetCompiledRectangle("SpriteSheets/" + "oreSpriteSheetMap",
                                                                        "coalBlob");
            _boneOverlayBounds = ContentHandler.GetCompiledRectangle("SpriteSheets/" + "oreSpriteSheetMap",
                                                                     "bone_overlay");
            _amberOverlayBounds = ContentHandler.GetCompiledRectangle("SpriteSheets/" + "oreSpriteSheetMap",
                                                                      "amber_overlay");
            _borniteOreOverlayBounds = ContentHandler.GetCompiledRectangle("SpriteSheets/" + "oreSpriteSheetMap",
                                                                           "borniteBlob");
            _xeniteOreOverlayBounds = ContentHandler.GetCompiledRectangle("SpriteSheets/" + "oreSpriteSheetMap",
                                                                          "xeniteBlob");

            _biofuelOverlayBounds = ContentHandler.GetCompiledRectangle("SpriteSheets/" + "oreSpriteSheetMap",
                                                                        "biofuel_overlay");
            _platinumOreOverlayBounds = ContentHandler.GetCompiledRectangle("SpriteSheets/" + "oreSpriteSheetMap",
                                                                       "platinumBlob");

            _lushGrass32 = ContentHandler.GetCompiledRectangle("SpriteSheets/Biomes/" + "bgDefaultTextureMap",
                                                                "lush_grass_parallax32");
            _lushGrass64 = ContentHandler.GetCompiledRectangle("SpriteSheets/Biomes/" + "bgDefaultTextureMap",
                                                                "lush_grass_parallax64");
            _lushGrass128 = ContentHandler.GetCompiledRectangle("SpriteSheets/Biomes/" + "bgDefaultTextureMap",
                                                                "lush_grass_parallax128");

            _woodlandGrass32 = ContentHandler.GetCompiledRectangle("SpriteSheets/Biomes/" + "bgDefaultTextureMap",
                                                               "woodland_grass_parallax32");
            _woodlandGrass64 = ContentHandler.GetCompiledRectangle("SpriteSheets/Biomes/" + "bgDefaultTextureMap",
                                                               "woodland_grass_parallax64");
            _woodlandGrass128 = ContentHandler.GetCompiledRectangle("SpriteSheets/Biomes/" + "bgDefaultTextureMap",
                                                               "woodland_grass_parallax128");

            // Both source factors are Zero and the destination alpha uses InverseSourceAlpha.
            // Where the source is drawn, the destination alpha drops in proportion to the source
            // alpha: a destination alpha of 1 under a source alpha of 0.75 ends at 0.25.
            _shadowMaskBlendState = new BlendState();
            _shadowMaskBlendState.AlphaSourceBlend = Blend.Zero;
            _shadowMaskBlendState.ColorSourceBlend = Blend.Zero;
            _shadowMaskBlendState.AlphaDestinationBlend = Blend.InverseSourceAlpha;

            _lightningEndCapBounds = ContentHandler.GetCompiledRectangle(_effectTextureMapPath, "lightningCap");
            _lightningMidBounds = ContentHandler.GetCompiledRectangle(_effectTextureMapPath, "lightningMid");
            // Uses the same one-pixel-column trim as the goo strip, so DrawGlowingLine can stretch
            // the mid piece horizontally to the line's length.
            _lightningMidBounds.X += 1;
            _lightningMidBounds.Width = 1;
            // The end cap pivots on its right edge at half height. The mid strip pivots on its
            // left edge at half height, so both meet at the line's endpoint. Height/2 uses integer
            // division.
            _lightningEndCapOrigin = new Vector2(_lightningEndCapBounds.Width, _lightningEndCapBounds.Height / 2);
            _lightningMidOrigin = new Vector2(0, _lightningMidBounds.Height / 2);

            // Uses the same one-column trim. DrawLightning scales this column by the segment
            // length, so one unit of X scale equals one pixel of length.
            _lightningBounds = ContentHandler.GetCompiledRectangle(_effectTextureMapPath, "lightningMidTest");
            _lightningBounds.X += 1;
            _lightningBounds.Width = 1;


            // The HUD texture is also reloaded on its own by FixGraphicsDispose.
            _hudTexture = ContentHandler.GetTexture(_hudSpriteSheetPath);
            _creditsTexture = ContentHandler.GetTexture("Sprites/credits");
            _titleCrawlTexture = ContentHandler.GetTexture("Sprites/titlecrawl");
            _circularGradient = ContentHandler.GetTexture("circularGradient");

            _healOverTimeBounds = ContentHandler.GetCompiledRectangle(_hudSpriteSheetMapPath,
                                                                "status_regenerating");

            _chargeOverTimeBounds = ContentHandler.GetCompiledRectangle(_hudSpriteSheetMapPath,
                                                                  "status_charging");

            _wellFedBounds = ContentHandler.GetCompiledRectangle(_hudSpriteSheetMapPath,
                                                                  "status_satiated");

            _fireBounds = ContentHandler.GetCompiledRectangle(_hudSpriteSheetMapPath,
                                                                  "status_ignited");

            _thornsBounds = ContentHandler.GetCompiledRectangle(_hudSpriteSheetMapPath,
                                                                  "status_thorns");

            _corrosionBounds = ContentHandler.GetCompiledRectangle(_hudSpriteSheetMapPath,
                                                                  "status_corrosion");

            _hasteBounds = ContentHandler.GetCompiledRectangle(_hudSpriteSheetMapPath,
                                                                  "status_haste");

            _fireResistBounds = ContentHandler.GetCompiledRectangle(_hudSpriteSheetMapPath,
                                                                  "status_resist_fire");

            _corrosionResistBounds = ContentHandler.GetCompiledRectangle(_hudSpriteSheetMapPath,
                                                                  "status_resist_corrosion");

            _antGooBounds = ContentHandler.GetCompiledRectangle(_hudSpriteSheetMapPath,
                                                                  "status_antgoo");

            _stinkyBounds = ContentHandler.GetCompiledRectangle(_hudSpriteSheetMapPath,
                                                                  "status_nasty");

            _slowBounds = ContentHandler.GetCompiledRectangle(_hudSpriteSheetMapPath,
                                                                  "status_pupaspit");

            _hudMobHealthEnd = ContentHandler.GetCompiledRectangle(_hudSpriteSheetMapPath,
                                                                  "mobHealthHudEnd");

            _hudMobHealthMiddle = ContentHandler.GetCompiledRectangle(_hudSpriteSheetMapPath,
                                                                  "mobHealthHudMiddle");
            // The HUD mob health middle and fill strips are cut to one pixel column, one pixel in
            // from the left edge, so they can be stretched to any bar width.
            _hudMobHealthMiddle.X += 1;
            _hudMobHealthMiddle.Width = 1;

            _hudMobHealthFill = ContentHandler.GetCompiledRectangle(_hudSpriteSheetMapPath,
                                                                  "mobHealthHudFill");
            _hudMobHealthFill.X += 1;
            _hudMobHealthFill.Width = 1;

            _projectileRepulsorBounds = ContentHandler.GetCompiledRectangle(_hudSpriteSheetMapPath,
                                                                  "status_ignited");

            _opticalCamoBounds = ContentHandler.GetCompiledRectangle(_hudSpriteSheetMapPath,
                                                                  "status_ignited");

            _bleedBounds = ContentHandler.GetCompiledRectangle(_hudSpriteSheetMapPath,
                                                                  "status_bleeding");

            _duglettePoisonBounds = ContentHandler.GetCompiledRectangle(_hudSpriteSheetMapPath,
                                                                  "status_duglettepoison");

            _stunBounds = ContentHandler.GetCompiledRectangle(_hudSpriteSheetMapPath,
                                                                  "status_stunned");

            _vulnerabilityBounds = ContentHandler.GetCompiledRectangle(_hudSpriteSheetMapPath,
                                                                  "status_vulnerable");
            _protectionBounds = ContentHandler.GetCompiledRectangle(_hudSpriteSheetMapPath,
                                                                  "status_resistant");

            _meleeDamageBounds = ContentHandler.GetCompiledRectangle(_hudSpriteSheetMapPath,
                                                                  "status_mAtkUp");

            _lightAuraBounds = ContentHandler.GetCompiledRectangle(_hudSpriteSheetMapPath,
                                                                  "status_emittingLight");

            _resistBleedBounds = ContentHandler.GetCompiledRectangle(_hudSpriteSheetMapPath,
                                                                  "status_resist_bleeding");

            _jumpHeightBounds = ContentHandler.GetCompiledRectangle(_hudSpriteSheetMapPath,
                                                                  "status_jumpHeight");

            _maxHealthBounds = ContentHandler.GetCompiledRectangle(_hudSpriteSheetMapPath,
                                                                  "status_maxHP_increased");

            _maxEnergyBounds = ContentHandler.GetCompiledRectangle(_hudSpriteSheetMapPath,
                                                                  "status_maxEP_increased");

            _gasResistBounds = ContentHandler.GetCompiledRectangle(_hudSpriteSheetMapPath,
                                                                  "status_asphyxiated");

            _poisonResistBounds = ContentHandler.GetCompiledRectangle(_hudSpriteSheetMapPath,
                                                                  "status_resist_poison");

            _spellCostBounds = ContentHandler.GetCompiledRectangle(_hudSpriteSheetMapPath,
                                                                  "status_sAtk_efficiency");

            _spellDamageBounds = ContentHandler.GetCompiledRectangle(_hudSpriteSheetMapPath,
                                                                  "status_sAtkUp");

            _rangedDamageBounds = ContentHandler.GetCompiledRectangle(_hudSpriteSheetMapPath,
                                                                  "status_rAtkUp");

            _dodgeSpeedBounds = ContentHandler.GetCompiledRectangle(_hudSpriteSheetMapPath,
                                                                  "status_dodge_boost");

            _alienEnergyRegenBounds = ContentHandler.GetCompiledRectangle(_hudSpriteSheetMapPath,
                                                                  "status_sRegen");
        }

        // quick method for games where the DisplayMode changes 
        public static void FixGraphicsDispose(GraphicsDevice graphicsDevice)
        {
            ResetRenderTargets(graphicsDevice);

            InitializeEffects(graphicsDevice);

            _hudTexture = ContentHandler.GetTexture(_hudSpriteSheetPath);
        }

        /// <summary>
        /// Replaces each render target with a new one. Every target except the stencil target
        /// matches the current back-buffer size and has no depth buffer.
        /// </summary>
        public static void ResetRenderTargets(GraphicsDevice graphicsDevice)
        {
            Logger.WriteLine("Resetting Render Targets");
            PresentationParameters p = graphicsDevice.PresentationParameters;

            _foregroundRenderTarget = new RenderTarget2D(graphicsDevice,
                                                         p.BackBufferWidth,
                                                         p.BackBufferHeight,
                                                         false, SurfaceFormat.Color,
                                                         DepthFormat.None);

            // This target uses the fixed game screen size rather than the back-buffer size. It is
            // the only one of these targets created with a depth-stencil format, which the stencil
            // states need in order to have a stencil buffer to test.
            _stencilRenderTarget = new RenderTarget2D(graphicsDevice, SpaceGame.SCREEN_WIDTH, SpaceGame.SCREEN_HEIGHT,
                                                      false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);

            _lightOverlayTarget = new RenderTarget2D(graphicsDevice,
                                                         p.BackBufferWidth,
                                                         p.BackBufferHeight,
                                                         false, SurfaceFormat.Color,
                                                         DepthFormat.None);

            _tempRenderTarget = new RenderTarget2D(graphicsDevice,
                                                         p.BackBufferWidth,
                                                         p.BackBufferHeight,
                                                         false, SurfaceFormat.Color,
                                                         DepthFormat.None);

            _hologramRenderTarget = new RenderTarget2D(graphicsDevice,
                                                         p.BackBufferWidth,
                                                         p.BackBufferHeight,
                                                         false, SurfaceFormat.Color,
                                                         DepthFormat.None);

            _shaderPlayerRenderTarget = new RenderTarget2D(graphicsDevice,
                                                         p.BackBufferWidth,
                                                         p.BackBufferHeight,
                                                         false, SurfaceFormat.Color,
                                                         DepthFormat.None);
        }

        /// <summary>
        /// Runs once per frame: it advances and prunes the global animations, then steps the shared
        /// sine pulse values.
        /// </summary>
        public static void Update(GameTime gameTime)
        {
            // Iterating from the end lets RemoveAt drop a finished animation without shifting
            // items the loop has not yet visited.
            for (int i = _currentlyPlayingGlobalCompiledSpriteAnimations.Count - 1; i >= 0; i--)
            {
                CompiledSpriteAnimation currentlyPlayinCompiledSpriteAnimation = _currentlyPlayingGlobalCompiledSpriteAnimations[i];
                currentlyPlayinCompiledSpriteAnimation.Update(gameTime);
                if (!currentlyPlayinCompiledSpriteAnimation.IsPlaying)
                {
                    _currentlyPlayingGlobalCompiledSpriteAnimations.RemoveAt(i);
                }
            }

            UpdateGraphics(gameTime);
        }

        /// <summary>
        /// Queues a line of text at a world position for timeMS milliseconds. UpdateQuietDialogue
        /// counts the time down and Draw shows the line while it lasts.
        /// </summary>
        public static void AddQuietDialogue(string msg, Vector2 globalPosition, int timeMS)
        {
            _dialogueStrings.Add(msg);
            _dialogueGlobalPositions.Add(globalPosition);
            _dialogueTimeRemainingMS.Add(timeMS);
        }

        /// <summary>
        /// Counts down every queued line and removes lines whose time runs out. The loop runs from
        /// the end so removal keeps the remaining indices valid.
        /// </summary>
        public static void UpdateQuietDialogue(GameTime gameTime)
        {
            for (int i = _dialogueTimeRemainingMS.Count - 1; i >= 0; i--)
            {
                int newTimeMS = _dialogueTimeRemainingMS[i];
                // Subtracts the integer milliseconds part of the frame time, so a 16.7 ms frame
                // takes 16 off.
                newTimeMS -= gameTime.ElapsedGameTime.Milliseconds;
                // A line with 10 ms left on a 16 ms frame reaches -6 and is removed in the same
                // pass. Zero counts as expired too.
                if (newTimeMS <= 0)
                {
                    _dialogueStrings.RemoveAt(i);
                    _dialogueGlobalPositions.RemoveAt(i);
                    _dialogueTimeRemainingMS.RemoveAt(i);
                }
                else
                {
                    _dialogueTimeRemainingMS[i] = newTimeMS;
                }
            }
        }

        /// <summary>
        /// Draws every queued line at its world position. Draw calls it inside the
        /// camera-transformed batch, so the positions are map coordinates.
        /// </summary>
        public static void DrawQuietDialogue(SpriteBatch spriteBatch)
        {
            int numStrings = _dialogueStrings.Count;
            for (int i = 0; i < numStrings; i++)
            {
                Graphics.DrawString(spriteBatch, _dialogueStrings[i], _dialogueGlobalPositions[i], _quietStringParams);
            }
        }

        /// <summary>
        /// Builds the two alpha-test effects and the three stencil states. Both effects share a
        /// projection that maps the fixed game screen size to clip space.
        /// </summary>
        public static void InitializeEffects(GraphicsDevice graphicsDevice)
        {
            // Top is 0 and bottom is SCREEN_HEIGHT, so y grows downward as in sprite coordinates.
            var projection = Matrix.CreateOrthographicOffCenter(0, SpaceGame.SCREEN_WIDTH,
                                                                SpaceGame.SCREEN_HEIGHT, 0, 0, 1);
            // The half-pixel shift lines vertices up with pixel centres.
            var halfPixelOffset = Matrix.CreateTranslation(-0.5f, -0.5f, 0);

            // Equal against a reference of 0 keeps only pixels whose alpha is exactly 0 and
            // discards every pixel with any coverage.
            _alphaTestEffectKeepOpaque = new AlphaTestEffect(graphicsDevice)
            {
                VertexColorEnabled = true,
                DiffuseColor = Color.White.ToVector3(),
                AlphaFunction = CompareFunction.Equal,
                ReferenceAlpha = 0,
                World = Matrix.Identity,
                View = Matrix.Identity,
                Projection = halfPixelOffset * projection,
            };

            // Greater than 0 keeps every pixel with any alpha. Paired with _stencilAlways, this
            // writes the stencil wherever a sprite is not fully transparent.
            _alphaTestEffectKeepTransparent = new AlphaTestEffect(graphicsDevice)
            {
                VertexColorEnabled = true,
                DiffuseColor = Color.White.ToVector3(),
                AlphaFunction = CompareFunction.Greater,
                ReferenceAlpha = 0,
                World = Matrix.Identity,
                View = Matrix.Identity,
                Projection = halfPixelOffset * projection,
            };

            // Writes 1 into the stencil for every pixel that gets drawn. The depth test is off so
            // draw order alone decides coverage.
            _stencilAlways = new DepthStencilState()
            {
                StencilEnable = true,
                StencilFunction = CompareFunction.Always,
                StencilPass = StencilOperation.Replace,
                ReferenceStencil = 1,
                DepthBufferEnable = false
            };

            // Passes only pixels whose stencil value is 0, leaving the buffer unchanged.
            _stencilKeepIfZero = new DepthStencilState()
            {
                StencilEnable = true,
                StencilFunction = CompareFunction.Equal,
                StencilPass = StencilOperation.Keep,
                ReferenceStencil = 0,
                DepthBufferEnable = false
            };

            // Passes only pixels whose stencil value is 1, leaving the buffer unchanged.
            _stencilKeepIfOne = new DepthStencilState()
            {
                StencilEnable = true,
                StencilFunction = CompareFunction.Equal,
                StencilPass = StencilOperation.Keep,
                ReferenceStencil = 1,
                DepthBufferEnable = false
            };
        }

        /// <summary>
        /// Rebuilds the effects, reloads the camo effect with parameters for the new size, resets
        /// the scissor rectangle and recreates the render targets. The targets take their size from
        /// the device's presentation parameters, not from width and height, so they match the new
        /// resolution only if the back buffer has already been changed.
        /// </summary>
        public static void ChangeResolution(int width, int height)
        {
            var projection = Matrix.CreateOrthographicOffCenter(0, SpaceGame.SCREEN_WIDTH,
                                                                SpaceGame.SCREEN_HEIGHT, 0, 0, 1);
            var halfPixelOffset = Matrix.CreateTranslation(-0.5f, -0.5f, 0);

            InitializeEffects(SpaceGame.GetGraphicsDevice());


            Vector2 fullResolution = new Vector2(width, height);
            Vector2 lenseProfile = new Vector2(256, 256);
            // The camo effect is fetched again here before its parameters are set, so the values
            // below go onto whatever instance ContentHandler returns now.
            OpticalCamoFX = ContentHandler.GetEffect("FX/OpticalCamo");
            OpticalCamoFX.Parameters["ratio"].SetValue(lenseProfile / fullResolution);
            // Centres the lens. For 1920x1080 the offset is (1664/1920/2, 824/1080/2), about
            // (0.4333, 0.3815), and the ratio is about (0.1333, 0.2370).
            OpticalCamoFX.Parameters["posOffset"].SetValue((fullResolution - lenseProfile) / fullResolution / 2f);

            // Resets the clip area to the whole new resolution.
            SpaceGame.GetGraphicsDevice().ScissorRectangle = new Rectangle(0, 0, width, height);

            // The targets are rebuilt last, after the effects and scissor state.
            ResetRenderTargets(SpaceGame.GetGraphicsDevice());
        }

        public static void DrawCursor(SpriteBatch spriteBatch, Vector2 screenMousePosition)
        {

        }


        /// <summary>
        /// Renders the queued debug and overlay items in two batches, one in screen space and one
        /// under the camera transform, then empties the one-frame queues. Permanent points and
        /// quiet dialogue persist, and the dialogue is removed only by UpdateQuietDialogue.
        /// </summary>
        public static void Draw(SpriteBatch spriteBatch)
        {
            // A batch with no transform places the screen-space points in raw pixel coordinates.
            spriteBatch.Begin();

            //Draw points that are on the screen.
            foreach (Vector2 pos in _temporaryScreenDrawPoints)
            {
                spriteBatch.Draw(_targettingSprite, new Vector2(pos.X, pos.Y),
                                 new Rectangle?(_targettingSprite.Bounds), Color.White,
                                 0, new Vector2(_targettingSprite.Width / 2f, _targettingSprite.Height / 2f),
                                 1, SpriteEffects.None, 0.0f);
            }

            spriteBatch.End();
            //Draw points that are local to the map.
            //This includes different versions of the player who can warp around the borders of the map.
            spriteBatch.Begin(transformMatrix: SpaceGame.GetCamera().get_transformation());

            // This batch uses the camera transform, so everything from here on is in map
            // coordinates.
            DrawQuietDialogue(spriteBatch);
            foreach (Vector2 pos in _temporaryDrawPoints)
            {
                //Draw multiple copies
                float xOffset = SpaceGame._playerEntity._map.DetermineLoopOffsetX(pos);
                // Adds the map's horizontal loop offset for the point, so a point near the wrapped
                // border appears beside the player's view. The targeting sprite is centred on the
                // point at half opacity.
                spriteBatch.Draw(_targettingSprite, new Vector2(xOffset + pos.X, pos.Y),
                                 new Rectangle?(_targettingSprite.Bounds), Color.White * .5f,
                                 0, new Vector2(_targettingSprite.Width / 2f, _targettingSprite.Height / 2f),
                                 1, SpriteEffects.None, 0.0f);
            }

            // Permanent points are drawn at their top-left pixel with no origin.
            foreach (Vector2 pos in _permanentDrawPoints)
            {
                spriteBatch.Draw(_greenPixel, new Vector2(pos.X, pos.Y),
                                 new Rectangle?(_greenPixel.Bounds), Color.White,
                                 0, Vector2.Zero,
                                 1, SpriteEffects.None, 0.0f);
            }

            // Each coloured point is centred on its position and tinted with its own colour.
            foreach (ColoredTemporaryDrawPoint coloredPoint in _coloredTemporaryDrawPoints)
            {
                Vector2 pos = coloredPoint._globalPosition;
                Color color = coloredPoint._color;
                spriteBatch.Draw(_newTargetSprite, new Vector2(pos.X, pos.Y),
                                 new Rectangle?(_newTargetSprite.Bounds), color,
                                 0, new Vector2(_newTargetSprite.Width / 2f, _newTargetSprite.Height / 2f),
                                 1, SpriteEffects.None, 0.0f);
            }

            // The green pixel texture is scaled by the rectangle's width and height at 10% opacity
            // to shade that area.
            foreach (Rectangle rect in _temporaryDrawRects)
            {
                Vector2 pos = new Vector2(rect.X, rect.Y);
                spriteBatch.Draw(_greenPixel, new Vector2(pos.X, pos.Y),
                                 new Rectangle?(_greenPixel.Bounds), Color.White * .1f,
                                 0, Vector2.Zero, new Vector2(rect.Width, rect.Height),
                                 SpriteEffects.None, 0.0f);
            }

            // Labels use the ContentHandler font in white at their stored positions, with no
            // centring.
            int numLabels = _temporaryDrawLabels.Count;
            for (int i = 0; i < numLabels; i++)
            {
                string label = _temporaryDrawLabels[i];
                Vector2 drawPos = _temporaryDrawLabelPoints[i];
                spriteBatch.DrawString(ContentHandler.SpriteFont, label, drawPos, Color.White);
            }

            // These labels are drawn inside the camera-transformed batch like the others, so their
            // positions go through the camera transform too.
            numLabels = _temporaryScreenDrawLabels.Count;
            for (int i = 0; i < numLabels; i++)
            {
                string label = _temporaryScreenDrawLabels[i];
                Vector2 drawPos = _temporaryScreenDrawLabelPoints[i];
                spriteBatch.DrawString(ContentHandler.SpriteFont, label, drawPos, Color.White);
            }

            // Animations that finished during Update are already gone from this list.
            foreach (CompiledSpriteAnimation globalCompiledSpriteAnimation in _currentlyPlayingGlobalCompiledSpriteAnimations)
            {
                globalCompiledSpriteAnimation.Draw(spriteBatch);
            }
            spriteBatch.End();

            //clear everything we drew this frame.
            _temporaryDrawPoints.Clear();
            // The temporary queues are cleared only after both batches end, so anything added
            // during this Draw call would be lost without being drawn.
            _temporaryScreenDrawPoints.Clear();
            _coloredTemporaryDrawPoints.Clear();
            _temporaryDrawRects.Clear();


            // Clear label complexes
            _temporaryDrawLabelPoints.Clear();
            // The label lists are parallel, so each pair is cleared together to keep their indices
            // aligned.
            _temporaryDrawLabels.Clear();
            _temporaryScreenDrawLabelPoints.Clear();
            _temporaryScreenDrawLabels.Clear();
        }

        /// <summary>
        /// Passes a null message, so DrawString draws the params' DefaultMessage.
        /// </summary>
        public static void DrawDefaultString(SpriteBatch spiteBatch, Vector2 position, DrawStringParams drawStringParams)
        {
            DrawString(spiteBatch, null, position, drawStringParams);
        }

        /// <summary>
        /// Draws text snapped to whole pixels, optionally centred on the position. It uses the
        /// params' SpriteFont when one is set and the FontStashSharp font otherwise. A null message
        /// falls back to DefaultMessage.
        /// </summary>
        public static void DrawString(SpriteBatch spiteBatch, string message, Vector2 position, DrawStringParams drawStringParams)
        {
            // Casting truncates toward zero, so 100.7 becomes 100 and -3.7 becomes -3.
            position.X = (int)position.X;
            position.Y = (int)position.Y;
            SpriteFont font = drawStringParams.Font;
            FontStashSharp.SpriteFontBase fontBase = drawStringParams.FontBase;
            // Centring subtracts half the measured size. Position (100.7, 50.2) truncates to (100,
            // 50), and with a 40x12 measurement the text starts at (80, 44).
            if (drawStringParams.Centered)
            {
                if (font != null)
                {
                    Vector2 measuredString = font.MeasureString(message == null ? drawStringParams.DefaultMessage : message);
                    position = new Vector2((int)(position.X - measuredString.X / 2f), (int)(position.Y - measuredString.Y / 2f));
                }
                else
                {
                    Vector2 measuredString = fontBase.MeasureString(message == null ? drawStringParams.DefaultMessage : message);
                    position = new Vector2((int)(position.X - measuredString.X / 2f), (int)(position.Y - measuredString.Y / 2f));
                }
                
            }
            // Snaps again, because the uncentred path never rounded after the earlier cast.
            position.X = (int)position.X;
            position.Y = (int)position.Y;
            // The same font choice as the measuring step, so the measured and drawn sizes come
            // from one font.
            if (font != null)
            {
                spiteBatch.DrawString(font, message == null ? drawStringParams.DefaultMessage : message, position, drawStringParams.TextColor);
            }
            else
            {
                spiteBatch.DrawString(fontBase, message == null ? drawStringParams.DefaultMessage : message, position, drawStringParams.TextColor);
            }
        }

        /// <summary>
        /// Queues a point that the next Draw renders in map space, once per call, with the loop
        /// offset applied.
        /// </summary>
        public static void AddTemporaryDrawPoint(Vector2 globalPosition)
        {
            _temporaryDrawPoints.Add(globalPosition);
        }

        public static void AddTemporaryDrawLabel(Vector2 globalPosition, string label)
        {
            _temporaryDrawLabelPoints.Add(globalPosition);
            _temporaryDrawLabels.Add(label);
        }

        public static void AddTemporaryScreenDrawPoint(Vector2 screenPosition)
        {
            _temporaryScreenDrawPoints.Add(screenPosition);
        }

        /// <summary>
        /// Despite the parameter name, the position is drawn under the camera transform with the
        /// map-space labels.
        /// </summary>
        public static void AddTemporaryScreenDrawLabel(Vector2 globalPosition, string label)
        {
            _temporaryScreenDrawLabelPoints.Add(globalPosition);
            _temporaryScreenDrawLabels.Add(label);
        }

        public static void AddTemporaryDrawRect(Rectangle globalRect)
        {
            _temporaryDrawRects.Add(globalRect);
        }

        /// <summary>
        /// Points added here are never removed by this class and are drawn on every Draw.
        /// </summary>
        public static void AddPermanentDrawPoint(Vector2 globalPosition)
        {
            _permanentDrawPoints.Add(globalPosition);
        }

        public static void AddColoredTemporaryDrawPoint(Vector2 globalPosition, Color color)
        {
            ColoredTemporaryDrawPoint coloredTemporaryDrawPoint = new ColoredTemporaryDrawPoint(globalPosition, color);
            _coloredTemporaryDrawPoints.Add(coloredTemporaryDrawPoint);
        }

        /// <summary>
        /// Uses a width factor of 1, which the other overload turns into a sprite width scale of
        /// 0.25.
        /// </summary>
        public static void DrawLaser(SpriteBatch spriteBatch, Vector2 startPoint, Vector2 endPoint, Color color, bool drawCap = false)
        {
            DrawLaser(spriteBatch, startPoint, endPoint, color, 1f, drawCap);
        }

        /// <summary>
        /// Stretches the laser body from startPoint to endPoint, optionally with a cap at each end.
        /// The Y scale is the length divided by the body's trimmed height, so for a 10-pixel-tall
        /// body a 200-pixel segment scales by 20.
        /// </summary>
        public static void DrawLaser(SpriteBatch spriteBatch, Vector2 startPoint, Vector2 endPoint, Color color, float widthScale, bool drawCap = false)
        {
            // Quarters the requested width, so widthScale 2 draws the laser at half the sprite's
            // width.
            widthScale /= 4f;
            float length = GeomUtils.distance(startPoint.X, startPoint.Y, endPoint.X, endPoint.Y);
            float angle = GeomUtils.getAimAngleRad(startPoint.X, startPoint.Y, endPoint.X, endPoint.Y);
            // The origin is at the body's top centre, so the strip hangs centred on the line from
            // startPoint. It is drawn at 75% of the given colour.
            spriteBatch.Draw(_effectsTexture, new Vector2(startPoint.X, startPoint.Y), _laserBounds, color * .75f,
                             angle + (float)Math.PI, new Vector2(_laserBounds.Width / 2, 0),
                             new Vector2(widthScale, length / _laserBounds.Height), SpriteEffects.None, 0);
            if (drawCap)
            {
                // The start cap is rotated the same way as the body, so it faces back along the
                // line. Its origin is bottom centre.
                spriteBatch.Draw(_effectsTexture, new Vector2(startPoint.X, startPoint.Y), _laserCapBounds, color * .75f,
                                 angle + (float)Math.PI, new Vector2(_laserCapBounds.Width / 2, _laserCapBounds.Height), new Vector2(widthScale, widthScale), SpriteEffects.None, 0);
                // The end cap uses the unrotated angle, a half turn from the start cap, so the two
                // caps face opposite directions.
                spriteBatch.Draw(_effectsTexture, new Vector2(endPoint.X, endPoint.Y), _laserCapBounds, color * .75f,
                                angle, new Vector2(_laserCapBounds.Width / 2, _laserCapBounds.Height), new Vector2(widthScale, widthScale), SpriteEffects.None, 0);
            }
        }

        /// <summary>
        /// Stretches the one-pixel lightning column along the segment. The X scale equals the
        /// length in pixels and the Y scale is widthScale.
        /// </summary>
        public static void DrawLightning(SpriteBatch spriteBatch, Vector2 startPoint, Vector2 endPoint, Color color, float widthScale)
        {
            float length = GeomUtils.distance(startPoint.X, startPoint.Y, endPoint.X, endPoint.Y);
            //	Quick trick - the LightningBolt sprite is facing the WRONG direction by default, so we need to offset it by 90 degrees.
            float angle = GeomUtils.getAimAngleRad(startPoint.X, startPoint.Y, endPoint.X, endPoint.Y) - (float)Math.PI / 2f;

            // The origin at the column's left edge and half height keeps the band centred on the
            // line and starting exactly at startPoint.
            spriteBatch.Draw(_effectsTexture, new Vector2(startPoint.X, startPoint.Y), _lightningBounds, color, angle,
                             new Vector2(0, _lightningBounds.Height / 2), new Vector2(length, widthScale), SpriteEffects.None, 0);
        }

        /// <summary>
        /// Draws a capped glow line between two world points, subtracting screenGameFieldPosition
        /// from both to turn them into draw coordinates. The caps use a uniform scale and the
        /// middle is stretched to the segment length.
        /// </summary>
        public static void DrawGlowingLine(SpriteBatch spriteBatch, Vector2 screenGameFieldPosition, Vector2 startPoint, Vector2 endPoint, Color color, float scale)
        {
            float length = GeomUtils.distance(startPoint.X, startPoint.Y, endPoint.X, endPoint.Y);
            //	Quick trick - the LightningBolt sprite is facing the WRONG direction by default, so we need to offset it by 90 degrees.
            float angle = GeomUtils.getAimAngleRad(startPoint.X, startPoint.Y, endPoint.X, endPoint.Y) - (float)Math.PI / 2f;

            // The start cap pivots on its right-edge midpoint at startPoint, and then the mid
            // strip starts from the same point.
            spriteBatch.Draw(Graphics._effectsTexture, startPoint - screenGameFieldPosition, Graphics._lightningEndCapBounds, color, angle, _lightningEndCapOrigin, scale, SpriteEffects.None, 0);
            spriteBatch.Draw(Graphics._effectsTexture, startPoint - screenGameFieldPosition, Graphics._lightningMidBounds, color, angle, _lightningMidOrigin, new Vector2(length, scale), SpriteEffects.None, 0);
            // The end cap is rotated a further half turn, so it mirrors the start cap and closes
            // the line at endPoint.
            spriteBatch.Draw(Graphics._effectsTexture, endPoint - screenGameFieldPosition, Graphics._lightningEndCapBounds, color, angle + (float)Math.PI, _lightningEndCapOrigin, scale, SpriteEffects.None, 0);
        }

        /// <summary>
        /// The setters let callers swap in their own target, but any later ResetRenderTargets call
        /// overwrites that choice.
        /// </summary>
        public static RenderTarget2D ForegroundRenderTarget
        {
            get { return _foregroundRenderTarget; }
            set { _foregroundRenderTarget = value; }
        }

        public static RenderTarget2D StencilRenderTarget
        {
            get { return _stencilRenderTarget; }
            set { _stencilRenderTarget = value; }
        }

        public static RenderTarget2D TempRenderTarget
        {
            get { return _tempRenderTarget; }
            set { _tempRenderTarget = value; }
        }
        public static RenderTarget2D HologramRenderTarget
        {
            get { return _hologramRenderTarget; }
            set { _hologramRenderTarget = value; }
        }

        public static RenderTarget2D LightOverlayTarget
        {
            get { return _lightOverlayTarget; }
            set { _lightOverlayTarget = value; }
        }

        /// <summary>
        /// Exposes the effect that passes only pixels with alpha exactly 0, as configured in
        /// InitializeEffects.
        /// </summary>
        public static AlphaTestEffect AlphaTestEffectKeepOpaque
        {
            get { return _alphaTestEffectKeepOpaque; }
            set { _alphaTestEffectKeepOpaque = value; }
        }

        public static AlphaTestEffect AlphaTestEffectKeepTransparent
        {
            get { return _alphaTestEffectKeepTransparent; }
            set { _alphaTestEffectKeepTransparent = value; }
        }

        /// <summary>
        /// These states are replaced by each InitializeEffects call, so a reference cached before
        /// ChangeResolution points at the old object.
        /// </summary>
        public static DepthStencilState StencilAlways
        {
            get { return _stencilAlways; }
            set { _stencilAlways = value; }
        }

        public static DepthStencilState StencilKeepIfZero
        {
            get { return _stencilKeepIfZero; }
            set { _stencilKeepIfZero = value; }
        }

        public static DepthStencilState StencilKeepIfOne
        {
            get { return _stencilKeepIfOne; }
            set { _stencilKeepIfOne = value; }
        }

        /// <summary>
        /// The four shader properties are read-only and return the instances loaded in
        /// SafeLoadContent.
        /// </summary>
        public static Effect BrightnessAndContrastFX
        {
            get { return _brightnessAndContrastFX; }
        }

        public static Effect GrayscaleFX
        {
            get { return _grayscaleFX; }
        }

        public static Effect HologramColorFX
        {
            get { return _hologramColorFX; }
        }

        public static Effect HologramNoiseFX
        {
            get { return _hologramNoiseFX; }
        }

        /// <summary>
        /// Only stores the flag in this class.
        /// </summary>
        public static bool DrawLighting
        {
            get { return _drawLighting; }
            set { _drawLighting = value; }
        }

        /// <summary>
        /// Returns ContentHandler's current font each time rather than a copy held here.
        /// </summary>
        public static FontStashSharp.SpriteFontBase Font
        {
            get { return ContentHandler.SpriteFont; }
        }

        public static RenderTarget2D ShaderPlayerRenderTarget
        {
            get { return _shaderPlayerRenderTarget; }
            set { _shaderPlayerRenderTarget = value; }
        }

        /// <summary>
        /// The phase is in radians and the speed in radians per second. UpdateGraphics keeps the
        /// phase in [0, π].
        /// </summary>
        static double _sinXVal = 0;
        static double _sinSpeed = 1d;
        /// <summary>
        /// Public sine of the slow phase, between 0 and 1, recomputed every Update.
        /// </summary>
        public static float AlienFXValue = 0.0f;

        static double _sinXValFast = 0;
        /// <summary>
        /// Six radians per second gives a pulse about every 0.52 seconds.
        /// </summary>
        static double _sinSpeedFast = 6d;
        public static float AlienFXValueFast = 0.0f;

        static double _sinXValVFast = 0;
        /// <summary>
        /// Twelve radians per second gives a pulse about every 0.26 seconds.
        /// </summary>
        static double _sinSpeedVFast = 12d;
        public static float AlienFXValueVFast = 0.0f;

    }
}
