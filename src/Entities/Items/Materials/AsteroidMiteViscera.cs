/*
 * Defines a stackable organic material item: its constructor passes the key
 * "asteroid_mite_viscera" to OrganicMaterial, then sets its name, description and inventory type.
 */
using System.Linq;

namespace SignsOfLife.Entities.Items.Materials
{
    class AsteroidMiteViscera : OrganicMaterial
    {
        public AsteroidMiteViscera()
            : base("asteroid_mite_viscera")
        {
            Name = "Asteroid Mite Viscera";
            Description = "A pile of internal organs and various bits of organic material from the inside of an asteroid mite.";
            Stackable = true;
            NewInventoryItemType = InventoryItemType.ASTEROID_MITE_VISCERA;
        }
    }
}
