/*
 * Spawns a mech by console command, lets a few frames pass, then issues /LAYEGG. It waits for an
 * egg among the mech chunk's nearby mobs, checks that the egg is registered in its own chunk and
 * lies within 300 of the mech's centre, and removes both.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using SignsOfLife.Entities;
using Xunit;

namespace SignsOfLife.Tests
{
    /// <summary>Creatures that creatures and commands bring into the world.</summary>
    [Collection("Game")]
    public class SpawnTests
    {
        private readonly GameFixture _g;
        public SpawnTests(GameFixture g) { _g = g; }

        [Fact]
        public void LayEggPutsAnEggInTheWorldBesideTheMech()
        {
            _g.InWorld(() =>
            {
                var before = SpaceGame._map._livingEntityDictionary.Values.ToList();
                Assert.True(CommandHandler.HandleCommand("/SPAWN buffmechingtonmk2"));
                // Single fails if the spawn added anything besides the mech.
                LivingEntity mech = SpaceGame._map._livingEntityDictionary.Values.Except(before).Single();
                int frames = 0;
                // The condition turns true on its third evaluation, so a few frames run between
                // the spawn and the egg command.
                _g.RunFramesUntil(() => ++frames > 2);
                Assert.True(CommandHandler.HandleCommand("/LAYEGG"));
                LivingEntity egg = null;
                // The assignment inside the condition keeps the found egg; this wait has no frame
                // cap.
                _g.RunFramesUntil(() => (egg = mech.CurChunk.NearbyMobs.FirstOrDefault(m => m.LivingEntityType == LivingEntityType.MECHINGTON_EGG)) != null);
                Assert.NotNull(egg);
                Assert.Contains(egg, egg.CurChunk.Mobs);
                // Centre-to-centre distance, so the egg passes anywhere within a 300-unit circle
                // around the mech.
                Assert.True(Vector2.Distance(egg.CurGlobalCenter, mech.CurGlobalCenter) < 300);
                SpaceGame._map.RemoveMob(egg);
                SpaceGame._map.RemoveMob(mech);
            });
        }
    }
}
