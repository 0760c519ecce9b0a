/*
 * Holds one gun's stats as private fields, each exposed by a plain get/set property with no checks
 * and no derived values. Most firing stats come in pairs: a base value and an Alt value, kept in
 * separate fields so the two never share storage. There is no constructor, so until a loader or
 * caller sets them every number is 0, both strings are null and every flag is false.
 */
namespace SignsOfLife.XML
{
    class GunData
    {
        int _itemID;
        string _name;
        string _description;
        int _clipSize;
        float _minDamage;
        float _maxDamage;
        float _minSpread;
        float _maxSpread;
        float _altMinSpread;
        float _altMaxSpread;
        float _handlingSpeed;
        float _kick;
        float _altKick;
        /// <summary>
        /// _rateOfFire and _altRateOfFire back the properties FireDelay and AltFireDelay further
        /// down; no property is named RateOfFire.
        /// </summary>
        float _rateOfFire;
        float _altRateOfFire;
        float _burstIntervalDelay;
        float _altBurstIntervalDelay;
        float _weight;
        float _energyCostPerShot;
        int _numPellets;
        float _movementAimingPenalty;
        bool _recoilOnFire;
        bool _altRecoilOnFire;
        float _gunDamageModifier;
        float _altGunDamageModifier;
        float _chargeTime;
        float _altChargeTime;

        public int ItemID
        {
            get { return _itemID; }
            set { _itemID = value; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        public int ClipSize
        {
            get { return _clipSize; }
            set { _clipSize = value; }
        }

        /// <summary>
        /// MinDamage and MaxDamage, like the spread pairs, are set independently. Nothing here
        /// keeps the minimum at or below the maximum, so code that picks a value between them must
        /// handle either order.
        /// </summary>
        public float MinDamage
        {
            get { return _minDamage; }
            set { _minDamage = value; }
        }

        public float MaxDamage
        {
            get { return _maxDamage; }
            set { _maxDamage = value; }
        }

        public float MinSpread
        {
            get { return _minSpread; }
            set { _minSpread = value; }
        }

        public float MaxSpread
        {
            get { return _maxSpread; }
            set { _maxSpread = value; }
        }

        public float AltMinSpread
        {
            get { return _altMinSpread; }
            set { _altMinSpread = value; }
        }

        public float AltMaxSpread
        {
            get { return _altMaxSpread; }
            set { _altMaxSpread = value; }
        }

        public float HandlingSpeed
        {
            get { return _handlingSpeed; }
            set { _handlingSpeed = value; }
        }

        public float Kick
        {
            get { return _kick; }
            set { _kick = value; }
        }

        public float AltKick
        {
            get { return _altKick; }
            set { _altKick = value; }
        }

        /// <summary>
        /// FireDelay reads and writes _rateOfFire. The value is stored unchanged, with no
        /// conversion between a delay and a rate, so callers get back whatever unit the loader
        /// supplied.
        /// </summary>
        public float FireDelay
        {
            get { return _rateOfFire; }
            set { _rateOfFire = value; }
        }

        /// <summary>
        /// AltFireDelay maps to _altRateOfFire in the same way.
        /// </summary>
        public float AltFireDelay
        {
            get { return _altRateOfFire; }
            set { _altRateOfFire = value; }
        }

        public float BurstIntervalDelay
        {
            get { return _burstIntervalDelay; }
            set { _burstIntervalDelay = value; }
        }

        public float AltBurstIntervalDelay
        {
            get { return _altBurstIntervalDelay; }
            set { _altBurstIntervalDelay = value; }
        }

        public float Weight
        {
            get { return _weight; }
            set { _weight = value; }
        }

        public float EnergyCostPerShot
        {
            get { return _energyCostPerShot; }
            set { _energyCostPerShot = value; }
        }

        /// <summary>
        /// Integer count that stays 0 when never set.
        /// </summary>
        public int NumPellets
        {
            get { return _numPellets; }
            set { _numPellets = value; }
        }

        public float MovementAimingPenalty
        {
            get { return _movementAimingPenalty; }
            set { _movementAimingPenalty = value; }
        }

        /// <summary>
        /// RecoilOnFire and AltRecoilOnFire are separate flags, one per mode, and both start false.
        /// </summary>
        public bool RecoilOnFire
        {
            get { return _recoilOnFire; }
            set { _recoilOnFire = value; }
        }

        public bool AltRecoilOnFire
        {
            get { return _altRecoilOnFire; }
            set { _altRecoilOnFire = value; }
        }

        public float GunDamageModifier
        {
            get { return _gunDamageModifier; }
            set { _gunDamageModifier = value; }
        }

        public float AltGunDamageModifier
        {
            get { return _altGunDamageModifier; }
            set { _altGunDamageModifier = value; }
        }

        /// <summary>
        /// ChargeTime and AltChargeTime are independent and start at 0, like the other floats.
        /// </summary>
        public float ChargeTime
        {
            get { return _chargeTime; }
            set { _chargeTime = value; }
        }

        public float AltChargeTime
        {
            get { return _altChargeTime; }
            set { _altChargeTime = value; }
        }
    }
}
