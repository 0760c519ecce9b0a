/*
 * Base for ore items: a stackable Material in the materials category, sorted under excavator.
 */
namespace SignsOfLife.Entities.Items.Materials.Ores {
    class Ore : Material {

        public Ore(string name) : base(name) { 
            Category = "materials";
            Stackable = true;
            AutoOrganizeString = "excavator";
        }

    }
}
