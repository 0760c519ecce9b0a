using Microsoft.Xna.Framework;

namespace SignsOfLife.Prefabs.StaticPrefabs
{
    /// <summary>
    /// Grav lift emitter set into the ceiling. Its chunk keeps the column of air below it as a
    /// lift that carries players; the column is measured again as the tiles below change.
    /// </summary>
    class SP_GravLift : RiggedStaticPrefab
    {
        private const float LIFT_REFRESH_MS = 1000f;

        private static int[,] _tileData = new int[1, 2] { { 999, 999 } };

        private float _liftRefreshMS;

        public SP_GravLift() : this("Grav Lift", _tileData, StaticPrefabType.GRAV_LIFT, "Animations/Prefabs/StaticPrefabs/GravLift/grav_lift_")
        {
        }

        protected SP_GravLift(string prefabName, int[,] tileData, StaticPrefabType staticPrefabType, string animationPathPrefix) : base(prefabName, tileData, staticPrefabType)
        {
            AddAnimations(animationPathPrefix, "idle");
            _requiresFloor = false;
            _attachedToCeiling = true;
            State = "idle";
            Description = "A gravity lift. It lifts anything below it up to the ceiling.";
            CodexCategory = "Human Technology";
        }

        public override void AddedToMap()
        {
            base.AddedToMap();
            if (CurChunk != null)
            {
                CurChunk.UpdateGravLiftRects();
            }
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            _liftRefreshMS -= (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            if (_liftRefreshMS <= 0 && CurChunk != null)
            {
                _liftRefreshMS = LIFT_REFRESH_MS;
                CurChunk.UpdateGravLiftRects();
            }
        }
    }
}
