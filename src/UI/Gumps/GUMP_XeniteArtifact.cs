/*
 * GetPhysicalItem supplies the mnemonic, and both the spell list and the bind check read its
 * unlocked spells. VerifyUnlockedSpells must be called to refresh the list after those spells
 * change. Each frame, the three dials rotate on their own. GetDialedSpell compares their selected
 * symbols with the learned spells to decide whether binding is possible and how bright the bind
 * button is drawn. The capsule slot holds at most one XENOID_CAPSULE. The drop, grab and remove
 * overrides keep the slot's contents in step with the window's.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Audio;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.HeldItems.Xenoid;
using SignsOfLife.Entities.Items.HeldItems.Xenoid.Spells;
using SignsOfLife.Entities.Items.Materials;
using SignsOfLife.UI.Containers;
using SignsOfLife.UI.Menus;

namespace SignsOfLife.UI.Gumps
{
    /// <summary>
    /// The alien mnemonic's window: three dials of element, action and target symbols, the list
    /// of spells learned (a click turns the dials to a spell), and a slot for a xenoid capsule.
    /// The bind button binds the spell the dials spell out to the capsule, if it is one learned.
    /// </summary>
    class GUMP_XeniteArtifact : PrefabGump
    {
        private static string _artifactSpriteSheetPath = "SpriteSheets/Gumps/xenite_artifactCompiled";
        private static string _artifactSpriteSheetMapPath = "SpriteSheets/Gumps/xenite_artifactMap";

        public ArtifactDial _elementDial;
        public ArtifactDial _actionDial;
        public ArtifactDial _targetDial;

        /// <summary>
        /// The artifact sprite sheet texture, used for drawing the dial bodies, symbols and symbol
        /// backgrounds.
        /// </summary>
        private Texture2D _artifactTexture;
        private Rectangle _symbolBackgroundBounds;
        private SubContainer _capsuleSC;
        private SpellBoxHolder _spellBoxHolder;
        private GraphicalButton _bindButton;
        /// <summary>
        /// Seconds accumulated only while the window is visible, which drive the symbol pulse.
        /// </summary>
        private float _pulseTime;

        public GUMP_XeniteArtifact(int posX, int posY) : base(posX, posY, ContentHandler.GetTexture("Sprites/ContainerGumps/xenite_artifact_gump"))
        {
            _artifactTexture = ContentHandler.GetTexture(_artifactSpriteSheetPath);
            _symbolBackgroundBounds = ContentHandler.GetCompiledRectangle(_artifactSpriteSheetMapPath, "xenite_symbol_background");
            _titleBoxStart = new Vector2(30, 15);
            _iconDisplayBounds = ContentHandler.GetCompiledRectangle(_simpleSpriteSheetMapPath, "icon_artifact");
            HasOrganizeButton = false;
            HasLootAllButton = false;
            AllowShiftItems = false;

            // Dial centers are window-local. The element and action dials share a row at y 120,
            // and the target dial sits below, between them.
            _elementDial = CreateDial(new Vector2(300, 120), "xenite_dial_element", AlienMnemonic.ElementSymbols);
            _actionDial = CreateDial(new Vector2(440, 120), "xenite_dial_action", AlienMnemonic.ActionSymbols);
            _targetDial = CreateDial(new Vector2(370, 250), "xenite_dial_target", AlienMnemonic.TargetSymbols);

            // This is a 50x50 slot that takes one item, and only the XENOID_CAPSULE type.
            _capsuleSC = new SubContainer(new Rectangle(480, 240, 50, 50));
            _capsuleSC.SingleItem = true;
            _capsuleSC.CurRestrictionType = SubContainer.RestrictionType.ITEMTYPES;
            _capsuleSC.ValidItemTypes.Add(InventoryItemType.XENOID_CAPSULE);
            AddRectLabel("Capsule", _capsuleSC.Bounds);

            _spellBoxHolder = new SpellBoxHolder(new Vector2(0, 0), 200, 260, XeniteSymbol.NULL);

            // The same sprites are used for the active and inactive states, so the button looks
            // the same either way; Draw's opacity argument is what marks it.
            _bindButton = new GraphicalButton(new Vector2(478, 300), _artifactSpriteSheetPath, _artifactSpriteSheetMapPath,
                "xenite_refinery_bindButton", "xenite_refinery_bindButton_press", "xenite_refinery_bindButton_hover", "xenite_refinery_bindButton", "xenite_refinery_bindButton_press", "xenite_refinery_bindButton_hover");
            _bindButton.Pressed += BindButtonPressed;

            // The close button is a circle of radius 16, 20 pixels in from the top-right corner.
            // The minimize button is placed 14 pixels left of and above its center.
            _closeButtonCenter = new Vector2(Width - 20, 20);
            _closeButtonRadius = 16;
            _minimizeButton = new GraphicalButton(new Vector2(_closeButtonCenter.X - 14, _closeButtonCenter.Y - 14), _simpleSpriteSheetPath, _simpleSpriteSheetMapPath, "button_min_simple",
                "button_min_simple_press", "button_min_simple_hover", "button_min_simple", "button_min_simple_press", "button_min_simple_hover");
            _minimizeButton.Pressed += MinimizeButtonPressed;
            _tooltipRegions.Add(new TooltipRegion(new Rectangle((int)_minimizeButton.X, (int)_minimizeButton.Y, _minimizeButton.Width, _minimizeButton.Height), TooltipRegionType.MENU_CLOSE));
        }

        private ArtifactDial CreateDial(Vector2 center, string spriteName, List<XeniteSymbol> symbols)
        {
            ArtifactDial dial = new ArtifactDial(center, ContentHandler.GetCompiledRectangle(_artifactSpriteSheetMapPath, spriteName));
            // Pi radians per second is half a turn each second.
            dial.RotationSpeedRadiansPerSecond = (float)Math.PI;
            // Every symbol in the list must have an entry in the sprite name table. The dictionary
            // indexer throws KeyNotFoundException for any symbol missing from it.
            foreach (XeniteSymbol symbol in symbols)
                dial.AddXeniteSymbol(symbol, ContentHandler.GetCompiledRectangle(_artifactSpriteSheetMapPath, SymbolSpriteName(symbol)));
            return dial;
        }

        /// <summary>
        /// Maps each of the 18 symbols (8 element, 6 action, 4 target) to its sprite name. Any
        /// other symbol, NULL included, has no entry.
        /// </summary>
        private static Dictionary<XeniteSymbol, string> _symbolSpriteNames = new Dictionary<XeniteSymbol, string>
        {
            { XeniteSymbol.ELEMENT_BODY, "xenite_symbol_body" }, { XeniteSymbol.ELEMENT_CHAOS, "xenite_symbol_chaos" },
            { XeniteSymbol.ELEMENT_ENERGY, "xenite_symbol_energy" }, { XeniteSymbol.ELEMENT_FROST, "xenite_symbol_frost" },
            { XeniteSymbol.ELEMENT_HEAT, "xenite_symbol_heat" }, { XeniteSymbol.ELEMENT_MATTER, "xenite_symbol_matter" },
            { XeniteSymbol.ELEMENT_MIND, "xenite_symbol_mind" }, { XeniteSymbol.ELEMENT_SPACETIME, "xenite_symbol_spacetime" },
            { XeniteSymbol.ACTION_CREATE, "xenite_symbol_create" }, { XeniteSymbol.ACTION_HARM, "xenite_symbol_harm" },
            { XeniteSymbol.ACTION_MEND, "xenite_symbol_mend" }, { XeniteSymbol.ACTION_AFFECT, "xenite_symbol_affect" },
            { XeniteSymbol.ACTION_ANIMATE, "xenite_symbol_animate" }, { XeniteSymbol.ACTION_TELEPORT, "xenite_symbol_teleport" },
            { XeniteSymbol.TARGET_AREA, "xenite_symbol_targetArea" }, { XeniteSymbol.TARGET_DUMBFIRE, "xenite_symbol_targetDumbFire" },
            { XeniteSymbol.TARGET_SEEKING, "xenite_symbol_targetSeeking" }, { XeniteSymbol.TARGET_TOTEM, "xenite_symbol_totem" },
        };

        private static string SymbolSpriteName(XeniteSymbol symbol)
        {
            return _symbolSpriteNames[symbol];
        }

        public Rectangle GetSmallSymbolBoundsBySymbol(XeniteSymbol symbol)
        {
            // Small sprites share the large sprite's name with "_small" appended, so both must
            // exist in the map for every listed symbol.
            return ContentHandler.GetCompiledRectangle(_artifactSpriteSheetMapPath, SymbolSpriteName(symbol) + "_small");
        }

        /// <summary>
        /// Rebuilds the spell list from the spells the mnemonic has learned.
        /// </summary>
        public void VerifyUnlockedSpells()
        {
            AlienMnemonic mnemonic = GetPhysicalItem() as AlienMnemonic;
            // The list is cleared first, so this is a full rebuild. If the physical item is not a
            // mnemonic, the list ends up empty.
            _spellBoxHolder._panelBox.Clear();
            if (mnemonic != null)
            {
                foreach (Spell spell in mnemonic._unlockedSpells)
                    _spellBoxHolder.AddPanel(spell, this);
            }
            // Values are recomputed once, after all panels are added, even when there are none.
            _spellBoxHolder._panelBox.DetermineValues();
        }

        private Spell GetDialedSpell()
        {
            AlienMnemonic mnemonic = GetPhysicalItem() as AlienMnemonic;
            if (mnemonic == null)
                return null;
            foreach (Spell spell in mnemonic._unlockedSpells)
            {
                // All three dials must match. If more than one learned spell matches, the first in
                // the mnemonic's order wins.
                if (spell.XeniteSymbolElement == _elementDial.GetSelectedSymbol() && spell.XeniteSymbolAction == _actionDial.GetSelectedSymbol() && spell.XeniteSymbolTarget == _targetDial.GetSelectedSymbol())
                    return spell;
            }
            return null;
        }

        private void BindButtonPressed(object sender, EventArgs e)
        {
            // Only the slot's first item is checked; anything that is not a capsule counts as
            // empty.
            XenoidCapsule capsule = _capsuleSC.Contents.Count > 0 ? _capsuleSC.Contents[0] as XenoidCapsule : null;
            Spell spell = GetDialedSpell();
            if (capsule == null || spell == null)
            {
                // A missing capsule or an unlearned symbol combination both end here, with the
                // error sound and no change.
                AudioHandler.PlaySoundFX("ui_error");
                return;
            }
            // A fresh spell of the same type is bound, so the capsule does not share the
            // mnemonic's spell object.
            capsule.BindSpell(Spell.GetNewSpellBySpellType(spell.SpellType));
            AudioHandler.PlaySoundFX("discoverytheme");
        }

        //*************************************
        //  Items
        //*************************************
        public override bool CanDropAt(InventoryItem item, float mouseX, float mouseY)
        {
            // The slot's type restriction is checked first. The slot must then be empty or already
            // hold this same item, which lets the capsule be moved within its own slot.
            if (!_capsuleSC.CanDropAt(item))
                return false;
            return _capsuleSC.Contents.Count == 0 || _capsuleSC.Contents.Contains(item);
        }

        public override void HandleItemAddedToSubContainer(InventoryItem item, int localX, int localY)
        {
            // The drop point is ignored: the item is always centered in the slot and then kept
            // within its bounds. For example, a 32-wide item in the slot at x 480 lands at 480 +
            // 25 - 16 = 489.
            item.LocalX = _capsuleSC.X + _capsuleSC.Width / 2 - item.Width / 2;
            item.LocalY = _capsuleSC.Y + _capsuleSC.Height / 2 - item.Height / 2;
            MoveWithinBounds(item, _capsuleSC.Bounds, _capsuleSC);
        }

        public override void GrabbedItem(InventoryItem item)
        {
            // Grabbing the capsule frees the slot at once, so a new capsule can be dropped while
            // the first is held.
            _capsuleSC.RemoveItem(item);
        }

        public override void RemoveItem(InventoryItem item, bool transmitOverNetwork = true, int itemIndex = -1, bool removingMany = false)
        {
            base.RemoveItem(item, transmitOverNetwork, itemIndex, removingMany);
            // The item is removed from the base contents and then from the slot, keeping both
            // lists in step.
            _capsuleSC.RemoveItem(item);
        }

        //*************************************
        //  Update and input
        //*************************************
        public override void Update(GameTime gameTime, Hud hud)
        {
            base.Update(gameTime, hud);
            if (Hidden)
                return;
            _pulseTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
            // The dials accept input only while this window is the element under the mouse and
            // nothing is being dragged.
            bool accepting = hud.getUIElementAtPoint(GameInput._currentMouseState.X, GameInput._currentMouseState.Y) == this && GameInput.GetGrabbedItem() == null;
            _elementDial.Update(gameTime, this, X, Y, accepting);
            _actionDial.Update(gameTime, this, X, Y, accepting);
            _targetDial.Update(gameTime, this, X, Y, accepting);
            _spellBoxHolder.Update(gameTime, new Vector2(X, Y), this);
            _bindButton.UpdateNew(gameTime, X, Y, this);
        }

        public override bool IsButtonAtPoint(float localMouseX, float localMouseY)
        {
            return _bindButton.IsAtPoint(localMouseX, localMouseY) || _spellBoxHolder.IsButtonAtPoint(localMouseX, localMouseY)
                || IsOnDial(_elementDial, localMouseX, localMouseY) || IsOnDial(_actionDial, localMouseX, localMouseY) || IsOnDial(_targetDial, localMouseX, localMouseY)
                || base.IsButtonAtPoint(localMouseX, localMouseY);
        }

        private static bool IsOnDial(ArtifactDial dial, float localX, float localY)
        {
            // A dial counts as hit within a fixed 64-pixel radius of its center, whatever its
            // sprite size.
            return Vector2.Distance(dial.LocalCenterPosition, new Vector2(localX, localY)) <= 64;
        }

        //*************************************
        //  Drawing
        //*************************************
        public override void Draw(SpriteBatch spriteBatch, InventoryItem item, bool selected)
        {
            // The base window draws first. The dials and buttons are drawn afterwards, in a batch
            // of their own.
            base.Draw(spriteBatch, item, selected);
            if (Hidden)
                return;
            // This goes from 0 to 1 and back, repeating about every 2.09 seconds (a period of
            // 2π/3).
            float pulse = (float)(Math.Sin(_pulseTime * 3) + 1) / 2f;
            // Immediate mode with the scissor rasterizer state clips these draws to the active
            // scissor rectangle.
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.LinearClamp, DepthStencilState.Default, Graphics._scissorRasterizerState);
            foreach (ArtifactDial dial in new[] { _elementDial, _actionDial, _targetDial })
            {
                // Each dial is drawn in three layers: the body, then its symbols, then the lit
                // symbols scaled by the pulse.
                dial.Draw(spriteBatch, _artifactTexture, _symbolBackgroundBounds, X, Y);
                dial.DrawSymbols(spriteBatch, _artifactTexture, _symbolBackgroundBounds, X, Y);
                dial.DrawLitSymbols(spriteBatch, _artifactTexture, _symbolBackgroundBounds, X, Y, pulse);
            }
            // The button is drawn at full opacity whenever the dials spell a learned spell, and at
            // half otherwise. The capsule slot is not part of that test.
            _bindButton.Draw(spriteBatch, X, Y, GetDialedSpell() != null ? 1f : 0.5f);
            DrawLabel(spriteBatch, "Artifact", GetPhysicalItem(), _iconDisplayBounds);
            _spellBoxHolder.Draw(spriteBatch, new Vector2(X, Y));
            spriteBatch.End();
        }
    }
}
