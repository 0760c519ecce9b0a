/*
 * Wind state: whether wind blows, and a direction that starts at −1.
 */
namespace SignsOfLife.Maps
{
    internal class Weather
    {
        public bool WindBlowing;

        public int WindDirection = -1;
    }
}
