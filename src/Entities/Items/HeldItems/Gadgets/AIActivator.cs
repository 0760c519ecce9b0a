namespace SignsOfLife.Entities.Items.HeldItems.Gadgets
{
    /// <summary>
    /// The MEG module that wakes the player's AI assistant; owning it goes with the
    /// HASAIACTIVATOR flag.
    /// </summary>
    class AIActivator : MegTool
    {
        public AIActivator()
            : base("meg_ai_activator", "AI Activator", "The MEG's link to your AI assistant.", InventoryItemType.AI_ACTIVATOR)
        {
        }
    }
}
