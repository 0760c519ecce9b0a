/*
 * Defines a stackable bomb item that adds its own explosion sound and a large blast decal on top
 * of the shared Bomb explosion. The constructor only sets display text, category, projectile
 * collisions and inventory type. Fuse timing, lighting and the map explosion all come from Bomb.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities.Mobs;
using SignsOfLife.Maps;
using SignsOfLife.Network;
using SignsOfLife.Particles;
using SignsOfLife.Utils;

using ProjectMercury.Emitters;
using SignsOfLife.Tiles;
using Microsoft.Xna.Framework.Audio;
using SignsOfLife.Audio;

namespace SignsOfLife.Entities.Items.Explosives
{
    class BarrelBombMedium : Bomb
    {
        public BarrelBombMedium()
            : base("barrel_bomb_medium")
        {
            Name = "Medium Barrel Bomb";
            Description = "A hefty bomb full of explosive stuff. Light it with a firestarter and then watch the fireworks. So just to be clear, when I say fireworks I mean a potentially deadly explosion.";
            Category = "Explosive";
            ProjectileCollisions = true;

            NewInventoryItemType = InventoryItemType.BARREL_BOMB_MEDIUM;
        }

        public override void Explode()
        {
            base.Explode();
            AudioHandler.PlayPositionalSoundFX("WoodBombExplode", CurGlobalCenter, 0);
            // The decal needs a map. Bomb.Explode only touches _map while the item is in the
            // world, so this call guards separately.
            if (_map != null)
            {
                _map.AddDecal("blast_large", CurGlobalCenter, 8000, 6000, 0);
            }
        }
    }
}
