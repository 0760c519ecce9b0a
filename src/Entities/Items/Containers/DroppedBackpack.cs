/*
 * Packs a player's belongings into a world item and hands them back to the same player.
 * SetContents fills it with a Satchel tagged EQUIPMENT holding worn gear, plus inventory items,
 * and SetPlayer records the owner's UUID. Use lets only that owner open it: EquipPlayer first puts
 * worn gear back on through UnpackEquipment, then returns pouch materials and loose items, after
 * which the item is marked dead and the pickup is sent over the network. The owner UUID travels
 * with the item in XML attributes and in network serialization after the base data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Linq;

using Microsoft.Xna.Framework;

using SignsOfLife.Audio;
using SignsOfLife.Entities.Items.Armor;
using SignsOfLife.Entities.Items.Accessories;
using SignsOfLife.Entities.Items.HeldItems.Melee.Shields;
using SignsOfLife.Network;
using SignsOfLife.UI;
using SignsOfLife.UI.Containers;
using SignsOfLife.UI.Gumps;

namespace SignsOfLife.Entities.Items.Containers
{
    class DroppedBackpack : ContainerItem
    {
        /// <summary>
        /// UUID of the owning player; set by SetPlayer, compared in Use, and carried through XML
        /// and network serialization so the owner check survives saving and syncing.
        /// </summary>
        private Guid _playerGUID = Guid.Empty;

        /// <summary>
        /// Creates an empty DroppedBackpackContainer UI and links it back to this item; contents
        /// are added later by SetContents.
        /// </summary>
        public DroppedBackpack() : base(0, 0, new DroppedBackpackContainer(100, 100), ContentHandler.GetItemTextureBounds("player_death_backpack"))
        {
            this.Name = "Dropped Backpack";
            this.Description = "A backpack full of someone's things.";

            this.GetContainerUI().SetPhysicalItem(this);

            this.NewInventoryItemType = InventoryItemType.DROPPED_BACKPACK;
        }

        /// <summary>
        /// Worn gear goes in first as one equipment satchel at a random slot, then each inventory
        /// item in order. Hidden items are skipped, except crafting and block satchels, whose
        /// contents EquipPlayer later pours back into the owner's pouches.
        /// </summary>
        public void SetContents(PlayerEntity playerEntity)
        {
            ContainerItem equipmentContents = GetEquipmentContents(playerEntity);
            // Null means nothing was worn, so no empty equipment satchel is added.
            if(equipmentContents != null)
            {
                this.GetContainerUI().AddItemRandom(equipmentContents);
            }

            foreach (InventoryItem item in playerEntity.GetInventory().Contents)
            {
                if(item.HiddenFromPlayer && !(item is CraftingSatchel) && !(item is BlockSatchel))
                {
                    continue;
                }

                this.GetContainerUI().AddItem(item);
            }
        }

        /// <summary>
        /// Copies each filled slot of the 24 armor, clothing, shield, implant and accessory slots,
        /// then the implants from CyberneticsWindow.GetAllNextImplants, into a new Satchel tagged
        /// EQUIPMENT so UnpackEquipment and EquipPlayer can tell it apart from ordinary bags.
        /// Returns null when nothing was added, e.g. all slots empty and an empty implant list.
        /// </summary>
        private ContainerItem GetEquipmentContents(PlayerEntity playerEntity)
        {
            Satchel equipmentContents = new Satchel();

            equipmentContents.SpecialContainerType = SpecialContainerType.EQUIPMENT;
            Container userInterface = equipmentContents.GetContainerUI();

            // Empty slots are skipped; each filled one goes through AddItemAutoStackRandom.
            if (playerEntity.Equipment.Helmet != null)
            {
                userInterface.AddItemAutoStackRandom(playerEntity.Equipment.Helmet);
            }
            if (playerEntity.Equipment.Torso != null)
            {
                userInterface.AddItemAutoStackRandom(playerEntity.Equipment.Torso);
            }
            if (playerEntity.Equipment.Legs != null)
            {
                userInterface.AddItemAutoStackRandom(playerEntity.Equipment.Legs);
            }
            if (playerEntity.Equipment.Boots != null)
            {
                userInterface.AddItemAutoStackRandom(playerEntity.Equipment.Boots);
            }
            if (playerEntity.Equipment.Arms != null)
            {
                userInterface.AddItemAutoStackRandom(playerEntity.Equipment.Arms);
            }
            if (playerEntity.Equipment.Gloves != null)
            {
                userInterface.AddItemAutoStackRandom(playerEntity.Equipment.Gloves);
            }
            if (playerEntity.Equipment.Back != null)
            {
                userInterface.AddItemAutoStackRandom(playerEntity.Equipment.Back);
            }
            if (playerEntity.Equipment.Hat != null)
            {
                userInterface.AddItemAutoStackRandom(playerEntity.Equipment.Hat);
            }
            if (playerEntity.Equipment.Shirt != null)
            {
                userInterface.AddItemAutoStackRandom(playerEntity.Equipment.Shirt);
            }
            if (playerEntity.Equipment.Pants != null)
            {
                userInterface.AddItemAutoStackRandom(playerEntity.Equipment.Pants);
            }
            if (playerEntity.Equipment.Belt != null)
            {
                userInterface.AddItemAutoStackRandom(playerEntity.Equipment.Belt);
            }
            if (playerEntity.Equipment.Shoes != null)
            {
                userInterface.AddItemAutoStackRandom(playerEntity.Equipment.Shoes);
            }
            if (playerEntity.Equipment.Shield != null)
            {
                userInterface.AddItemAutoStackRandom(playerEntity.Equipment.Shield);
            }

            if (playerEntity.Equipment.EyesImplant != null)
            {
                userInterface.AddItemAutoStackRandom(playerEntity.Equipment.EyesImplant);
            }
            if (playerEntity.Equipment.ArmsImplant != null)
            {
                userInterface.AddItemAutoStackRandom(playerEntity.Equipment.ArmsImplant);
            }
            if (playerEntity.Equipment.LegsImplant != null)
            {
                userInterface.AddItemAutoStackRandom(playerEntity.Equipment.LegsImplant);
            }
            if (playerEntity.Equipment.HeartImplant != null)
            {
                userInterface.AddItemAutoStackRandom(playerEntity.Equipment.HeartImplant);
            }
            if (playerEntity.Equipment.LungsImplant != null)
            {
                userInterface.AddItemAutoStackRandom(playerEntity.Equipment.LungsImplant);
            }
            if (playerEntity.Equipment.StomachImplant != null)
            {
                userInterface.AddItemAutoStackRandom(playerEntity.Equipment.StomachImplant);
            }

            if (playerEntity.Equipment.Accessory1 != null)
            {
                userInterface.AddItemAutoStackRandom(playerEntity.Equipment.Accessory1);
            }
            if (playerEntity.Equipment.Accessory2 != null)
            {
                userInterface.AddItemAutoStackRandom(playerEntity.Equipment.Accessory2);
            }
            if (playerEntity.Equipment.Accessory3 != null)
            {
                userInterface.AddItemAutoStackRandom(playerEntity.Equipment.Accessory3);
            }
            if (playerEntity.Equipment.Accessory4 != null)
            {
                userInterface.AddItemAutoStackRandom(playerEntity.Equipment.Accessory4);
            }
            if (playerEntity.Equipment.Accessory5 != null)
            {
                userInterface.AddItemAutoStackRandom(playerEntity.Equipment.Accessory5);
            }

            // Implants from the cybernetics window are added after the equipped implant slots.
            List<CyberneticImplant> allImplantsCyberneticsWindow = CyberneticsWindow.GetAllNextImplants(playerEntity);
            foreach (CyberneticImplant implant in allImplantsCyberneticsWindow)
            {
                userInterface.AddItemAutoStackRandom(implant);
            }

            if(userInterface.Contents.Count > 0)
            {
                return equipmentContents;
            }

            return null;
        }

        /// <summary>
        /// Records the owner; Use later rejects any player whose UUID differs.
        /// </summary>
        public void SetPlayer(PlayerEntity playerEntity)
        {
            this._playerGUID = playerEntity.PlayerUUID;
        }

        public Guid GetPlayer()
        {
            return this._playerGUID;
        }

        /// <summary>
        /// Non-owners are ignored with no effect. For the owner, gear is restored before the
        /// backpack is marked dead, and the network message depends on where it lay: loose in the
        /// world or inside another container.
        /// </summary>
        public override void Use(PlayerEntity playerEntity)
        {
            if(this._playerGUID != playerEntity.PlayerUUID)
            {
                return;
            }

            AudioHandler.PlaySoundFX("inventory_equip");

            EquipPlayer(playerEntity);
            this.IsDead = true;

            // A null container means the backpack was not inside one, so a plain pickup is sent;
            // otherwise the enclosing container is named in the message.
            if(this.getContainer() == null)
            {
                SteamNetworkClient.SendPlayerPickedUpItem(playerEntity, this);
            }
            else
            {
                SteamNetworkClient.SendPlayerPickUpItemFromContainer(playerEntity, this.getContainer(), this);
            }
        }

        /// <summary>
        /// Restores the owner's belongings in two stages: UnpackEquipment re-equips gear from the
        /// equipment satchel, then each other item is routed by type, and the resulting equipment
        /// is sent over the network once at the end.
        /// </summary>
        public void EquipPlayer(PlayerEntity playerEntity)
        {
            if(this.GetContainerUI().Contents.Count > 0)
            {
                UnpackEquipment(playerEntity);
            }
            foreach (InventoryItem item in this.GetContainerUI().Contents)
            {
                // Equipment satchels were already handled by UnpackEquipment, so this branch does
                // nothing and keeps them out of the inventory.
                if (item is ContainerItem && (item as ContainerItem).SpecialContainerType == SpecialContainerType.EQUIPMENT)
                {
                }
                else if (item is CraftingSatchel)
                {
                    CraftingSatchel cs = item as CraftingSatchel;

                    // Only the materials move into the player's crafting pouch; the satchel itself
                    // is not added anywhere.
                    foreach (InventoryItem craftingMaterial in cs.GetContainerUI().Contents)
                    {
                        playerEntity._craftingPouch.GetContainerUI().AddItem(craftingMaterial);
                    }
                }
                else if (item is BlockSatchel)
                {
                    BlockSatchel cs = item as BlockSatchel;

                    foreach (InventoryItem block in cs.GetContainerUI().Contents)
                    {
                        playerEntity._blockPouch.GetContainerUI().AddItem(block);
                    }
                }
                else if (!item.HiddenFromPlayer)
                {
                    // Only visible items reach the inventory; any other hidden item matches no
                    // branch and is not returned.
                    playerEntity.GetInventory().AddItem(item);
                }
            }
            SteamNetworkClient.SendEquipment(playerEntity);
        }

        /// <summary>
        /// Finds an EQUIPMENT-tagged container among the contents and equips from it: armor first,
        /// then accessories, then a shield. The return at the end of the loop body means only the
        /// first such container is processed.
        /// </summary>
        public void UnpackEquipment(PlayerEntity playerEntity)
        {
            foreach (InventoryItem item in this.GetContainerUI().Contents)
            {
                if(!(item is ContainerItem && (item as ContainerItem).SpecialContainerType == SpecialContainerType.EQUIPMENT))
                {
                    continue;
                }
                ContainerItem equipmentContainer = item as ContainerItem;

                // Armor is gathered into a list before any Use call, so equipping runs outside the
                // enumeration of the container's Contents.
                List<ArmorItem> allArmorInPrefab = new List<ArmorItem>();
                foreach (InventoryItem containerItem in equipmentContainer.GetContainerUI().Contents)
                {
                    ArmorItem armorItem = containerItem as ArmorItem;

                    if(armorItem == null)
                    {
                        continue;
                    }
                    allArmorInPrefab.Add(armorItem);
                }

                foreach(ArmorItem armorToPutOn in allArmorInPrefab)
                {
                    // Slots in the equip window's locked set cannot take armor, so that piece goes
                    // into the inventory at a random spot instead.
                    if(!SpaceGame._hud._equipWindow._lockedEquipSlots.Contains(armorToPutOn.EquipSlot))
                    {
                        armorToPutOn.Use(playerEntity, SpaceGame._hud, playerEntity.Map);
                    }
                    else
                    {
                        playerEntity.GetInventory().AddItemRandom(armorToPutOn);
                        continue;
                    }
                }

                // Accessories are likewise collected first and then put on through their own Use.
                List<Accessory> allAccessoriesInPrefab = new List<Accessory>();
                foreach (InventoryItem containerItem in equipmentContainer.GetContainerUI().Contents)
                {
                    Accessory accessoryItem = containerItem as Accessory;

                    if (accessoryItem == null)
                    {
                        continue;
                    }
                    allAccessoriesInPrefab.Add(accessoryItem);
                }

                foreach (Accessory accessoryToPutOn in allAccessoriesInPrefab)
                {
                    accessoryToPutOn.Use(playerEntity);
                }

                Hud userInterface = SpaceGame._hud;

                // Second pass of loop for special containers that aren't armorItems

                foreach (InventoryItem containerItem in equipmentContainer.GetContainerUI().Contents)
                {
                    Shield shieldItem = containerItem as Shield;

                    if (shieldItem != null)
                    {
                        // The shield is assigned directly rather than through Use, the equipment
                        // is sent, and the item is centered in the equip window's shield slot:
                        // e.g. slot X 100, Width 40 and shield Width 20 give LocalX 100 + 20 - 10
                        // = 110, with integer division.
                        playerEntity.Equipment.Shield = shieldItem;
                        SteamNetworkClient.SendEquipment(SpaceGame._playerEntity);
                        SpaceGame._playerEntity.Equipment.Shield.LocalX = userInterface._equipWindow._equipShieldBounds.X + userInterface._equipWindow._equipShieldBounds.Width / 2 - SpaceGame._playerEntity.Equipment.Shield.Width / 2;
                        SpaceGame._playerEntity.Equipment.Shield.LocalY = userInterface._equipWindow._equipShieldBounds.Y + userInterface._equipWindow._equipShieldBounds.Height / 2 - SpaceGame._playerEntity.Equipment.Shield.Height / 2;
                        SpaceGame._hud._equipWindow.AddItem(shieldItem);
                        continue;
                    }
                }
                return;
            }
        }

        /// <summary>
        /// Writes the owner UUID as a PlayerGUID attribute before the base attributes;
        /// ReadXMLAttributes looks it up by name.
        /// </summary>
        public override void WriteXMLAttributes(XmlWriter xmlWriter)
        {
            xmlWriter.WriteStartAttribute("PlayerGUID");
            xmlWriter.WriteString(this._playerGUID.ToString());
            xmlWriter.WriteEndAttribute();

            base.WriteXMLAttributes(xmlWriter);
        }

        public override void ReadXMLAttributes(XElement itemXMLData)
        {
            // Data without the attribute leaves the current owner unchanged; a malformed value
            // makes Guid.Parse throw FormatException.
            if (itemXMLData.Attribute("PlayerGUID") != null)
            {
                this._playerGUID = Guid.Parse(itemXMLData.Attribute("PlayerGUID").Value);
            }

            base.ReadXMLAttributes(itemXMLData);
        }

        /// <summary>
        /// Appends the owner UUID as 16 raw bytes after the base payload; NetworkDeserialize reads
        /// in the same order, so base data must come first on both sides.
        /// </summary>
        public override void NetworkSerialize(BinaryWriter outmsg)
        {
            base.NetworkSerialize(outmsg);

            outmsg.Write(this._playerGUID.ToByteArray());
        }

        public override void NetworkDeserialize(BinaryReader inmsg)
        {
            base.NetworkDeserialize(inmsg);

            // Guid's byte-array constructor needs exactly 16 bytes; if the stream ends early,
            // ReadBytes returns fewer and the constructor throws ArgumentException.
            this._playerGUID = new Guid(inmsg.ReadBytes(16));
        }
    }
}
