using SignsOfLife.Entities.StatusEffects;

namespace SignsOfLife.Utils
{
    /// <summary>
    /// Root object of STATUS_ files: {"StatusEffect":{…}}.
    /// </summary>
    class JSONStatusEffectWrapper
    {
        public StatusEffect StatusEffect { get; set; }
    }
}
