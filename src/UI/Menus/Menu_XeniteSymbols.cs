using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using SignsOfLife.Framework;
using SignsOfLife.Input;

namespace SignsOfLife.UI.Menus
{
}
