/*
 * A chat line with two millisecond countdowns: VisibleTime controls display while the chat window
 * is closed and TimeRemaining while it is open, and each fades Alpha over its last second.
 */
using Microsoft.Xna.Framework;

namespace SignsOfLife
{
  class PlayerChatLine
  {
    public string Message = "";
    public int VisibleTime = 0;
    public int TimeRemaining = 0;
    public float Alpha = 1f;

    public PlayerChatLine(string message, int visibleTime, int totalTime)
    {
      Message = message;
      VisibleTime = visibleTime;
      TimeRemaining = totalTime;
    }

    public void Update(GameTime gameTime, bool chatWindowOpen)
    {
      TimeRemaining -= gameTime.ElapsedGameTime.Milliseconds;
      VisibleTime -= gameTime.ElapsedGameTime.Milliseconds;
      if(chatWindowOpen)
      {
        Alpha = 1f;
        if(TimeRemaining < 1000)
        {
          Alpha = TimeRemaining / 1000f;
        }
      }
      else
      {
        // When closed, Alpha is not reset to 1 and keeps its previous value until the fade begins.
        if(VisibleTime < 1000)
        {
          Alpha = VisibleTime / 1000f;
        }
      }
    }

    /// <summary>
    /// Only VisibleTime counts here, even when the chat window is open.
    /// </summary>
    public bool IsVisible()
    {
      if(VisibleTime > 0)
      {
        return true;
      }

      return false;
    }
  }
}
