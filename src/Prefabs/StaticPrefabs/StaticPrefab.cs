using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using Demina;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.Weapons.Melee;
using SignsOfLife.Maps;
using SignsOfLife.Network;
using SignsOfLife.Particles;
using SignsOfLife.Spriter;
using SignsOfLife.Tiles;
using SignsOfLife.Utils;
using SignsOfLife.XML;

namespace SignsOfLife.Prefabs.StaticPrefabs {
    /// <summary>
    /// Same member names and values as the melee animation enums, but a separate type.
    /// </summary>
    [Serializable]
    public enum PrefabAnimationType {
        NULL,
        SPRITE,
        DEMINA,
        SPRITER
    }

    /// <summary>
    /// RETURN_TO_HOME is 0, so a default head state returns home.
    /// </summary>
    [Serializable]
    internal enum PrinterHeadState {
        RETURN_TO_HOME,
        PRINT_RIGHT,
        MOVE_TO_LEFT,
        MOVE_UP_ONE,
        MOVE_TO_POSITION,
        PRINT_TO_POSITION
    }

    /// <summary>
    /// NULL at 0 means no behaviour; the others are stored by value, so new ones go at the end.
    /// </summary>
    [Serializable]
    internal enum StaticPrefabBehavior {
        NULL,
        OPEN_DOOR,
        CLOSE_DOOR,
        PRINT,
        MOVE_UP,
        MOVE_DOWN,
        RESPAWNER_SCAN,
        RAISE,
        LOWER,
        USE,
        LIGHT,
        INSTALL_CYBERNETICS
    }

    /// <summary>
    /// Not marked serializable, unlike the enums around it. TOP_ALIGNED and BOTTOM_ALIGNED are
    /// vertical and share one enum with the horizontal anchors.
    /// </summary>
    public enum DrawAnchor {
        NULL,
        //The left-most point will be aligned to the given position
        LEFT_ALIGNED,
        //The right-most point will be aligned to the given position
        RIGHT_ALIGNED,
        //The center will be aligned to the given position
        CENTER_ALIGNED,
        //The top will be aligned to the given position
        TOP_ALIGNED,
        //The bottom will be aligned to the given position
        BOTTOM_ALIGNED,
        //Nothing is drawn
        NONE,
    }

    /// <summary>
    /// Holds only the horizontal anchors, with the same values as the matching members of
    /// DrawAnchor.
    /// </summary>
    internal enum HorizontalDrawAnchor {
        NULL,
        //The left-most point will be aligned to the given position
        LEFT_ALIGNED,
        //The right-most point will be aligned to the given position
        RIGHT_ALIGNED,
        //The center will be aligned to the given position
        CENTER_ALIGNED,
        //Nothing is drawn
        NONE,
    }

    /// <summary>
    /// A structure placed on the tile grid. Its footprint is _tileData, rows by columns, starting
    /// at StartTileX/StartTileY; non-zero entries are tile IDs (usually the invisible 999 collider)
    /// written into the map while the structure stands.
    /// </summary>
    internal abstract partial class StaticPrefab {
        protected const int TILE_TYPE_FLOOR = 0;
        protected const int TILE_TYPE_SOLID = 999;
        // Entries from 993 to 999 are the dummy tiles that only a structure places.
        private const int FIRST_DUMMY_TILE_ID = 993;
        private const int EXTENDED_TIME_AWAY_MS = 5000;
        private const float PRINT_TIME_MS = 3000f;

        public static Dictionary<int, StaticPrefab> _staticPrefabByIDDict = new Dictionary<int, StaticPrefab>();
        public static RasterizerState _scissorRasterizerState = new RasterizerState() { CullMode = CullMode.None, ScissorTestEnable = true };

        protected int[,] _tileData;
        protected bool _requiresFloor = true;
        protected bool _attachedToCeiling;
        protected Vector2 _animationOffset;
        protected bool _cutOutBounds;
        protected int _density = 1;
        protected float _rotation;
        protected int fi;
        protected bool _printing;
        protected List<Vector2> _collisionPointOffsets = new List<Vector2>();

        public PinnedPowerSocket _pinnedPowerSocket;
        public bool _isDead;
        public long _lastUpdateTicks;

        private Vector2 _position;
        private Dictionary<IntPoint, int> _triggerIDByCell = new Dictionary<IntPoint, int>();
        private int _startTileX;
        private int _startTileY;
        private float _printTimeMS;
        private bool _flipped;

