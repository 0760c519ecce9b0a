
/*
 * A crystal nug variant that keeps the parent's behavior and changes only its name, type tag,
 * sprite offset and the animations it registers.
 */
namespace SignsOfLife.Entities
{
    class CrystalNugBaby : CrystalNug
    {
        #region Private Fields

        private float _curSpookedTime = 0.0f;
        private float _spookedTime = 8000.0f;
        #endregion
        #region Public Constructors
        public CrystalNugBaby()
           : base("Crystal Nug Baby", 12, 15, 0)
        {
            Name = "Crystal Nug Baby";
            _livingEntityType = LivingEntityType.CRYSTAL_NUG_BABY;

            // The offsets add to what the base constructor set, so they shift drawing relative to
            // the parent's alignment rather than replacing it.
            _animationOffsetX += 9;
            _animationOffsetY += 8;
        }
        #endregion
        #region Protected Methods


        /// <summary>
        /// Registers five animations by key; lookups elsewhere must use these same keys, such as
        /// "idle" or "die".
        /// </summary>
        protected override void LoadAnimations()
        {
            AddAnimation("idle", ContentHandler.GetAnimation("Animations/Mobs/CrystalNug/crystal_nugger_idle_scaledTest"));
            AddAnimation("walk", ContentHandler.GetAnimation("Animations/Mobs/CrystalNug/crystal_nugger_walk_scaledTest"));
            AddAnimation("play", ContentHandler.GetAnimation("Animations/Mobs/CrystalNug/crystal_nugger_play_scaledTest"));
            AddAnimation("sleep", ContentHandler.GetAnimation("Animations/Mobs/CrystalNug/crystal_nugger_sleep_scaledTest"));
            AddAnimation("die", ContentHandler.GetAnimation("Animations/Mobs/CrystalNug/crystal_nugger_death_scaledTest"));
        }


        #endregion
    }
}
