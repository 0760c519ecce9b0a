/*
 * Each test runs in the shared game through the fixture: InWorld puts the player back in a known
 * state first, while Run only moves the body onto the game thread. A test acts through chat
 * commands, key-binding actions or direct field writes, then advances real frames with
 * RunFramesUntil until a condition holds. RunFramesUntil gives up after a minute without failing,
 * so the assertion after each wait repeats its condition to turn a timeout into a failure. Hold
 * and SpawnHog are helpers that wait for, or single out, what a command or equip produced.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities;
using SignsOfLife.Entities.HeldItems;
using SignsOfLife.Entities.HeldItems.Guns;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.Weapons.Melee;
using SignsOfLife.Entities.Mobs;
using SignsOfLife.IO;
using SignsOfLife.UI;
using SignsOfLife.UI.Containers;
using SignsOfLife.UI.Gumps;
using SignsOfLife.XML;
using Xunit;

namespace SignsOfLife.Tests
{
    /// <summary>Jobs that rest on what the placeholder content holds: keyframe triggers, dictionaries, data entries.</summary>
    [Collection("Game")]
    public class ContentTests
    {
        /// <summary>
        /// One fixture instance serves the whole "Game" collection, so these tests run one after
        /// another against a single game and world.
        /// </summary>
        private readonly GameFixture _g;
        public ContentTests(GameFixture g) { _g = g; }

        /// <summary>
        /// Adds a fresh item of the type to the inventory, equips it, and runs frames until that
        /// exact instance is the held item, in case equipping only lands on a later frame.
        /// </summary>
        private HeldItem Hold(InventoryItemType type)
        {
            PlayerEntity p = SpaceGame._playerEntity;
            var item = (HeldItem)InventoryItemHandler.GetNewItemByItemType(type);
            p.GetInventory().AddItemAutoStackRandom(item);
            p.EquipHeldItem(item, false);
            _g.RunFramesUntil(() => p._heldItem == item);
            return item;
        }

        [Fact]
        public void PistolReloadsOnItsAnimationsEndAndFires()
        {
            _g.InWorld(() =>
            {
                PlayerEntity p = SpaceGame._playerEntity;
                CommandHandler.HandleCommand("/ITEM 23 60");
                var pistol = (Gun)Hold(InventoryItemType.PISTOL_9MM);
                KeyBindingsHandler.PerformAction(BindableAction.RELOAD, ActionState.PRESSED, p, new GameTime(), SpaceGame._hud, null, 0, 0);
                // The reload finishes on a later frame, so frames run until the clip is full.
                _g.RunFramesUntil(() => pistol.AmmoInClip == pistol.ClipSize);
                Assert.Equal(pistol.ClipSize, pistol.AmmoInClip);
                // The button is released as soon as the clip drops, so the assertion can demand
                // exactly one round spent.
                p.LeftMouseDown = true;
                _g.RunFramesUntil(() => pistol.AmmoInClip < pistol.ClipSize);
                p.LeftMouseDown = false;
                Assert.Equal(pistol.ClipSize - 1, pistol.AmmoInClip);
            });
        }

        private static Hog SpawnHog()
        {
            // A snapshot taken before the spawn, so Except leaves only what the command added;
            // Single throws if that is not exactly one hog.
            var before = SpaceGame._map._livingEntityDictionary.Values.ToList();
            CommandHandler.HandleCommand("/SPAWN hog");
            return SpaceGame._map._livingEntityDictionary.Values.Except(before).OfType<Hog>().Single();
        }

        [Fact]
        public void SwordSwingHitsAHogAndEnds()
        {
            _g.InWorld(() =>
            {
                PlayerEntity p = SpaceGame._playerEntity;
                var sword = (MeleeWeapon)Hold(InventoryItemType.COPPER_SWORD);
                Hog hog = SpawnHog();
                hog.PooBrain = true;
                float health = hog.Health;
                // Aimed at the hog, as the player's mouse does.
                Vector2 aim = SpaceGame.GetCamera().WorldToScreen(hog.CurGlobalCenter);
                Microsoft.Xna.Framework.Input.Mouse.SetPosition((int)aim.X, (int)aim.Y);
                p.LeftMouseDown = true;
                // Released once the swing starts, so only one swing is made; the hog's health must
                // have dropped by the time it ends.
                _g.RunFramesUntil(() => sword.Attacking);
                p.LeftMouseDown = false;
                _g.RunFramesUntil(() => !sword.Attacking);
                Assert.True(hog.Health < health);
                Assert.False(sword.Attacking);
            });
        }

        [Fact]
        public void HogAttacksThePlayer()
        {
            _g.InWorld(() =>
            {
                PlayerEntity p = SpaceGame._playerEntity;
                float health = p.Health;
                Hog hog = SpawnHog();
                // Nothing is done for the player here: the hog alone must lower their health
                // within the fixture's minute of frames.
                _g.RunFramesUntil(() => p.Health < health);
                Assert.True(p.Health < health);
            });
        }

        [Fact]
        public void CommandsOnDataEntriesRunAndDoTheirWork()
        {
            _g.InWorld(() =>
            {
                PlayerEntity p = SpaceGame._playerEntity;
                // The chunk's tree count before the command; /NEWTREE must add exactly one.
                int trees = p.CurChunk._newTrees.Count;
                CommandHandler.HandleCommand("/NEWTREE RUBBER SMALL");
                Assert.Equal(trees + 1, p.CurChunk._newTrees.Count);
                CommandHandler.HandleCommand("/PLANTBUSH");
                CommandHandler.HandleCommand("/GIVEALLSTRUCTURES");
                CommandHandler.HandleCommand("/GIVEALLDATAPADS");
                Assert.Contains(3, SpaceGame._hud._bestiary.GetDownloadedDatapads());
                CommandHandler.HandleCommand("/ITEM DATAPAD 3");
                CommandHandler.HandleCommand("/DANCE");
                // Checked right after the command, with no frames run in between.
                Assert.Equal("dance", p._animationPlayer.TransitionAnimation);
            });
        }

        [Fact]
        public void ShieldsAreMade()
        {
            // Run rather than InWorld, because making an item needs no world.
            _g.Run(() =>
            {
                Assert.NotNull(InventoryItemHandler.GetNewItemByItemType(InventoryItemType.COPPER_SHIELD));
                Assert.NotNull(InventoryItemHandler.GetNewItemByItemType(InventoryItemType.WOODEN_SHIELD));
            });
        }

        [Fact]
        public void EquipAndCyberneticsWindowsAreHitOnTheirFarSlots()
        {
            _g.InWorld(() =>
            {
                // Each window is opened, checked and closed again, so the next pass and later
                // tests start with it hidden.
                foreach (string button in new[] { "Equip", "Cybernetics" })
                {
                    NewHUD.TouchedHUDButtonHelper(button, true);
                    Container w = button == "Equip" ? SpaceGame._hud._equipWindow : SpaceGame._hud._cyberneticsWindow;
                    Assert.False(w.Hidden);
                    // The equip window's shoes slot, the cybernetics window's legs slot.
                    Rectangle slot = button == "Equip" ? SpaceGame._hud._equipWindow._equipShoesBounds : CyberneticsWindow._equipLegsBounds;
                    // The slot rectangle is relative to its window, so the window's position is
                    // added; the window must be what the HUD finds under that point.
                    Assert.Same(w, SpaceGame._hud.getUIElementAtPoint((int)w.X + slot.Center.X, (int)w.Y + slot.Center.Y));
                    NewHUD.TouchedHUDButtonHelper(button, false);
                }
            });
        }

        /// <summary>A PNG whose first read waits until both loaders have missed the cache.</summary>
        private sealed class MeetingStream : MemoryStream
        {
            /// <summary>
            /// A barrier for two participants: each stream's first read signals and waits up to ten
            /// seconds, so neither loader reads its PNG until both have started reading.
            /// </summary>
            private readonly Barrier _both;
            /// <summary>
            /// Makes the meeting happen once per stream; later reads pass straight through.
            /// </summary>
            private bool _met;
            public MeetingStream(byte[] png, Barrier both) : base(png) { _both = both; }
            private void Meet() { if (!_met) { _met = true; _both.SignalAndWait(10000); } }
            /// <summary>
            /// Every read overload meets first, whichever one the image decoder calls.
            /// </summary>
            public override int Read(byte[] buffer, int offset, int count) { Meet(); return base.Read(buffer, offset, count); }
            public override int Read(Span<byte> buffer) { Meet(); return base.Read(buffer); }
            public override int ReadByte() { Meet(); return base.ReadByte(); }
        }

        [Fact]
        public void TwoThreadsLoadingOneRuntimeTextureGetTheSameOne()
        {
            _g.Run(() =>
            {
                byte[] png = File.ReadAllBytes("Content/Runtime/Base/blank.png");
                string path = Path.Combine(_g.UserData, "twice.png");
                var both = new Barrier(2);
                // Two tasks on the thread pool, each with its own stream but the same path, so
                // both hit the cache for that path.
                Task<Texture2D>[] loads = Enumerable.Range(0, 2).Select(_ => Task.Run(() => ContentHandler.GetTextureRuntime(new MeetingStream(png, both), path))).ToArray();
                // Making a texture off this thread waits for its frames.
                _g.RunFramesUntil(() => loads.All(t => t.IsCompleted));
                // Both loads and a later lookup by path must all return the same texture instance.
                Assert.Same(loads[0].Result, loads[1].Result);
                Assert.Same(loads[0].Result, ContentHandler.GetTextureRuntime(path));
            });
        }
    }
}