        public StaticPrefab() {
            Guid = Guid.NewGuid();
            State = "default";
            Label = "";
            CanBeShot = true;
            AccurateProjectileCollisions = true;
            AccurateMeleeCollisions = true;
            OccupiesTile = true;
            ShowTooltip = true;
        }

        public StaticPrefab(string prefabName, int[,] tileData, StaticPrefabType staticPrefabType) : this() {
            Name = prefabName;
            _tileData = tileData;
            StaticPrefabType = staticPrefabType;
        }

        public string Name { get; set; }

        public string Description { get; set; }

        public string CodexCategory { get; set; }

        public string Label { get; set; }

        public string State { get; set; }

        public StaticPrefabType StaticPrefabType { get; set; }

        public Guid Guid { get; set; }

        /// <summary>
        /// Taken from the Guid, so host and clients that load the same prefab agree on its ID.
        /// </summary>
        public int ID {
            get { return Guid.GetHashCode(); }
        }

        public Map Map { get; set; }

        public Chunk CurChunk { get; private set; }

        public int[,] TileData {
            get { return _tileData; }
        }

        public bool RequiresFloor {
            get { return _requiresFloor; }
        }

        public bool AttachedToCeiling {
            get { return _attachedToCeiling; }
        }

        public Vector2 Position {
            get { return _position; }
            set { _position = value; }
        }

        public float X {
            get { return _position.X; }
            set { _position.X = value; }
        }

        public float Y {
            get { return _position.Y; }
            set { _position.Y = value; }
        }

        public int TileWidth {
            get { return _tileData == null ? 0 : _tileData.GetLength(1); }
        }

        public int TileHeight {
            get { return _tileData == null ? 0 : _tileData.GetLength(0); }
        }

        public int Width {
            get { return TileWidth * EnumUtils.TILE_SIZE; }
        }

        public int Height {
            get { return TileHeight * EnumUtils.TILE_SIZE; }
        }

        public Vector2 GlobalCenter {
            get { return new Vector2(X + Width / 2f, Y + Height / 2f); }
        }

        public float BoundingRadiusRough {
            get { return (float)Math.Sqrt(Width * Width + Height * Height) / 2f; }
        }

        public int StartTileX {
            get { return _startTileX; }
            set {
                _startTileX = value;
                _position.X = value * EnumUtils.TILE_SIZE;
            }
        }

        public int StartTileY {
            get { return _startTileY; }
            set {
                _startTileY = value;
                _position.Y = value * EnumUtils.TILE_SIZE;
            }
        }

        public bool Flipped {
            get { return _flipped; }
            set { _flipped = value; }
        }

        public bool CanFlip { get; set; }
        public bool CanRotate { get; set; }
        public bool OccupiesTile { get; set; }
        public bool CanBeShot { get; set; }
        public bool DiesWhenShot { get; set; }
        public bool AccurateProjectileCollisions { get; set; }
        public bool AccurateMeleeCollisions { get; set; }
        public bool ReceivesMeleeCollisions { get; set; }
        public bool BouncesWhenHit { get; set; }
        public bool DrawsInSpriteBatch { get; set; }
        public bool DrawBehind { get; set; }
        public bool HasCursorOverride { get; set; }
        public bool ShowTooltip { get; set; }
        public bool HasButtons { get; set; }
        public bool CanAcceptItem { get; set; }
        public bool HasCustomCollisionBounds { get; set; }
        public bool HandlesExtendedTimeAway { get; set; }
        public bool Scanned { get; set; }
        public bool Hackable { get; set; }
        public bool Hacked { get; set; }
        public bool RequiresEncryptionKey { get; set; }
        public Vector2 UseAnimationOffsetLeft { get; set; }
        public Vector2 UseAnimationOffsetRight { get; set; }
        public bool DoOverrideBestiaryScale { get; set; }
        public float OverrideBestiaryScale { get; set; }
        public bool DoOverrideBestiaryOffset { get; set; }
        public Vector2 OverrideBestiaryOffset { get; set; }

        /// <summary>
        /// Parses a type name such as "RESPAWNER"; a name that is no built-in type is a modded
        /// structure, looked up by name or else hashed like its full type ID.
        /// </summary>
        public static StaticPrefabType GetPrefabType(string structureID) {
            StaticPrefabType staticPrefabType;
            if (Enum.TryParse(structureID, true, out staticPrefabType) && Enum.IsDefined(typeof(StaticPrefabType), staticPrefabType)) {
                return staticPrefabType;
            }
            StaticPrefab loadedPrefab;
            if (Config._dataStaticPrefabByName != null && Config._dataStaticPrefabByName.TryGetValue(structureID, out loadedPrefab)) {
                return loadedPrefab.StaticPrefabType;
            }
            return (StaticPrefabType)StringUtils.GetHashedIntFromString(structureID);
        }

