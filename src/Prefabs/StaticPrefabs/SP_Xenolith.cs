using System.IO;
using System.Xml;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using SignsOfLife.Entities;
using SignsOfLife.Network;

namespace SignsOfLife.Prefabs.StaticPrefabs
{
    /// <summary>
    /// Alien crystal that players attune to; homeward magic brings them back to the one they last
    /// touched. An "inactive" crystal wakes ("active") once primed or touched.
    /// </summary>
    class SP_Xenolith : RiggedStaticPrefab
    {
        private static int[,] _tileData = new int[4, 3] { { 0, 0, 0 }, { 0, 0, 0 }, { 0, 0, 0 }, { 999, 999, 999 } };

        private int _prime;

        public SP_Xenolith() : this("Xenolith", _tileData, StaticPrefabType.XENOLITH, "Animations/Prefabs/StaticPrefabs/Xenolith/xenolith_")
        {
        }

        protected SP_Xenolith(string prefabName, int[,] tileData, StaticPrefabType staticPrefabType, string animationPathPrefix) : base(prefabName, tileData, staticPrefabType)
        {
            AddAnimations(animationPathPrefix, "inactive", "activating", "active", "respawn");
            HasCursorOverride = true;
            State = "inactive";
            Description = "A large crystal humming with alien energy. It seems to remember those who touch it.";
            CodexCategory = "Alien Architecture";
        }

        public void SetPrime(int prime)
        {
            _prime = prime;
            if (_prime > 0 && State == "inactive")
            {
                SetState("activating", true);
            }
        }

        /// <summary>
        /// Touching the crystal attunes the player to it and wakes it.
        /// </summary>
        public override void RightClicked(float globalMouseX, float globalMouseY)
        {
            base.RightClicked(globalMouseX, globalMouseY);
            PlayerEntity playerEntity = SpaceGame._playerEntity;
            playerEntity.SetLastXenolithGUID(this);
            if (State == "inactive")
            {
                if (NetworkUtils.IsHost)
                {
                    SetState("activating", true);
                }
                else
                {
                    SteamNetworkClient.SendPlayerCausedStaticPrefabBehavior(playerEntity, this, StaticPrefabBehavior.USE);
                }
            }
        }

        public override void PlayerCausedBehavior(PlayerEntity playerEntity, StaticPrefabBehavior behavior)
        {
            if (behavior == StaticPrefabBehavior.USE && State == "inactive")
            {
                SetState("activating", true);
            }
        }

        /// <summary>
        /// A player brought back here by homeward magic; the crystal flares.
        /// </summary>
        public void RespawnedPlayer(PlayerEntity playerEntity)
        {
            playerEntity.SetLastXenolithGUID(this);
            SetState("respawn", true);
        }

        protected override void KeyframeTriggerEvent(object sender, Demina.KeyframeTriggerEventArgs e)
        {
            if (e.TriggerString == "animationComplete" && (_animationPlayer.CurrentAnimation == "activating" || _animationPlayer.CurrentAnimation == "respawn"))
            {
                SetState("active", false);
            }
        }

        public override void WriteXMLAttributes(XmlWriter xmlWriter)
        {
            base.WriteXMLAttributes(xmlWriter);
            xmlWriter.WriteAttributeString("Prime", _prime.ToString());
        }

        public override void ReadXMLAttributes(XElement itemXMLData)
        {
            base.ReadXMLAttributes(itemXMLData);
            if (itemXMLData.Attribute("Prime") != null)
            {
                _prime = int.Parse(itemXMLData.Attribute("Prime").Value);
            }
        }

        public override void NetworkSerialize(BinaryWriter outmsg)
        {
            base.NetworkSerialize(outmsg);
            outmsg.Write(_prime);
        }

        public override void NetworkDeserializeProperties(BinaryReader binReader)
        {
            base.NetworkDeserializeProperties(binReader);
            _prime = binReader.ReadInt32();
        }
    }
}
