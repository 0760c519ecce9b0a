using Microsoft.Xna.Framework;
using SignsOfLife.Entities.Items.Armor;

namespace SignsOfLife.Entities.Items
{
    /// <summary>
    /// Xenoid back gear: a jump keeps the speed the wearer was running at, and holding jump in
    /// the air keeps that horizontal momentum from bleeding away.
    /// </summary>
    class XenoidMomentumPreserver : BackArmor
    {
        public bool _pressing;
        float _preservedVelX;

        public XenoidMomentumPreserver() : base("xenoid_momentum_back", "xenoid_momentum_back", "Xenoid Momentum Preserver")
        {
            NewInventoryItemType = InventoryItemType.XENOID_MOMENTUM_PRESERVER;
            Description = "A xenoid device that refuses to let anything slow down.";
        }

        public override void UpdateEquipped(GameTime gameTime, PlayerEntity playerEntity)
        {
            base.UpdateEquipped(gameTime, playerEntity);
            if (_pressing)
            {
                _preservedVelX = playerEntity.VelX;
                _pressing = false;
            }
            if (playerEntity.IsOnGround())
            {
                _preservedVelX = 0;
                return;
            }
            if (playerEntity.HoldingSpace && _preservedVelX != 0 && System.Math.Sign(playerEntity.VelX) != -System.Math.Sign(_preservedVelX) && System.Math.Abs(playerEntity.VelX) < System.Math.Abs(_preservedVelX))
            {
                playerEntity.VelX = _preservedVelX;
            }
        }
    }
}