        public void SetStartTile(int startTileX, int startTileY) {
            StartTileX = startTileX;
            StartTileY = startTileY;
        }

        public virtual void SetChunk(Chunk chunk) {
            CurChunk = chunk;
            if (chunk != null) {
                Map = chunk._map;
            }
        }

        public virtual void Initialize() {
        }

        /// <summary>
        /// Runs once the chunk has taken the prefab: the footprint goes into the map, the state is
        /// restored, and time spent away since the save goes to prefabs that simulate it.
        /// </summary>
        public virtual void AddedToMap() {
            SetTileData();
            Initialize();
            // A loaded state is applied again so its animation and footprint come back.
            if (State != null) {
                SetState(State, false);
            }
            if (HandlesExtendedTimeAway && _lastUpdateTicks > 0 && SpaceGame._curTime > _lastUpdateTicks) {
                ExtendedTimePassed(SpaceGame._curTime - _lastUpdateTicks);
            }
            _lastUpdateTicks = SpaceGame._curTime;
        }

        public virtual void CleanUp() {
            ClearTileData();
            if (_staticPrefabByIDDict.ContainsKey(ID) && _staticPrefabByIDDict[ID] == this) {
                _staticPrefabByIDDict.Remove(ID);
            }
        }

        public void SetTileData(int[,] tileData) {
            ClearTileData();
            _tileData = tileData;
            SetTileData();
        }

        /// <summary>
        /// Writes the non-zero footprint entries into the map's air and clears dummy tiles left
        /// under zero entries. Flipped structures mirror their columns.
        /// </summary>
        public void SetTileData() {
            if (Map == null || _tileData == null) {
                return;
            }
            for (int row = 0; row < TileHeight; row++) {
                for (int col = 0; col < TileWidth; col++) {
                    int tileID = GetTileDataAt(col, row);
                    int tileX = StartTileX + col;
                    int tileY = StartTileY + row;
                    // Terrain already in the footprint stays; only air takes the dummy tile.
                    if (tileID != 0) {
                        if (tileY >= 0 && tileY < Map.WORLD_GEN_HEIGHT && Map.GetTileUnsafe(tileX, tileY).IsAir()) {
                            Map.SetTileByID(tileX, tileY, tileID, false);
                        }
                    }
                    else if (IsDummyTile(tileX, tileY)) {
                        Map.SetTileByID(tileX, tileY, 0, false);
                    }
                }
            }
        }

        protected void ClearTileData() {
            if (Map == null || _tileData == null) {
                return;
            }
            for (int row = 0; row < TileHeight; row++) {
                for (int col = 0; col < TileWidth; col++) {
                    if (GetTileDataAt(col, row) != 0 && IsDummyTile(StartTileX + col, StartTileY + row)) {
                        Map.SetTileByID(StartTileX + col, StartTileY + row, 0, false);
                    }
                }
            }
        }

        /// <summary>
        /// A footprint of free tiles covering the given pixel size, for structures whose data
        /// gives none.
        /// </summary>
        public void AutoGenerateTileData(int pixelWidth, int pixelHeight) {
            int cols = Math.Max(1, (int)Math.Ceiling(pixelWidth / (float)EnumUtils.TILE_SIZE));
            int rows = Math.Max(1, (int)Math.Ceiling(pixelHeight / (float)EnumUtils.TILE_SIZE));
            _tileData = new int[rows, cols];
        }

        /// <summary>
        /// Negative footprint entries mark trigger tiles rather than tiles to place; they are
        /// remembered by local cell and left out of the footprint.
        /// </summary>
        public void CacheTriggerIDs() {
            _triggerIDByCell.Clear();
            if (_tileData == null) {
                return;
            }
            int[,] tileData = (int[,])_tileData.Clone();
            for (int row = 0; row < TileHeight; row++) {
                for (int col = 0; col < TileWidth; col++) {
                    if (tileData[row, col] < 0) {
                        _triggerIDByCell[new IntPoint(col, row)] = -tileData[row, col];
                        tileData[row, col] = 0;
                    }
                }
            }
            _tileData = tileData;
        }

