/*
 * Holds at most one captured creature in _curMob. On the host, an empty sphere in flight takes the
 * first non-player creature it touches out of the map and stops moving. A full sphere that was in
 * flight when it hit a tile puts its creature back at the spot where it landed. Stackable and Name
 * follow the captured state. Saving and network sync keep only the creature's type, so a loaded or
 * received sphere holds a freshly built creature of that type.
 */
using System.Globalization;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using SignsOfLife.Audio;
using SignsOfLife.Entities.Items.HeldItems.Throwables;
using SignsOfLife.Maps;
using SignsOfLife.Network;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.Items
{
    /// <summary>
    /// A capture sphere: thrown empty at a creature it suspends the creature inside itself;
    /// thrown full, the creature is let out where the sphere lands. Only empty spheres stack.
    /// </summary>
    class SuspensionSphere : Throwable
    {
        public LivingEntity _curMob;

        public SuspensionSphere() : base("suspension_sphere")
        {
            Name = "Suspension Sphere";
            Description = "Throw it at a creature to hold it in suspension; throw it again to let the creature out.";
            NewInventoryItemType = InventoryItemType.SUSPENSION_SPHERE;
            _hitsMobs = true;
        }

        protected override void HitLivingEntity(LivingEntity livingEntity)
        {
            // A capture needs all four conditions: the sphere is in flight, it is empty, the
            // creature is not a player, and the code runs on the host.
            if (!_thrown || _curMob != null || livingEntity is PlayerEntity || !NetworkUtils.IsHost)
            {
                return;
            }
            _curMob = livingEntity;
            _map.RemoveMob(livingEntity);
            _thrown = false;
            _itsSpinnin = false;
            Velocity = Vector2.Zero;
            // A full sphere must not stack, or merging stacks would lose the creature it holds.
            Stackable = false;
            Name = "Suspension Sphere (" + livingEntity.Name + ")";
            AudioHandler.PlayPositionalSoundFX("suspension_capture", CurGlobalCenter);
        }

        public override void Collided(IntPoint collidedTileLoc, BoxSide collidedSide, Vector2 velocityAtImpact, Vector2 collisionPoint)
        {
            // The flight state is read before the base call, so the release depends on whether the
            // sphere was thrown when it hit.
            bool wasThrown = _thrown;
            base.Collided(collidedTileLoc, collidedSide, velocityAtImpact, collisionPoint);
            if (wasThrown && _curMob != null && NetworkUtils.IsHost)
            {
                Release();
            }
        }

        void Release()
        {
            LivingEntity mob = _curMob;
            _curMob = null;
            mob.IsDead = false;
            // The creature is centered on the sphere with its feet level with the sphere's bottom.
            // For example, a creature 20 wide and 40 tall, under a sphere centered at x 100 with
            // its bottom at 300, lands at (90, 260).
            mob.Pos = new Vector2(CurGlobalCenter.X - mob.Width / 2f, Y + Height - mob.Height);
            _map.AddMobToWorld(mob, true, false);
            Stackable = true;
            Name = "Suspension Sphere";
            AudioHandler.PlayPositionalSoundFX("suspension_release", CurGlobalCenter);
        }

        public override void WriteXMLAttributes(XmlWriter xmlWriter)
        {
            base.WriteXMLAttributes(xmlWriter);
            if (_curMob != null)
            {
                xmlWriter.WriteStartAttribute("CapturedMob");
                // The type is saved as its integer value with invariant culture, and
                // ReadXMLAttributes parses it back the same way.
                xmlWriter.WriteString(((int)_curMob.LivingEntityType).ToString(CultureInfo.InvariantCulture));
                xmlWriter.WriteEndAttribute();
            }
        }

        public override void ReadXMLAttributes(XElement itemXMLData)
        {
            base.ReadXMLAttributes(itemXMLData);
            if (itemXMLData.Attribute("CapturedMob") != null)
            {
                SetCapturedMobType((LivingEntityType)int.Parse(itemXMLData.Attribute("CapturedMob").Value, CultureInfo.InvariantCulture));
            }
        }

        void SetCapturedMobType(LivingEntityType livingEntityType)
        {
            // NULL empties the sphere. Any other type builds a new creature, so the state of the
            // creature caught earlier does not carry over.
            _curMob = livingEntityType == LivingEntityType.NULL ? null : LivingEntity.CreateNew(livingEntityType);
            Stackable = _curMob == null;
            Name = _curMob == null ? "Suspension Sphere" : "Suspension Sphere (" + _curMob.Name + ")";
        }

        public override void NetworkSerialize(BinaryWriter outmsg)
        {
            base.NetworkSerialize(outmsg);
            // An empty sphere writes NULL, which SetCapturedMobType on the receiver turns back
            // into an empty sphere.
            outmsg.Write(_curMob != null ? (int)_curMob.LivingEntityType : (int)LivingEntityType.NULL);
        }

        public override void NetworkDeserialize(BinaryReader inmsg)
        {
            base.NetworkDeserialize(inmsg);
            SetCapturedMobType((LivingEntityType)inmsg.ReadInt32());
        }
    }
}
