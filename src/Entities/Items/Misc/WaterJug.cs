/*
 * Declares a class whose only member is an empty parameterless constructor.
 */
namespace SignsOfLife.Entities.Items.Misc
{
  class WaterJug
  {

    public WaterJug()
    {

    }

  }
}
