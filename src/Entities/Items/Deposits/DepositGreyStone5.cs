using Microsoft.Xna.Framework;
using SignsOfLife.Network;
using SignsOfLife.Particles;
using System.Collections.Generic;

namespace SignsOfLife.Entities.Items.Deposits
{
    /// <summary>
    /// Same two-stage behaviour as DepositGreyStone, using the greystone4 sprites.
    /// </summary>
    class DepositGreyStone5 : Deposit
    {
        public static string _fullSpriteName = "deposit_greystone4_full";
        public static string _smallSpriteName = "deposit_greystone4_low";

        private static List<InventoryItemType> _commonDrops = new List<InventoryItemType>() { InventoryItemType.GREY_ROCK, 
            InventoryItemType.GREY_ROCK, InventoryItemType.FLINT};
        private static List<InventoryItemType> _rareDrops = new List<InventoryItemType>() { InventoryItemType.COPPER_ORE, InventoryItemType.COPPER_ORE, 
            InventoryItemType.IRON_ORE};

        /// <summary>
        /// The medium sprite is null and the block id is -1. Drops match the other grey stones.
        /// </summary>
        public DepositGreyStone5() : base(_fullSpriteName, null, _smallSpriteName, 1, 6, _commonDrops, _rareDrops, -1)
        { 
            Name = "Grey Stone Deposit 5";
            NewInventoryItemType = InventoryItemType.DEPOSIT_GREY_STONE_5;
        }

        /// <summary>
        /// How much 'health' this deposit has - Given by its density
        /// We can break down these deposits regardless of their density, so only check here if we are afraid we've destroyed it
        /// </summary>
        /// <param name="health"></param>
        public override void SetHealth(int health, bool justDamaged)
        {
            // The old value is kept so that break drops are paid only on the step that first
            // reaches zero or below.
            int oldHealth = _health;
            _health = health;
            // Integer division. If _maxHealth is 6, medHealth is 3. If it is 5, medHealth is 2.
            int medHealth = _maxHealth / 2;

            if (_health <= 0)//0 is full density - destroyed, also do density -1 for any deposit 1 (so never use medHealth i.e. 0)
            {
                // Setting health to zero again must not repeat the effect or the drops.
                if (oldHealth > 0)
                {
                    PlayBrokeParticleEffect();
                    // From full it pays 2, which covers the skipped half. From small it pays 1.
                    if (SpriteBounds == _fullSprite)
                    {
                        DepositBroke(2);//Half
                    }
                    else if (SpriteBounds == _smallSprite)
                    {
                        DepositBroke(1);//Remaining quarter
                    }
                }
                // When connected to a remote server, the client does not mark the deposit dead
                // locally.
                if (!NetworkUtils.IsConnectedToRemoteServer)
                {
                    IsDead = true;
                }
            }
            else if (_health <= medHealth)//Half density
            {
                // The stage change runs once. Later hits at or below half health do not pay again.
                if (SpriteBounds != _smallSprite)
                {
                    // Drops are paid only on real damage, not when the value is restored.
                    if (justDamaged)
                    {
                        DepositBroke(1);
                    }
                    // Keeps the bottom edge fixed. For example, full 20 and small 12 moves Y down
                    // by 8.
                    Y = Y + (SpriteBounds.Height - _smallSprite.Height);//Move up Y so the sprite appears correctly
                    DisplayY = Y;
                    SpriteBounds = _smallSprite;
                }
            }
            else
            {
                if (SpriteBounds != _fullSprite)
                {
                    // The difference is negative here, so Y moves back up.
                    Y = Y + (SpriteBounds.Height - _fullSprite.Height);//Move up Y so the sprite appears correctly
                    DisplayY = Y;
                    SpriteBounds = _fullSprite;
                }
            }
            // Size must match the current sprite before findCorners.
            Height = SpriteBounds.Height;
            Width = SpriteBounds.Width;

            findCorners();
        }

        protected override void PlayDamagedParticleEffect(Vector2 position)
        {
            ParticleHandler.TriggerManagedOnce("ParticleEffects/stone_spray", position);
        }

        protected override void PlayBrokeParticleEffect()
        {
            ParticleHandler.TriggerManagedOnce("ParticleEffects/basalt_deposit_chunks", CurGlobalCenter);
        }
    }
}
