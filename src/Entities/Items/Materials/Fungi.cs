/*
 * Shared base for fungi: all are eaten, built with fullnessRequired 0.1, and sorted as "forager".
 */
using SignsOfLife.Entities.Items.HeldItems.Consumables;

namespace SignsOfLife.Entities.Items.Materials
{
    class Fungi : Consumable
    {
        public Fungi(string name) : base(name, 0.1f)
        {
            AutoOrganizeString = "forager";
            _consumeAction = ConsumeAction.EAT;
        }
    }
}
