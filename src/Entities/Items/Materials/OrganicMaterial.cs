/*
 * A Material subtype for organic goods that passes the name to the base and sets the auto-organize
 * string to hunter.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using SignsOfLife.Audio;
using SignsOfLife.Particles;

namespace SignsOfLife.Entities.Items.Materials
{
    class OrganicMaterial : Material
    {
        public OrganicMaterial(string name)
            : base(name)
        {
            AutoOrganizeString = "hunter";
        }
    }
}
