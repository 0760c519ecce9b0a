/*
 * Sends tile changes to subscribers with a fixed sender. NotifySubscribers turns the new tile into
 * a value, 0 for air or its TileID otherwise, and raises TileChange.
 */
using SignsOfLife.Tiles;

namespace SignsOfLife.Maps
{
    internal class TileChangedEvent
    {
        private readonly object _sender;

        public TileChangedEvent(object sender)
        {
            _sender = sender;
        }

        public event TileChangeHandler TileChange;

        public void NotifySubscribers(int x, int y, Tile newTile)
        {
            if (TileChange == null)
                return;

            // Exceptions from handlers are caught and dropped. A handler that throws stops the
            // later handlers in the same invocation.
            try
            {
                TileChange(_sender,
                    newTile.IsAir() ? new TileChangeEventArgs(x, y, 0) : new TileChangeEventArgs(x, y, newTile.TileID));
            }
            catch
            {
            }
        }

        public delegate void TileChangeHandler(object map, TileChangeEventArgs tileProperties);
    }
}
