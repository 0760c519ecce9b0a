/*
 * A throwable seed item that can plant itself where it lands and later turn into a bush or a
 * lettuce item. _planted acts as a state flag: 1 means planted, 0 means loose and allowed to
 * plant, and the starting value 2 blocks planting until something resets it to 0. On the host,
 * Collided checks a landing on bare dirt and the space around it, then calls Plant, which splits
 * off the rest of the stack and picks a grow time. Update counts that time down, adding any time
 * earned while the map was away, and calls Grow when it reaches zero. Peers copy the planted state
 * through DoItemAction, network serialization and XML attributes.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Audio;
using SignsOfLife.Background;
using SignsOfLife.Entities;
using SignsOfLife.Entities.Enemies;
using SignsOfLife.Entities.Items.HeldItems;
using SignsOfLife.Entities.Items.HeldItems.Consumables;
using SignsOfLife.Entities.Items.HeldItems.Misc.Seeds;
using SignsOfLife.Entities.Items.HeldItems.Throwables;
using SignsOfLife.Entities.Plants;
using SignsOfLife.Entities.StatusEffects;
using SignsOfLife.Flora;
using SignsOfLife.Maps;
using SignsOfLife.Network;
using SignsOfLife.Particles;
using SignsOfLife.Tiles;
using SignsOfLife.Utils;
using SignsOfLife.XML;
namespace SignsOfLife.Entities.Items.Consumables
{
    class Seed : Throwable
    {
        #region MEMBER VARIABLES
        /// <summary>
        /// Milliseconds left before Grow runs. The countdown only runs on the host while _planted
        /// is 1. It stays 0 when Plant finds no growth data, and a planted seed at 0 never grows.
        /// </summary>
        public int _growTimeRemainingMS;
        /// <summary>
        /// Catch-up time from ExtendedTimePassed. The next growth tick subtracts it once and then
        /// clears it.
        /// </summary>
        int _freeGrowTimeMS;
        /// <summary>
        /// The constructor leaves this at 2, which fails the ==0 test in Collided. A fresh seed
        /// therefore cannot plant until a landing on air or on a non-dirt tile, DroppedInBag, or
        /// the stack split in Plant sets it to 0.
        /// </summary>
        public int _planted = 2;
        /// <summary>
        /// Ground contact sampled at the start of Update, before base physics moves the seed.
        /// Collided uses it so that only a landing from the air can plant.
        /// </summary>
        bool _wasOnGround;
        Demina.AnimationPlayer _animationPlayer = new Demina.AnimationPlayer();
        #endregion

        #region INITIALIZATION
        /// <summary>
        /// Sets throwable defaults and prepares the "pop" animation, which is only drawn and
        /// advanced while the seed is planted.
        /// </summary>
        public Seed(string textureName)
            : base(textureName)
        {
            //Defaults~
            Name = "DEFAULT_SEED";
            Stackable = true;
            ProjectileSpawnOffset = new Vector2(20, -20);
            Category = "Throwable";
            AutoOrganizeString = "forager";

            DisplayHUDAmmo = true;
            // The HUD ammo box is drawn 35 pixels wider than the item sprite.
            AmmoBoxWidth = Width + 35;

            // Turns on the host catch-up path in Update that turns long gaps between updates into
            // extra grow time.
            HandlesExtendedTimeAway = true;

            _animationPlayer = new Demina.AnimationPlayer();
            _animationPlayer.AddAnimation("pop", ContentHandler.GetAnimation("Animations/Environmental/sapling_plantedSeed"));
            _animationPlayer.StartAnimation("pop", false);

            CanGoInQuickSlot = true;
            QuickSlotOverrides = true;
        }
        #endregion

        #region RENDERING
        /// <summary>
        /// A planted seed draws the pop animation instead of the item sprite. Every other state
        /// uses the base throwable drawing.
        /// </summary>
        public override void DrawInWorld(SpriteBatch spriteBatch)
        {
            if (_planted == 1)
            {
                _map.DetermineEntityLoopOffsetX(this);
                // The bottom centre of the seed is used as the anchor. For example, Pos (100,200)
                // with a 16x16 size anchors at (108,216).
                Vector2 planetDrawPos = new Vector2(Pos.X + Width / 2, Pos.Y + Height);

                _animationPlayer.Draw(ref spriteBatch, Color.White, planetDrawPos);
            }

            else
            {
                base.DrawInWorld(spriteBatch);
            }
        }

        /// <summary>
        /// Registers the arm animations under the keys the holding and tossing code looks up, with
        /// -High and -Low toss variants.
        /// </summary>
        protected override void LoadAnimations()
        {
            AddAnimation("drop", ContentHandler.GetAnimation("Animations/Throwables/Generic throwable/_armDrop"));

            AddAnimation("hold", ContentHandler.GetAnimation("Animations/Held Objects/_armGenericHold"));
            AddAnimation("tossHold", ContentHandler.GetAnimation("Animations/Held Objects/_armTossHold"));
            AddAnimation("tossRelease", ContentHandler.GetAnimation("Animations/Held Objects/_armTossRelease"));

            AddAnimation("tossHold-High", ContentHandler.GetAnimation("Animations/Throwables/Generic throwable/_armTossHold-High"));
            AddAnimation("tossRelease-High", ContentHandler.GetAnimation("Animations/Throwables/Generic throwable/_armTossRelease-High"));

            AddAnimation("tossHold-Low", ContentHandler.GetAnimation("Animations/Throwables/Generic throwable/_armTossHold-Low"));
            AddAnimation("tossRelease-Low", ContentHandler.GetAnimation("Animations/Throwables/Generic throwable/_armTossRelease-Low"));


        }
        #endregion

        #region UPDATE
        /// <summary>
        /// Returns to the hold pose and clears any toss wind-up, so a reused seed does not throw
        /// with leftover pull time.
        /// </summary>
        public override void Reset()
        {
            StartHoldAnimation();
            _pulling = false;
            _pullTime = 0;
        }

        /// <summary>
        /// A loose seed runs normal throwable physics. A planted seed skips base.Update, so it does
        /// not move, and on the host only it tracks time away so growth can catch up.
        /// </summary>
        public override void Update(GameTime gameTime, Map map)
        {
            _wasOnGround = IsOnGround();
            if (_planted != 1)
            {
                base.Update(gameTime, map);
            }
            else
            {
                if (NetworkUtils.IsHost)
                {
                    if (HandlesExtendedTimeAway)
                    {
                        //Handle Extended Map Away Updates --
                        if (_lastUpdateTicks > 0 && SpaceGame._ticks > 0)
                        {
                            if (SpaceGame._ticks - _lastUpdateTicks > _extendedTicksThresholdTicks)
                            {
                                // The gap is passed in as ticks. ExtendedTimePassed reads it as
                                // TimeSpan ticks, where 10,000 ticks make one millisecond.
                                ExtendedTimePassed(SpaceGame._ticks - _lastUpdateTicks);
                            }
                        }
                        _lastUpdateTicks = SpaceGame._ticks;
                    }
                }
            }
            if(NetworkUtils.IsHost)
            {
                if(_planted == 1)
                {
                    // Velocity is forced to zero every host frame so a planted seed stays where it
                    // was placed.
                    VelX = 0.0f;
                    VelY = 0.0f;
                    if (_growTimeRemainingMS > 0)
                    {
                        // Frame time and any catch-up time are both taken off. Example: 15000
                        // left, a 16 ms frame and 20000 free ms leave -5016.
                        _growTimeRemainingMS -= gameTime.ElapsedGameTime.Milliseconds;
                        _growTimeRemainingMS -= _freeGrowTimeMS;
                        _freeGrowTimeMS = 0;
                        if(_growTimeRemainingMS <= 0)
                        {
                            int freeTimeRemaining = 0;
                            if (_growTimeRemainingMS < 0)
                            {
                                // The overshoot is passed on to the plant. In the example above,
                                // Grow receives 5016 ms, so the new bush or lettuce starts already
                                // part grown.
                                freeTimeRemaining = _growTimeRemainingMS * -1;
                            }
                            _growTimeRemainingMS = 0;
                            Grow(freeTimeRemaining);
                        }
                    }
                }
            }
            if (_planted == 1)
            {
                _animationPlayer.Update(gameTime);
            }
        }
        #endregion

        #region ITEM ACTION HANDLING
        /// <summary>
        /// Runs on peers when the host broadcasts PLANT. It copies the effects and the planted
        /// flag, but no grow time, because the countdown in Update only runs on the host. This
        /// override ignores every other action.
        /// </summary>
        public override void DoItemAction(ItemAction itemAction, bool fromServer, Vector2 additionalVector, int additionalInt, PlayerEntity fromPlayer = null)
        {
            if(itemAction == ItemAction.PLANT)
            {
                ParticleHandler.TriggerManagedOnce("ParticleEffects/plant_seed_dirt", CurGlobalCenter, ParticleDepth.UNDER_LIGHTING);
                _planted = 1;
                AudioHandler.PlayPositionalSoundFX("plant_seed", Pos, 0);
            }
        }

        /// <summary>
        /// Host-side planting. It leaves exactly one seed in the ground, tells peers, and picks a
        /// random grow time from the bush table, then the tree table, then the lettuce mapping, in
        /// that order.
        /// </summary>
        void Plant()
        {
            // Clients joined to a remote server never plant locally. Only the host's copy decides.
            if (NetworkUtils.IsConnectedToRemoteServer)
            {
                return;
            }

            // Only one seed goes into the ground. With Amount 5, a new item holding 4 is popped
            // out at the seed's centre and this one keeps 1.
            if (Amount > 1)
            {
                InventoryItem newInventoryItem = InventoryItemHandler.GetNewItemByItemType(NewInventoryItemType);
                newInventoryItem.Amount = (int)Amount - 1;
                Amount = 1;
                SteamNetworkServer.SendItemAmountToPeers(SpaceGame._playerEntity, this);
                ((Seed)newInventoryItem)._planted = 0;
                if (_map != null)
                {
                    _map.PopItemAt(CurGlobalCenter.X, CurGlobalCenter.Y, newInventoryItem, 5, 7);
                }
            }

            // Sends PLANT to peers, so each peer's DoItemAction shows the same particles, sound
            // and planted state.
            SteamNetworkServer.SendItemActionToPeers(SpaceGame._playerEntity, this, ItemAction.PLANT, Vector2.Zero, 0);
            AudioHandler.PlayPositionalSoundFX("plant_seed", Pos, 0);
            ParticleHandler.TriggerManagedOnce("ParticleEffects/plant_seed_dirt", CurGlobalCenter, ParticleDepth.UNDER_LIGHTING);
            _planted = 1;

            if(BiomeHandler.BushDataBySeedTypeIDDict.ContainsKey((int)this.NewInventoryItemType))
            {
                BushData bushData = BiomeHandler.BushDataBySeedTypeIDDict[(int)this.NewInventoryItemType];
                if(bushData != null)
                {
                    // Random.Next excludes the upper bound. With min 30 and max 60 seconds, the
                    // result falls in 30000 to 59999 ms.
                    _growTimeRemainingMS = MathUtils.random.Next(bushData._minSeedlingGrowSeconds * 1000, bushData._maxSeedlingGrowSeconds * 1000);
                }
            }
            else if (BiomeHandler.TreeDataBySeedTypeIDDict.ContainsKey((int)this.NewInventoryItemType))
            {
                TreeData treeData = BiomeHandler.TreeDataBySeedTypeIDDict[(int)this.NewInventoryItemType];
                if (treeData != null)
                {
                    _growTimeRemainingMS = MathUtils.random.Next(treeData._minSeedlingGrowSeconds * 1000, treeData._maxSeedlingGrowSeconds * 1000);
                }
            }
            else if(GetItemPlantItemFromSeed(this.NewInventoryItemType) != InventoryItemType.NULL)
            {
                if (GetItemPlantItemFromSeed(this.NewInventoryItemType) != InventoryItemType.NULL)
                {
                    //Hard coded for now...
                    _growTimeRemainingMS = MathUtils.random.Next(10000, 20000);
                }
            }
        }

        /// <summary>
        /// Turns the planted seed into its grown form at the ground tile below, then removes the
        /// seed. remainingFreeGrowTime is the countdown overshoot handed on from Update.
        /// </summary>
        void Grow(int remainingFreeGrowTime)
        {
            _planted = 0;
            if (BiomeHandler.BushDataBySeedTypeIDDict.ContainsKey((int)this.NewInventoryItemType))
            {
                BushData bushData = BiomeHandler.BushDataBySeedTypeIDDict[(int)this.NewInventoryItemType];
                if (bushData != null)
                {
                    // The tile row is taken 3 pixels below the seed's bottom edge, which lands in
                    // the ground tile. Example: centre X 100 and bottom 256 give tile (3,8), and
                    // the bush is placed at (112,256), the top centre of that tile.
                    int tileX = (int)(CurGlobalCenter.X / 32f);
                    int tileY = (int)((Y + Height + 3) / 32f);
                    IsDead = true;
                    // The fourth argument picks a random value from 0 to 2.
                    _map._biome.PlantBush(_map, new Vector2(tileX * 32 + 16, tileY * 32), bushData._id, MathUtils.random.Next(0, 3), remainingFreeGrowTime, 0);
                    IntPoint tileLoc = Map.GetTileLocAtPoint(CurGlobalCenter);
                    Tile tile = _map.GetTileUnsafe(tileLoc.X, tileLoc.Y + 1);
                    // Clears the planted-dirt mark on the tile under the seed so that spot is no
                    // longer flagged as planted.
                    if (tile.CoveringType == Types.CoveringType.DIRT_PLANTED)
                    {
                        tile.CoveringType = Types.CoveringType.NULL;
                        _map.SetTileUnsafe(tileLoc.X, tileLoc.Y + 1, tile);
                    }
                }
            }
            else if (!BiomeHandler.TreeDataBySeedTypeIDDict.ContainsKey((int)this.NewInventoryItemType))
            {
                if (GetItemPlantItemFromSeed(this.NewInventoryItemType) != InventoryItemType.NULL)
                {
                    InventoryItemType plantType = GetItemPlantItemFromSeed(this.NewInventoryItemType);
                    //We can just drop a consumable onto the ground here for now ~
                    IntPoint tileLoc = Map.GetTileLocAtPoint(CurGlobalCenter);
                    // The spawn point is the top centre of the ground tile. The next two lines
                    // centre the item on it horizontally and rest its bottom on it.
                    Vector2 spawnPos = new Vector2(tileLoc.X * 32 + 16, (tileLoc.Y + 1) * 32);
                    InventoryItem newInventoryItem = InventoryItemHandler.GetNewItemByItemType(plantType);
                    newInventoryItem.X = spawnPos.X - newInventoryItem.Width / 2;
                    newInventoryItem.Y = spawnPos.Y - newInventoryItem.Height;
                    if(newInventoryItem is ConsumableLettuce)
                    {
                        ((ConsumableLettuce)newInventoryItem)._curGrowthTimeMS = remainingFreeGrowTime;
                    }
                    newInventoryItem.Planted();
                    _map.ServerOnlyAddItem(newInventoryItem);

                    Tile tile = _map.GetTileUnsafe(tileLoc.X, tileLoc.Y + 1);
                    if (tile.CoveringType == Types.CoveringType.DIRT_PLANTED)
                    {
                        tile.CoveringType = Types.CoveringType.NULL;
                        _map.SetTileUnsafe(tileLoc.X, tileLoc.Y + 1, tile);

                        // The cleared covering is sent to peers so their tile matches the host's.
                        SteamNetworkServer.SendTileChangeToPeers(SpaceGame._playerEntity, tileLoc.X, tileLoc.Y + 1, tile, true);
                    }
                }
            }
            // The seed is removed whatever the outcome, including when no growth data matched.
            IsDead = true;
        }

        /// <summary>
        /// Maps a seed item type to the item it grows into. Only SEED_LETTUCE has an entry, and
        /// every other type returns NULL.
        /// </summary>
        public InventoryItemType GetItemPlantItemFromSeed(InventoryItemType seedType)
        {
            if (seedType == InventoryItemType.SEED_LETTUCE)
            {
                return InventoryItemType.FOOD_LETTUCE;
            }

            return InventoryItemType.NULL;
        }
        #endregion

        #region COLLIDE HANDLING
        /// <summary>
        /// Host-side planting check. It only runs when a live seed hits the bottom side of a tile
        /// after being airborne in the previous update.
        /// </summary>
        public override void Collided(IntPoint collidedTileLoc, BoxSide collidedSide, Vector2 velocityAtImpact, Vector2 collisionPoint)
        {
            base.Collided(collidedTileLoc, collidedSide, velocityAtImpact, collisionPoint);
            if(IsDead)
            {
                return;
            }

            if(NetworkUtils.IsHost)
            {
                if(!_wasOnGround)
                {
                    if(collidedSide == BoxSide.BOTTOM)
                    {
                        //Possibly planted territory...
                        // The row is the one hit: the seed is moved onto it only after this call.
                        IntPoint curTileLoc = new IntPoint(Map.GetTileLocAtPoint(X + Width / 2, Y).X, collidedTileLoc.Y);

                        // Landings on row 0, column 0, or beyond the last row or column are
                        // ignored, so the border tiles never take a seed.
                        if(curTileLoc.X <= 0 || curTileLoc.X >= _map.GetNumCols() || curTileLoc.Y <= 0 || curTileLoc.Y >= _map.GetNumRows())
                        {
                            return;
                        }

                        Tile curTile = _map.GetTileUnsafe(curTileLoc.X, curTileLoc.Y);
                        // Hitting air resets the flag to 0, which also re-arms a seed that still
                        // held the starting value 2.
                        if(curTile.IsAir())
                        {
                            _planted = 0;
                            return;
                        }
                        if(curTile.TileID == 2) // Dirt
                        {
                            // The seed must be armed (0) and the dirt uncovered. A seed still at
                            // 2, or dirt that is already grassed or planted, leaves everything as
                            // it is.
                            if(_planted == 0 && curTile.CoveringType == Types.CoveringType.NULL)
                            { 
                                //Dirt..
                                if(this is SeedGrass)
                                {
                                    curTile.CoveringType = Types.CoveringType.GRASS;
                                    _map.SetTile(curTileLoc.X, curTileLoc.Y, curTile, true);
                                    IsDead = true;
                                    return;
                                }
                                // The candidate spot is the top centre of the tile, the same point
                                // Grow later uses.
                                Vector2 planterPos = new Vector2((curTileLoc.X * 32) + 16, curTileLoc.Y * 32);
                                Chunk chunk = _map.GetChunkAtPoint(planterPos);
                                bool gtgFalse = false;
                                // Spacing check: trees, bushes, planted seeds and growing
                                // consumables in the chunk at this spot block planting when
                                // GeomUtils.isWithin reports them within 64 of it. Objects held in
                                // other chunks are not checked.
                                foreach(NewTree newTree in chunk.NewTrees)
                                {
                                    if (GeomUtils.isWithin(newTree._trunkBase.Center.X, newTree._trunkBase.Center.Y, planterPos.X, planterPos.Y, 64))
                                    {
                                        gtgFalse = true;
                                        break;
                                    }
                                }
                                foreach(Bush bush in chunk.NearbyBushes)
                                {
                                    if (GeomUtils.isWithin(bush.BaseCenter.X, bush.BaseCenter.Y, planterPos.X, planterPos.Y, 64))
                                    {
                                        gtgFalse = true;
                                        break;
                                    }
                                }
                                foreach(InventoryItem item in chunk.NearbyItems)
                                {
                                    if(item is Seed)
                                    {
                                        Seed seed = item as Seed;
                                        if (seed._planted == 1)
                                        {
                                            if (GeomUtils.isWithin(seed.CurGlobalCenter.X, seed.CurGlobalCenter.Y, planterPos.X, planterPos.Y, 64))
                                            {
                                                gtgFalse = true;
                                                break;
                                            }
                                        }
                                    }
                                    else if (item is Consumable)
                                    {
                                        Consumable consumable = item as Consumable;
                                        if(consumable.IsGrowing())
                                        {
                                            if (GeomUtils.isWithin(item.CurGlobalCenter.X, item.CurGlobalCenter.Y, planterPos.X, planterPos.Y, 64))
                                            {
                                                gtgFalse = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                                if (!gtgFalse)
                                {
                                    // The tile is marked DIRT_PLANTED, and Grow clears that mark
                                    // later. The seed is then snapped to sit centred on the tile:
                                    // tile (3,8) with a 16x16 seed gives X 104 and Y 240.
                                    curTile.CoveringType = Types.CoveringType.DIRT_PLANTED;
                                    _map.SetTile(curTileLoc.X, curTileLoc.Y, curTile, true);
                                    X = (curTileLoc.X * 32) + 16 - Width / 2;
                                    Y = (curTileLoc.Y * 32) - Height;
                                    Plant();
                                }
                            }
                        }
                        else
                        {
                            // Landing on any solid tile that is not dirt re-arms the seed, so a
                            // later bounce onto dirt can still plant.
                            _planted = 0;
                        }

                    }
                }
            }
        }
        #endregion

        #region MISC
        /// <summary>
        /// Clears the toss wind-up so a freshly equipped seed does not carry over a throw that was
        /// in progress.
        /// </summary>
        public override void Equipped(PlayerEntity playerEntity)
        {
            base.Equipped(playerEntity);
            _pulling = false;
        }

        public override void DroppedInBag()
        {
            base.DroppedInBag();
            // A seed dropped from the bag is armed, so it can plant on its first bottom landing.
            _planted = 0;
        }

        /// <summary>
        /// Converts the missed ticks into whole milliseconds and stores them for the next growth
        /// tick in Update. A later call before that tick replaces the value instead of adding to
        /// it.
        /// </summary>
        protected override void ExtendedTimePassed(long passedTimeTicks)
        {
            //We need to figure out how long to "Grow" it
            TimeSpan timeGrown = new TimeSpan(passedTimeTicks);
            _freeGrowTimeMS = (int)(timeGrown.TotalMilliseconds);
        }
        #endregion

        #region SERIALIZATION
        public override void NetworkSerialize(BinaryWriter outmsg)
        {
            // The two extra fields come after the base data, in the same order NetworkDeserialize
            // reads them. Both sides must change together.
            base.NetworkSerialize(outmsg);
            outmsg.Write(_planted);
            outmsg.Write(_growTimeRemainingMS);
        }

        public override void NetworkDeserialize(BinaryReader inmsg)
        {
            base.NetworkDeserialize(inmsg);
            _planted = inmsg.ReadInt32();
            _growTimeRemainingMS = inmsg.ReadInt32();
        }

        public override void WriteXMLAttributes(XmlWriter xmlWriter)
        {
            base.WriteXMLAttributes(xmlWriter);

            xmlWriter.WriteStartAttribute("Planted");
            xmlWriter.WriteString(_planted.ToString() ?? "");
            xmlWriter.WriteEndAttribute();

            xmlWriter.WriteStartAttribute("GrowTimeRemainingMS");
            xmlWriter.WriteString(_growTimeRemainingMS.ToString() ?? "");
            xmlWriter.WriteEndAttribute();
        }

        /// <summary>
        /// Each attribute is optional. A missing one keeps the current value, which after
        /// construction is 2 for the planted flag and 0 for grow time. Malformed text makes
        /// int.Parse throw.
        /// </summary>
        public override void ReadXMLAttributes(XElement itemXMLData)
        {
            base.ReadXMLAttributes(itemXMLData);

            if (itemXMLData.Attribute("Planted") != null)
            {
                this._planted = int.Parse(itemXMLData.Attribute("Planted").Value, System.Globalization.CultureInfo.InvariantCulture);
            }

            if (itemXMLData.Attribute("GrowTimeRemainingMS") != null)
            {
                this._growTimeRemainingMS = int.Parse(itemXMLData.Attribute("GrowTimeRemainingMS").Value, System.Globalization.CultureInfo.InvariantCulture);
            }
        }
        #endregion
    }
}