        /// <summary>
        /// The trigger ID on a world tile of the footprint, or 0.
        /// </summary>
        public int GetTriggerIDAtTile(int tileX, int tileY) {
            if (!IsTileOccupied(tileX, tileY)) {
                return 0;
            }
            int col = tileX - StartTileX;
            if (Map != null) {
                col = MathUtils.LoopInt(Map.WORLD_GEN_WIDTH, col);
            }
            if (Flipped) {
                col = TileWidth - 1 - col;
            }
            int triggerID;
            return _triggerIDByCell.TryGetValue(new IntPoint(col, tileY - StartTileY), out triggerID) ? triggerID : 0;
        }

        private bool IsDummyTile(int tileX, int tileY) {
            if (tileY < 0 || tileY >= Map.WORLD_GEN_HEIGHT) {
                return false;
            }
            Tile tile = Map.GetTileUnsafe(tileX, tileY);
            return !tile.IsAir() && tile.TileID >= FIRST_DUMMY_TILE_ID && tile.TileID <= TILE_TYPE_SOLID;
        }

        /// <summary>
        /// The footprint entry under a local column, mirrored when flipped.
        /// </summary>
        protected int GetTileDataAt(int col, int row) {
            if (Flipped) {
                col = TileWidth - 1 - col;
            }
            return _tileData[row, col];
        }

        /// <summary>
        /// Whether the tile lies inside the footprint rectangle; X wraps around the world seam.
        /// </summary>
        public bool IsTileOccupied(int tileX, int tileY) {
            int localX = tileX - StartTileX;
            if (Map != null) {
                localX = MathUtils.LoopInt(Map.WORLD_GEN_WIDTH, localX);
            }
            int localY = tileY - StartTileY;
            return localX >= 0 && localX < TileWidth && localY >= 0 && localY < TileHeight;
        }

        public virtual bool IsWithinSimpleBounds(Vector2 globalPoint, int padding = 0) {
            Rectangle bounds = new Rectangle((int)X, (int)Y, Width, Height);
            if (globalPoint.IsWithinBounds(bounds, padding, padding)) {
                return true;
            }
            if (Map != null) {
                // Points on the far side of the world seam.
                int worldWidth = Map.GetWorldBounds().Width;
                return new Vector2(globalPoint.X + worldWidth, globalPoint.Y).IsWithinBounds(bounds, padding, padding)
                    || new Vector2(globalPoint.X - worldWidth, globalPoint.Y).IsWithinBounds(bounds, padding, padding);
            }
            return false;
        }

        /// <summary>
        /// Without art of its own to test, a structure is hit anywhere on its footprint.
        /// </summary>
        public virtual bool IsAtPointPreciseSlow(Vector2 globalPoint) {
            return IsWithinSimpleBounds(globalPoint);
        }

        public virtual Color GetPixelColor(Vector2 globalPoint) {
            return IsAtPointPreciseSlow(globalPoint) ? Color.White : Color.Transparent;
        }

        public virtual bool IsButtonAtPoint(Vector2 globalPoint) {
            return false;
        }

        public virtual Rectangle GetCustomCollisionBounds() {
            return new Rectangle((int)X, (int)Y, Width, Height);
        }

        public virtual Vector2 GetGlobalScanOffsetPosition() {
            return GlobalCenter;
        }

        public virtual Vector2 GetGlobalHackPosition() {
            return GlobalCenter;
        }

        public virtual void StartScan() {
            _lastUpdateTicks = SpaceGame._curTime;
        }

        public virtual void SetHacked(bool hacked) {
            Hacked = hacked;
        }

        public virtual void PrepareForCodex() {
            Position = Vector2.Zero;
            Flipped = false;
        }

        public int GetRotVal() {
            return fi;
        }

        public void SetRotVal(int rotVal) {
            fi = MathUtils.LoopInt(4, rotVal);
        }

        public virtual void Rotate() {
            if (CanRotate) {
                fi = (fi + 1) % 4;
            }
        }

        public virtual void UpdateRotation() {
            _rotation = fi * MathHelper.PiOver2;
        }

        public virtual void Flip() {
            if (CanFlip) {
                ClearTileData();
                Flipped = !Flipped;
                SetTileData();
            }
        }

        /// <summary>
        /// Placement from a blueprint: the structure builds itself up over PRINT_TIME_MS.
        /// </summary>
        public virtual void Print(PlayerEntity playerEntity) {
            _printing = true;
            _printTimeMS = 0;
        }

        public void SetState(string state) {
            SetState(state, true);
        }

