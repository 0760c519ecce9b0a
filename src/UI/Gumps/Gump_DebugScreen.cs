
namespace SignsOfLife.UI.Gumps
{
}
