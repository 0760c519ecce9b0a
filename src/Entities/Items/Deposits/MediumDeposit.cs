using SignsOfLife.Network;
using System.Collections.Generic;

namespace SignsOfLife.Entities.Items.Deposits
{
    /// <summary>
    /// Shared base for deposits that switch from full straight to small at half health, with the
    /// constructor passing everything through unchanged.
    /// </summary>
    class MediumDeposit : Deposit
    {
        public MediumDeposit(string fullSpriteName, string mediumSpriteName, string smallSpriteName, int density, int health, 
            List<InventoryItemType> commonDrops, List<InventoryItemType> rareDrops, int blockId) 
            : base(fullSpriteName, mediumSpriteName,smallSpriteName,density, health, commonDrops, rareDrops, blockId)
        {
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
            // and 3 switches to small.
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
                // The stage change runs once, so further hits at or below half health do not pay
                // again.
                if (SpriteBounds != _smallSprite)
                {
                    if (justDamaged)
                    {
                        PlayBrokeParticleEffect();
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
    }
}
