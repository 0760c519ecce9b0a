/*
 * Base for the ingot items: a Material built from a sprite name and made stackable.
 */
using SignsOfLife.Entities.Items.Materials.Ores;

namespace SignsOfLife.Entities.Items.Materials.MetalIngots {
    class MetalIngot : Material {
        public MetalIngot(string spriteName) : base(spriteName) {
            Stackable = true;
        }

    }
}