        public virtual void SetState(string state, bool networkUpdate, int alternateID = 0) {
            State = state;
            if (networkUpdate && NetworkUtils.IsHost) {
                SteamNetworkClient.SendStaticPrefabStateChange(ID, state);
            }
        }

        public virtual void Update(GameTime gameTime) {
            if (_printing) {
                _printTimeMS += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                if (_printTimeMS >= PRINT_TIME_MS) {
                    _printing = false;
                }
            }
            _lastUpdateTicks = SpaceGame._curTime;
        }

        public virtual void UpdateAnimations(GameTime gameTime) {
        }

        public virtual void ServerUpdate(GameTime gameTime) {
        }

        /// <summary>
        /// Real milliseconds since the chunk last updated; a long gap means the chunk was asleep.
        /// </summary>
        public virtual void TimePassed(int passedTimeMS) {
            if (HandlesExtendedTimeAway && passedTimeMS >= EXTENDED_TIME_AWAY_MS) {
                ExtendedTimePassed(passedTimeMS * TimeSpan.TicksPerMillisecond);
            }
        }

        protected virtual void ExtendedTimePassed(long passedTimeTicks) {
            _lastUpdateTicks = SpaceGame._curTime;
        }

        public virtual void Damage(DynamicEntity entityDamager, Vector2 position, int pickPower) {
            if (pickPower < _density) {
                ParticleHandler.TriggerManagedOnce("ParticleEffects/bullet_collision_metal", position, ParticleDepth.OVER_LIGHTING, 0);
            }
            else {
                ParticleHandler.TriggerManagedOnce("ParticleEffects/asteroid_spray", position, ParticleDepth.UNDER_LIGHTING, 0);
            }
        }

        public virtual void HitByMelee(MeleeWeapon meleeWeapon, Vector2 collisionPoint, Bone bone, SpriterBoneData spriterBoneData, int damageAmount) {
            Damage(null, collisionPoint, damageAmount);
        }

        public virtual void Destroy() {
            DropItems();
            if (Map != null) {
                Map.RemoveStaticPrefab(this);
            }
            else {
                _isDead = true;
            }
        }

        /// <summary>
        /// A battery left in the structure's socket falls out.
        /// </summary>
        public virtual void DropItems() {
            if (_pinnedPowerSocket != null && Map != null) {
                _pinnedPowerSocket.DropContents(Map, GlobalCenter);
            }
        }

        public void Pin(PinnedPowerSocket pinnedPowerSocket, string boneName, bool showPowerDisplay = true) {
            _pinnedPowerSocket = pinnedPowerSocket;
            _pinnedPowerSocket.Attach(boneName, showPowerDisplay);
            _pinnedPowerSocket.PowerStarted += OnPowerStarted;
            _pinnedPowerSocket.PowerStopped += OnPowerStopped;
            _pinnedPowerSocket.PowerInterrupted += OnPowerInterrupted;
        }

        public virtual int GetPowerCost() {
            return 1;
        }

        public virtual void OnPowerStarted(object sender, EventArgs e) {
        }

        public virtual void OnPowerStopped(object sender, EventArgs e) {
        }

        public virtual void OnPowerInterrupted(object sender, EventArgs e) {
        }

        public virtual CursorType GetCursorOverrideAtPoint(Vector2 globalPoint) {
            if (_pinnedPowerSocket != null && _pinnedPowerSocket.IsAtPoint(globalPoint)) {
                return _pinnedPowerSocket.GetCursorOverrideAtPoint(globalPoint);
            }
            if (HasCursorOverride && IsWithinSimpleBounds(globalPoint) && IsAtPointPreciseSlow(globalPoint)) {
                return CursorType.USE;
            }
            return CursorType.NULL;
        }

        public virtual void RightClicked(float globalMouseX, float globalMouseY) {
            if (_pinnedPowerSocket != null && _pinnedPowerSocket.IsAtPoint(new Vector2(globalMouseX, globalMouseY))) {
                _pinnedPowerSocket.Interact();
            }
        }

        public virtual bool ItemDroppedOnMe(InventoryItem item, Vector2 globalMousePosition) {
            return false;
        }

        /// <summary>
        /// The host acts on what a client's player did to this structure.
        /// </summary>
        public virtual void PlayerCausedBehavior(PlayerEntity playerEntity, StaticPrefabBehavior behavior) {
            if (behavior == StaticPrefabBehavior.USE) {
                RightClicked(playerEntity.CurGlobalCenter.X, playerEntity.CurGlobalCenter.Y);
            }
        }

        /// <summary>
        /// An entity walking to this structure got to its use spot.
        /// </summary>
        public virtual void Reached(Entity entity) {
        }

