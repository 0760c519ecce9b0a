/*
 * Holds a key-item container whose state is two lists, unlocked xenite symbols and unlocked
 * spells, shown through its own GUMP_XeniteArtifact with action, element and target dials. While
 * lying in the world it sets a flag the first time the local player sees it. It also scans for
 * nearby players every 500 ms and fades a lit overlay in or out to match. It can be opened only
 * from an inventory. AddSymbol, AddSpell and the network and XML readers all change the lists and
 * then light the matching dial symbols; the paths that touch spells end by calling
 * VerifyUnlockedSpells. NetworkSerialize and WriteXMLAttributes store both lists as enum integers
 * for the readers to rebuild.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities.Items.Containers;
using SignsOfLife.Entities.Items.HeldItems.Xenoid.Spells;
using SignsOfLife.Maps;
using SignsOfLife.Steam;
using SignsOfLife.UI.Containers;
using SignsOfLife.UI.Gumps;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.Items.Materials
{
    internal class AlienMnemonic : ContainerItem
    {

        /// <summary>
        /// Texture region of the linked sprite, drawn over the normal sprite at _litAlpha opacity
        /// by DrawInWorld.
        /// </summary>
        private Rectangle _litBounds;
        private Rectangle _unlitBounds;

        private int _fillAmount;

        /// <summary>
        /// Symbols grouped by kind: eight elements, six actions and four targets, the same eighteen
        /// that AddAllSymbols unlocks.
        /// </summary>
        public static List<XeniteSymbol> ElementSymbols = new List<XeniteSymbol> { XeniteSymbol.ELEMENT_BODY, XeniteSymbol.ELEMENT_CHAOS, XeniteSymbol.ELEMENT_ENERGY, XeniteSymbol.ELEMENT_FROST, XeniteSymbol.ELEMENT_HEAT, XeniteSymbol.ELEMENT_MATTER, XeniteSymbol.ELEMENT_MIND, XeniteSymbol.ELEMENT_SPACETIME };
        public static List<XeniteSymbol> ActionSymbols = new List<XeniteSymbol> { XeniteSymbol.ACTION_AFFECT, XeniteSymbol.ACTION_ANIMATE, XeniteSymbol.ACTION_CREATE, XeniteSymbol.ACTION_HARM, XeniteSymbol.ACTION_MEND, XeniteSymbol.ACTION_TELEPORT };
        public static List<XeniteSymbol> TargetSymbols = new List<XeniteSymbol> { XeniteSymbol.TARGET_AREA, XeniteSymbol.TARGET_DUMBFIRE, XeniteSymbol.TARGET_SEEKING, XeniteSymbol.TARGET_TOTEM };

        /// <summary>
        /// AddSymbol, AddSpell and NetworkDeserialize add an entry only if it is absent;
        /// ReadXMLAttributes clears the list and appends each saved entry as written.
        /// </summary>
        public List<XeniteSymbol> _unlockedSymbols = new List<XeniteSymbol>();
        /// <summary>
        /// AddSpell and NetworkDeserialize keep at most one spell per SpellType; ReadXMLAttributes
        /// clears the list and appends each saved spell it can build.
        /// </summary>
        public List<Spell> _unlockedSpells = new List<Spell>();

        /// <summary>
        /// Shared by all instances: one fresh Spell for each type that GetNewSpellBySpellType can
        /// build. Null means it has not been filled yet.
        /// </summary>
        public static List<Spell> _allSpells = null;


        /// <summary>
        /// Milliseconds until the next nearby-player scan in Update; it starts at 0, so the first
        /// Update scans at once.
        /// </summary>
        private int _timeToCheckRemaining;

        /// <summary>
        /// Result of the latest scan, held unchanged between scans.
        /// </summary>
        private bool _playerNear;

        /// <summary>
        /// Overlay opacity, clamped to 0..1 and moving toward 1 or 0 at half a unit per second.
        /// </summary>
        private float _litAlpha;

        /// <summary>
        /// Starts with the unlinked sprite region and its own GUMP_XeniteArtifact at 100,100. It
        /// then links that UI back to this item, so later dial and spell calls act on this
        /// instance.
        /// </summary>
        public AlienMnemonic()
            : base(0, 0, new GUMP_XeniteArtifact(100, 100), ContentHandler.GetItemTextureBounds("matter_mnemonic_unlinked"))
        {
            Category = "????????";
            Name = "Strange Gadget";
            Description = "Some sort of strange alien device with various dials, buttons and "
                + "compartments of unknown purpose.";
            NewInventoryItemType = InventoryItemType.ALIEN_MNEMONIC;
            _litBounds = ContentHandler.GetItemTextureBounds("matter_mnemonic_linked");
            _unlitBounds = ContentHandler.GetItemTextureBounds("matter_mnemonic_unlinked");
            CanRename = false;
            IsKeyItem = true;
            AutoGrantToPeers = true;
            GetContainerUI().SetPhysicalItem(this);
            WorldCursorOverrideType = CursorType.NULL;

            // Fills the shared cache on the first construction only. Each type is requested twice:
            // once to test for null and once for the instance that is stored.
            if (_allSpells == null)
            {
                _allSpells = new List<Spell>();
                foreach (SpellType spellType in Spell.AllSpellTypes)
                {
                    if (Spell.GetNewSpellBySpellType(spellType) != null)
                    {
                        _allSpells.Add(Spell.GetNewSpellBySpellType(spellType));
                    }
                }
            }
        }

        public override void Update(GameTime gameTime, Map map)
        {
            base.Update(gameTime, map);

            // Sets SEEN_MNEMONIC on the local player once they are within 200 units with clear
            // line of sight; after that these checks are skipped.
            if (!SpaceGame._playerEntity.GetFlagValue("SEEN_MNEMONIC"))
            {
                if (GeomUtils.isWithin(CurGlobalCenter, SpaceGame._playerEntity.CurGlobalCenter, 200))
                {
                    if (_map.IsLineOfSight(CurGlobalCenter, SpaceGame._playerEntity.CurGlobalCenter))
                    {
                        SpaceGame._playerEntity.SetFlagValue("SEEN_MNEMONIC", true);
                    }
                }
            }

            // Cleared on every world update; UpdateInInventory sets it back to true, so the
            // container can be opened only from an inventory.
            CanOpen = false;

            // Example: with 16 ms frames the counter drops from 500 to 4 after 31 frames and to
            // -12 after 32, so a scan runs about every 32 frames.
            _timeToCheckRemaining -= gameTime.ElapsedGameTime.Milliseconds;
            if (_timeToCheckRemaining <= 0)
            {
                _timeToCheckRemaining = 500;

                _playerNear = false;

                // Any player on the map within 150 units lights the device, not only the local
                // one.
                foreach (PlayerEntity player in _map.Players)
                {
                    if (GeomUtils.isWithin(player.CurGlobalCenter, CurGlobalCenter, 150))
                    {
                        _playerNear = true;
                    }
                }
            }

            if (_playerNear)
            {
                // Example: at 0.5 per second a full fade takes two seconds, and a 16 ms frame adds
                // 0.008.
                _litAlpha += (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0 / 2);
                if (_litAlpha > 1)
                {
                    _litAlpha = 1;
                }
            }
            else
            {
                _litAlpha -= (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0 / 2);
                if (_litAlpha < 0)
                {
                    _litAlpha = 0;
                }
            }
        }

        public override void UpdateInInventory(GameTime gameTime)
        {
            base.UpdateInInventory(gameTime);
            CanOpen = true;
        }

        public override void Use(PlayerEntity playerEntity)
        {
            base.Use(playerEntity);
        }

        /// <summary>
        /// The symbol goes to all three dials whatever its kind, and they are lit even if it was
        /// already unlocked. The as-cast gives null if the container UI is not the
        /// GUMP_XeniteArtifact made in the constructor.
        /// </summary>
        public void AddSymbol(XeniteSymbol xeniteSymbol)
        {
            if (!_unlockedSymbols.Contains(xeniteSymbol))
            {
                _unlockedSymbols.Add(xeniteSymbol);
            }
            GUMP_XeniteArtifact xeniteUI = GetContainerUI() as GUMP_XeniteArtifact;
            xeniteUI._elementDial.LightSymbol(xeniteSymbol);
            xeniteUI._actionDial.LightSymbol(xeniteSymbol);
            xeniteUI._targetDial.LightSymbol(xeniteSymbol);
        }

        /// <summary>
        /// Unlocks all eighteen symbols through AddSymbol, so the dials light too; no spells are
        /// added.
        /// </summary>
        public void AddAllSymbols()
        {
            AddSymbol(XeniteSymbol.ACTION_AFFECT);
            AddSymbol(XeniteSymbol.ACTION_ANIMATE);
            AddSymbol(XeniteSymbol.ACTION_CREATE);
            AddSymbol(XeniteSymbol.ACTION_TELEPORT);
            AddSymbol(XeniteSymbol.ACTION_HARM);
            AddSymbol(XeniteSymbol.ACTION_MEND);
            AddSymbol(XeniteSymbol.ELEMENT_BODY);
            AddSymbol(XeniteSymbol.ELEMENT_CHAOS);
            AddSymbol(XeniteSymbol.ELEMENT_ENERGY);
            AddSymbol(XeniteSymbol.ELEMENT_FROST);
            AddSymbol(XeniteSymbol.ELEMENT_HEAT);
            AddSymbol(XeniteSymbol.ELEMENT_MATTER);
            AddSymbol(XeniteSymbol.ELEMENT_MIND);
            AddSymbol(XeniteSymbol.ELEMENT_SPACETIME);
            AddSymbol(XeniteSymbol.TARGET_AREA);
            AddSymbol(XeniteSymbol.TARGET_DUMBFIRE);
            AddSymbol(XeniteSymbol.TARGET_SEEKING);
            AddSymbol(XeniteSymbol.TARGET_TOTEM);
        }

        /// <summary>
        /// Adds the spell unless one with the same SpellType is held, comparing types rather than
        /// references. It unlocks its action, element and target symbols and lights each only on
        /// its own dial. Then it asks the UI to re-check spells.
        /// </summary>
        public void AddSpell(Spell spell)
        {
            GUMP_XeniteArtifact xeniteUI = GetContainerUI() as GUMP_XeniteArtifact;
            bool hasSpell = false;
            foreach (Spell curSpell in _unlockedSpells)
            {
                if (curSpell.SpellType == spell.SpellType)
                {
                    hasSpell = true;
                    break;
                }
            }
            if (!hasSpell)
            {
                _unlockedSpells.Add(spell);
            }

            if (!_unlockedSymbols.Contains(spell.XeniteSymbolAction))
            {
                _unlockedSymbols.Add(spell.XeniteSymbolAction);
            }
            if (!_unlockedSymbols.Contains(spell.XeniteSymbolElement))
            {
                _unlockedSymbols.Add(spell.XeniteSymbolElement);
            }
            if (!_unlockedSymbols.Contains(spell.XeniteSymbolTarget))
            {
                _unlockedSymbols.Add(spell.XeniteSymbolTarget);
            }
            xeniteUI._actionDial.LightSymbol(spell.XeniteSymbolAction);
            xeniteUI._elementDial.LightSymbol(spell.XeniteSymbolElement);
            xeniteUI._targetDial.LightSymbol(spell.XeniteSymbolTarget);
            xeniteUI.VerifyUnlockedSpells();
        }

        /// <summary>
        /// When the item lands in a KeyItemPouchContainer, the achievement is set unless it is
        /// already achieved.
        /// </summary>
        public override void DroppedInBag()
        {
            base.DroppedInBag();

            if (getContainer() is KeyItemPouchContainer)
            {
                if (!SteamHandler.GetAchievementAchieved("CHEEV_ONE_SMALL_STEP"))
                {
                    SteamHandler.SetAchievementAchieved("CHEEV_ONE_SMALL_STEP");
                }
            }

        }

        /// <summary>
        /// Linear search that matches on SpellType, not on the instance.
        /// </summary>
        public bool HasSpell(SpellType spellType)
        {
            foreach (Spell spell in _unlockedSpells)
            {
                if (spell.SpellType == spellType) return true;
            }
            return false;
        }

        /// <summary>
        /// Draws the overlay at the same position from the same texture, with white scaled by
        /// _litAlpha. It is skipped once the overlay has fully faded out.
        /// </summary>
        public override void DrawInWorld(SpriteBatch spriteBatch)
        {
            base.DrawInWorld(spriteBatch);

            if (_litAlpha > 0)
            {
                spriteBatch.Draw(Texture, Pos, _litBounds, Color.White * _litAlpha);
            }
        }

        /// <summary>
        /// After the base data it writes an int32 symbol count, each symbol as an int32, an int32
        /// spell count and each SpellType as an int32. Example: two symbols and one spell add five
        /// ints, 20 bytes. NetworkDeserialize reads in the same order.
        /// </summary>
        public override void NetworkSerialize(BinaryWriter outmsg)
        {
            base.NetworkSerialize(outmsg);
            outmsg.Write(_unlockedSymbols.Count);
            foreach (XeniteSymbol symbol in _unlockedSymbols)
            {
                outmsg.Write((int)symbol);
            }
            outmsg.Write(_unlockedSpells.Count);
            foreach (Spell spell in _unlockedSpells)
            {
                outmsg.Write((int) spell.SpellType);
            }
        }

        /// <summary>
        /// Merges into the current lists instead of replacing them, and skips entries already held.
        /// A spell type that GetNewSpellBySpellType cannot build is dropped after its int is read,
        /// so the rest of the stream stays in step.
        /// </summary>
        public override void NetworkDeserialize(BinaryReader inmsg)
        {
            base.NetworkDeserialize(inmsg);

            GUMP_XeniteArtifact xeniteUI = GetContainerUI() as GUMP_XeniteArtifact;
            int symbolsCount = inmsg.ReadInt32();
            for (int i = 0; i < symbolsCount; i++)
            {
                XeniteSymbol symbol = (XeniteSymbol)inmsg.ReadInt32();
                if (!_unlockedSymbols.Contains(symbol))
                {
                    _unlockedSymbols.Add(symbol);
                }
                xeniteUI._actionDial.LightSymbol(symbol);
                xeniteUI._elementDial.LightSymbol(symbol);
                xeniteUI._targetDial.LightSymbol(symbol);
            }
            int spellsCount = inmsg.ReadInt32();
            for (int i = 0; i < spellsCount; i++)
            {
                SpellType spellType = (SpellType)inmsg.ReadInt32();
                if (HasSpell(spellType))
                {
                    continue;
                }
                Spell newSpell = Spell.GetNewSpellBySpellType(spellType);
                if (newSpell != null)
                {
                    _unlockedSpells.Add(newSpell);
                }
            }

            xeniteUI.VerifyUnlockedSpells();
        }

        /// <summary>
        /// Writes one element per entry holding the enum's integer in invariant culture, all
        /// symbols before all spells.
        /// </summary>
        public override void WriteXMLAttributes(XmlWriter xmlWriter)
        {
            base.WriteXMLAttributes(xmlWriter);

            foreach (XeniteSymbol symbol in _unlockedSymbols)
            {
                xmlWriter.WriteStartElement("UnlockedSymbol");
                xmlWriter.WriteString(((int)symbol).ToString(CultureInfo.InvariantCulture));
                xmlWriter.WriteEndElement();
            }

            foreach (Spell spell in _unlockedSpells)
            {
                xmlWriter.WriteStartElement("UnlockedSpell");
                xmlWriter.WriteString(((int)spell.SpellType).ToString(CultureInfo.InvariantCulture));
                xmlWriter.WriteEndElement();
            }
        }

        /// <summary>
        /// Replaces both lists instead of merging. int.Parse throws on text that is not an integer,
        /// and spell types that cannot be built are left out.
        /// </summary>
        public override void ReadXMLAttributes(XElement itemXMLData)
        {
            base.ReadXMLAttributes(itemXMLData);

            _unlockedSymbols.Clear();
            _unlockedSpells.Clear();

            GUMP_XeniteArtifact xeniteUI = GetContainerUI() as GUMP_XeniteArtifact;
            foreach (XElement symbol in itemXMLData.Elements("UnlockedSymbol"))
            {
                XeniteSymbol addedSymbol = (XeniteSymbol)(int.Parse(symbol.Value, CultureInfo.InvariantCulture));
                _unlockedSymbols.Add(addedSymbol);
                xeniteUI._actionDial.LightSymbol(addedSymbol);
                xeniteUI._elementDial.LightSymbol(addedSymbol);
                xeniteUI._targetDial.LightSymbol(addedSymbol);
            }
            foreach (XElement spell in itemXMLData.Elements("UnlockedSpell"))
            {
                Spell addedSpell = Spell.GetNewSpellBySpellType((SpellType)(int.Parse(spell.Value, CultureInfo.InvariantCulture)));
                if (addedSpell != null)
                {
                    _unlockedSpells.Add(addedSpell);
                }
            }

            xeniteUI.VerifyUnlockedSpells();
        }

    }
}
