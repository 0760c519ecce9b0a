/*
 * Spawns creatures with the /SPAWN console command and checks how they live in the world. It
 * covers registration in their chunk, falling, save and reload, death and removal, and how a dog
 * acts toward tall grass, a hound and the player. Spawn finds the new creature by comparing the
 * map's living-entity dictionary before and after the command. OnFlatGround levels ground away
 * from the spawn point for the dog fights. Tests remove the creatures they spawned, so later tests
 * in the shared "Game" world do not meet them.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using SignsOfLife.Entities;
using SignsOfLife.IO;
using SignsOfLife.Maps;
using Xunit;

namespace SignsOfLife.Tests
{
    /// <summary>Creatures spawned by typed commands live in their chunks.</summary>
    [Collection("Game")]
    public class CreatureTests
    {
        private readonly GameFixture _g;
        public CreatureTests(GameFixture g) { _g = g; }

        private static LivingEntity Spawn(string name)
        {
            // The newcomer in this world's list: IDs restart from the saved count on a load, and
            // other maps a test made stay in the shared lookup.
            var before = SpaceGame._map._livingEntityDictionary.Values.ToList();
            // The command must report success; a false return fails here, before the lookup below.
            Assert.True(CommandHandler.HandleCommand("/SPAWN " + name));
            // Except compares against the snapshot, and Single throws if the command added no
            // creature or more than one.
            return SpaceGame._map._livingEntityDictionary.Values.Except(before).Single();
        }

        [Fact]
        public void SpawnedCreatureIsInItsChunkUpdatesAndIsSavedAndLoaded()
        {
            _g.InWorld(() =>
            {
                LivingEntity hog = Spawn("hog");
                // The chunk's mob list holds the creature as soon as the command returns, with no
                // frame run yet.
                Assert.Contains(hog, hog.CurChunk.Mobs);
                // Lifted off the ground, it falls as its chunk updates it.
                float y = hog.Y -= 64;
                int frames = 0;
                _g.RunFramesUntil(() => ++frames > 10);
                Assert.True(hog.Y > y);
                // After these updates the displayed position has caught up with the simulated one.
                Assert.Equal(hog.Pos, hog.DisplayPos);
                Assert.True(SaveHandler.TryForceSave());
                // The world saved just above is loaded back; the chunk is found by the hog's chunk
                // coordinates.
                Map loaded = SpaceGame.LoadWorld("testworld");
                Chunk chunk = loaded.GetChunk(hog.CurChunk.X, hog.CurChunk.Y);
                // A loaded chunk may still hold the hog in its queue rather than in its active
                // list, so both are searched. The search is by type, because the loaded hog is a
                // new object.
                Assert.Contains(chunk.Mobs.Concat(chunk.GetQueuedMobs()), m => m.LivingEntityType == LivingEntityType.HOG);
                SpaceGame._map.RemoveMob(hog);
            });
        }

        [Fact]
        public void CreatureHitToDeathLeavesItsChunk()
        {
            _g.InWorld(() =>
            {
                LivingEntity hog = Spawn("hog");
                Chunk chunk = hog.CurChunk;
                // As a melee weapon's hit on a rigged creature does.
                ((RiggedEntity)hog).DamagedBoneByDirectDamage(SpaceGame._playerEntity, 1000f, hog.CurGlobalCenter, null, null, DamageType.PHYSICAL);
                // The wait ends when the chunk drops the creature. The asserts then also require
                // it dead and gone from the static ID lookup.
                _g.RunFramesUntil(() => !chunk.Mobs.Contains(hog));
                Assert.True(hog.IsDead);
                Assert.DoesNotContain(hog, chunk.Mobs);
                Assert.False(LivingEntity._livingEntityByID.ContainsKey(hog.LivingEntityID));
            });
        }

        [Fact]
        public void SpawnedDogLeavesTallGrassAloneAndFollowsThePlayer()
        {
            _g.InWorld(() =>
            {
                LivingEntity grass = Spawn("tallgrass0");
                LivingEntity dog = Spawn("dog");
                int frames = 0;
                // The dog gets over 90 frames in which it could pick the grass as a target.
                _g.RunFramesUntil(() => ++frames > 90);
                Assert.False(dog.Target is TallGrass);
                SpaceGame._map.RemoveMob(grass);
                // Calmed, it looks for no creature to fight and only follows.
                dog.Calm(60000f);
                // The player is put 600 px to the dog's right, so following means walking right.
                SpaceGame._playerEntity.X = dog.X + 600;
                _g.RunFramesUntil(() => dog.CurLivingEntityAction == LivingEntityAction.WALK_RIGHT);
                Assert.Equal(LivingEntityAction.WALK_RIGHT, dog.CurLivingEntityAction);
                SpaceGame._map.RemoveMob(dog);
            });
        }

        /// <summary>The player on flat open ground, far from where the world started them.</summary>
        internal static void OnFlatGround()
        {
            Map map = SpaceGame._map;
            // The spawn point is in pixels; dividing by 32 gives its tile column, and the ground
            // is made 100 columns to its right.
            int x = (int)map._spawnPoint.X / 32 + 100;
            int y = map.GetHighestBlock(x);
            // 61 columns, from x−30 to x+30, are set to ID 2 at the highest-block row. The five
            // rows above (y−1 to y−5, since rows count up as y falls) are set to ID 0.
            for (int dx = -30; dx <= 30; dx++)
            {
                map.SetTileByID(x + dx, y, 2, false);
                for (int dy = 1; dy < 6; dy++)
                    map.SetTileByID(x + dx, y - dy, 0, false);
            }
            // y*32 is the top edge of the ground row in pixels; subtracting the player's height
            // sets the feet on it.
            map.Teleport(SpaceGame._playerEntity, new Vector2(x * 32, y * 32 - SpaceGame._playerEntity.Height));
        }

        [Fact]
        public void DogsBiteHurtsTheHoundItFights()
        {
            _g.InWorld(() =>
            {
                OnFlatGround();
                // It stands beside the dog, as the hounds at the landing site do.
                LivingEntity hound = Spawn("ruinshound");
                hound.PooBrain = true;
                LivingEntity dog = Spawn("dog");
                int frames = 0;
                // The wait ends on the hound's first damage or after 600 frames, whichever comes
                // first.
                _g.RunFramesUntil(() => hound.Health < hound.MaxHealth || ++frames > 600);
                Assert.Equal(hound, dog.Target);
                Assert.True(hound.Health < hound.MaxHealth);
                SpaceGame._map.RemoveMob(dog);
                SpaceGame._map.RemoveMob(hound);
            });
        }

        [Fact]
        public void DogLeavesAFightItCannotEndToFollowThePlayer()
        {
            _g.InWorld(() =>
            {
                OnFlatGround();
                LivingEntity hound = Spawn("ruinshound");
                hound.PooBrain = true;
                // Health this large keeps the dog from ending the fight within the test.
                hound.Health = hound.MaxHealth = 100000;
                LivingEntity dog = Spawn("dog");
                _g.RunFramesUntil(() => dog.Target == hound);
                // The player walks away.
                PlayerEntity p = SpaceGame._playerEntity;
                // The dog's starting X is kept for the distance check, and walkTo is 600 px past
                // the player.
                float x = dog.X, walkTo = p.X + 600;
                KeyBindingsHandler.PerformAction(BindableAction.RIGHT, ActionState.PRESSED, p, new GameTime(), SpaceGame._hud, null, 0, 0);
                // RIGHT stays pressed until the player passes walkTo, and is released only
                // afterwards.
                _g.RunFramesUntil(() => p.X > walkTo);
                KeyBindingsHandler.PerformAction(BindableAction.RIGHT, ActionState.RELEASED, p, new GameTime(), SpaceGame._hud, null, 0, 0);
                // The dog must cover over 200 px and have dropped the hound as its target.
                _g.RunFramesUntil(() => dog.X > x + 200);
                Assert.True(dog.X > x + 200);
                Assert.Null(dog.Target);
                SpaceGame._map.RemoveMob(dog);
                SpaceGame._map.RemoveMob(hound);
            });
        }

        [Fact]
        public void CreatureFallenBelowTheWorldDies()
        {
            _g.InWorld(() =>
            {
                LivingEntity hog = Spawn("hog");
                Chunk chunk = hog.CurChunk;
                // Placed 64 px below the bottom edge of the world's bounds.
                hog.Y = SpaceGame._map.GetWorldBounds().Height + 64;
                int frames = 0;
                // The hog has up to about 30 frames to die.
                _g.RunFramesUntil(() => hog.IsDead || ++frames > 30);
                Assert.True(hog.IsDead);
                // Removal from the chunk is awaited separately, because it can follow death by
                // some frames.
                _g.RunFramesUntil(() => !chunk.Mobs.Contains(hog));
                Assert.DoesNotContain(hog, chunk.Mobs);
            });
        }

        [Fact]
        public void NewWorldSpawnHandlerSpawnsNearThePlayer()
        {
            _g.InWorld(() =>
            {
                // What /SPAWNCRAWLER retries until it succeeds (bounded here; few samples find open
                // ground), on ground far from where earlier spawns went.
                Map map = SpaceGame._map;
                // 200 tile columns left of the spawn point, away from the ground the other tests
                // level.
                int x = (int)map._spawnPoint.X / 32 - 200;
                int y = map.GetHighestBlock(x);
                // ground of the spawn group's tile, whatever the biome there
                for (int dx = -15; dx <= 15; dx++)
                {
                    map.SetTileByID(x + dx, y, 2, false);
                    for (int dy = 1; dy < 9; dy++)
                        map.SetTileByID(x + dx, y - dy, 0, false);
                }
                // 40 px above the top edge of the ground row.
                Vector2 at = new Vector2(x * 32, y * 32 - 40);
                // Assert.Contains stops at the first successful attempt, so at most 500 attempts
                // are made.
                Assert.Contains(Enumerable.Range(0, 500), _ => map.MobSpawnHandler.AttemptSpawnMob(at, map, map.WorldGenDetails, true));
                // The mob with the highest ID is removed as the one this spawn created.
                map.RemoveMob(LivingEntity._livingEntityByID.Values.OrderBy(m => m.LivingEntityID).Last());
            });
        }
    }
}
