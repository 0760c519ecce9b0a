/*
 * Holds a named project and the list of materials it requires.
 */
using SignsOfLife.Entities.Items;
using System.Collections.Generic;

namespace SignsOfLife.Clickers
{
    class ClickerProject
    {
        public string ProjectName;
        public List<ClickerProjectRequiredMaterial> RequiredMaterials;
    }
}
