/*
 * Declares a rigged entity built with base arguments (0, 0, 32, 5) that adds no behaviour of its
 * own.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities.Mobs;
using SignsOfLife.Maps;
using SignsOfLife.Tiles;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.Items.Consumables.Potions
{
    class SpikeTrap : RiggedEntity
    {

        public SpikeTrap() : base(0, 0, 32, 5)
        {
        }
    }
}
