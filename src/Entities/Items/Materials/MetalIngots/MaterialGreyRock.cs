/*
 * Defines a grey rock as a stackable throwable that hits mobs for a fixed 3 damage, with its
 * sprite picked at random from four stone variants on construction. Its hit handling matches
 * flint's: on a thrown hit it clears the thrown and spin flags, applies MinDamage as physical
 * damage credited to the player, then calls the base collision.
 */
using SignsOfLife.Entities.Items.HeldItems.Throwables;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.Items.Materials.MetalIngots
{
    internal class MaterialGreyRock : Throwable
    {
        public MaterialGreyRock()
            : base(GetRandomSpriteString())
        {
            Name = "Grey Rock";
            Description = "A simple grey rock.";
            NewInventoryItemType = InventoryItemType.GREY_ROCK;
            Stackable = true;
            AutoOrganizeString = "excavator";
            _hitsMobs = true;
            MinDamage = 3;
            MaxDamage = 3;
        }

        /// <summary>
        /// Static because it runs as the base constructor argument, before the instance exists.
        /// Next(0, 4) yields 0 to 3, so each stone sprite has equal odds and the default branch
        /// only guards other values.
        /// </summary>
        private static string GetRandomSpriteString()
        {
            switch (MathUtils.random.Next(0, 4))
            {
                case 0:
                    {
                        return "stone_0";
                    }
                case 1: { return "stone_1"; }
                case 2: { return "stone_2"; }
                case 3: { return "stone_3"; }
                default: return "stone_0";
            }
        }
        protected override void HitLivingEntity(LivingEntity livingEntity)
        {
            base.HitLivingEntity(livingEntity);
            if (_thrown)
            {
                _thrown = false;
                _itsSpinnin = false;
                livingEntity.DamagedByDirectDamage(SpaceGame._playerEntity, 1f, CurGlobalCenter, MinDamage, DamageType.PHYSICAL, null, null, 0f);
                base.Collided(new IntPoint(-1, -1), BoxSide.BOTTOM, _lastVel, CurGlobalCenter);
            }
        }
    }
}
