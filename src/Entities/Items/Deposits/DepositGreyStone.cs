using Microsoft.Xna.Framework;
using SignsOfLife.Network;
using SignsOfLife.Particles;
using System.Collections.Generic;

namespace SignsOfLife.Entities.Items.Deposits
{
    /// <summary>
    /// Two-stage grey stone. It overrides SetHealth to switch straight from the full sprite to the
    /// small one.
    /// </summary>
    class DepositGreyStone : Deposit
    {
        public static string _fullSpriteName = "deposit_greystone0_full";
        public static string _smallSpriteName = "deposit_greystone0_low";

        private static List<InventoryItemType> _commonDrops = new List<InventoryItemType>() { InventoryItemType.GREY_ROCK, 
            InventoryItemType.GREY_ROCK, InventoryItemType.FLINT};
        private static List<InventoryItemType> _rareDrops = new List<InventoryItemType>() { InventoryItemType.COPPER_ORE, InventoryItemType.COPPER_ORE, 
            InventoryItemType.IRON_ORE};


        /// <summary>
        /// The medium sprite is null, and the block id of -1 is passed the same way as in the other
        /// two-stage deposits.
        /// </summary>
        public DepositGreyStone() : base(_fullSpriteName, null, _smallSpriteName, 1, 6, _commonDrops, _rareDrops, -1)
        {
            Name = "Grey Stone Deposit";
            NewInventoryItemType = InventoryItemType.DEPOSIT_GREY_STONE;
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
            // Integer division. If _maxHealth is 6, medHealth is 3: health 4 keeps the full sprite
            // and 3 switches to small. If _maxHealth is 5, medHealth is 2.
            int medHealth = _maxHealth / 2;

            if (_health <= 0)//0 is full density - destroyed, also do density -1 for any deposit 1 (so never use medHealth i.e. 0)
            {
                // Setting health to zero again, for example from a network update, must not repeat
                // the effect or the drops.
                if (oldHealth > 0)
                {
                    PlayBrokeParticleEffect();
                    // The payout depends on the stage still showing. From full it pays 2, which
                    // covers the half skipped. From small it pays 1.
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
                // The stage change runs only once, so further hits at or below half health do not
                // pay again.
                if (SpriteBounds != _smallSprite)
                {
                    // Drops are paid only when the change comes from actual damage, not when the
                    // value is restored.
                    if (justDamaged)
                    {
                        PlayBrokeParticleEffect();
                        DepositBroke(1);
                    }
                    // Adding the height difference keeps the bottom edge in place. For example,
                    // full 20 and small 12 moves Y down by 8.
                    Y = Y + (SpriteBounds.Height - _smallSprite.Height);//Move up Y so the sprite appears correctly
                    DisplayY = Y;
                    SpriteBounds = _smallSprite;
                }
            }
            else
            {
                if (SpriteBounds != _fullSprite)
                {
                    // Going back to the full sprite makes the difference negative, so Y moves up
                    // by the same amount.
                    Y = Y + (SpriteBounds.Height - _fullSprite.Height);//Move up Y so the sprite appears correctly
                    DisplayY = Y;
                    SpriteBounds = _fullSprite;
                }
            }
            // Size must follow the current sprite before findCorners, so that the corners match
            // what is drawn.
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
