using Microsoft.Xna.Framework;
using SignsOfLife.Audio;
using SignsOfLife.Entities.Items.Armor;
using SignsOfLife.Particles;

namespace SignsOfLife.Entities.Items
{
    /// <summary>
    /// Xenoid back gear: pressing jump again in mid-air gives one more jump, restored on landing.
    /// </summary>
    class XenoidDoubleJumpBackpack : BackArmor
    {
        const float DOUBLE_JUMP_SPEED = 9f;

        public bool _pressing;
        public bool _doubleJumpAvailable = true;
        bool _leftGroundSinceJump;
        bool _wasHoldingSpace;

        public XenoidDoubleJumpBackpack() : base("xenoid_doublejump_back", "xenoid_doublejump_back", "Xenoid Double Jump Pack")
        {
            NewInventoryItemType = InventoryItemType.XENOID_DOUBLE_JUMP_BACKPACK;
            Description = "A humming xenoid device. It pushes off against nothing at all, once per jump.";
        }

        public override void UpdateEquipped(GameTime gameTime, PlayerEntity playerEntity)
        {
            base.UpdateEquipped(gameTime, playerEntity);
            // The player jumps (and sets _pressing) only from the ground, so a press in mid-air
            // is seen here as jump held now and not at the last update.
            bool pressedInAir = playerEntity.HoldingSpace && !_wasHoldingSpace;
            _wasHoldingSpace = playerEntity.HoldingSpace;
            if (playerEntity.IsOnGround())
            {
                _doubleJumpAvailable = true;
                _leftGroundSinceJump = false;
                _pressing = false;
                return;
            }
            if (!_leftGroundSinceJump)
            {
                // The press that started the jump does not count as the second one.
                _leftGroundSinceJump = true;
                _pressing = false;
                return;
            }
            if (pressedInAir && _doubleJumpAvailable && playerEntity.DisruptTime <= 0)
            {
                _doubleJumpAvailable = false;
                playerEntity.VelY = -DOUBLE_JUMP_SPEED;
                ParticleHandler.TriggerManagedOnce("ParticleEffects/xenoid_double_jump", playerEntity.CurGlobalCenter, ParticleDepth.OVER_LIGHTING);
                AudioHandler.PlayPositionalSoundFX("xenoid_double_jump", playerEntity.CurGlobalCenter);
            }
            _pressing = false;
        }
    }
}
