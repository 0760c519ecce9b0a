/*
 * Elevator2 with buttons, a base texture and separate unpowered, idle and active overlay textures.
 */
namespace SignsOfLife.Entities.Items.Elevators
{
	internal class FreightElevator : Elevator2
	{
		public FreightElevator ()
			: base ("elevator_tech_freight_9tiles", "elevator_tech_freight_9tiles_unpoweredOverlay", "elevator_tech_freight_9tiles_idleOverlay", "elevator_tech_freight_9tiles_activeOverlay")
		{
			NewInventoryItemType = InventoryItemType.FREIGHT_ELEVATOR;
			HasButtons = true;
		}
	}
}
