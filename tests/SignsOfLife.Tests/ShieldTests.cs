/*
 * Drives a wooden shield through the running game in the shared "Game" fixture. One test raises
 * the shield and spawns a hog beside the player, then lets the hog attack. It checks that the hog
 * ends up stunned and that the player loses only the shield's share of the hog's melee damage. The
 * other test presses and releases the block action twice, waiting each time for the shield's hold
 * animation to reach "raisedIdle" and then settle back on "hold". Both set up in the same order:
 * add to inventory, equip as shield, equip as held item, press SHIELD_BLOCK.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SignsOfLife.Entities;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.HeldItems.Melee.Shields;
using SignsOfLife.Entities.Mobs;
using SignsOfLife.IO;
using Xunit;

namespace SignsOfLife.Tests
{
    /// <summary>A held shield, raised, takes the hits that land on it.</summary>
    [Collection("Game")]
    public class ShieldTests
    {
        /// <summary>
        /// Shared game fixture that xUnit injects for the "Game" collection; every test runs its
        /// body through InWorld and advances frames with RunFramesUntil.
        /// </summary>
        private readonly GameFixture _g;
        public ShieldTests(GameFixture g) { _g = g; }

        [Fact]
        public void RaisedShieldBlocksAHogsTusks()
        {
            _g.InWorld(() =>
            {
                PlayerEntity p = SpaceGame._playerEntity;
                // The factory returns a general item, so the cast throws if WOODEN_SHIELD produces
                // anything other than a Shield.
                var shield = (Shield)InventoryItemHandler.GetNewItemByItemType(InventoryItemType.WOODEN_SHIELD);
                p.GetInventory().AddItemAutoStackRandom(shield);
                // The shield goes both into the equipment slot and into the hand; cleanup undoes
                // both by passing null.
                p.Equipment.EquipShield(shield);
                p.EquipHeldItem(shield, false);
                KeyBindingsHandler.PerformAction(BindableAction.SHIELD_BLOCK, ActionState.PRESSED, p, new GameTime(), SpaceGame._hud, null, 0, 0);
                // Snapshot taken before spawning, so the Except below isolates the new creature;
                // Single fails if the command added no hog or more than one.
                var before = SpaceGame._map._livingEntityDictionary.Values.ToList();
                CommandHandler.HandleCommand("/SPAWN hog");
                Hog hog = SpaceGame._map._livingEntityDictionary.Values.Except(before).OfType<Hog>().Single();
                hog.PooBrain = true;
                // Centres the hog 60 px right of the player's centre with its bottom 8 px above
                // the player's bottom; e.g. p.X 1000, p.Width 32, hog.Width 64 gives hog.X = 1000
                // + 16 + 60 - 32 = 1044.
                SpaceGame._map.Teleport(hog, new Vector2(p.X + p.Width / 2 + 60 - hog.Width / 2, p.Y + p.Height - hog.Height - 8));
                // No frame cap here; the wait ends only once the hog has landed and the player's
                // held-item rig exists.
                _g.RunFramesUntil(() => hog.IsOnGround() && p._heldItemRig != null);
                // Read after settling, so the later drop in health counts only this attack.
                float health = p.Health;
                // The hog stands to the player's right, so the leftward attack faces the player.
                hog.PerformAction(LivingEntityAction.ATTACK_LEFT, 1000, 1000);
                _g.RunFramesUntil(() =>
                {
                    // The shield raised toward the hog's front, low where its tusks strike.
                    Vector2 aim = SpaceGame.GetCamera().WorldToScreen(new Vector2(hog.X, hog.Y + hog.Height - 20));
                    // The real mouse is moved on every frame, so the aim keeps tracking the hog
                    // until the hit lands and health drops.
                    Mouse.SetPosition((int)aim.X, (int)aim.Y);
                    return p.Health < health;
                });
                // Countered: the hog flinches and the shield lets through only its share of the hit.
                Assert.Equal(LivingEntityAction.STUN, hog.CurLivingEntityAction);
                // Precision 1 compares to one decimal place; e.g. health 100, melee damage 10,
                // modifier 0.5 expects 95.0.
                Assert.Equal(health - hog._meleeDamage * shield.DamageModifier, p.Health, 1);
                // Release the block, unequip both slots, then wait until nothing is displayed as
                // held.
                KeyBindingsHandler.PerformAction(BindableAction.SHIELD_BLOCK, ActionState.RELEASED, p, new GameTime(), SpaceGame._hud, null, 0, 0);
                p.Equipment.EquipShield(null);
                p.EquipHeldItem(null, false);
                _g.RunFramesUntil(() => p._displayingHeldItem == null);
            });
        }

        [Fact]
        public void ALoweredShieldRaisesAgain()
        {
            _g.InWorld(() =>
            {
                PlayerEntity p = SpaceGame._playerEntity;
                var shield = (Shield)InventoryItemHandler.GetNewItemByItemType(InventoryItemType.WOODEN_SHIELD);
                p.GetInventory().AddItemAutoStackRandom(shield);
                p.Equipment.EquipShield(shield);
                p.EquipHeldItem(shield, false);
                // The finally runs the same cleanup when an assert fails, so later tests start
                // without a shield.
                try
                {
                    for (int i = 0; i < 2; i++)
                    {
                        // Reset on each pass but shared by both waits, so the raise has up to 300
                        // evaluations and the lower gets the rest up to 600 in total.
                        int frames = 0;
                        KeyBindingsHandler.PerformAction(BindableAction.SHIELD_BLOCK, ActionState.PRESSED, p, new GameTime(), SpaceGame._hud, null, 0, 0);
                        _g.RunFramesUntil(() => shield._holdAnimationPlayer.CurrentAnimation == "raisedIdle" || ++frames > 300);
                        // Tells a real raise apart from the 300-frame cap ending the wait.
                        Assert.Equal("raisedIdle", shield._holdAnimationPlayer.CurrentAnimation);
                        KeyBindingsHandler.PerformAction(BindableAction.SHIELD_BLOCK, ActionState.RELEASED, p, new GameTime(), SpaceGame._hud, null, 0, 0);
                        // Nothing is asserted after lowering; a lowered shield that fails to rise
                        // again shows up at the second pass's check above.
                        _g.RunFramesUntil(() => (shield._holdAnimationPlayer.CurrentAnimation == "hold" && !shield._holdAnimationPlayer.Transitioning) || ++frames > 600);
                    }
                }
                finally
                {
                    // Released again here as well, so a failure between press and release never
                    // leaves the block held.
                    KeyBindingsHandler.PerformAction(BindableAction.SHIELD_BLOCK, ActionState.RELEASED, p, new GameTime(), SpaceGame._hud, null, 0, 0);
                    p.Equipment.EquipShield(null);
                    p.EquipHeldItem(null, false);
                    _g.RunFramesUntil(() => p._displayingHeldItem == null);
                }
            });
        }
    }
}
