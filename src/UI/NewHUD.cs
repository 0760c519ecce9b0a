/*
 * Keeps the static state of the in-game HUD, which every method here reads and writes. LoadContent
 * loads one atlas texture and looks up the named rectangles that the slots and bars draw from it.
 * Initialize builds the toggle buttons and the color effect. SetActivePlayer must run before
 * BeginGame, because BeginGame reads the active player's serializer to refill the scroll slots,
 * manual slots and quick slots, and it builds them from the rectangles that LoadContent set.
 * CleanUp and ToggleCreative reset or adjust that state, and AddFloatingText merges damage numbers
 * that land close together in space and time.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using SignsOfLife.Entities; using SignsOfLife.Entities.Items.Armor;
using Lidgren.Network;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Player;
using SignsOfLife.Utils;

namespace SignsOfLife.UI
{
	partial class NewHUD
	{
		/// <summary>
		/// The single atlas texture; every Rectangle field below is a source region inside it,
		/// looked up by name in LoadContent.
		/// </summary>
		private static Texture2D _texture;

		// static Rectangle Map Bounds
		private static Rectangle _healthAndEnergyHolderBounds;
		private static Rectangle _healthAndEnergyHolder_withAlienEnergyBounds;
		private static Rectangle _batteryDepletedOverlayBounds;

		private static Rectangle _buttonHolderLeftBounds;
		private static Rectangle _buttonHolderMiddleBounds;
		private static int _buttonHolderMiddleWidth;
		private static Rectangle _buttonHolderRightBounds;

		private static Rectangle _slotHolderLeftBounds;
		/// <summary>
		/// Two variants of the slot holder's left piece, with and without the button area;
		/// _slotHolderLeftBounds holds whichever one is currently in use.
		/// </summary>
		private static Rectangle _slotHolderLeftBoundsNormal;
		private static Rectangle _slotHolderLeftBoundsNormal_NoButtons;
		private static Rectangle _slotHolderMiddleBounds;
		private static int _slotHolderMiddleWidth;
		private static Rectangle _slotHolderRightBounds;

		private static Rectangle _healthBarMiddleBounds;
		private static Rectangle _healthBarEndBounds;

		private static Rectangle _energyBarMiddleBounds;
		private static Rectangle _energyBarEndBounds;

		private static Rectangle _staminaBarMiddleBounds;
		private static Rectangle _staminaBarEndBounds;

		private static Rectangle _batteryChargeBarMiddleBounds;
		private static Rectangle _batteryChargeBarEndBounds;

		private static Rectangle _alienEnergyBarMiddleBounds;
		private static Rectangle _alienEnergyBarEndBounds;

		private static Rectangle _maxBarMiddleBounds;
		private static Rectangle _maxBarEndBounds;
		private static Rectangle _barCoverBounds;
		private static Rectangle _healthGlowBounds;
		private static Rectangle _energyGlowBounds;
		private static Rectangle _barGradientBounds;

		private static Rectangle _slotHolderBounds;
		private static Rectangle _slotBoxSelectedBounds;
		private static Rectangle _slotBoxUnSelectedBounds;
		private static Rectangle _slotSelectedGlowBounds;
		private static Rectangle _arrowsBounds;
		private static Rectangle _alienEnergyPipBounds;
		private static Rectangle _alienEnergyPipEmptyBounds;
		private static Rectangle _alienEnergyPipGlowBounds;

		private static Rectangle _healthBarGradientSpecularBounds;
		private static Rectangle _energyBarGradientSpecularBounds;

		private static Rectangle _ammoBoxHandleFacingRight;
		private static Rectangle _ammoBoxHandleFacingLeft;
		private static Rectangle _ammoBoxLeftVert;
		private static Rectangle _ammoBoxRightVert;
		private static Rectangle _ammoBoxBottomHoriz;
		private static Rectangle _ammoBoxTopHoriz;
		private static Rectangle _ammoBoxBottomLeftCorner;
		private static Rectangle _ammoBoxBottomRightCorner;
		private static Rectangle _ammoBoxTopRightCorner;
		private static Rectangle _ammoBoxGlowBounds;

		private static Rectangle _quickSlotHolderLeft;
		private static Rectangle _quickSlotHolderMiddle;
		private static Rectangle _quickSlotHolderRight;

		/// <summary>
		/// Set by SetActivePlayer and nulled by CleanUp; BeginGame dereferences it without a check,
		/// so it must be set before BeginGame runs.
		/// </summary>
		public static Entities.PlayerEntity _activePlayerEntity;

		/// <summary>
		/// Display copies of the player's stats, kept apart from the live values; SetActivePlayer
		/// seeds the four display values and _lastHealth from the player.
		/// </summary>
		private static float _curDisplayHealth;
		private static float _curDisplayEnergy;
		private static float _curDisplayStamina;
		private static float _curDisplayAlienEnergy;
		private static float _lastHealth;
		private static float _lastEnergy;
		private static float _lastAlienEnergy;

		private static ItemDetailPopup _scrollSlotItemDetailPopup;

		private static QuickSlot _clickedQuickSlot;

		private static Texture2D _screenFXDamageTexture;

		private static Rectangle _stomachSprite;
		private static Rectangle _stomachBarSprite;

		/// <summary>
		/// Each toggle comes as an off and an on button that share one label, so both states report
		/// the same action; Initialize creates them.
		/// </summary>
		private static HUDButton _lightToggleButton;
		private static HUDButton _lightToggleButtonOn;
		private static HUDButton _scanToggleButton;
		private static HUDButton _scanToggleButtonOn;
		private static HUDButton _AGISToggleButton;
		private static HUDButton _AGISToggleButtonOn;
		private static HUDButton _swapToggleButtonOn;
		public static HUDButton _infoButton;

		private static Rectangle _agisFaceBounds;
		private static Rectangle _crosshairCircleOuter;
		private static Rectangle _crosshairCircleInnerHalf;

		private static Effect _colorSwapEffect;

		private static string _curTooltipString;
		private static Vector2 _curTooltipStringSize;

		/// <summary>
		/// A one-pixel region inset one pixel from the corner of the atlas's white square (see
		/// LoadContent); it is public so other code can draw solid fills from the same texture.
		/// </summary>
		public static Rectangle _whiteSquare;

		/// <summary>
		/// Flips creative mode. Turning it on appends a button labelled "Creative". Turning it off
		/// during the intro rebuilds the whole flag-driven button set instead, which leaves
		/// Creative out, and returns before the holder positions are recalculated.
		/// </summary>
		public static void ToggleCreative()
		{
			_creative = !_creative;
			if (_creative)
			{
				AddButton(new HUDButton("icon_creative", "icon_creative_hover", "icon_creative_press", "Creative"));
			}
			else
			{
				if (SpaceGame._playerEntity.DoingIntroFlags)
				{
					SetupFlaggedButtons();
					return;
				}
				// The loop walks backwards so that RemoveAt does not shift an unvisited entry into
				// the current index. Given [A, Creative, Creative], it removes index 2 and then
				// index 1 without skipping either.
				for (int i = _hudButtons.Count - 1; i >= 0; i--)
				{
					if (_hudButtons[i].Label == "Creative")
					{
						_hudButtons.RemoveAt(i);
					}
				}
				// The button holder is laid out again only after the list has shrunk.
				CalculateButtonHolderPositions();
			}
		}

		/// <summary>
		/// Reports true if any of the three popup flags is set or if either item detail popup on
		/// SpaceGame._hud holds an item, so SpaceGame._hud must exist when this is called.
		/// </summary>
		public static bool IsDetailOpen()
		{
			if (_displayScrollSlotPopup)
				return true;
			if (_displayQuickSlotPopup)
				return true;
			if (_displayingItemDetails)
				return true;
			if (((SpaceGame._hud.ItemDetailPopup.Item != null) || ((SpaceGame._hud._secondaryItemDetailPopup.Item != null))))
				return true;
			return false;
		}

		/// <summary>
		/// Drops the state tied to the player and the scroll slots. Buttons and quick slots are
		/// left alone here; BeginGame clears those itself.
		/// </summary>
		public static void CleanUp()
		{
			_activePlayerEntity = null;
			_manualScrollSlots.Clear();
			_newScrollSlots.Clear();
			_currentlyHoveringScrollSlot = null;
			_currentlyHoveringScrollItem = null;
			_infoSlot = null;
			_hoveringWrapper = new HoveringWrapper();
		}

		/// <summary>
		/// Each HUDButton takes the texture names for its normal, hover and pressed looks and then
		/// a label. The scroll-slot popup starts with no item.
		/// </summary>
		public static void Initialize()
		{
			_scrollSlotItemDetailPopup = new ItemDetailPopup(null);

			_lightToggleButton = new HUDButton("icon_meglight_off", "icon_meglight_off_hover", "icon_meglight_off_press", "HUD_LIGHT_TOGGLE");
			_lightToggleButtonOn = new HUDButton("icon_meglight_on", "icon_meglight_on_hover", "icon_meglight_on_press", "HUD_LIGHT_TOGGLE");

			_scanToggleButton = new HUDButton("icon_scanner_off", "icon_scanner_off_hover", "icon_scanner_off_press", "HUD_SCAN_TOGGLE");
			_scanToggleButtonOn = new HUDButton("icon_scanner_on", "icon_scannert_on_hover", "icon_scanner_on_press", "HUD_SCAN_TOGGLE");

			_AGISToggleButton = new HUDButton("icon_agis_off", "icon_agis_off_hover", "icon_agis_off_press", "HUD_AGIS_TOGGLE");
		    _AGISToggleButtonOn = new HUDButton("icon_agis_on", "icon_agis_off_hover", "icon_agis_off_press", "HUD_AGIS_TOGGLE");

			_infoButton = new HUDButton("analyze_button", "analyze_button_hover", "analyze_button_press", "INFO");
			_colorSwapEffect = ContentHandler.GetEffect("FX/Color");
		}

		/// <summary>
		/// Returns whether any quick slot holds this item, compared with ==. It returns false when
		/// there are no quick slots.
		/// </summary>
		public static bool IsInQuickSlot(InventoryItem item)
		{
			foreach (QuickSlot slot in _quickSlots)
			{
				if (slot.GetItem() == item)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Merges a new damage number into an existing one when that text is still young (its
		/// _curTime is at most _floatingTextStackTimeVariation) and GeomUtils.isWithin places its
		/// emit point plus offset within _floatingTextStackDist of the new point. For example, hits
		/// of 5 and then 3 at one spot in quick succession show a single 8.
		/// </summary>
		public static void AddFloatingText(Maps.Map map, Vector2 emitGlobalPosition, float damageVal, Color color)
		{
			bool addNew = true;
			foreach (FloatingText floatingText in _floatingDamages)
			{
				if (floatingText._curTime > _floatingTextStackTimeVariation) continue;
				if (GeomUtils.isWithin(floatingText._emitGlobalPosition.X + floatingText._emitOffset.X, floatingText._emitGlobalPosition.Y + floatingText._emitOffset.Y, emitGlobalPosition.X, emitGlobalPosition.Y, _floatingTextStackDist))
				{
					floatingText.SetDamageVal(floatingText._damageVal + damageVal);
					addNew = false;
					// Only the first matching text absorbs the value; the break keeps a hit from
					// being counted twice.
					break;
				}
			}
			if (addNew)
			{
				_floatingDamages.Add(new FloatingText(map, emitGlobalPosition, damageVal, color));
			}
		}

		/// <summary>
		/// Must run before BeginGame, which copies these rectangles into every slot it creates.
		/// </summary>
		public static void LoadContent()
		{
			_texture = ContentHandler.GetTexture(HUDTexturePath);

			_healthAndEnergyHolderBounds = ContentHandler.GetCompiledRectangle(HUDTextureMapMath, "healthAndEnergyHolder_st");
			_healthAndEnergyHolder_withAlienEnergyBounds = ContentHandler.GetCompiledRectangle(HUDTextureMapMath, "healthAndEnergyHolder_withAlienEnergy");
			_batteryDepletedOverlayBounds = ContentHandler.GetCompiledRectangle(HUDTextureMapMath, "batteryDepletedOverlay");

			_buttonHolderLeftBounds = ContentHandler.GetCompiledRectangle(HUDTextureMapMath, "buttonHolderLeft_st");
			_buttonHolderMiddleBounds = ContentHandler.GetCompiledRectangle(HUDTextureMapMath, "buttonHolderMiddle_st");
			// Middle pieces are cut down to a one-pixel column taken one pixel in from the
			// region's left edge. A region at X=40 with Width=12 becomes X=41, Width=1. The same
			// cut is applied to every bar middle below.
			_buttonHolderMiddleBounds.X += 1;
			_buttonHolderMiddleBounds.Width = 1;
			_buttonHolderRightBounds = ContentHandler.GetCompiledRectangle(HUDTextureMapMath, "buttonHolderRight_st");

			_slotHolderLeftBoundsNormal = ContentHandler.GetCompiledRectangle(HUDTextureMapMath, "slotHolderLeft_taller_st");
			_slotHolderLeftBoundsNormal_NoButtons = ContentHandler.GetCompiledRectangle(HUDTextureMapMath, "slotHolderLeft_taller_st_nobuttons");

			// The slot holder starts with the variant that has room for buttons.
			_slotHolderLeftBounds = _slotHolderLeftBoundsNormal;

			_slotHolderMiddleBounds = ContentHandler.GetCompiledRectangle(HUDTextureMapMath, "slotHolderMiddle_taller_st");
			_slotHolderMiddleBounds.X += 1;
			_slotHolderMiddleBounds.Width = 1;

			_slotHolderRightBounds = ContentHandler.GetCompiledRectangle(HUDTextureMapMath, "slotHolderRight_taller_st");

			_healthBarMiddleBounds = ContentHandler.GetCompiledRectangle(HUDTextureMapMath, "healthBarMiddle");
			_healthBarMiddleBounds.X += 1;
			_healthBarMiddleBounds.Width = 1;
			_healthBarEndBounds = ContentHandler.GetCompiledRectangle(HUDTextureMapMath, "healthBarEnd");

			_energyBarMiddleBounds = ContentHandler.GetCompiledRectangle(HUDTextureMapMath, "energyBarMiddle");
			_energyBarMiddleBounds.X += 1;
			_energyBarMiddleBounds.Width = 1;
			_energyBarEndBounds = ContentHandler.GetCompiledRectangle(HUDTextureMapMath, "energyBarEnd");

			_staminaBarMiddleBounds = ContentHandler.GetCompiledRectangle(HUDTextureMapMath, "staminaBarMiddle");
			_staminaBarMiddleBounds.X += 1;
			_staminaBarMiddleBounds.Width = 1;
			_staminaBarEndBounds = ContentHandler.GetCompiledRectangle(HUDTextureMapMath, "staminaBarEnd");

			_batteryChargeBarMiddleBounds = ContentHandler.GetCompiledRectangle(HUDTextureMapMath, "batteryBarMiddle");
			_batteryChargeBarMiddleBounds.X += 1;
			_batteryChargeBarMiddleBounds.Width = 1;
			_batteryChargeBarEndBounds = ContentHandler.GetCompiledRectangle(HUDTextureMapMath, "batteryBarEnd");
			_alienEnergyBarMiddleBounds = ContentHandler.GetCompiledRectangle(HUDTextureMapMath, "xeniteBarMiddle");
			_alienEnergyBarMiddleBounds.X += 1;
			_alienEnergyBarMiddleBounds.Width = 1;
			_alienEnergyBarEndBounds = ContentHandler.GetCompiledRectangle(HUDTextureMapMath, "xeniteBarEnd");

			_maxBarMiddleBounds = ContentHandler.GetCompiledRectangle(HUDTextureMapMath, "maxBarMiddle");
			_maxBarMiddleBounds.X += 1;
			_maxBarMiddleBounds.Width = 1;
			_maxBarEndBounds = ContentHandler.GetCompiledRectangle(HUDTextureMapMath, "maxBarEnd");
			_barCoverBounds = ContentHandler.GetCompiledRectangle(HUDTextureMapMath, "energyIndicator");

			_healthGlowBounds = ContentHandler.GetCompiledRectangle(HUDTextureMapMath, "healthGlow");
			_energyGlowBounds = ContentHandler.GetCompiledRectangle(HUDTextureMapMath, "energyGlow");
			_barGradientBounds = ContentHandler.GetCompiledRectangle(HUDTextureMapMath, "healthBarGradient_25");

			_slotHolderBounds = ContentHandler.GetCompiledRectangle(HUDTextureMapMath, "slotHolder");
			_slotBoxSelectedBounds = ContentHandler.GetCompiledRectangle(HUDTextureMapMath, "slotBoxSelected");
			_slotBoxUnSelectedBounds = ContentHandler.GetCompiledRectangle(HUDTextureMapMath, "slotBoxUnSelected");
			_slotSelectedGlowBounds = ContentHandler.GetCompiledRectangle(HUDTextureMapMath, "selectedGlow");
			_arrowsBounds = ContentHandler.GetCompiledRectangle(HUDTextureMapMath, "slotBoxScrollArrows");
			_alienEnergyPipBounds = ContentHandler.GetCompiledRectangle(HUDTextureMapMath, "xenoSourcePip");
			_alienEnergyPipGlowBounds = ContentHandler.GetCompiledRectangle(HUDTextureMapMath, "xenoSourceGlowPip");
			_alienEnergyPipEmptyBounds = ContentHandler.GetCompiledRectangle(HUDTextureMapMath, "xenoSourcePip_empty");

			_healthBarGradientSpecularBounds = ContentHandler.GetCompiledRectangle(HUDTextureMapMath, "healthBarGradient_specular");
			_energyBarGradientSpecularBounds = ContentHandler.GetCompiledRectangle(HUDTextureMapMath, "energyBarGradient_specular");

			_ammoBoxHandleFacingRight = ContentHandler.GetCompiledRectangle(HUDTextureMapMath, "ammoHandleFacingRight");
			_ammoBoxHandleFacingLeft = ContentHandler.GetCompiledRectangle(HUDTextureMapMath, "ammoHandleFacingLeft");

			_ammoBoxLeftVert = ContentHandler.GetCompiledRectangle(HUDTextureMapMath, "ammoBoxLeftVert");
			// The vertical ammo-box sides are cut the same way along Y, giving a one-pixel row one
			// pixel below the region's top.
			_ammoBoxLeftVert.Y += 1;
			_ammoBoxLeftVert.Height = 1;

			_ammoBoxRightVert = ContentHandler.GetCompiledRectangle(HUDTextureMapMath, "ammoBoxRightVert");
			_ammoBoxRightVert.Y += 1;
			_ammoBoxRightVert.Height = 1;

			_ammoBoxBottomHoriz = ContentHandler.GetCompiledRectangle(HUDTextureMapMath, "ammoBoxBottomHoriz");
			_ammoBoxBottomHoriz.X += 1;
			_ammoBoxBottomHoriz.Width = 1;

			_ammoBoxTopHoriz = ContentHandler.GetCompiledRectangle(HUDTextureMapMath, "ammoBoxTopHoriz");
			_ammoBoxTopHoriz.X += 1;
			_ammoBoxTopHoriz.Width = 1;

			_ammoBoxBottomLeftCorner = ContentHandler.GetCompiledRectangle(HUDTextureMapMath, "ammoBoxBottomLeftCorner");
			_ammoBoxBottomRightCorner = ContentHandler.GetCompiledRectangle(HUDTextureMapMath, "ammoBoxBottomRightCorner");
			_ammoBoxTopRightCorner = ContentHandler.GetCompiledRectangle(HUDTextureMapMath, "ammoBoxTopRightCorner");

			_ammoBoxGlowBounds = ContentHandler.GetCompiledRectangle(HUDTextureMapMath, "ammoGlow");

			_quickSlotHolderLeft = ContentHandler.GetCompiledRectangle(HUDTextureMapMath, "quickSlotHolderLeft");
			_quickSlotHolderMiddle = ContentHandler.GetCompiledRectangle(HUDTextureMapMath, "quickSlotHolderMiddle");
			_quickSlotHolderRight = ContentHandler.GetCompiledRectangle(HUDTextureMapMath, "quickSlotHolderRight");

			_whiteSquare = ContentHandler.GetCompiledRectangle(HUDTextureMapMath, "whiteSquare");
			// Trimmed on both axes, so the square becomes a single pixel one pixel in from its
			// top-left corner.
			_whiteSquare.X++;
			_whiteSquare.Width = 1;
			_whiteSquare.Y++;
			_whiteSquare.Height = 1;

			_screenFXDamageTexture = ContentHandler.GetTexture("Sprites/ScreenEffects/phys_damage");

			_stomachSprite = ContentHandler.GetCompiledRectangle(HUDTextureMapMath, "meter_stomach_capacity");
			_stomachBarSprite = ContentHandler.GetCompiledRectangle(HUDTextureMapMath, "meter_stomach_bar");

			_agisFaceBounds = ContentHandler.GetCompiledRectangle(HUDTextureMapMath, "agis_face");

			_crosshairCircleOuter = ContentHandler.GetCompiledRectangle(HUDTextureMapMath, "crosshairsCircleOuter");
			_crosshairCircleInnerHalf = ContentHandler.GetCompiledRectangle(HUDTextureMapMath, "crosshairsCircleInnerHalf");
		}

		/// <summary>
		/// Rebuilds the HUD for a new game. It clears the buttons and all slot lists, creates seven
		/// category scroll slots and seven manual slots, restores the manual slots from the save's
		/// CSV, and then puts the saved E and Q items back. Both LoadContent and SetActivePlayer
		/// must have run first.
		/// </summary>
		public static void BeginGame()
		{
			_hudButtons.Clear();       

			_newScrollSlots.Clear();
			_manualScrollSlots.Clear();
			// A new game's quick slots take only its own player's items (below), none from the last game.
			_quickSlots.Clear();

			// Add all of the new scrollSlots first

			AddScrollSlotButton(new NewScrollSlot(_slotHolderBounds, _slotBoxSelectedBounds, _slotBoxUnSelectedBounds, _slotSelectedGlowBounds, _arrowsBounds, "Throwable", "7", ContentHandler.SpriteFont));
			
			// Every scroll slot shares the same atlas pieces and font; only the category string
			// and the key label differ. They are added from key 7 down to key 1.
			NewScrollSlot enigmaSlot = new NewScrollSlot(_slotHolderBounds, _slotBoxSelectedBounds, _slotBoxUnSelectedBounds, _slotSelectedGlowBounds, _arrowsBounds, "Consumable", "6", ContentHandler.SpriteFont);
			AddScrollSlotButton(enigmaSlot);

			NewScrollSlot blaster = new NewScrollSlot(_slotHolderBounds, _slotBoxSelectedBounds, _slotBoxUnSelectedBounds, _slotSelectedGlowBounds, _arrowsBounds, "Block", "5", ContentHandler.SpriteFont);
			AddScrollSlotButton(blaster);

			NewScrollSlot slotMeGrav = new NewScrollSlot(_slotHolderBounds, _slotBoxSelectedBounds, _slotBoxUnSelectedBounds, _slotSelectedGlowBounds, _arrowsBounds, "Gadget", "4", ContentHandler.SpriteFont);
			AddScrollSlotButton(slotMeGrav);

			NewScrollSlot drillSlot = new NewScrollSlot(_slotHolderBounds, _slotBoxSelectedBounds, _slotBoxUnSelectedBounds, _slotSelectedGlowBounds, _arrowsBounds, "Ranged", "3", ContentHandler.SpriteFont);
			AddScrollSlotButton(drillSlot);

			NewScrollSlot grappleSlot = new NewScrollSlot(_slotHolderBounds, _slotBoxSelectedBounds, _slotBoxUnSelectedBounds, _slotSelectedGlowBounds, _arrowsBounds, "Melee", "2", ContentHandler.SpriteFont);
			AddScrollSlotButton(grappleSlot);
		    AddScrollSlotButton(new NewScrollSlot(_slotHolderBounds, _slotBoxSelectedBounds, _slotBoxUnSelectedBounds, _slotSelectedGlowBounds, _arrowsBounds, "Digging", "1", ContentHandler.SpriteFont));

			// Then the legacy manual slots - manual slot positions need NewScrollSlots intact to calculate x positions
			_manualScrollSlots.Add(new NewScrollSlot(_slotHolderBounds, _slotBoxSelectedBounds, _slotBoxUnSelectedBounds, _slotSelectedGlowBounds, _arrowsBounds, "Manual", "7", ContentHandler.SpriteFont));
			_manualScrollSlots.Add(new NewScrollSlot(_slotHolderBounds, _slotBoxSelectedBounds, _slotBoxUnSelectedBounds, _slotSelectedGlowBounds, _arrowsBounds, "Manual", "6", ContentHandler.SpriteFont));
			_manualScrollSlots.Add(new NewScrollSlot(_slotHolderBounds, _slotBoxSelectedBounds, _slotBoxUnSelectedBounds, _slotSelectedGlowBounds, _arrowsBounds, "Manual", "5", ContentHandler.SpriteFont));
			_manualScrollSlots.Add(new NewScrollSlot(_slotHolderBounds, _slotBoxSelectedBounds, _slotBoxUnSelectedBounds, _slotSelectedGlowBounds, _arrowsBounds, "Manual", "4", ContentHandler.SpriteFont));
			_manualScrollSlots.Add(new NewScrollSlot(_slotHolderBounds, _slotBoxSelectedBounds, _slotBoxUnSelectedBounds, _slotSelectedGlowBounds, _arrowsBounds, "Manual", "3", ContentHandler.SpriteFont));
			_manualScrollSlots.Add(new NewScrollSlot(_slotHolderBounds, _slotBoxSelectedBounds, _slotBoxUnSelectedBounds, _slotSelectedGlowBounds, _arrowsBounds, "Manual", "2", ContentHandler.SpriteFont));
			_manualScrollSlots.Add(new NewScrollSlot(_slotHolderBounds, _slotBoxSelectedBounds, _slotBoxUnSelectedBounds, _slotSelectedGlowBounds, _arrowsBounds, "Manual", "1", ContentHandler.SpriteFont)); 
			

			// Positions are computed before the CSV is parsed. Parsing fills the manual slots by
			// index, so the list must already hold all seven.
			CalculateScrollSlotPositions(_manualScrollSlots); // Move the manual slots into their places
			ParseManualScrollSlotCSV(_activePlayerEntity.Serializer.ManualSlotCSV);

			CalculateQuickSlotPositions();
			// The quick slots take back the loaded player's items; QuickSlot index 0 saves as E, 1 as Q.
			_quickSlots[0].SetItem(_activePlayerEntity.Serializer._qsItemE);
			// Indexes 0 and 1 assume that CalculateQuickSlotPositions has refilled _quickSlots,
			// which was cleared above, with at least two slots.
			_quickSlots[1].SetItem(_activePlayerEntity.Serializer._qsItemQ);
			CalculateTooltipRegions();
		}


		/// <summary>
		/// Restores the manual slots from a save. Field 0 is the ScrollSlotState as an int,
		/// followed by pairs of item id and item type, one pair per manual slot. A null string
		/// leaves everything untouched.
		/// </summary>
		public static void ParseManualScrollSlotCSV(string manualSlotsCSV)
		{
			if (manualSlotsCSV == null) return;

			try
			{
				string[] manualScrollSlots = manualSlotsCSV.Split(',');
				if (manualScrollSlots.Length != 0)
				{
					int totalManuals = _manualScrollSlots.Count;
					// The state is assigned before any slot is parsed, so it holds even if a later
					// field fails.
					ScrollSlotState = (ScrollSlotState)int.Parse(manualScrollSlots[0]);
					// Pair j fills _manualScrollSlots[j - 1]. For example, j=3 reads the id from
					// field 5 and the type from field 6 into the third manual slot.
					for (int i = manualScrollSlots.Length / 2, j = 1; j < i; j++)
					{
						string scrollSlotID = manualScrollSlots[1 + (j - 1) * 2];
						// An id of "0" marks an empty slot and is skipped, as are pairs beyond the
						// number of manual slots.
						if (scrollSlotID != "0" && (j - 1) < totalManuals)
						{
							// A malformed id or type throws here and goes to the catch below.
							// Slots filled before the bad field keep their items, and later pairs
							// are not read.
							Guid gid = Guid.Parse(scrollSlotID);
							// Looks the item up in the inventory of SpaceGame._playerEntity,
							// matching on the saved Guid.
							InventoryItem item = SpaceGame._playerEntity.GetInventory().FindMatchingItem(gid);
							if (item != null)
							{
								_manualScrollSlots[j - 1].AddItem(item);
								_manualScrollSlots[j - 1].SelectedItem = item;
							}
							else
							{
								//this should really never come up, because cybernetics are loaded before this is called, but just in case...
								InventoryItemType invItemType = (InventoryItemType)(int.Parse(manualScrollSlots[2 + (j - 1) * 2]));
								// When the item is not in the inventory, the slot falls back to a
								// fresh item of the saved type, provided the first cybernetic with
								// an ability whose held type matches that type exists; otherwise
								// the slot stays empty.
								foreach (CyberneticImplant cyber in SpaceGame._hud._cyberneticsWindow.GetAllCybernetics())
								{
									if (cyber.HasAbility)
									{
										if (cyber.AbilityHeldItemType == InventoryItemType.UNDEFINED) //base compat
										{
											// An undefined held type is resolved from the
											// cybernetic's UUID and written back onto the
											// cybernetic, so this lookup permanently changes that
											// object.
											cyber.AbilityHeldItemType = InventoryItemHandler.GetNewInventoryItemTypeByUUID(cyber.AbilityHeldItemUUID);
										}
										if (invItemType == cyber.AbilityHeldItemType)
										{
											InventoryItem newItem = InventoryItemHandler.GetNewItemByItemType(invItemType);
											_manualScrollSlots[j - 1].AddItem(newItem);
											_manualScrollSlots[j - 1].SelectedItem = newItem;
											break;
										}
									}
								}
							}
						}
					}
				}
			}
			catch (Exception exc)
			{
				// Errors are only logged, so a bad save leaves some manual slots empty instead of
				// stopping the game from starting.
				Logger.WriteLine("Error deserializing manual slots - " + exc.ToString());
			}
		}

		/// <summary>
		/// Clears every button and adds back, in a fixed order, one button for each player flag
		/// that is set. Creative is never re-added here, which ToggleCreative relies on when
		/// creative mode is turned off during the intro.
		/// </summary>
		public static void SetupFlaggedButtons()
		{
			_hudButtons.Clear();
			if (SpaceGame._playerEntity.GetFlagValue("HAS_EQUIP_BUTTON"))
			{
				AddButton(new HUDButton("icon_equip", "icon_equip_hover", "icon_equip_press", "Equip"));
			}
			if (SpaceGame._playerEntity.GetFlagValue("HAS_WRISTTOOL_BUTTON"))
			{
				AddButton(new HUDButton("icon_wrist_tool", "icon_meg_hover", "icon_meg_press", "WristTool"));
			}

			if (SpaceGame._playerEntity.GetFlagValue("HAS_BUILD_BUTTON"))
			{
				// the button a user presses to access the crafting window
				AddButton(new HUDButton("icon_build", "icon_build_hover", "icon_build_press", "Crafting"));
			}
			if (SpaceGame._playerEntity.GetFlagValue("HAS_BACKPACK_BUTTON"))
			{
				AddButton(new HUDButton("icon_backpack", "icon_backpack_hover", "icon_backpack_press", "Backpack"));
			}
			if (SpaceGame._playerEntity.GetFlagValue("HAS_CODEX_BUTTON"))
			{
				AddButton(new HUDButton("icon_codex", "icon_codex_hover", "icon_codex_press", "Bestiary"));
			}
			if (SpaceGame._playerEntity.GetFlagValue("HAS_HELPMENU_BUTTON"))
			{
				AddButton(new HUDButton("icon_help", "icon_help_hover", "icon_help_press", "HelpMenu"));
			}
			// The Artifact button depends on holding the mnemonic key item rather than on a flag,
			// and it is added only if no button already carries that label.
			if (SpaceGame._playerEntity.GetKeyItemIfExists(InventoryItemType.ALIEN_MNEMONIC) != null)
			{
				bool hasAlien = false;
				foreach (HUDButton button in _hudButtons)
				{
					if (button.Label == "Artifact")
					{
						hasAlien = true;
						break;
					}
				}
				
				if (!hasAlien)
				{
					AddButton(new HUDButton("icon_xeniteArtifact", "icon_xeniteArtifact_hover", "icon_xeniteArtifact_press", "Artifact"));
				}
			}
		}

		/// <summary>
		/// Makes this player the HUD's source and copies the current health, energy, stamina and
		/// alien energy into the display values, so the bars start from this player's figures and
		/// not the previous player's.
		/// </summary>
		public static void SetActivePlayer(Entities.PlayerEntity playerEntity)
		{
			_activePlayerEntity = playerEntity;
			_curDisplayHealth = _activePlayerEntity.Health;
			_curDisplayEnergy = _activePlayerEntity.Energy;
			_curDisplayStamina = _activePlayerEntity.Stamina;
			_curDisplayAlienEnergy = _activePlayerEntity.AlienEnergy;
			_lastHealth = _activePlayerEntity.Health;
		}
	}
}
