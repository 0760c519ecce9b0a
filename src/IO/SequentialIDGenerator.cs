namespace SignsOfLife.IO
{
    class SequentialIDGenerator
    {
        private uint _NewID;

        public SequentialIDGenerator(uint firstID = 16)
        {
            _NewID = firstID;
        }

        /// <summary>
        /// Provides sequential unique IDs (in ascending order), starting at the first ID given.
        /// Useful for when you want to ensure that you have unique "unsigned" IDs.
        /// </summary>
        public uint NextID
        {
            // Returns the current value, then increments; in an unchecked context uint wraps to 0
            // after uint.MaxValue.
            get { return _NewID++; }
        }
    }
}
