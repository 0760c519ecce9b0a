/*
 * Holds an achievement's ID and whether it is achieved; Achieved starts false.
 */
using System;

namespace SignsOfLife.Steam
{
    class Achievement
    {
        public String ID;
        public Boolean Achieved;

        public Achievement(String id)
        {
            this.ID = id;
        }
    }
}
