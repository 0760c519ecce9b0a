/*
 * A breakable pot that, when it shatters, adds poison effects to the normal gibs: a one-shot break
 * effect, then 25 sticky poison particles sprayed outward from its center.
 */
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using SignsOfLife.Particles;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.Items.Furniture.Duglett
{
	class DuglettePoisonPot : BreakablePot
	{
		private const string _itemName = "Decorative Pot";
		private const string _itemSpriteName = "duglette_poisonPot0";

		/// <summary>
		/// These colors and scales are the interpolation endpoints applied to every poison particle
		/// spawned on break.
		/// </summary>
		Color _spitStartColor = new Color(0.4f, 0.2f, 0.8f);
		Color _spitEndColor = new Color(0.4f, 0.2f, 0.8f);
		Vector2 _spitStartScale = new Vector2(0.07f, 0.07f);
		Vector2 _spitEndScale = new Vector2(0.05f, 0.05f);

		public DuglettePoisonPot() : base(_itemSpriteName)
		{
			Name = _itemName;
			Description = "A pot of liquid. It feels like it is bubbling.";

			NewInventoryItemType = InventoryItemType.DUGLETTE_POT_POISON;
		}

		protected override void EmitGibs(List<string> gibNames, float gibAngleRange, float minGibVelocity, float maxGibVelocity)
        {
			// The base gibs are emitted first, and the poison effects are then layered at the
			// pot's current center.
			base.EmitGibs(gibNames, gibAngleRange, minGibVelocity, maxGibVelocity);

			ParticleHandler.TriggerManagedOnce("ParticleEffects/duglette_poison_pot_break", CurGlobalCenter, ParticleDepth.UNDER_LIGHTING);

			int amount = 25;
			for (int i = 0; i < amount; i++)
            {
				// Each particle gets a uniformly random heading and a speed in [2, 7); for
				// example, NextDouble 0.5 gives a speed of 4.5.
				var direction = GeomUtils.angleDegToVector(MathUtils.random.NextDouble() * 360);
				var speedDbl = MathUtils.random.NextDouble() * 5 + 2;
				var velocity = direction * (float)speedDbl;

				var p = new PoisonParticle(this, CurGlobalCenter, velocity, 5000);
				p.DoLerpScale = true;
				// The start scale is 0.07 times a random factor in [0, 2), so a particle may start
				// smaller than its 0.05 end scale and grow.
				p.StartScale = _spitStartScale * (float)MathUtils.random.NextDouble() * 2;
				p.EndScale = _spitEndScale;
				p.DoLerpColor = true;
				p.StartColor = _spitStartColor;
				p.EndColor = _spitEndColor;
				p.ColorLerpMultiplier = 5;
				p.DoLerpAlpha = true;
				p.StartAlpha = 1;
				p.EndAlpha = 0;
				p._sticksToPlayers = true;
				p._sticksToMobs = true;
				// Particles go into the map's below-lighting manual list rather than through
				// ParticleHandler.
				GetMap().BelowLightingManualParticles.Add(p);
			}
		}
	}
}
