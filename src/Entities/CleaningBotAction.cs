/*
 * Lists the states a cleaning bot's action can take: walking either way, standing, idling,
 * cleaning and dying.
 */
using SignsOfLife.Maps;
using Microsoft.Xna.Framework;
using SignsOfLife.Utils;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Newtonsoft.Json.Linq;
using SignsOfLife.Prefabs.StaticPrefabs;
using SignsOfLife.Camera;

namespace SignsOfLife.Entities
{
    enum CleaningBotAction
    {
        WALK_LEFT,
        WALK_RIGHT,
        STAND,
        IDLE,
        CLEAN,
        DEATH
    }
}
