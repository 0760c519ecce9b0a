/*
 * Builds an inventory item whose equipping and breaking are driven by settable properties. Use
 * parses EquipSlotName and hands accessory and MEG slots to the HUD's MEG gump, taking the item
 * out of its container when the gump accepts it. Damage wears BreakHealth down by pick power; at
 * zero or below it marks the item broken, swaps in the broken sprite, plays particles and sound,
 * throws gibs and, on the host only, spawns drop items. The broken flag is saved as an XML
 * attribute and sent over the network only when CanBreak is true, so sender and receiver must
 * agree on CanBreak.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using System.Xml.Linq;
using SignsOfLife.Audio;
using SignsOfLife.Network;
using SignsOfLife.Utils;
using SignsOfLife.UI.Containers;
using SignsOfLife.Entities.Player;
using SignsOfLife.Particles;
using SignsOfLife.Particles.Gibs;
using Microsoft.Xna.Framework;  

namespace SignsOfLife.Entities.Items
{
    internal class LoadedInventoryItem : InventoryItem
    {
        /// <summary>
        /// Set in this class only through SetBroken, so the broken sprite and the melee flag change
        /// with it; Damage checks it so an item breaks only once.
        /// </summary>
        protected bool Broken;

        /// <summary>
        /// Remaining break hit points. If this starts at zero or below, Damage never breaks the
        /// item.
        /// </summary>
        public int BreakHealth { get; set; }

        public string BrokenSpriteName { get; set; }

        /// <summary>
        /// Each entry spawns one new item when the item breaks, so a duplicate ID gives a duplicate
        /// drop; IDs that resolve to no item are skipped.
        /// </summary>
        public List<string> ItemDropUniqueIDs { get; set; }

        /// <summary>
        /// Offset from Pos where the dropped items pop out.
        /// </summary>
        public int ItemDropOffsetX { get; set; }
        public int ItemDropOffsetY { get; set; }

        /// <summary>
        /// Offset from Pos where the break particles and gibs are emitted.
        /// </summary>
        public int BreakParticleFXLocationX { get; set; }
        public int BreakParticleFXLocationY { get; set; }

        /// <summary>
        /// Path relative to ModDirectoryPath; the unprefixed path is also the key passed to
        /// ParticleHandler.
        /// </summary>
        public string BreakParticleFXPath { get; set; }

        public string BreakSoundFXInternal { get; set; }

        /// <summary>
        /// Each entry emits Quantity gibs, each moving in a random direction at a speed between
        /// MinSpeed and MaxSpeed.
        /// </summary>
        public List<BreakGibData> BreakGibDatas { get; set; }

        /// <summary>
        /// CanEquip is read here, before any object initializer runs, so only a value already set
        /// during base construction can switch the cursor to USE.
        /// </summary>
        public LoadedInventoryItem()
        {
            if (CanEquip)
            {
                InventoryCursorOverrideType = CursorType.USE;
            }
        }

        public override void Use(PlayerEntity playerEntity)
        {
            base.Use(playerEntity);

            if (CanEquip && EquipSlotName != null)
            {
                EquipSlot equipSlot = EquipSlot.NULL;

                // A slot name that does not parse leaves the item with only the base Use
                // behaviour.
                if (System.Enum.TryParse(EquipSlotName, out equipSlot))
                {
                    // The container is captured before equipping so the item can be removed from
                    // the place it came from.
                    Container curContainer = getContainer();

                    bool shouldRemove = false;

                    // Only the accessory and MEG slots do anything here; armor, clothing and any
                    // other slot reach default and leave shouldRemove false.
                    switch (equipSlot)
                    {
                        case EquipSlot.ACCESSORY:
                        case EquipSlot.ACCESSORY1:
                        case EquipSlot.ACCESSORY2:
                        case EquipSlot.ACCESSORY3:
                        case EquipSlot.ACCESSORY4:
                        case EquipSlot.ACCESSORY5:
                        case EquipSlot.MEG_GRAPPLE_GEM:
                        case EquipSlot.MEG_MANIPULATE_GEM:
                        case EquipSlot.MEG_EXTRACT_GEM:
                        case EquipSlot.MEG_ILLUMINATE_GEM:
                        case EquipSlot.MEG_LENS:
                        case EquipSlot.MEG_CAPACITOR:
                        case EquipSlot.MEG_BATTERY:
                        case EquipSlot.MEG_SCAN_GEM:
                            // The gump's return value decides whether the item leaves its
                            // container.
                            shouldRemove = SpaceGame._hud._gumpMEG.Equip(playerEntity, this);
                            break;
                        case EquipSlot.HELMET:
                        case EquipSlot.TORSO:
                        case EquipSlot.LEG:
                        case EquipSlot.BOOT:
                        case EquipSlot.GLOVE:
                        case EquipSlot.ARM:
                        case EquipSlot.BACK:
                        case EquipSlot.HAT:
                        case EquipSlot.SHIRT:
                        case EquipSlot.PANTS:
                        case EquipSlot.SHOES:
                        case EquipSlot.BELT:
                        default:
                            break;
                    }

                    if (shouldRemove && curContainer != null)
                    {
                        curContainer.RemoveItem(this, true, -1, false);
                    }
                }
            }
        }

        public override void RightClicked(Vector2 globalMousePoint)
        {
            base.RightClicked(globalMousePoint);
        }

        /// <summary>
        /// Example: BreakHealth 10 and pickPower 4 leave 6, then 2, then -2 on the third hit, which
        /// breaks the item. After that, further hits do nothing.
        /// </summary>
        public override void Damage(Vector2 position, int pickPower)
        {
            if (CanBreak && !Broken && BreakHealth > 0)
            {
                BreakHealth -= pickPower;
                
                if (BreakHealth <= 0)
                {
                    SetBroken(true);

                    // The particles and gibs use this offset, while the sound plays at
                    // CurGlobalCenter.
                    Vector2 offsetFromPos = new Vector2(BreakParticleFXLocationX, BreakParticleFXLocationY);

                    PlayParticleEffectOnce(BreakParticleFXPath, Pos + offsetFromPos);
                    AudioHandler.PlayPositionalSoundFX(BreakSoundFXInternal, CurGlobalCenter);

                    if (BreakGibDatas != null && BreakGibDatas.Count > 0)
                    {
                        EmitGibs(Pos + offsetFromPos);
                    }

                    // Only the host creates the drop items; other peers skip this step.
                    if (NetworkUtils.IsHost && ItemDropUniqueIDs != null)
                    {
                        foreach (string ItemDropUID in ItemDropUniqueIDs)
                        {
                            InventoryItem newItemDrop = InventoryItemHandler.GetNewInventoryItemByUniqueIDString(ItemDropUID);
                            
                            if (newItemDrop != null)
                            {
                                Vector2 itemDropPos = this.Pos + new Vector2(ItemDropOffsetX, ItemDropOffsetY);

                                _map.PopItemAt(itemDropPos.X, itemDropPos.Y, newItemDrop, 5, 7);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// If a file exists at ModDirectoryPath plus the path, its bytes are copied into memory and
        /// passed to ContentHandler before the effect fires. The trigger runs whether or not the
        /// file exists, keyed by the relative path.
        /// </summary>
        public void PlayParticleEffectOnce(string particleEffectPath, Vector2 emitPosition)
        {
            string fullParticlePath = ModDirectoryPath + particleEffectPath;

            if (File.Exists(fullParticlePath))
            {
                using (Stream stream = File.OpenRead(fullParticlePath))
                {
                    MemoryStream particleStream = new MemoryStream();
                    stream.CopyTo(particleStream);

                    ContentHandler.GetParticleEffectRuntime(particleStream);
                }
            }

            ParticleHandler.TriggerManagedOnce(particleEffectPath, emitPosition, ParticleDepth.OVER_LIGHTING);
        }

        /// <summary>
        /// Passing false only clears the flag: it restores neither the normal sprite nor
        /// CanHitWithMelee.
        /// </summary>
        public void SetBroken(bool isBroken)
        {
            Broken = isBroken;

            if (Broken)
            {
                SetSpriteBounds(ContentHandler.GetRuntimeCompiledRectangle(InventoryTextureDictionary, BrokenSpriteName));

                CanHitWithMelee = false;
            }
        }

        /// <summary>
        /// Example: MinSpeed 2, MaxSpeed 6 and a random value of 0.5 give a speed of 4 at a
        /// uniformly random angle from 0 to 2π. Gibs go into the map's above-lighting particle
        /// list.
        /// </summary>
        private void EmitGibs(Vector2 emitPosition)
        {
            foreach (BreakGibData breakGibData in BreakGibDatas)
            {
                for (int i = 0; i < breakGibData.Quantity; i++)
                {
                    Vector2 speedVector = GeomUtils.angleRadToVector(MathUtils.random.NextDouble() * (Math.PI * 2)) * (((float)MathUtils.random.NextDouble() * (breakGibData.MaxSpeed - breakGibData.MinSpeed)) + breakGibData.MinSpeed);

                    Gib newGib = new Gib(this, emitPosition, speedVector, breakGibData.SpriteName);

                    _map.AboveLightingManualParticles.Add(newGib);
                }
            }
        }

        /// <summary>
        /// Broken is written as True or False in the invariant culture, and only for breakable
        /// items.
        /// </summary>
        public override void WriteXMLAttributes(XmlWriter xmlWriter)
        {
            base.WriteXMLAttributes(xmlWriter);

            if (CanBreak)
            {
                xmlWriter.WriteStartAttribute("Broken");
                xmlWriter.WriteString(Broken.ToString(CultureInfo.InvariantCulture));
                xmlWriter.WriteEndAttribute();
            }
        }

        /// <summary>
        /// Broken is read whenever the attribute is present, whatever CanBreak is; bool.Parse
        /// accepts the True/False text written above.
        /// </summary>
        public override void ReadXMLAttributes(XElement itemXMLData)
        {
            base.ReadXMLAttributes(itemXMLData);

            if (itemXMLData.Attribute("Broken") != null)
            {
                bool broken = bool.Parse(itemXMLData.Attribute("Broken").Value);
                SetBroken(broken);
            }
        }

        /// <summary>
        /// The reader must see the same CanBreak as the writer, or every field after this one in
        /// the stream shifts by a byte.
        /// </summary>
        public override void NetworkSerialize(BinaryWriter outmsg)
        {
            base.NetworkSerialize(outmsg);

            if (CanBreak)
            {
                outmsg.Write(Broken);
            }
        }

        public override void NetworkDeserialize(BinaryReader inmsg)
        {
            base.NetworkDeserialize(inmsg);

            if (CanBreak)
            {
                SetBroken(inmsg.ReadBoolean());
            }
        }
    }
}
