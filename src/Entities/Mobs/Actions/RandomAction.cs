namespace SignsOfLife.Entities.Mobs.Actions
{
    /// <summary>
    /// Used to create a random mapping for an action entities starts doing when idle  
    /// </summary>
    class RandomAction
    {
        public LivingEntityAction LivingEntityAction;

        //relative weight to other possible actions 
        public float RandomWeighting;
        /// <summary>
        /// Both durations are in milliseconds; the constructor does not check that min is at most
        /// max.
        /// </summary>
        public int MinDurationMS;
        public int MaxDurationMS;

        public RandomAction(LivingEntityAction livingEntityAction, float randomWeighting, int minDuration, int maxDuration)
        {
            LivingEntityAction = livingEntityAction;
            RandomWeighting = randomWeighting;
            MinDurationMS = minDuration;
            MaxDurationMS = maxDuration;

        }
    }
}
