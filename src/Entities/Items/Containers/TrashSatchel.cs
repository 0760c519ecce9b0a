namespace SignsOfLife.Entities.Items.Containers
{
    class TrashSatchel : AutoOrganizeContainer
    {
        public TrashSatchel() : base(InventoryItemType.TRASH_SATCHEL, "Trash Satchel", new BagContainer(100, 100), "container_leather_satchel")
        {
            Name = "Trash Satchel";
            Description = "A scruffy bag for things you would rather not carry around in plain sight.";
            HiddenFromPlayer = true;
            CanDelete = false;
            AutoOrganizeString = "trash";
        }
    }
}
