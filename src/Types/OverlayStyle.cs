/*
 * Overlay style stored in a byte: NULL is 0 and ORE is 1.
 */
namespace SignsOfLife.Types
{
    public enum OverlayStyle : byte
    {
        NULL,
        ORE
    }
}
