using Microsoft.Xna.Framework;
using SignsOfLife.Entities.StatusEffects;
using SignsOfLife.Maps;
using SignsOfLife.Network;
using SignsOfLife.Particles;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.Items.HeldItems.Throwables.Grenades
{
    /// <summary>
    /// A swollen sac that a small parasite flings. It bursts when its fuse runs out, and any
    /// player caught in the burst is infested with a parasite that starts to grow inside them.
    /// </summary>
    class ParasiticAbcess : Grenade
    {
        private const float BURST_RADIUS = 80f;

        public ParasiticAbcess() : base("parasitic_abcess")
        {
            Name = "Parasitic Abscess";
            Description = "A quivering sac of parasite larvae.";
            _shot = true;
        }

        public override void Shatter(Map map, Vector2 centerPos)
        {
            base.Shatter(map, centerPos);
            ParticleHandler.TriggerManagedOnce("ParticleEffects/grub_nectar_impact", centerPos, ParticleDepth.OVER_LIGHTING);
            if (!NetworkUtils.IsHost)
                return;
            foreach (PlayerEntity player in map.Players)
            {
                if (GeomUtils.isWithin(player.CurGlobalCenter, centerPos, BURST_RADIUS))
                {
                    player.AddStatusEffect(StatusEffect.GetStatusEffectByType(StatusEffectType.PARASITE_PHASE_ONE, player, 120000f, 0.01f, false));
                }
            }
        }
    }
}
