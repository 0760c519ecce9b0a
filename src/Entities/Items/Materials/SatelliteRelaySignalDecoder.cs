/*
 * Defines the Satellite Relay Signal Decoder as a plain InventoryItem key item in the Key Item
 * category. Unlike the materials it is not stackable.
 */
namespace SignsOfLife.Entities.Items.Materials
{
    internal class SatelliteRelaySignalDecoder : InventoryItem
    {
        public SatelliteRelaySignalDecoder()
            : base(0, 0, ContentHandler.GetItemTextureBounds("satellite_relay_signal_decoder"))
        {
            Category = "Key Item";
            Name = "Satellite Relay Signal Decoder";
            Description = "A highly technical widget that decodes satellite signals.";
            Stackable = false;
            NewInventoryItemType = InventoryItemType.SATELLITE_RELAY_SIGNAL_DECODER;
            IsKeyItem = true;
        }
    }
}
