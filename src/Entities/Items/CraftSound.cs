/*
 * Names crafting sound kinds; WOOD is 0 and the default value.
 */
namespace SignsOfLife.Entities.Items
{
    internal enum CraftSound
    {
        WOOD,
        LIQUID
    }
}
