using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;
using System.Threading;
using Microsoft.Xna.Framework;
using SignsOfLife.Entities;
using SignsOfLife.Entities.Items;
using SignsOfLife.IO;
using SignsOfLife.Maps;
using SignsOfLife.States;
using Xunit;

namespace SignsOfLife.Tests
{
    /// <summary>
    /// Starts the game once as Program.Main does, on one thread that owns the GL context, with user
    /// data in a temp folder; test bodies run on that thread through Run.
    /// </summary>
    public sealed class GameFixture : IDisposable
    {
        private readonly BlockingCollection<Action> _work = new BlockingCollection<Action>();
        private readonly Thread _thread;
        private SpaceGame _game;
        private Action _frame;
        private Action _pump;
        public readonly string UserData = Path.Combine(Path.GetTempPath(), "sol-tests-" + Guid.NewGuid().ToString("N"));
        public bool ReachedStartMenu;

        public GameFixture()
        {
            Environment.SetEnvironmentVariable("SIGNS_OF_LIFE_USER_DATA", UserData);
            Directory.SetCurrentDirectory(AppContext.BaseDirectory); log4net.Config.BasicConfigurator.Configure();
            _thread = new Thread(() => { foreach (Action a in _work.GetConsumingEnumerable()) a(); });
            _thread.Start();
            Run(() =>
            {
                _game = new SpaceGame();
                // The platform's run loop also runs the work queued for the GL thread.
                MethodInfo pump = typeof(Microsoft.Xna.Framework.Game).Assembly.GetType("Microsoft.Xna.Framework.Threading")
                    .GetMethod("Run", BindingFlags.NonPublic | BindingFlags.Static);
                _pump = () => pump.Invoke(null, null);
                _frame = () => { _game.RunOneFrame(); _pump(); };
                RunFramesUntil(() => SpaceGame.GetState() is StartMenuState);
                ReachedStartMenu = SpaceGame.GetState() is StartMenuState;
            });
        }

        /// <summary>As the main menu's Load Game list does when the world's button is pressed.</summary>
        public void LoadFromMenu(string worldName)
        {
            Map map = SpaceGame._map;
            var menuState = new StartMenuState();
            var menu = (StartMenuState.SubMenu)Activator.CreateInstance(typeof(StartMenuState).GetNestedType("LoadGameMenu", BindingFlags.NonPublic), menuState);
            menuState.OpenMenu(menu);
            menu.GetType().GetMethod("ButtonPressed", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(menu, new object[] { worldName });
            RunFramesUntil(() => SpaceGame.GetState() is GameState && SpaceGame._map != map);
        }

        public void RunFramesUntil(Func<bool> done)
        {
            DateTime end = DateTime.Now.AddMinutes(1);
            while (!done() && DateTime.Now < end)
                _frame();
        }

        /// <summary>
        /// Once: a new player (past the intro) and a new small New Earth world in the sandbox
        /// universe, through the loading state as the start menu's new game does.
        /// </summary>
        public void EnterNewWorld()
        {
            Assert.True(ReachedStartMenu);
            Run(() =>
            {
                if (SpaceGame.GetState() is GameState)
                    return;
                var player = new PlayerEntity(0, 0, 37, 112);
                player.PlayerId = ++Settings.LastPlayerID;
                player.PlayerUUID = Guid.NewGuid();
                player.Name = "Tester";
                player.SetSkinColor(SkinColor.FAIR);
                player.SetHairColor(HairColor.BROWN);
                player.SetFaceVariation("1");
                player.SetHairVariation("hair_male_short");
                player.SetFacialHairVariation(null);
                player._hasDoneIntro = true;
                // As the start menu's new game does: the loading state makes and saves the world on
                // the thread pool, then switches to the game state.
                SaveHandler.UniverseName = "sandbox";
                var loading = new MapLoadingState(true);
                SpaceGame.SetState(loading);
                SpaceGame._playerEntity = player;
                loading.CreateNewMap("testworld", MapSize.SMALL, MapGenType.NEW_EARTH, 1, true);
                RunFramesUntil(() => SpaceGame.GetState() is GameState || SpaceGame.DEBUG_EXCEPTION != null);
                Assert.Null(SpaceGame.DEBUG_EXCEPTION);
                // Flora animators load on the thread pool and wait for the GL thread to make their
                // textures: serve them until the pool has been idle for half a second.
                DateTime end = DateTime.Now.AddSeconds(20);
                for (int idle = 0; idle < 50 && DateTime.Now < end; idle = ThreadPool.PendingWorkItemCount == 0 ? idle + 1 : 0)
                {
                    _pump();
                    Thread.Sleep(10);
                }
                RunFramesUntil(() => player.IsOnGround());
                _start = player.Pos;
                _worldMobs = new HashSet<int>(SpaceGame._map._livingEntityDictionary.Keys);
            });
        }

        private Vector2 _start;
        private HashSet<int> _worldMobs;

        /// <summary>
        /// Runs the action in the world after undoing what earlier tests left: the player alive, at
        /// full health and stamina, hands empty, standing free on the ground where the world
        /// started them, menus closed, the mouse to their right (at the screen's centre it sits on
        /// the player and flips their facing every frame), and only the world's own creatures about.
        /// </summary>
        public void InWorld(Action action)
        {
            EnterNewWorld();
            Run(() =>
            {
                PlayerEntity p = SpaceGame._playerEntity;
                if (p.Dying || p.IsDead || p.Health <= 0)
                    p.SimpleRespawned();
                if (p.IsMounted)
                    p.Stand();
                p._playingOverrideAnimation = false;
                p.ResetHeldItem();
                p.Health = p.MaxHealth;
                p.Stamina = p.MaxStamina;
                p.IsMenuOpen = false;
                foreach (LivingEntity mob in SpaceGame._map._livingEntityDictionary.Values.ToList())
                    if (!_worldMobs.Contains(mob.LivingEntityID) && !(mob is PlayerEntity) && mob.CurChunk != null)
                        SpaceGame._map.RemoveMob(mob);
                SpaceGame._map.Teleport(p, _start);
                p.VelX = p.VelY = p.DisruptTime = 0;
                Microsoft.Xna.Framework.Input.Mouse.SetPosition(SpaceGame.GetGraphicsDevice().Viewport.Width / 2 + 160, SpaceGame.GetGraphicsDevice().Viewport.Height / 2);
                // One frame alive, so a death that ended in the last frame of an earlier test is over.
                int frames = 0;
                RunFramesUntil(() => ++frames > 1);
                action();
            });
        }

        internal static InventoryItem Item(string uniqueId, int amount = 1)
        {
            InventoryItem item = InventoryItemHandler.GetNewInventoryItemByUniqueIDString(uniqueId);
            item.Amount = amount;
            return item;
        }

        public void Run(Action action)
        {
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                _work.Add(() => { try { action(); } catch (Exception e) { error = e; } finally { done.Set(); } });
                done.Wait();
            }
            if (error != null)
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
        }

        public void Dispose()
        {
            Run(() => _game.Dispose());
            _work.CompleteAdding();
            _thread.Join();
            try { Directory.Delete(UserData, true); } catch (IOException) { }
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }
}
