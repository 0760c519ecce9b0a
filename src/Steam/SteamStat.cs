using System;

namespace SignsOfLife.Steam
{
    /// <summary>
    /// A counted Steam stat tied to an achievement: the achievement unlocks at MaxVal, and Steam
    /// shows progress on the first count and on every IndicationMod-th one.
    /// </summary>
    class SteamStat
    {
        public String ID;
        public String CheevID;
        public int Count;
        public uint MaxVal;
        public int IndicationMod;

        public SteamStat(String id, String cheevId, uint maxVal, int indicationMod)
        {
            this.ID = id;
            this.CheevID = cheevId;
            this.MaxVal = maxVal;
            this.IndicationMod = indicationMod;
        }
    }
}
