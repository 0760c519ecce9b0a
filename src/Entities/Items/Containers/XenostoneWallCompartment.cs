/*
 * A wall compartment container that is drawn with its own animation player instead of a static
 * texture. Opening the container plays "open", and closing plays "close" only if the compartment
 * is open or opening. Update advances the animation and keeps the item floating. Drawing limits
 * the animation to the item's rectangle by setting a scissor rectangle and restoring the old one
 * afterwards.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Maps;
using SignsOfLife.UI;
using SignsOfLife.UI.Containers;
using SignsOfLife.Utils;
using Demina;


namespace SignsOfLife.Entities.Items.Containers {
    class XenostoneWallCompartment : ContainerItem {

        /// <summary>
        /// Created in the constructor before any AddAnimation call, since AddAnimation passes
        /// straight through to this player.
        /// </summary>
        protected AnimationPlayer _animationPlayer;

        public XenostoneWallCompartment()
            : base(0, 0, new XenostoneWallCompartmentContainer(100, 100), ContentHandler.GetItemTextureBounds("container_xenostone_wall_compartment")) {

            Name = "Strange Wall Compartment";
            Description = "Some kind of wall compartment of unknown purpose.";
            GetContainerUI().SetPhysicalItem(this);
            StandOn = false;
            // Unlike the pumpkin bucket, this compartment cannot be stood on.
            StandOnOptional = false;

            NewInventoryItemType = InventoryItemType.XENOSTONE_WALL_COMPARTMENT;

            _animationPlayer = new AnimationPlayer();
            AddAnimation("closed", ContentHandler.GetAnimation("Animations/RiggedItems/XenostoneWallCompartment/xenostone_wall_compartment_default"));
            AddAnimation("close", ContentHandler.GetAnimation("Animations/RiggedItems/XenostoneWallCompartment/xenostone_wall_compartment_close"));
            AddAnimation("open", ContentHandler.GetAnimation("Animations/RiggedItems/XenostoneWallCompartment/xenostone_wall_compartment_open"));
            _animationPlayer.StartAnimation("closed", false);
            // The offsets centre the rig on the item: a 40 by 30 item gives offsets of 20 and 15.
            _animationOffsetX = Width / 2;
            _animationOffsetY = Height / 2;


        }

        public override void Opened() {
            base.Opened();
            _animationPlayer.TransitionToAnimation("open", 0.25f);
        }

        public override void Closed() {
            base.Closed();
            // This check stops a "close" animation from playing when the compartment is shut but
            // was never opened, for example while it is still on "closed".
            if (_animationPlayer.CurrentAnimation == "open" || _animationPlayer.TransitionAnimation == "open") {
                _animationPlayer.TransitionToAnimation("close", 0.25f);
            }
        }

        public void AddAnimation(string animationName, Animation animation) {
            _animationPlayer.AddAnimation(animationName, animation);
        }

        public override void Update(GameTime gameTime, Map map) {
            base.Update(gameTime, map);
            _animationPlayer.Update(gameTime);
            // Set after the base update on every frame, so the compartment stays floating even if
            // the base logic changes this flag.
            Floating = true;

        }

        public override void DrawInWorld(SpriteBatch spriteBatch) {
            float offsetX = _map.DetermineEntityLoopOffsetX(this);
            // The clip rectangle uses the world X and Y without the loop offset, while the draw
            // position below includes it.
            Rectangle screenRect = new Rectangle((int)X, (int)Y, Width, Height);
            // The camera returns the part of the item's rectangle that lies on screen, and this
            // becomes the scissor area.
            Rectangle camRect = SpaceGame.GetCamera().GetScreenIntersection(screenRect);
            Rectangle oldScissorRect = spriteBatch.GraphicsDevice.ScissorRectangle;
            spriteBatch.GraphicsDevice.ScissorRectangle = camRect;
            Vector2 dispPos = new Vector2(offsetX + DisplayPos.X + _animationOffsetX, DisplayPos.Y + _animationOffsetY);
            _animationPlayer.Draw(ref spriteBatch, Color.White, dispPos);
            // Restores the previous scissor rectangle so that the clipping does not affect
            // anything drawn after this item.
            spriteBatch.GraphicsDevice.ScissorRectangle = oldScissorRect;
        }


    }
}
