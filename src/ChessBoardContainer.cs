using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.GamePieces;
using SignsOfLife.UI;
using SignsOfLife.UI.Containers;

namespace SignsOfLife
{
    /// <summary>
    /// The board of the chess set: pieces put on it are shown large and stay where they are
    /// placed, so it keeps no simple grid view.
    /// </summary>
    class ChessBoardContainer : Container
    {
        private static string configName = "Chess Board";

        public ChessBoardContainer(int posX, int posY) : base(posX, posY, configName)
        {
            _containerSoundType = ContainerSoundType.HARD;
            CanBeSimple = false;
            HasOrganizeButton = false;
        }

        public override void ItemAdded(InventoryItem item, bool addingMany = false)
        {
            base.ItemAdded(item, addingMany);
            GamePiece gamePiece = item as GamePiece;
            if (gamePiece != null && !gamePiece.IsLarge)
            {
                gamePiece.SetLarge();
                KeepWithinItemBounds(gamePiece);
            }
        }
    }
}
