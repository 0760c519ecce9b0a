/*
 * Declares the prototype mining suit torso and holds the static full-set check that every
 * prototype suit piece calls after equipping. CheckPlayerFullyEquipped acts only for the local
 * player and only when all seven slots (helmet, torso, legs, arms, boots, gloves, back) hold
 * prototype suit pieces. The first time that happens while the player's AI entity can interrupt,
 * it sets a player flag, has the AI entity speak a dialogue line, and adds to the crafting window
 * every recipe whose first result is a Mk2 or prototype mining suit piece.
 */
using SignsOfLife.Crafting;
using SignsOfLife.Dialogue;
using SignsOfLife.XML;
namespace SignsOfLife.Entities.Items.Armor
{
    using System;
    using System.Linq;

    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    internal class PrototypeMiningSuitTorso : TorsoArmor
    {
        private static string _armorPieceName = "Prototype Mining Suit Torso";
        private static InventoryItemType _itemType = InventoryItemType.PROTOTYPE_MINING_SUIT_TORSO;
        private static string _itemTextureName = "vintage_mining_torso";
        private static string _neckTextureName = "vintage_mining_neck";
        private static string _ribcageTextureName = "vintage_mining_ribcage";
        private static string _stomachTextureName = "vintage_mining_stomach";
        private static string _femaleNeckTextureName = "vintage_mining_neck_female";
        private static string _femaleRibcageTextureName = "vintage_mining_ribcage_female";
        private static string _femaleStomachTextureName = "vintage_mining_stomach_female";

        /// <summary>
        /// As with the other torsos, the icon bounds are resolved inside the base call; male and
        /// female neck, ribcage and stomach textures follow the name.
        /// </summary>
        public PrototypeMiningSuitTorso()
            : base(
            ContentHandler.GetItemTextureBounds(_itemTextureName),
            _armorPieceName,
            _neckTextureName,
            _ribcageTextureName,
            _stomachTextureName,
            _femaleNeckTextureName,
            _femaleRibcageTextureName,
            _femaleStomachTextureName)
        {
            NewInventoryItemType = _itemType;
        }

        public override void equipPlayer(PlayerEntity playerEntity, bool notifyNetwork)
        {
            base.equipPlayer(playerEntity, notifyNetwork);

            // The torso is itself one of the seven pieces, so equipping it can complete the set.
            CheckPlayerFullyEquipped(playerEntity);
        }

        public static void CheckPlayerFullyEquipped(PlayerEntity equippedPlayer)
        {
            // Runs only for the local player (SpaceGame._playerEntity); a null player fails the
            // second test, so the body never runs for null.
            if (equippedPlayer == SpaceGame._playerEntity && equippedPlayer != null)
            {
                // Each slot test returns at the first mismatch, so an empty slot or any other
                // item, including the broken jumpjet, which is not a PrototypeMiningSuitJumpJet,
                // stops the check with no effect.
                if (!(equippedPlayer.Equipment.Helmet is PrototypeMiningSuitHelmet))
                {
                    return;
                }
                if (!(equippedPlayer.Equipment.Torso is PrototypeMiningSuitTorso))
                {
                    return;
                }
                if (!(equippedPlayer.Equipment.Legs is PrototypeMiningSuitLegs))
                {
                    return;
                }
                if (!(equippedPlayer.Equipment.Arms is PrototypeMiningSuitArms))
                {
                    return;
                }
                if (!(equippedPlayer.Equipment.Boots is PrototypeMiningSuitBoots))
                {
                    return;
                }
                if (!(equippedPlayer.Equipment.Gloves is PrototypeMiningSuitGloves))
                {
                    return;
                }
                if (!(equippedPlayer.Equipment.Back is PrototypeMiningSuitJumpJet))
                {
                    return;
                }

                // The flag is tested first and set before the dialogue, so the message and unlock
                // happen once per player; if the AI entity cannot interrupt, nothing is set and a
                // later equip tries again.
                if (!equippedPlayer.GetFlagValue("INFORMED_ABOUT_VINTAGE_MINING_SUIT") && equippedPlayer.AIEntity.CanInterrupt())
                {
                    equippedPlayer.SetFlagValue("INFORMED_ABOUT_VINTAGE_MINING_SUIT", true);
                    // Dialogue entry 211 from Config is registered with DialogueHandler, aimed at
                    // the player, then spoken by the player's AI entity.
                    DialogueBox dialogueBox = new DialogueBox(Config.GetDialogueData(211), "AGIS", null);
                    DialogueHandler.AddDialogue(dialogueBox);
                    dialogueBox.SetTargetEntity(equippedPlayer);
                    equippedPlayer.AIEntity.Say(dialogueBox);

                    // Scans every configured recipe and matches on its first result item only, so
                    // each recipe must have at least one result; fourteen result types qualify,
                    // the seven Mk2 pieces and the seven prototype pieces.
                    foreach (var recipe in Config.GetRecipes())
                    {
                        // Each test skips recipes the crafting window already lists, so re-running
                        // adds no duplicates, while several recipes with the same result type are
                        // all added.
                        if (recipe.ResultItems[0].InventoryItemType == InventoryItemType.MINING_SUIT_HELMET_MK2 && !SpaceGame._hud._craftingWindow._recipes.Contains(recipe))
                        {
                            SpaceGame._hud._craftingWindow.AddNewRecipe(recipe);
                        }
                        if (recipe.ResultItems[0].InventoryItemType == InventoryItemType.MINING_SUIT_TORSO_MK2 && !SpaceGame._hud._craftingWindow._recipes.Contains(recipe))
                        {
                            SpaceGame._hud._craftingWindow.AddNewRecipe(recipe);
                        }
                        if (recipe.ResultItems[0].InventoryItemType == InventoryItemType.MINING_SUIT_ARMS_MK2 && !SpaceGame._hud._craftingWindow._recipes.Contains(recipe))
                        {
                            SpaceGame._hud._craftingWindow.AddNewRecipe(recipe);
                        }
                        if (recipe.ResultItems[0].InventoryItemType == InventoryItemType.MINING_SUIT_GLOVES_MK2 && !SpaceGame._hud._craftingWindow._recipes.Contains(recipe))
                        {
                            SpaceGame._hud._craftingWindow.AddNewRecipe(recipe);
                        }
                        if (recipe.ResultItems[0].InventoryItemType == InventoryItemType.MINING_SUIT_LEGS_MK2 && !SpaceGame._hud._craftingWindow._recipes.Contains(recipe))
                        {
                            SpaceGame._hud._craftingWindow.AddNewRecipe(recipe);
                        }
                        if (recipe.ResultItems[0].InventoryItemType == InventoryItemType.MINING_SUIT_BOOTS_MK2 && !SpaceGame._hud._craftingWindow._recipes.Contains(recipe))
                        {
                            SpaceGame._hud._craftingWindow.AddNewRecipe(recipe);
                        }
                        if (recipe.ResultItems[0].InventoryItemType == InventoryItemType.MINING_SUIT_JUMPJET_MK2 && !SpaceGame._hud._craftingWindow._recipes.Contains(recipe))
                        {
                            SpaceGame._hud._craftingWindow.AddNewRecipe(recipe);
                        }
                        // The prototype pieces' own recipes are unlocked by the same pass as the
                        // Mk2 ones.
                        if (recipe.ResultItems[0].InventoryItemType == InventoryItemType.PROTOTYPE_MINING_SUIT_HELMET && !SpaceGame._hud._craftingWindow._recipes.Contains(recipe))
                        {
                            SpaceGame._hud._craftingWindow.AddNewRecipe(recipe);
                        }
                        if (recipe.ResultItems[0].InventoryItemType == InventoryItemType.PROTOTYPE_MINING_SUIT_TORSO && !SpaceGame._hud._craftingWindow._recipes.Contains(recipe))
                        {
                            SpaceGame._hud._craftingWindow.AddNewRecipe(recipe);
                        }
                        if (recipe.ResultItems[0].InventoryItemType == InventoryItemType.PROTOTYPE_MINING_SUIT_ARMS && !SpaceGame._hud._craftingWindow._recipes.Contains(recipe))
                        {
                            SpaceGame._hud._craftingWindow.AddNewRecipe(recipe);
                        }
                        if (recipe.ResultItems[0].InventoryItemType == InventoryItemType.PROTOTYPE_MINING_SUIT_GLOVES && !SpaceGame._hud._craftingWindow._recipes.Contains(recipe))
                        {
                            SpaceGame._hud._craftingWindow.AddNewRecipe(recipe);
                        }
                        if (recipe.ResultItems[0].InventoryItemType == InventoryItemType.PROTOTYPE_MINING_SUIT_LEGS && !SpaceGame._hud._craftingWindow._recipes.Contains(recipe))
                        {
                            SpaceGame._hud._craftingWindow.AddNewRecipe(recipe);
                        }
                        if (recipe.ResultItems[0].InventoryItemType == InventoryItemType.PROTOTYPE_MINING_SUIT_BOOTS && !SpaceGame._hud._craftingWindow._recipes.Contains(recipe))
                        {
                            SpaceGame._hud._craftingWindow.AddNewRecipe(recipe);
                        }
                        if (recipe.ResultItems[0].InventoryItemType == InventoryItemType.PROTOTYPE_MINING_SUIT_JUMPJET && !SpaceGame._hud._craftingWindow._recipes.Contains(recipe))
                        {
                            SpaceGame._hud._craftingWindow.AddNewRecipe(recipe);
                        }
                    }
                }
            }
        }
    }
}
