using SignsOfLife.Input;

namespace SignsOfLife.UI.Gumps
{
}
