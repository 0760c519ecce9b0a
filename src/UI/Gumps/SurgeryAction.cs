using SignsOfLife.Entities.Items.Armor;
using SignsOfLife.Prefabs.StaticPrefabs;

namespace SignsOfLife.UI.Gumps
{
    /// <summary>
    /// One step of a queued cybernetic surgery; append and fuse steps carry the implant going in.
    /// </summary>
    class SurgeryAction
    {
        public SurgeryActionType SurgeryActionType;
        public CyberneticImplant Implant;

        public SurgeryAction(SurgeryActionType surgeryActionType)
        {
            SurgeryActionType = surgeryActionType;
        }
    }
}
