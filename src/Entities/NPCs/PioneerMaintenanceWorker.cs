/*
 * Sets up a non-hostile robot mob that does not bleed, and adds one saved flag, _isCaptain. The
 * flag is written to and read from the entity's XML attributes, and it is checked on each AI tick
 * to put the captain back to idle.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Mobs;
using SignsOfLife.Network;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.NPCs
{
    /// <summary>
    /// A maintenance robot of the pioneer station. It potters about its rounds; the captain (set
    /// with /MAKECAPTAIN) stays put and is never despawned.
    /// </summary>
    class PioneerMaintenanceWorker : SimpleRiggedMob
    {
        public bool _isCaptain;

        public PioneerMaintenanceWorker()
            : base("Pioneer Maintenance Worker", 36, 70, 8f)
        {
            _livingEntityType = LivingEntityType.PIONEER_MAINTENANCE_WORKER;
            AddAnimation("idle", ContentHandler.GetAnimation("Animations/Mobs/PioneerMaintenanceWorker/pioneer_worker_idle"));
            AddAnimation("walk", ContentHandler.GetAnimation("Animations/Mobs/PioneerMaintenanceWorker/pioneer_worker_walk"));
            AddAnimation("die", ContentHandler.GetAnimation("Animations/Mobs/PioneerMaintenanceWorker/pioneer_worker_die"));
            StartIdle();
            // No attack clip is registered, and the wander attack range is 0.
            _wanderAttackRange = 0f;
            fp = 0.3f;
            HostileToPlayer = false;
            CanBleed = false;
            _bloodSpray = false;
            _important = true;
        }

        /// <summary>The captain keeps to its post.</summary>
        protected override void UpdateWithAI(GameTime gameTime)
        {
            base.UpdateWithAI(gameTime);
            // After the base AI, a captain with no Target is put back to IDLE whenever fn is at
            // least fm, so it keeps idling instead of starting some other action.
            if (_isCaptain && fn >= fm && Target == null)
                PerformAction(LivingEntityAction.IDLE, 2000, 4000);
        }

        public override void WriteXMLAttributes(System.Xml.XmlWriter xmlWriter)
        {
            base.WriteXMLAttributes(xmlWriter);
            xmlWriter.WriteStartAttribute("IsCaptain");
            // The flag is stored as "True" or "False", which bool.Parse reads back.
            xmlWriter.WriteString(_isCaptain.ToString());
            xmlWriter.WriteEndAttribute();
        }

        public override void ReadXMLAttributes(System.Xml.Linq.XElement livingEntityXMLData)
        {
            base.ReadXMLAttributes(livingEntityXMLData);
            // A missing attribute leaves the flag false, but a value that is present and malformed
            // makes bool.Parse throw.
            if (livingEntityXMLData.Attribute("IsCaptain") != null)
                _isCaptain = bool.Parse(livingEntityXMLData.Attribute("IsCaptain").Value);
        }

        protected override void InitializeDrops()
        {
            AddDrop(InventoryItemType.MICROCHIP, 0, 1, 0.5f);
        }
    }
}