        /// <summary>
        /// A player seated on this structure got up.
        /// </summary>
        public virtual void PlayerStood(PlayerEntity playerEntity) {
        }

        protected virtual void KeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e) {
        }

        protected virtual Rectangle GetGlobalFullDrawRect() {
            return new Rectangle((int)X, (int)Y, Width, Height);
        }

        /// <summary>
        /// Screen rectangle of a world rectangle under the camera, kept inside the viewport so it
        /// can be a scissor rectangle.
        /// </summary>
        protected Rectangle TransformGlobalRectToScreenRect(Rectangle globalRect) {
            Vector2 topLeft = SpaceGame.GetCamera().WorldToScreen(new Vector2(globalRect.Left, globalRect.Top));
            Vector2 bottomRight = SpaceGame.GetCamera().WorldToScreen(new Vector2(globalRect.Right, globalRect.Bottom));
            Rectangle screenRect = new Rectangle((int)topLeft.X, (int)topLeft.Y, (int)(bottomRight.X - topLeft.X), (int)(bottomRight.Y - topLeft.Y));
            Rectangle viewport = SpaceGame.GetGraphicsDevice().Viewport.Bounds;
            return Rectangle.Intersect(screenRect, viewport);
        }

        /// <summary>
        /// Clips what follows in the batch to the structure's draw rectangle.
        /// </summary>
        protected void HandleScissorRect(SpriteBatch spriteBatch) {
            Rectangle scissorRect = TransformGlobalRectToScreenRect(GetGlobalFullDrawRect());
            if (scissorRect.Width > 0 && scissorRect.Height > 0) {
                spriteBatch.GraphicsDevice.ScissorRectangle = scissorRect;
            }
        }

        public virtual void Draw(SpriteBatch spriteBatch, Matrix transformMatrix) {
            Draw(spriteBatch, 0f, 0f, Color.White, transformMatrix);
        }

        /// <summary>
        /// Draws offset by screenX/screenY, as the build window's preview does.
        /// </summary>
        public virtual void Draw(SpriteBatch spriteBatch, float screenX, float screenY, Color color, Matrix transformMatrix) {
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, null, null, null, Matrix.CreateTranslation(screenX, screenY, 0) * transformMatrix);
            DrawInSpriteBatch(spriteBatch, transformMatrix);
            spriteBatch.End();
        }

        public virtual void DrawInSpriteBatch(SpriteBatch spriteBatch, Matrix transformMatrix) {
            if (_pinnedPowerSocket != null) {
                _pinnedPowerSocket.DrawUnder(spriteBatch);
                _pinnedPowerSocket.Draw(spriteBatch);
            }
        }

        public virtual void DrawOver(SpriteBatch spriteBatch, Matrix transformMatrix) {
        }

        public virtual void DrawOverTiles(SpriteBatch spriteBatch, Matrix transformMatrix) {
        }

        public virtual void WriteXMLAttributes(XmlWriter xmlWriter) {
        }

        /// <summary>
        /// The chunk writes the Guid beside the other shared attributes; it is read back here.
        /// </summary>
        public virtual void ReadXMLAttributes(XElement itemXMLData) {
            if (itemXMLData.Attribute("Guid") != null) {
                Guid = Guid.Parse(itemXMLData.Attribute("Guid").Value);
            }
        }

        public virtual void WriteXMLElements(XmlWriter xmlWriter) {
            if (_pinnedPowerSocket != null) {
                _pinnedPowerSocket.WriteXMLElements(xmlWriter);
            }
        }

        public virtual void ReadXMLElements(XElement itemXMLData) {
            if (_pinnedPowerSocket != null) {
                _pinnedPowerSocket.ReadXMLElements(itemXMLData);
            }
        }

        public virtual void NetworkSerialize(BinaryWriter outmsg) {
            outmsg.Write(Guid.ToByteArray());
            outmsg.Write(State ?? "");
            outmsg.Write(Flipped);
            outmsg.Write(Hacked);
            outmsg.Write((byte)fi);
            outmsg.Write(Label ?? "");
        }

        public virtual void NetworkDeserializeProperties(BinaryReader binReader) {
            Guid = new Guid(binReader.ReadBytes(16));
            State = binReader.ReadString();
            Flipped = binReader.ReadBoolean();
            SetHacked(binReader.ReadBoolean());
            SetRotVal(binReader.ReadByte());
            UpdateRotation();
            Label = binReader.ReadString();
        }
    }
}
