namespace TerrainGeneratorShared.Items
{
  /// <summary>
  /// An item of an item group, by its unique id ("mod.item").
  /// </summary>
  public class ItemData
  {
    public string ItemUUID;
  }
}
