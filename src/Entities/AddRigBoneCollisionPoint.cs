/*
 * Pairs a bone collision point with the AdditionalRig it belongs to, which is set at construction
 * and can be replaced through the property.
 */
namespace SignsOfLife.Entities
{
    class AddRigBoneCollisionPoint : BoneCollisionPoint
    {
        public AddRigBoneCollisionPoint(AdditionalRig additionalRig)
        {
            _additionalRig = additionalRig;
        }

        public AdditionalRig AdditionalRig
        {
            get { return _additionalRig; }
            set { _additionalRig = value; }
        }

        AdditionalRig _additionalRig;
    }
}
