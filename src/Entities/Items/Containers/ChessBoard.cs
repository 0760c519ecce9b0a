/*
 * A chess board that holds items and, whenever the host sees it damaged by a hit or a projectile,
 * throws all of its contents out onto the map. Both damage overrides run the base handling first
 * and then call Spew, which empties the container from its last slot to its first. Each removed
 * item is placed on top of the board with a small random velocity. On clients Spew does nothing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities.Items.GamePieces;
using SignsOfLife.Maps;
using SignsOfLife.UI;
using SignsOfLife.UI.Containers;
using SignsOfLife.Utils;
using SignsOfLife.Network;

namespace SignsOfLife.Entities.Items.Containers {
    class ChessBoard : ContainerItem {

        public ChessBoard()
            : base(0, 0, new ChessBoardContainer(100, 100), ContentHandler.GetItemTextureBounds("gameboard_chess")) {

            Name = "Chess Board";
            Description = "A chess board. Used for playing chess.";
            // Links the container UI back to this board, so Spew can reach the contents through
            // GetContainerUI().
            GetContainerUI().SetPhysicalItem(this);


            NewInventoryItemType = InventoryItemType.CHESS_BOARD;
            CanHitWithMelee = true;
            ProjectileCollisions = true;

        }

        public override void Damage(Vector2 position, int damage) {

            base.Damage(position, damage);

            // Every hit that reaches this override empties the board, whatever the damage amount.
            Spew();

        }

        public override void DamagedByProjectile(DynamicEntity entityDamager, Projectile projectile, Vector2 collisionPoint, DamageType damageType) {
            base.DamagedByProjectile(entityDamager, projectile, collisionPoint, damageType);

            Spew();
        }

        private void Spew() {
            if (NetworkUtils.IsHost) {
                // Walks backwards so that removing slot i never shifts the indices of the slots
                // still to be visited.
                for (int i = GetContainerUI().Contents.Count - 1; i >= 0; i--) {
                    InventoryItem inventoryItem = GetContainerUI().Contents[i];
                    GetContainerUI().RemoveItem(inventoryItem, true, i, true);
                    if (inventoryItem is GamePiece) {
                        GamePiece gamePiece = (GamePiece)inventoryItem;
                        // Game pieces are reset to scale 1 and switched to their small form before
                        // they are dropped.
                        gamePiece.Scale = 1;
                        gamePiece.SetSmall();
                    }
                    // Next(Width) returns 0 to Width-1, so with a Width of 32 the item lands
                    // between X and X+31.
                    inventoryItem.X = MathUtils.random.Next(Width) + X;
                    // Subtracting the item's height puts its bottom edge on the board's top edge.
                    inventoryItem.Y = Y - inventoryItem.Height;
                    // Horizontal speed falls in [-2.5, 2.5): NextDouble 0.2 gives 1.0 - 2.5 =
                    // -1.5.
                    inventoryItem.VelX = (float)(MathUtils.random.NextDouble() * 5) - 2.5f;
                    // Vertical speed falls in (-2, -1], so every item starts moving upward, for
                    // example NextDouble 0.5 gives -0.5 - 1 = -1.5.
                    inventoryItem.VelY = (float)(MathUtils.random.NextDouble() * -1) - 1;
                    _map.ServerOnlyAddItem(inventoryItem);
                }
            }
        }
    }
}
