using System.Collections.Generic;

namespace SignsOfLife.Prefabs.StaticPrefabs.PioneerStation.ComputerScreens
{
    /// <summary>
    /// One category page of the research screen: its button and the research projects in it.
    /// </summary>
    class CS_ResearchCategory
    {
        public string Name;
        public CS_Button Button;
        public List<ResearchProgress> AllResearchProgress = new List<ResearchProgress>();
        public int SelectedIndex;

        public CS_ResearchCategory(string name, CS_Button button)
        {
            Name = name;
            Button = button;
        }

        public void AddResearchProgress(ResearchProgress researchProgress)
        {
            AllResearchProgress.Add(researchProgress);
        }
    }
}
