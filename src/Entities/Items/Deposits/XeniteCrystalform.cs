/*
 * A crystal deposit that fades out once struck: any hit drops its health straight to 1, and Update
 * then lowers a light strength from 1 toward 0. While that strength is above zero, the map gets a
 * simple light at the centre whose radius is ten times the strength. During the fade, DrawInWorld
 * overlays the unstable sprite tinted by the same value. It has empty drop lists and no particle
 * effects.
 */
using System.Collections.Generic;
using SignsOfLife.Maps;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SignsOfLife.Entities.Items.Deposits
{
    class XeniteCrystalform : Deposit
    {
        public static string _fullSpriteName = "xenite_crystalform_unstable";
        public static string _smallSpriteName = "xenite_crystalform_depleted";
        private static List<InventoryItemType> _commonDrops = new List<InventoryItemType>();
        private static List<InventoryItemType> _rareDrops = new List<InventoryItemType>();

        private Rectangle _unstableBounds;
        private float _lightAlpha;

        public XeniteCrystalform() 
            : base(_fullSpriteName, null, _smallSpriteName, 1, 6, _commonDrops, _rareDrops, 3)
        {
            Name = "Strange Crystal Form";
            NewInventoryItemType = InventoryItemType.XENITE_CRYSTALFORM;
            _unstableBounds = ContentHandler.GetItemTextureBounds(_fullSpriteName);
            _lightAlpha = 1f;
        }

        public override void Update(GameTime gameTime, Map map)
        {
            base.Update(gameTime, map);

            if (_health <= 1)
            {
                // Subtracting elapsed seconds makes the fade last one second of game time; for
                // example, a 16 ms frame moves the strength from 1 to 0.984 and the light radius
                // from 10 to 9.84.
                _lightAlpha -= (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000d);
                if (_lightAlpha < 0)
                    _lightAlpha = 0;
            }

            if (_lightAlpha > 0)
                map.LightRadiusSimple(CurGlobalCenter, (10f * _lightAlpha));
        }

        public override void Damage(Vector2 position, int pickPower)
        {
            // Both position and pickPower are ignored, so a single hit of any power starts the
            // fade.
            SetHealth(1, true);
        }

        public override void DrawInWorld(SpriteBatch spriteBatch)
        {
            base.DrawInWorld(spriteBatch);

            if(_lightAlpha > 0 && _lightAlpha < 1)
                spriteBatch.Draw(InventoryTexture, Pos, _unstableBounds, Color.White * _lightAlpha);
        }

        protected override void PlayDamagedParticleEffect(Vector2 position)
        {
        }

        protected override void PlayBrokeParticleEffect()
        {
        }
    }
}
