/*
 * Back armor that drives a glider animation from the wearer's motion on each equipped update. In
 * the air, moving in the facing direction with positive Y velocity, holding space and with no
 * disrupt time left deploys it; landing or losing any of these retracts it. KeyframeTriggerEvent
 * chains deploy into glide and retract into default as each completes. While glide or deploy plays
 * outside a transition, the wearer's vertical velocity is pinned and the wearer is moved into its
 * suspend animation.
 */
using SignsOfLife.Entities.StatusEffects;
using Demina;
using Microsoft.Xna.Framework;
using SignsOfLife.Entities.Items.Armor;

namespace SignsOfLife.Entities.Items.Equipment
{
	internal class Backglider : RiggedBackArmor
	{
		public Backglider ()
			: base ("backpack_backGlider", "Backglider")
		{
			NewInventoryItemType = InventoryItemType.BACKGLIDER;
			_animationPlayer.AddAnimation ("default", ContentHandler.GetAnimation ("Animations/Equipment/Backglider/backGlider_default"));
			_animationPlayer.AddAnimation ("glide", ContentHandler.GetAnimation ("Animations/Equipment/Backglider/backGlider_glide"));
			_animationPlayer.AddAnimation ("deploy", ContentHandler.GetAnimation ("Animations/Equipment/Backglider/backGlider_deploy"));
			_animationPlayer.AddAnimation ("retract", ContentHandler.GetAnimation ("Animations/Equipment/Backglider/backGlider_retract"));
			_animationPlayer.StartAnimation ("default", false);

			AnimationOffset = new Vector2 (200, 0);
		}

		protected override void KeyframeTriggerEvent (object sender, KeyframeTriggerEventArgs e)
		{
			if (e.TriggerString == "animationComplete") {
				if (_animationPlayer.CurrentAnimation == "deploy") {
					_animationPlayer.TransitionToAnimation ("glide", 0.05f);
				} else if (_animationPlayer.CurrentAnimation == "retract") {
					_animationPlayer.TransitionToAnimation ("default", 0.125f);
				}
			}
		}

		public override void UpdateEquipped (GameTime gameTime, PlayerEntity playerEntity)
		{
			_animationPlayer.Update (gameTime);

			if (playerEntity.IsOnGround ()) {
				// Waiting for Transitioning to clear, and skipping when already default or
				// retracting, keeps a retract from being restarted every frame.
				if (!_animationPlayer.Transitioning && _animationPlayer.CurrentAnimation != "default" && _animationPlayer.CurrentAnimation != "retract") {
					_animationPlayer.TransitionToAnimation ("retract", 0.25f);
				}
			} else {
				bool gliding = false;
				// Zero horizontal velocity never counts as gliding.
				if ((playerEntity.FacingLeft && playerEntity.VelX < 0) || (!playerEntity.FacingLeft && playerEntity.VelX > 0)) {
					gliding = true;
				}

				if (gliding && playerEntity.Velocity.Y > 0 && playerEntity.HoldingSpace && playerEntity.DisruptTime <= 0) {
					if (!_animationPlayer.Transitioning && _animationPlayer.CurrentAnimation != "glide" && _animationPlayer.CurrentAnimation != "deploy") {
						_animationPlayer.TransitionToAnimation ("deploy", 0.05f);
					}
				} else {
					if (!_animationPlayer.Transitioning && _animationPlayer.CurrentAnimation != "default" && _animationPlayer.CurrentAnimation != "retract") {
						_animationPlayer.TransitionToAnimation ("retract", 0.25f);
					}
				}
			}

			if (!_animationPlayer.Transitioning && (_animationPlayer.CurrentAnimation == "glide" || _animationPlayer.CurrentAnimation == "deploy")) {
				// This is set each frame rather than added to, so fall speed stays at 0.5 whatever
				// it was before.
				playerEntity.VelY = 0.5f;

				if (!playerEntity._animationPlayer.Transitioning && playerEntity._animationPlayer.CurrentAnimation != "suspend") {
					playerEntity._animationPlayer.TransitionToAnimation ("suspend", .25f);
				}
			} else {
				// Any other state resets the wearer's gravity modifier to 1.0.
				playerEntity._gravityMod = 1.0f;
			}
		}
	}
}
