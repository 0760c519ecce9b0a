/*
 * Shared base for fruit items: passes fullnessRequired up to Consumable, sets the eat action and
 * the "forager" sort group.
 */
using SignsOfLife.Entities.Items.HeldItems.Consumables;

namespace SignsOfLife.Entities.Items.Materials
{
    class Fruit : Consumable
    {
        public Fruit(string name, float fullnessRequired) : base(name, fullnessRequired)
        {
            AutoOrganizeString = "forager";
            _consumeAction = ConsumeAction.EAT;
        }
    }
}
