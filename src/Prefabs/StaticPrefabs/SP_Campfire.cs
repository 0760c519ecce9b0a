using System;
using System.Xml;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using SignsOfLife.Entities;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.Containers;
using SignsOfLife.Particles;
using SignsOfLife.UI.Gumps;

namespace SignsOfLife.Prefabs.StaticPrefabs
{
    /// <summary>
    /// Campfire that cooks through its gump. "unlit", "lit" and "expired" (burned out) are its
    /// states; while lit it lights the area and smokes.
    /// </summary>
    class SP_Campfire : RiggedStaticPrefab
    {
        private const float LIGHT_RANGE_TILES = 6f;
        private const int EMBER_INTERVAL_MS = 200;

        private static int[,] _tileData = new int[1, 2] { { 0, 0 } };

        public GUMP_Campfire _campfireGump;
        private CampfireSatchel _campfireSatchel;
        public bool _lit;
        private float _emberTimerMS;

        public SP_Campfire() : base("Campfire", _tileData, StaticPrefabType.CAMPFIRE)
        {
            AddAnimations("Animations/Prefabs/StaticPrefabs/Campfire/campfire_", "unlit", "lit", "expired");
            // The satchel is the gump's physical item, standing in the world with the campfire,
            // which the refining window asks for before it lights and cooks.
            _campfireSatchel = new CampfireSatchel(this);
            _campfireSatchel.IsInWorld = true;
            _campfireGump = _campfireSatchel.GetContainerUI() as GUMP_Campfire;
            HasCursorOverride = true;
            State = "unlit";
            Description = "A ring of stones to burn wood in. Food can be cooked over it.";
            CodexCategory = "Human Technology";
        }

        public override void SetState(string state, bool networkUpdate, int alternateID = 0)
        {
            State = state;
            _lit = state == "lit";
            base.SetState(state, networkUpdate, alternateID);
        }

        public override void RightClicked(float globalMouseX, float globalMouseY)
        {
            base.RightClicked(globalMouseX, globalMouseY);
            if (!SpaceGame._playerEntity.IsMenuOpen)
            {
                SpaceGame._playerEntity.IsMenuOpen = true;
            }
            // The HUD closes the window once the player is out of reach of its physical item.
            _campfireSatchel.CurGlobalCenter = GlobalCenter;
            SpaceGame._hud.AddTempUIElement(_campfireGump);
        }

        /// <summary>
        /// The chunk hands on the time since its last update; the window cooks only while it is
        /// open, so a closed campfire catches up here, as the furnace does.
        /// </summary>
        public override void TimePassed(int passedTimeMS)
        {
            base.TimePassed(passedTimeMS);
            if (!SpaceGame._hud.IsTempUIElement(_campfireGump))
            {
                _campfireGump.HandlePassedTime(TimeSpan.FromMilliseconds(passedTimeMS));
            }
        }

        /// <summary>
        /// The items in the campfire's slots are saved with it, in the form the chunk gives its
        /// world items.
        /// </summary>
        public override void WriteXMLElements(XmlWriter xmlWriter)
        {
            base.WriteXMLElements(xmlWriter);
            foreach (InventoryItem item in _campfireGump.Contents)
            {
                Serializer.WriteItem(xmlWriter, item);
            }
        }

        public override void ReadXMLElements(XElement itemXMLData)
        {
            base.ReadXMLElements(itemXMLData);
            foreach (XElement itemElement in itemXMLData.Elements("inventoryItem"))
            {
                InventoryItem item = Serializer.ReadItem(itemElement);
                if (item != null)
                {
                    _campfireGump.AddItem(item);
                }
            }
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            if (!_lit || Map == null)
            {
                return;
            }
            Map.LightRadiusSimple(GlobalCenter, LIGHT_RANGE_TILES);
            _emberTimerMS -= (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            if (_emberTimerMS <= 0)
            {
                _emberTimerMS = EMBER_INTERVAL_MS;
                ParticleHandler.TriggerManagedOnce("ParticleEffects/iron_grill_fire", new Vector2(GlobalCenter.X, Y + Height / 2), ParticleDepth.OVER_LIGHTING, 0f);
            }
        }
    }
}
