// Replaces the Mercury Particle Engine (ProjectMercury.Controllers): controllers ride along with
// an effect; EffectPropertiesController carries the effect's named properties.
using System.Collections.Generic;

namespace ProjectMercury.Controllers
{
    public abstract class Controller
    {
        public abstract Controller DeepCopy();
    }

    public class EffectPropertiesController : Controller
    {
        public Dictionary<string, string> Properties { get; private set; } = new Dictionary<string, string>();

        public override Controller DeepCopy()
        {
            EffectPropertiesController copy = new EffectPropertiesController();
            foreach (KeyValuePair<string, string> property in Properties) copy.Properties.Add(property.Key, property.Value);
            return copy;
        }
    }
}
