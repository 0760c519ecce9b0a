/*
 * Leather backpack back-armor item, plus the data for an equipment effect: a status effect name,
 * intensity and description, with flags for whether it can be disabled and whether it is negative.
 */
using SignsOfLife.Entities.Items.Weapons;
using SignsOfLife.Entities.Player;
using SignsOfLife.Entities.StatusEffects;
using SignsOfLife.Entities.Items.Armor;

namespace SignsOfLife.Entities.Items.Equipment
{
	internal class Backpack : BackArmor
	{
		private static string _textureName = "man_backpack_leather";

		private const EquipSlot EQUIP_SLOT = EquipSlot.BACK;

		public Backpack ()
			: base (_textureName, "Leather Backpack")
		{
			NewInventoryItemType = InventoryItemType.BACKPACK;
		}
	}

	internal class EquipmentEffect
	{
		public string EffectName { get; set; }
		public float Intensity { get; set; }
		public string Description { get; set; }

		public StatusEffectType StatusEffectType;
		public bool CanBeDisabled = true;
		public bool IsNegative = false;

		public EquipmentEffect (string effectName, float intensity, string description)
		{
			EffectName = effectName;
			Intensity = intensity;
			Description = description;
		}

		public EquipmentEffect ()
		{
		}

		/// <summary>
		/// Call after EffectName is set; a null name returns early and leaves StatusEffectType at
		/// its default.
		/// </summary>
		public void Initialize ()
		{
			if (EffectName == null) {
				return;
			}

			StatusEffectType = StatusEffect.GetStatusEffectTypeByName (EffectName);
		}
	}
}
