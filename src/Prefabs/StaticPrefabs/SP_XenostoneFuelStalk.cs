using Microsoft.Xna.Framework;

namespace SignsOfLife.Prefabs.StaticPrefabs
{
    /// <summary>
    /// Glowing xenostone stalk whose bulb holds xenite fuel. Xenite pistols drain it ("depleted");
    /// a hit breaks it ("destroyed").
    /// </summary>
    class SP_XenostoneFuelStalk : LoadedPrefab
    {
        static int[,] _myTileData = new int[,]
        {
            { 0, 0 },
            { 0, 0 },
            { 0, 0 }
        };

        public SP_XenostoneFuelStalk()
        {
            Name = "Xenostone Fuel Stalk";
            Description = "A stalk of xenostone ending in a bulb that glows with stored energy.";
            CodexCategory = "Strange Environmental";
            AnimationType = PrefabAnimationType.SPRITER;
            SpriterAnimator = Spriter.SpriterUtils.LoadSpriterAnimator("Spriter/Structures/Environmental/XenostoneFuelStalk/xenostoneFuelStalk");
            HorizontalAnchor = DrawAnchor.CENTER_ALIGNED;
            VerticalAnchor = DrawAnchor.BOTTOM_ALIGNED;
            _tileData = _myTileData;
            StaticPrefabType = StaticPrefabType.XENOSTONE_FUEL_STALK_0;
            AnimationWidth = 64;
            AnimationHeight = 96;
            SetDrawBounds(new Rectangle(-32, -96, 64, 96));
            SetState("charged", false);
            _density = 64;
            CanBeShot = true;
            CanFlip = true;
            DrawsInSpriteBatch = true;
        }

        public void Deplete()
        {
            SetState("depleted", true);
        }

        public override void SetState(string state, bool networkUpdate, int alternateID = 0)
        {
            State = state;
            switch (state)
            {
                case "charged":
                case "depleted":
                case "destroyed":
                    SpriterAnimator.Play(state);
                    break;
            }
            base.SetState(state, networkUpdate, alternateID);
        }

        public override void Damage(Entities.DynamicEntity entityDamager, Vector2 position, int pickPower)
        {
            base.Damage(entityDamager, position, pickPower);
            if (State != "destroyed" && Network.NetworkUtils.IsHost)
            {
                SetState("destroyed", true);
            }
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            if (State == "charged" && Map != null)
            {
                Map.LightRadiusSimple(GlobalCenter, 4);
            }
        }
    }
}
