/*
 * Defines a potion that uses the potion_normal_health texture and sets its display name, with no
 * other behaviour.
 */
using Microsoft.Xna.Framework.Content;
using System;

namespace SignsOfLife.Entities.Items.Consumables.Potions
{
    class HealPotion : Potion
    {
        private static String _textureName = "potion_normal_health";

        public HealPotion() : base(_textureName)
        {
            Name = "heal potion";
        }
    }
}
