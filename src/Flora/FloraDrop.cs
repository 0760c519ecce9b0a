namespace SignsOfLife.Flora
{
    /// <summary>
    /// An item a broken plant always drops at one of its bones, from the flora JSON.
    /// </summary>
    class FloraDrop
    {
        public string DropBoneName { get; set; }

        /// <summary>
        /// Mod prefix and item identifier, as InventoryItemHandler looks items up.
        /// </summary>
        public string FullUniqueIdentifier { get; set; }

        public int Quantity { get; set; } = 1;
    }
}
