/*
 * Placeable drawn through a Demina AnimationPlayer rather than a single sprite. The constructor
 * creates the player and hooks it to the overridable KeyframeTriggerEvent. Update advances the
 * player after the base update, and DrawInWorld draws it at the entity position plus animation
 * offsets and the map's loop offset.
 */
using Demina;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Maps;

namespace SignsOfLife.Entities.Items.Placeables.RiggedPlaceables
{
  class RiggedPlaceable : Placeable
  {
    protected AnimationPlayer _animationPlayer;

    public RiggedPlaceable(string itemName, string spriteName) : base(itemName, spriteName) 
    {
      _animationPlayer = new AnimationPlayer();
      _animationPlayer.KeyframeTriggerEvent += KeyframeTriggerEvent;

      SetAllSprites(SpriteBounds);
    }

    /// <summary>
    /// Does nothing here; subclasses override it to react when the animation hits a trigger
    /// keyframe.
    /// </summary>
    protected virtual void KeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e)
    {

    }

    public override void Update(GameTime gameTime, Map map)
    {
      base.Update(gameTime, map);

      _animationPlayer.Update(gameTime);
    }

    public override void DrawInWorld(SpriteBatch spriteBatch)
    {
      // draw looped entities to left and right
      float offsetX = _map.DetermineEntityLoopOffsetX(this);

      Vector2 drawPos = new Vector2(offsetX + DisplayPos.X + _animationOffsetX, DisplayPos.Y + _animationOffsetY);
      // Color.White applies no tint, so sprite colours are drawn unchanged.
      _animationPlayer.Draw(ref spriteBatch, Color.White, drawPos);
    }

    
  }
}
