/*
 * Drives consumable items through the same input paths a player uses. Each test empties the
 * backpack, puts one stack in hand through Hold, and sends PRIMARY, SECONDARY or quick-slot
 * actions through KeyBindingsHandler. It then steps game frames on the shared GameFixture until a
 * condition holds. The player, the HUD quick slots and the map are statics shared by every test in
 * the "Game" collection, and xUnit runs that collection's tests one at a time. For that reason
 * several tests put health, status effects, quick slots and spawned mobs back before they return.
 * Console commands such as /HUNGRY and /FULL set the stomach before eating is tried.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using SignsOfLife.Entities;
using SignsOfLife.Entities.HeldItems;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.Armor;
using SignsOfLife.Entities.Items.HeldItems.Xenoid;
using SignsOfLife.Entities.Items.HeldItems.Xenoid.Spells;
using SignsOfLife.Entities.Items.Materials;
using SignsOfLife.Entities.StatusEffects;
using SignsOfLife.IO;
using SignsOfLife.UI;
using Xunit;

namespace SignsOfLife.Tests
{
    /// <summary>Eating, bandaging, potions, spells and the cushioned-feet augmentation, used as a player uses them.</summary>
    [Collection("Game")]
    public class ConsumableTests
    {
        /// <summary>
        /// The collection's shared fixture, used to step frames and to run each test body inside a
        /// loaded world through InWorld.
        /// </summary>
        private readonly GameFixture _g;
        public ConsumableTests(GameFixture g) { _g = g; }

        /// <summary>
        /// Every test reaches the player through this static, so they all act on the one player the
        /// running game holds.
        /// </summary>
        private static PlayerEntity P => SpaceGame._playerEntity;

        /// <summary>An empty backpack with one stack of the item, in hand.</summary>
        private HeldItem Hold(InventoryItemType type, int amount)
        {
            // The hand is reset and the backpack emptied first, so the stack added below is the
            // only item present and later counts of seeds or stacks start from zero.
            P.ResetHeldItem();
            P.GetInventory().ClearContentsSafe();
            // A fresh item from the item-type factory; Amount is set before it is added, so the
            // stack enters the backpack with that count.
            InventoryItem item = InventoryItemHandler.GetNewItemByItemType(type);
            item.Amount = amount;
            P.GetInventory().AddItemAutoStackRandom(item);
            // The cast assumes the type is a held item; any other item type throws
            // InvalidCastException here.
            P.EquipHeldItem((HeldItem)item, true);
            // Equipping completes over frames, so this waits until this same instance is in hand;
            // the caller then watches its Amount.
            _g.RunFramesUntil(() => P.HeldItem == item);
            return (HeldItem)item;
        }

        /// <summary>Clicks a mouse action for a few frames, then runs frames until done (at most ~600).</summary>
        private void Click(BindableAction action, Func<bool> done, int holdFrames = 5)
        {
            // n is shared by both waits. The press lasts until n passes holdFrames, and the same
            // count keeps climbing in the second wait, so the held frames count toward the 600
            // cap.
            int n = 0;
            // Press and release are sent the same way, bracketing the frames in between as a mouse
            // button held down and let go.
            KeyBindingsHandler.PerformAction(action, ActionState.PRESSED, P, new GameTime(), SpaceGame._hud, null, 0, 0);
            _g.RunFramesUntil(() => ++n > holdFrames);
            KeyBindingsHandler.PerformAction(action, ActionState.RELEASED, P, new GameTime(), SpaceGame._hud, null, 0, 0);
            // The wait never fails by itself: when done() stays false it returns once the cap is
            // passed, and the caller's asserts decide the outcome.
            _g.RunFramesUntil(() => done() || ++n > 600);
        }

        [Fact]
        public void AnAppleFillsTheStomachAndIsRefusedWhenFull()
        {
            _g.InWorld(() =>
            {
                HeldItem apple = Hold(InventoryItemType.FRUIT_APPLE, 3);
                // Hunger is set by command, so whether the apple is accepted does not depend on
                // the fullness an earlier test left.
                CommandHandler.HandleCommand("/HUNGRY");
                Click(BindableAction.PRIMARY, () => apple.Amount < 3);
                Assert.Equal(2, apple.Amount);
                // Only a lower bound is checked, so the assert holds however far above 0.15 one
                // apple lifts fullness.
                Assert.True(P.FullnessPercent > 0.15f);
                // The seed type is looked up by its unique ID string in the item data, and exactly
                // one is expected in the backpack that Hold emptied.
                Assert.Equal(1, P.GetInventory().CountMatchingItemType(GameFixture.Item("sol.apple_seed").NewInventoryItemType));
                CommandHandler.HandleCommand("/FULL");
                // With done always false, the click runs to the cap, giving the apple every frame
                // it would need to be eaten; the count must still be 2.
                Click(BindableAction.PRIMARY, () => false, 5);
                Assert.Equal(2, apple.Amount);
            });
        }

        [Fact]
        public void AnEatenPumpkinHealsOverTimeAndIsUsedUp()
        {
            _g.InWorld(() =>
            {
                HeldItem pumpkin = Hold(InventoryItemType.FRUIT_SMALL_PUMPKIN, 1);
                CommandHandler.HandleCommand("/HUNGRY");
                // Half health leaves room for the heal to show; at full health it would be capped.
                P.Health = P.MaxHealth / 2;
                // A stack of one leaves the inventory altogether, so the wait looks for the item
                // to vanish rather than for a count to drop.
                Click(BindableAction.PRIMARY, () => P.GetInventory().FindMatchingItem(pumpkin, true) == null);
                Assert.Null(P.GetInventory().FindMatchingItem(pumpkin, true));
                // Its heal (3 a second) outpaces the well-fed trickle a full stomach gives.
                float health = P.Health;
                TimeSpan start = SpaceGame._curGameTime.TotalGameTime;
                // Two seconds are measured in game time rather than in frames. At 3 a second that
                // gives about 6, and the bound of 4 leaves slack for frame timing.
                _g.RunFramesUntil(() => SpaceGame._curGameTime.TotalGameTime - start > TimeSpan.FromSeconds(2));
                Assert.True(P.Health - health > 4f);
                // Health is put back for later tests in the shared world.
                P.Health = P.MaxHealth;
            });
        }

        [Fact]
        public void AnEatenLargePumpkinGivesTwoSeeds()
        {
            _g.InWorld(() =>
            {
                HeldItem pumpkin = Hold(InventoryItemType.FRUIT_LARGE_PUMPKIN, 1);
                CommandHandler.HandleCommand("/HUNGRY");
                Click(BindableAction.PRIMARY, () => P.GetInventory().FindMatchingItem(pumpkin, true) == null);
                Assert.Null(P.GetInventory().FindMatchingItem(pumpkin, true));
                // Counted by the pumpkin-seed enum type in a backpack that held only the pumpkin.
                Assert.Equal(2, P.GetInventory().CountMatchingItemType(InventoryItemType.SEED_PUMPKIN));
                // Its 15 s heal would outlast the test and hide later damage.
                P.ClearStatusEffects();
            });
        }

        [Fact]
        public void BothBandagesStopTheBleedingAndAreUsedUp()
        {
            _g.InWorld(() =>
            {
                foreach (InventoryItemType type in new[] { InventoryItemType.BANDAGE_CLOTH, InventoryItemType.BANDAGE_PRIMITIVE })
                {
                    // Hold clears the backpack on each pass, so each bandage type starts from its
                    // own stack of 2.
                    HeldItem bandage = Hold(type, 2);
                    // A bleed is added before each use, so each bandage type is checked against a
                    // bleed of its own.
                    P.AddStatusEffect(StatusEffect.GetStatusEffectByType(StatusEffectType.BLEED, P, 60000f, 1f, false));
                    Click(BindableAction.PRIMARY, () => bandage.Amount < 2);
                    Assert.Equal(1, bandage.Amount);
                    Assert.DoesNotContain(P._statusEffects, e => e.EffectType == StatusEffectType.BLEED);
                }
            });
        }

        [Fact]
        public void TheHandEmptiesWhenTheLastBandageIsUsed()
        {
            _g.InWorld(() =>
            {
                HeldItem bandage = Hold(InventoryItemType.BANDAGE_CLOTH, 1);
                P.AddStatusEffect(StatusEffect.GetStatusEffectByType(StatusEffectType.BLEED, P, 60000f, 1f, false));
                // The wait ends when the last bandage leaves the inventory, and the timing below
                // starts from that point.
                Click(BindableAction.PRIMARY, () => P.GetInventory().FindMatchingItem(bandage, true) == null);
                // The used-up bandage leaves the hand within the forced switch's half second.
                TimeSpan gone = SpaceGame._curGameTime.TotalGameTime;
                _g.RunFramesUntil(() => P.HeldItem == null);
                // Under one second leaves a margin over the half-second switch.
                Assert.True(SpaceGame._curGameTime.TotalGameTime - gone < TimeSpan.FromSeconds(1));
            });
        }

        [Fact]
        public void ABandageUsedFromTheQuickSlotIsUsedUp()
        {
            _g.InWorld(() =>
            {
                HeldItem bandage = Hold(InventoryItemType.BANDAGE_CLOTH, 3);
                // The slot is given the same instance that is held, so its Amount reflects the
                // use.
                NewHUD._quickSlots[0].SetItem(bandage);
                // Press and release are sent back to back with no frames between them, unlike
                // Click; the use happens during the frames that follow.
                KeyBindingsHandler.PerformAction(BindableAction.QUICK_SLOT_1, ActionState.PRESSED, P, new GameTime(), SpaceGame._hud, null, 0, 0);
                KeyBindingsHandler.PerformAction(BindableAction.QUICK_SLOT_1, ActionState.RELEASED, P, new GameTime(), SpaceGame._hud, null, 0, 0);
                _g.RunFramesUntil(() => bandage.Amount < 3);
                _g.RunFramesUntil(() => P._quickSlotHeldItem == null);
                // The slot is emptied before the asserts so that a failing assert, which throws,
                // does not leave it set for later tests.
                NewHUD._quickSlots[0].SetItem(null);
                Assert.Equal(2, bandage.Amount);
                Assert.Null(P._quickSlotHeldItem);
            });
        }

        [Fact]
        public void TheLastBandageUsedFromTheQuickSlotLeavesTheSlot()
        {
            _g.InWorld(() =>
            {
                HeldItem bandage = Hold(InventoryItemType.BANDAGE_CLOTH, 1);
                NewHUD._quickSlots[0].SetItem(bandage);
                KeyBindingsHandler.PerformAction(BindableAction.QUICK_SLOT_1, ActionState.PRESSED, P, new GameTime(), SpaceGame._hud, null, 0, 0);
                KeyBindingsHandler.PerformAction(BindableAction.QUICK_SLOT_1, ActionState.RELEASED, P, new GameTime(), SpaceGame._hud, null, 0, 0);
                _g.RunFramesUntil(() => P.GetInventory().FindMatchingItem(bandage, true) == null);
                // The slot's content is read before the slot is emptied, and asserted only
                // afterwards, for the same reason.
                HeldItem left = NewHUD._quickSlots[0].GetItem();
                NewHUD._quickSlots[0].SetItem(null);
                Assert.Null(P.GetInventory().FindMatchingItem(bandage, true));
                Assert.Null(left);
            });
        }

        [Fact]
        public void AThrownSpikePotionLaysSpikes()
        {
            _g.InWorld(() =>
            {
                HeldItem potion = Hold(InventoryItemType.SPIKE_POTION, 2);
                // Effects are cleared so that any effect seen afterwards came from this throw.
                P.Map.Effects.Clear();
                // SECONDARY throws; it is held for 80 frames rather than the default 5, and the
                // wait ends when the first effect appears.
                Click(BindableAction.SECONDARY, () => P.Map.Effects.Count > 0, 80);
                Assert.Equal(1, potion.Amount);
                Assert.NotEmpty(P.Map.Effects);
            });
        }

        [Fact]
        public void GiveAllSpellsFillsTheMnemonicAndABoundSpellCasts()
        {
            _g.InWorld(() =>
            {
                // A mnemonic is added to the key-item pouch only when none exists, so repeated
                // runs in the shared world do not add a second one.
                if (P.GetKeyItemIfExists(InventoryItemType.ALIEN_MNEMONIC) == null)
                    P._keyItemPouch.GetContainerUI().AddItemAutoStackRandom(new AlienMnemonic());
                AlienMnemonic mnemonic = (AlienMnemonic)P.GetKeyItemIfExists(InventoryItemType.ALIEN_MNEMONIC);
                Assert.True(CommandHandler.HandleCommand("/GIVEALLSPELLS"));
                // These exact counts are the spells and symbols the command unlocks; they change
                // whenever the game's spell set does.
                Assert.Equal(23, mnemonic._unlockedSpells.Count);
                Assert.Equal(18, mnemonic._unlockedSymbols.Count);

                // A stack of 2 lets one cast show as 2 → 1 while the capsule stays in hand.
                XenoidCapsule capsule = (XenoidCapsule)Hold(InventoryItemType.XENOID_CAPSULE, 2);
                // The argument 4 picks ENERGYBOLT, as the next assert checks.
                CommandHandler.HandleCommand("/BINDCAPSULESPELL 4");
                Assert.Equal(SpellType.ENERGYBOLT, capsule.GetBoundSpell().SpellType);
                // Aimed up ahead, as the mouse does: the bolt flies toward the aim point.
                Vector2 aim = P.CurGlobalCenter + new Vector2(300, -300);
                Vector2 screen = SpaceGame.GetCamera().WorldToScreen(aim);
                // The aim is converted from world to screen pixels, because the game reads it back
                // from the mouse.
                Microsoft.Xna.Framework.Input.Mouse.SetPosition((int)screen.X, (int)screen.Y);
                // WrapAngle folds the difference into −π..π, so an angle that has wrapped past 2π
                // still counts as aimed; the click waits for a turn within 0.01 rad.
                _g.RunFramesUntil(() => Math.Abs(MathHelper.WrapAngle(P.HoldRotation - P.DestHoldRotation)) < 0.01f);
                // holdFrames of 1 keeps the press short, so it produces one cast.
                Click(BindableAction.PRIMARY, () => capsule.Amount < 2, 1);
                Assert.Equal(1, capsule.Amount);
                // The first projectile within 200 of the player's centre is taken as the one just
                // cast.
                Projectile cast = EntityHandler.GetProjectilesWithin(P.CurGlobalCenter, 200)[0];
                // A dot product of unit vectors above 0.9 puts the flight within about 26° of the
                // line from the bolt to the aim point.
                Assert.True(Vector2.Dot(Vector2.Normalize(cast.Velocity), Vector2.Normalize(aim - cast.Pos)) > 0.9f);

                // The bolt a cast looses flies on: one loosed in the open sky above the player.
                Vector2 sky = P.CurGlobalCenter - new Vector2(0, 600);
                // Cast directly at a point in the sky with direction UnitX, bypassing the mouse.
                Assert.True(capsule.GetBoundSpell().AttemptCast(P.Map, P, sky, Vector2.UnitX, 1, 1f));
                // A radius of 1 finds the bolt at its spawn point, before any frame has moved it.
                Projectile bolt = EntityHandler.GetProjectilesWithin(sky, 1)[0];
                int n = 0;
                _g.RunFramesUntil(() => ++n > 3);
                // After a few frames, the bolt must be more than 30 px along +X, the direction it
                // was given.
                Assert.True(bolt.Pos.X > sky.X + 30);
            });
        }

        [Fact]
        public void ACastFireballBurnsThePlayerAndAHoundBeside()
        {
            _g.InWorld(() =>
            {
                // Away from the start, where a structure blocks the blast's line of sight.
                CommandHandler.HandleCommand("/tp right 40");
                // Landing is awaited so the player is settled before the spawn and the cast.
                _g.RunFramesUntil(() => P.IsOnGround());
                var before = P.Map._livingEntityDictionary.Keys.ToList();
                CommandHandler.HandleCommand("/SPAWN RUINSHOUND");
                // The IDs from before the spawn single out the newcomer; Single throws if the
                // command added none or more than one.
                LivingEntity hound = P.Map._livingEntityDictionary.Values.Single(m => !before.Contains(m.LivingEntityID));
                Spell fireball = Spell.GetNewSpellBySpellType(SpellType.FIREBALL);
                // Cast from the player's own centre, so the blast reaches both the player and the
                // hound beside them.
                Assert.True(fireball.AttemptCast(P.Map, P, P.CurGlobalCenter, Vector2.UnitY, 1, 1f));
                _g.RunFramesUntil(() => P._statusEffects.Exists(e => e.EffectType == StatusEffectType.FIRE));
                // Health is recorded only once fire is on the player, so the drop measured next
                // comes from burning.
                float health = P.Health, houndHealth = hound.Health;
                int n = 0;
                _g.RunFramesUntil(() => ++n > 30);
                Assert.True(P.Health < health);
                Assert.True(hound.Health < houndHealth);
                // The hound, the burn and the lost health are cleared for later tests.
                P.Map.RemoveMob(hound);
                P.ClearNegativeStatusEffects();
                P.Health = P.MaxHealth;
            });
        }

        [Fact]
        public void BoundAndUnboundCapsulesLoadBackFromTheirSavedData()
        {
            _g.InWorld(() =>
            {
                // NULL covers the unbound capsule, and FIREBALL a bound one.
                foreach (var type in new[] { SpellType.NULL, SpellType.FIREBALL })
                {
                    var capsule = new XenoidCapsule();
                    if (type != SpellType.NULL)
                        capsule.BindSpell(Spell.GetNewSpellBySpellType(type));
                    var loaded = new XenoidCapsule();
                    // A round trip through the capsule's saved XML into a fresh capsule. The
                    // assert reads SpellType from GetBoundSpell, so even the unbound capsule must
                    // return a spell object whose type is NULL.
                    loaded.ReadXMLAttributes(XElement.Parse(InventoryItemHandler.GetItemXMLData(capsule)));
                    Assert.Equal(type, loaded.GetBoundSpell().SpellType);
                }
            });
        }

        [Fact]
        public void TheCushionedFeetAugmentationIsMadeAndFitsTheBootSlot()
        {
            _g.InWorld(() =>
            {
                // The cast assumes this item type is an ArmorItem.
                var feet = (ArmorItem)InventoryItemHandler.GetNewItemByItemType(InventoryItemType.AUG_IMPACT_COMPESATION_FOOT);
                feet.equipPlayer(P, true);
                // Assert.Same requires the very instance equipped, not an equal copy.
                Assert.Same(feet, P.Equipment.Boots);
                // The boot slot is emptied again so later tests find it as before.
                P.Equipment.UnequipSlot(Entities.Player.EquipSlot.BOOT);
            });
        }
    }
}
