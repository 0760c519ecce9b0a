using SignsOfLife.Entities;
using SignsOfLife.Utils;

namespace SignsOfLife.Maps
{
    /// <summary>
    /// One creature of a spawn group, picked by weight.
    /// </summary>
    class WeightedRandomLivingEntity : IWeighted
    {
        public LivingEntityType LivingEntityType;
        public bool CanHang;
        public bool MustHang;
        private int _weight = 1;

        public int Weight
        {
            get { return this._weight; }
            set { this._weight = value; }
        }
    }
}
