/*
 * Defines the abstract base for items that either move as physics entities on a map or sit in a
 * container and are drawn as UI sprites. IsInWorld decides which: PlacedInWorld and
 * RemovedFromWorld set and clear it, SetContainer clears it, and Update only runs gravity and
 * collisions while it is true. Every draw path wraps its own sprite call in BeginHue and EndHue,
 * so the hue shader parameter is changed only around that item. Item state leaves the process as
 * XML attributes or as a binary stream whose field order must match on both ends. A lock-guarded
 * static registry, shared with the static ID counter by all instances, finds a live item by its
 * Guid.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using NLua;
using SignsOfLife.Entities.Items.Equipment;
using SignsOfLife.Entities.Items.Weapons.Melee;
using SignsOfLife.Maps;
using SignsOfLife.Network;
using SignsOfLife.Particles.Gibs;
using Demina;
using SignsOfLife.UI;
using SignsOfLife.UI.Containers;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.Items
{
    /// <summary>
    /// Base of every item: a small physics entity while it lies in the world, a sprite in a
    /// container otherwise. Stacks share one instance whose Amount counts the pieces.
    /// </summary>
    abstract class InventoryItem : DynamicEntity, IAnchored
    {
        /// <summary>
        /// Horizontal offset, in unscaled UI units, of the copy drawn behind a stack of more than
        /// one piece. It is multiplied by UIELEMENT_SCALE_VECTOR before use, so with a scale vector
        /// X of 2 the copy sits 8 pixels to the right.
        /// </summary>
        public const int MULTIPLE_QUANTITY_SHIFT = 4;

        /// <summary>
        /// Sheet that the (x, y, spriteBounds) constructor loads through ContentHandler when no
        /// texture is passed.
        /// </summary>
        static string _inventoryTexturePath = "SpriteSheets/InventorySpriteSheet";
        /// <summary>
        /// The constructor and Clone each take the current value and then increment it, so IDs
        /// count up from 1 within one process. Saves and network messages carry the Guid instead.
        /// </summary>
        static uint _nextItemID = 1;
        /// <summary>
        /// Read and written only inside a lock on the dictionary itself. It maps a Guid to the live
        /// instance registered under it.
        /// </summary>
        static Dictionary<Guid, InventoryItem> _inventoryItemsByGuid = new Dictionary<Guid, InventoryItem>();

        protected Rectangle _spriteBounds;
        protected Texture2D _texture;
        /// <summary>
        /// Starts at 1, so a freshly built item counts as a single piece.
        /// </summary>
        protected int _amount = 1;
        /// <summary>
        /// Position inside the container window in unscaled UI units; the draw methods multiply it
        /// by UIELEMENT_SCALE_VECTOR and add the container origin.
        /// </summary>
        protected float _localPosX;
        protected float _localPosY;
        /// <summary>
        /// Set through SetContainer and cleared by PlacedInWorld and Clone.
        /// </summary>
        Container _container;

        protected List<Rectangle> _itemCollisionRects = new List<Rectangle>();
        protected List<Rectangle> _itemContainers = new List<Rectangle>();
        /// <summary>
        /// Recorded by the tile Collided overload; _lastTileCollided stays null until the first
        /// tile hit.
        /// </summary>
        protected BoxSide _lastCollidedSide;
        protected IntPoint? _lastTileCollided;

        public bool _mobDropped;
        public int _lifeTimeRemaining;
        /// <summary>
        /// When set, Update skips gravity for that tick; base.Update still runs.
        /// </summary>
        public bool _ignoreGravityThisUpdate;
        /// <summary>
        /// When set, HandleCollisions moves the item by its velocity without testing tiles.
        /// </summary>
        public bool _ignoreCollisionsThisUpdate;
        /// <summary>
        /// While positive, Update decrements it and returns at once, with no physics and no
        /// DisplayPos update.
        /// </summary>
        public int _skipTicks;
        public bool _onObject;
        public string _smallAmmoString;
        protected long _lastUpdateTicks;
        /// <summary>
        /// Ten seconds expressed in TimeSpan ticks (10,000,000 per second, so 100,000,000).
        /// </summary>
        protected long _extendedTicksThresholdTicks = TimeSpan.TicksPerSecond * 10;
        public bool _shot;

        /// <summary>
        /// Items that live only on this machine (not in any chunk), drawn and hit-tested with
        /// the chunk items.
        /// </summary>
        public static List<InventoryItem> _localInventoryItems = new List<InventoryItem>();

        /// <summary>
        /// Never null: the Tags setter swaps null for an empty list, and Clone gives each copy its
        /// own list.
        /// </summary>
        List<string> _tags = new List<string>();
        /// <summary>
        /// Stays null until AddGrinderOverrideItemDrop first runs. GetGrinderOverrideItemDrops
        /// treats null as no override for any blade.
        /// </summary>
        Dictionary<InventoryItemType, List<Tuple<InventoryItemType, int>>> _grinderOverrideDrops;

        /// <summary>
        /// Passes Rectangle.Empty, so Width and Height start at 0 until SetSpriteBounds runs.
        /// </summary>
        public InventoryItem() : this(0, 0, Rectangle.Empty)
        {
        }

        public InventoryItem(float x, float y, Rectangle spriteBounds) : this(x, y, ContentHandler.GetTexture(_inventoryTexturePath), spriteBounds)
        {
        }

        /// <summary>
        /// The base constructor gets the sprite's width and height as the entity size. Both hue
        /// colours start Transparent, which BeginHue and WriteXMLAttributes treat as undyed.
        /// TintColor White at ObjAlpha 1 leaves world drawing unchanged until set.
        /// </summary>
        public InventoryItem(float x, float y, Texture2D texture, Rectangle spriteBounds) : base(x, y, spriteBounds.Width, spriteBounds.Height)
        {
            _texture = texture;
            _spriteBounds = spriteBounds;
            ItemID = _nextItemID++;
            InventoryItemGuid = Guid.NewGuid();
            Category = "misc";
            Description = "";
            HueColor = Color.Transparent;
            OverrideHueColor = Color.Transparent;
            TintColor = Color.White;
            ObjAlpha = 1f;
            Scale = 1f;
            Weight = 0.1f;
            CanDelete = true;
            Stealable = true;
            AllowManualPickup = true;
            AllowAutoSlotIndexing = true;
            ProjectileCollisions = true;
            CanHitWithMelee = true;
            AttachedBushID = -1;
            AttachedTreeID = -1;
            SuckableType = SuckableType.NORMAL;
            WorldCursorOverrideType = CursorType.NULL;
            InventoryCursorOverrideType = CursorType.NULL;
        }

        #region Identity and stack

        public InventoryItemType NewInventoryItemType { get; set; }

        /// <summary>
        /// "mod.identifier" of items loaded from mod data; the enum name otherwise.
        /// </summary>
        public string ItemTypeIDString
        {
            // With nothing set, it falls back to the enum name of NewInventoryItemType. Assigning
            // null restores that fallback.
            get { return _itemTypeIDString ?? NewInventoryItemType.ToString(); }
            set { _itemTypeIDString = value; }
        }
        string _itemTypeIDString;

        public uint ItemID { get; set; }

        public Guid InventoryItemGuid { get; set; }

        public string UniqueIdentifier { get; set; }
        public string UniqueModPrefix { get; set; }
        public string ModDirectoryPath { get; set; }
        public System.IO.Compression.ZipArchive ModZipArchive { get; set; }
        public string LuaScriptPath { get; set; }
        public LuaTable LuaTable { get; set; }

        public string Description { get; set; }
        public string Category { get; set; }
        public bool Stackable { get; set; }

        /// <summary>
        /// No bounds check. The value is written as-is by both serialisers, and the container draw
        /// methods compare it with 1 to choose the stacked look.
        /// </summary>
        public int Amount
        {
            get { return _amount; }
            set { _amount = value; }
        }

        public float Weight { get; set; }

        /// <summary>
        /// The sound the item makes when crafted (wood unless set).
        /// </summary>
        public CraftSound CraftSound { get; set; }
        public int FuelValue { get; set; }
        public string AutoOrganizeString { get; set; }

        public bool IsKeyItem { get; set; }

        /// <summary>
        /// In a network game, picking this up gives every peer one as well (story items).
        /// </summary>
        public bool AutoGrantToPeers { get; set; }
        public bool IsAmmo { get; set; }
        public bool Stealable { get; set; }
        public bool CanDelete { get; set; }
        public bool CanRename { get; set; }
        public bool CanEquip { get; set; }
        public string EquipSlotName { get; set; }
        public bool CanBreak { get; set; }
        public bool CanHitWithMelee { get; set; }
        public bool CanBurnWithLaser { get; set; }
        public bool CanAcceptItem { get; set; }
        public bool HasButtons { get; set; }
        public bool IsUsableInWorld { get; set; }
        public bool IsBackdropItem { get; set; }
        public bool HiddenFromPlayer { get; set; }
        public bool AllowManualPickup { get; set; }
        public bool AllowAutoSlotIndexing { get; set; }
        public bool IsFlippable { get; set; }
        public bool ProjectileCollisions { get; set; }
        public bool CollidesTop { get; set; }
        public bool HandlesExtendedTimeAway { get; set; }
        public SuckableType SuckableType { get; set; }
        public double DisableBroadGrabLaserCheckTimeMS { get; set; }
        public List<EquipmentEffect> EquipmentEffects { get; set; }

        public CursorType WorldCursorOverrideType { get; set; }
        public CursorType InventoryCursorOverrideType { get; set; }
        public bool HasSpecificCursorOverrideWorld { get; set; }

        public int AttachedBushID { get; set; }
        public int AttachedTreeID { get; set; }

        public bool IsInWorld { get; set; }
        public bool Floating { get; set; }

        public List<string> Tags
        {
            get { return _tags; }
            // A null assignment becomes an empty list, so HasTag and Clone can use _tags without a
            // null check.
            set { _tags = value ?? new List<string>(); }
        }

        public bool HasTag(string tag)
        {
            // Linear scan with an ordinal, case-insensitive comparison, so "Metal" matches
            // "metal". An empty list gives false.
            foreach (string curTag in _tags)
            {
                if (string.Equals(curTag, tag, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        #endregion

        #region Sprite

        public Texture2D Texture
        {
            get { return _texture; }
            set { _texture = value; }
        }

        public Texture2D InventoryTexture
        {
            get { return _texture; }
        }

        protected Texture2D ga
        {
            get { return _texture; }
        }

        public Dictionary<string, Rectangle> InventoryTextureDictionary { get; set; }
        public string InventorySpriteSheetPath { get; set; }
        public string InventorySpriteSheetMapPath { get; set; }
        public string InventorySpriteName { get; set; }
        public List<string> InventorySpriteNames { get; set; }
        public List<Rectangle> InventorySpriteBoundsOptions { get; set; }

        public Texture2D AnimationTexture { get; set; }
        public TextureDictionary AnimationTextureDictionary { get; set; }

        public Rectangle SpriteBounds
        {
            get { return _spriteBounds; }
            // Goes through SetSpriteBounds, so the entity size and corners follow the new
            // rectangle.
            set { SetSpriteBounds(value); }
        }

        /// <summary>
        /// The item's size follows its sprite.
        /// </summary>
        public void SetSpriteBounds(Rectangle spriteBounds)
        {
            _spriteBounds = spriteBounds;
            Width = spriteBounds.Width;
            Height = spriteBounds.Height;
            // Called last so the corners are computed from the new Width and Height.
            findCorners();
        }

        public Color HueColor { get; set; }
        public bool CanHue { get; set; }

        /// <summary>
        /// Transparent means no override; the dye preview sets it while hovering.
        /// </summary>
        public Color OverrideHueColor { get; set; }
        public Color TintColor { get; set; }
        public float ObjAlpha { get; set; }
        public float SpriteRotationOffsetDeg { get; set; }
        public float Scale { get; set; }

        public float LocalX
        {
            get { return _localPosX; }
            set { _localPosX = value; }
        }

        public float LocalY
        {
            get { return _localPosY; }
            set { _localPosY = value; }
        }

        protected Color GetDrawHueColor()
        {
            // Example: HueColor red and OverrideHueColor Transparent gives red. While the override
            // holds any other colour, the override wins.
            if (OverrideHueColor != Color.Transparent)
            {
                return OverrideHueColor;
            }
            return HueColor;
        }

        bool BeginHue()
        {
            // Returns false, leaving the shader alone, when CanHue is off, the chosen colour is
            // Transparent or there is no ColorShader. Callers pass the result to EndHue so blend
            // is reset only when it was set here.
            Color hueColor = GetDrawHueColor();
            if (!CanHue || hueColor == Color.Transparent || Graphics.ColorShader == null)
            {
                return false;
            }
            Graphics.ColorShader.Parameters["blend"].SetValue(Graphics.GetColorTexture(hueColor));
            return true;
        }

        void EndHue(bool hued)
        {
            // Restores blend to the transparent texture, and only when BeginHue had set it.
            if (hued)
            {
                Graphics.ColorShader.Parameters["blend"].SetValue(Graphics._transparentTexture);
            }
        }

        public override void DrawInWorld(SpriteBatch spriteBatch)
        {
            // Nothing is drawn without a map or a texture.
            if (_map == null || _texture == null)
            {
                return;
            }

            float xOffset = 0;
            // The map's loop offset is applied only when the item is not attached to a spriter
            // plant.
            if (_attachedToSpriterPlant == null)
            {
                xOffset = _map.DetermineEntityLoopOffsetX(this);
            }

            // Flipping needs both IsFlippable and IsFlipped.
            SpriteEffects effects = (IsFlippable && IsFlipped) ? SpriteEffects.FlipHorizontally : SpriteEffects.None;
            bool hued = BeginHue();
            // Draws at DisplayPos, the eased position, not Pos. The origin is half the size in
            // integer division (a Width of 15 gives 7), so rotation pivots on the sprite centre.
            // Rotation adds SpriteRotationOffsetDeg converted to radians, and TintColor is scaled
            // by ObjAlpha.
            spriteBatch.Draw(_texture, new Vector2(xOffset + DisplayPos.X + Width / 2, DisplayPos.Y + Height / 2), _spriteBounds, TintColor * ObjAlpha, _rotation + (float)GeomUtils.DegreeToRadian(SpriteRotationOffsetDeg), new Vector2(Width / 2, Height / 2), 1, effects, 0);
            EndHue(hued);
        }

        public virtual void DrawScreenCentered(SpriteBatch spriteBatch, float screenX, float screenY, float scale, float alpha = 1, float rotation = 0)
        {
            if (_texture == null)
            {
                return;
            }
            bool hued = BeginHue();
            // Screen coordinates are cut to whole pixels. The colour is white times alpha, so
            // TintColor and ObjAlpha play no part here, and the scale argument is used instead of
            // Scale.
            spriteBatch.Draw(_texture, new Vector2((int)screenX, (int)screenY), _spriteBounds, Color.White * alpha, rotation, new Vector2(Width / 2, Height / 2), scale, SpriteEffects.None, 0);
            EndHue(hued);
        }

        /// <summary>
        /// Draws the item centred on a screen point (quick slots).
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, float x, float y, float scale)
        {
            // Uses the default alpha of 1 and rotation of 0.
            DrawScreenCentered(spriteBatch, x, y, scale);
        }

        public virtual void DrawInGridlessContainer(SpriteBatch spriteBatch, Container container, Color color)
        {
            // The behind copy of a stack gets the same colour as the front one.
            DrawInGridlessContainer(spriteBatch, container, color, color);
        }

        /// <summary>
        /// A stack draws a shifted copy behind itself in behindTint.
        /// </summary>
        public virtual void DrawInGridlessContainer(SpriteBatch spriteBatch, Container container, Color tintColor, Color behindTint)
        {
            if (_texture == null)
            {
                return;
            }
            // Example: LocalX 10 with a scale vector X of 2 and a container X of 100 draws at x =
            // 120.
            Vector2 drawPosition = new Vector2(_localPosX * UIElement.UIELEMENT_SCALE_VECTOR.X + container.X, _localPosY * UIElement.UIELEMENT_SCALE_VECTOR.Y + container.Y);
            bool hued = BeginHue();
            // Only a stack of two or more draws the shifted copy, and it is drawn before the front
            // one.
            if (_amount > 1)
            {
                spriteBatch.Draw(_texture, drawPosition + new Vector2(MULTIPLE_QUANTITY_SHIFT, 0) * UIElement.UIELEMENT_SCALE_VECTOR, _spriteBounds, behindTint, 0f, Vector2.Zero, UIElement.UIELEMENT_SCALE_VECTOR * Scale, SpriteEffects.None, 0f);
            }
            spriteBatch.Draw(_texture, drawPosition, _spriteBounds, tintColor, 0f, Vector2.Zero, UIElement.UIELEMENT_SCALE_VECTOR * Scale, SpriteEffects.None, 0f);
            EndHue(hued);
        }

        /// <summary>
        /// Fits the sprite into the cell, shrinking but never enlarging it.
        /// </summary>
        public virtual void DrawInSimpleContainer(SpriteBatch spriteBatch, Container container, Color tintColor, Color behindTint, Rectangle localItemCellBounds)
        {
            // A zero or negative size would divide by zero when the scale is computed, so such
            // items are not drawn.
            if (_texture == null || Width <= 0 || Height <= 0)
            {
                return;
            }
            // Example: a 16x16 cell and a 32x20 sprite give min(1, min(0.5, 0.8)) = 0.5. An 8x8
            // sprite gives min(1, 2) = 1, so it keeps its size. The item's own Scale is not used
            // here.
            float finalScale = Math.Min(1f, Math.Min((float)localItemCellBounds.Width / Width, (float)localItemCellBounds.Height / Height));
            // Centres the scaled sprite in the cell. With a cell at X 4 that is 16 wide and a
            // 32-wide sprite at 0.5, x = 4 + 8 - 8 = 4. The result is then scaled and offset by
            // the container origin. Width / 2 of the cell uses integer division.
            Vector2 drawPosition = new Vector2((localItemCellBounds.X + localItemCellBounds.Width / 2 - (Width * finalScale) / 2) * UIElement.UIELEMENT_SCALE_VECTOR.X + container.X, (localItemCellBounds.Y + localItemCellBounds.Height / 2 - (Height * finalScale) / 2) * UIElement.UIELEMENT_SCALE_VECTOR.Y + container.Y);
            bool hued = BeginHue();
            if (_amount > 1)
            {
                spriteBatch.Draw(_texture, drawPosition + new Vector2(MULTIPLE_QUANTITY_SHIFT, 0) * UIElement.UIELEMENT_SCALE_VECTOR, _spriteBounds, behindTint, 0f, Vector2.Zero, UIElement.UIELEMENT_SCALE_VECTOR * finalScale, SpriteEffects.None, 0f);
            }
            spriteBatch.Draw(_texture, drawPosition, _spriteBounds, tintColor, 0f, Vector2.Zero, UIElement.UIELEMENT_SCALE_VECTOR * finalScale, SpriteEffects.None, 0f);
            EndHue(hued);
        }

        #endregion

        #region Containers

        public Container getContainer()
        {
            return _container;
        }

        /// <summary>
        /// Called by a container when the item enters it (null when it leaves).
        /// </summary>
        public void SetContainer(Container container)
        {
            // Entering a container clears IsInWorld, so Update stops simulating the item. Passing
            // null leaves IsInWorld as it was.
            _container = container;
            if (container != null)
            {
                IsInWorld = false;
            }
        }

        public Container GetRootContainer()
        {
            Container container = _container;
            // Null when the item is in no container; otherwise the container's own
            // GetRootContainer gives the answer.
            if (container == null)
            {
                return null;
            }
            return container.GetRootContainer();
        }

        public virtual void DroppedInBag()
        {
        }

        public virtual bool ItemDroppedOnMe(InventoryItem item)
        {
            return false;
        }

        public virtual void DraggingOverWorld(Map map, Container grabbedItemContainer, InventoryItem item)
        {
        }

        public virtual void UpdateInInventory(GameTime gameTime)
        {
        }

        #endregion

        #region Use and world interaction

        public virtual void Use(PlayerEntity playerEntity)
        {
        }

        public virtual void Damage(Vector2 position, int pickPower)
        {
        }

        public virtual void DamagedByProjectile(DynamicEntity entityDamager, Projectile projectile, Vector2 collisionPoint, DamageType damageType)
        {
        }

        public virtual void BurnWithLaser(PlayerEntity playerEntity, GameTime gameTime)
        {
        }

        public virtual bool IsAtPointInWorld(Map map, Vector2 mouseGlobalPoint)
        {
            // Hit test against Pos cut to whole units and the item size. It uses neither
            // DisplayPos nor the map loop offset used when drawing.
            return GeomUtils.IsWithinBounds(mouseGlobalPoint.X, mouseGlobalPoint.Y, new Rectangle((int)X, (int)Y, Width, Height));
        }

        public virtual bool IsButtonAtPoint()
        {
            return false;
        }

        public virtual CursorType GetSpecificCursorOverrideWorld()
        {
            // Returns CursorType.NULL unless WorldCursorOverrideType was set.
            return WorldCursorOverrideType;
        }

        /// <summary>
        /// Where the local mouse points in the world.
        /// </summary>
        protected static Vector2 GetMouseGlobalPosition(Map map)
        {
            // Adds the map's _screenGameFieldPosition to the current mouse position from
            // GameInput.
            return new Vector2(GameInput._currentMouseState.X, GameInput._currentMouseState.Y) + map._screenGameFieldPosition;
        }

        /// <summary>
        /// Throws one gib per name from the item's centre, upward within gibAngleRange (radians).
        /// </summary>
        protected virtual void EmitGibs(List<string> gibNames, float gibAngleRange, float minGibVelocity, float maxGibVelocity)
        {
            // A missing map or a null name list emits nothing.
            if (_map == null || gibNames == null)
            {
                return;
            }
            foreach (string gibName in gibNames)
            {
                // -π/2 points up in screen coordinates, where y grows downward, and the random
                // term spreads ±gibAngleRange/2 around it. A range of π/2 gives angles between
                // -3π/4 and -π/4.
                double angle = -Math.PI / 2 + (MathUtils.random.NextDouble() - 0.5) * gibAngleRange;
                float speed = MathUtils.RandomFloat(minGibVelocity, maxGibVelocity);
                // Each gib gets its own random angle and speed and starts at CurGlobalCenter.
                _map.AboveLightingManualParticles.Add(new Gib(this, CurGlobalCenter, GeomUtils.angleRadToVector(angle) * speed, gibName));
            }
        }

        /// <summary>
        /// Blades cut grass and similar things that blunt weapons only push.
        /// </summary>
        public static bool IsSharp(MeleeWeapon meleeWeapon)
        {
            // A null weapon counts as not sharp.
            return meleeWeapon != null && meleeWeapon.IsBladed;
        }

        public virtual void Planted()
        {
        }

        public virtual void LocalPlayerPickedUp()
        {
        }

        /// <summary>
        /// Items that handle time away are told how long (in ticks) nobody updated them.
        /// </summary>
        protected virtual void ExtendedTimePassed(long passedTimeTicks)
        {
        }

        /// <summary>
        /// An item action is something done to an item that every peer must repeat (shatter,
        /// light, open...). Locally started actions are sent on; ones from the server are not.
        /// </summary>
        public virtual void DoItemAction(ItemAction itemAction, bool fromServer, Vector2 additionalVector, int additionalInt, PlayerEntity fromPlayer = null)
        {
            // An action received from the server is not sent on again. The base method applies no
            // effect of its own either way.
            if (fromServer)
            {
                return;
            }
            // The host sends to its peers in the name of fromPlayer, or the local player when that
            // is null. A client always passes the local player to SteamNetworkClient and does not
            // use fromPlayer.
            if (NetworkUtils.IsHost)
            {
                SteamNetworkServer.SendItemActionToPeers(fromPlayer ?? SpaceGame._playerEntity, this, itemAction, additionalVector, additionalInt);
            }
            else
            {
                SteamNetworkClient.SendItemAction(SpaceGame._playerEntity, this, itemAction, additionalVector, additionalInt);
            }
        }

        /// <summary>
        /// Whatever an override writes, ReadItemActionAdditionalData must read back in the same
        /// order and with the same types.
        /// </summary>
        public virtual void WriteItemActionAdditionalData(BinaryWriter binWriter)
        {
        }

        public virtual void ReadItemActionAdditionalData(BinaryReader binReader)
        {
        }

        /// <summary>
        /// Host side: items that moved are resent to the peers by their chunk; this hook lets an
        /// item send state of its own.
        /// </summary>
        public virtual void HandleNetworkingServerSynchronization(GameTime gameTime)
        {
        }

        /// <summary>
        /// With the stone, iron or steel blade given, the grinder turns this item into the
        /// listed drop instead of its default one.
        /// </summary>
        public void AddGrinderOverrideItemDrop(InventoryItemType dropType, int amount, InventoryItemType grinderBladeType)
        {
            if (_grinderOverrideDrops == null)
            {
                _grinderOverrideDrops = new Dictionary<InventoryItemType, List<Tuple<InventoryItemType, int>>>();
            }
            List<Tuple<InventoryItemType, int>> drops;
            // One list per blade type. Repeated calls for the same blade append, so one blade can
            // yield several drops, and a repeated drop type is added again rather than merged.
            if (!_grinderOverrideDrops.TryGetValue(grinderBladeType, out drops))
            {
                drops = new List<Tuple<InventoryItemType, int>>();
                _grinderOverrideDrops.Add(grinderBladeType, drops);
            }
            drops.Add(new Tuple<InventoryItemType, int>(dropType, amount));
        }

        public List<Tuple<InventoryItemType, int>> GetGrinderOverrideItemDrops(InventoryItemType grinderBladeType)
        {
            // Returns the stored list itself, not a copy, or null when this blade has no override.
            List<Tuple<InventoryItemType, int>> drops = null;
            if (_grinderOverrideDrops != null)
            {
                _grinderOverrideDrops.TryGetValue(grinderBladeType, out drops);
            }
            return drops;
        }

        #endregion

        #region World physics

        protected float _lastVelX
        {
            get { return _lastVel.X; }
        }

        protected float _lastVelY
        {
            get { return _lastVel.Y; }
        }

        public override void Update(GameTime gameTime, Map map)
        {
            // A skipped tick also leaves DisplayPos untouched.
            if (_skipTicks > 0)
            {
                _skipTicks--;
                return;
            }

            // Items held in a container, or carried by an entity or a plant, get no physics.
            // DisplayPos snaps to Pos so drawing matches wherever the position was set.
            if (!IsInWorld || _attachedToDynamicEntity != null || _attachedToSpriterPlant != null)
            {
                DisplayPos = Pos;
                return;
            }

            // Floating items skip gravity until a bottom collision clears Floating.
            if (!Floating && !_ignoreGravityThisUpdate)
            {
                Physics.ApplyGravity(this);
            }

            base.Update(gameTime, map);

            // Runs after base.Update has moved Pos, so the display eases toward this tick's
            // result.
            UpdatePositionCorrection(gameTime);
        }

        /// <summary>
        /// The drawn position eases toward the real one, so a position set from the network does
        /// not jump; small gaps close at once.
        /// </summary>
        protected void UpdatePositionCorrection(GameTime gameTime)
        {
            Vector2 gap = Pos - DisplayPos;
            // Gaps under 2 units (squared 4) or over 256 units (squared 65,536) snap. A 300-unit
            // jump therefore appears at once instead of gliding, while a 50-unit gap eases.
            if (gap.LengthSquared() < 4f || gap.LengthSquared() > 256f * 256f)
            {
                DisplayPos = Pos;
                return;
            }
            // Fraction of the gap closed this frame: a 16.7 ms frame closes about 0.167 of it, and
            // 100 ms or more closes all of it.
            float amount = MathHelper.Clamp((float)gameTime.ElapsedGameTime.TotalMilliseconds / 100f, 0f, 1f);
            DisplayPos = DisplayPos + gap * amount;
        }

        protected override void HandleCollisions(Map map)
        {
            if (_ignoreCollisionsThisUpdate || !HasCollisions)
            {
                // Moves by the full velocity with no tile tests at all.
                X += _vel.X;
                Y += _vel.Y;
                return;
            }
            base.HandleCollisions(map);
        }

        public override void Collided(IntPoint collidedTileLoc, BoxSide collidedSide, Vector2 velocityAtImpact, Vector2 collisionPoint)
        {
            // The base handles the hit first; the tile and side are then recorded before the
            // side-only overload runs.
            base.Collided(collidedTileLoc, collidedSide, velocityAtImpact, collisionPoint);
            _lastTileCollided = collidedTileLoc;
            _lastCollidedSide = collidedSide;
            Collided(collidedSide, _map);
        }

        public virtual void Collided(BoxSide side, Map map)
        {
            if (side == BoxSide.BOTTOM)
            {
                // Landing on the bottom ends floating, so gravity applies again from the next
                // Update.
                Floating = false;
            }
        }

        public override void PlacedInWorld(Map map)
        {
            base.PlacedInWorld(map);
            // The base runs first, then the item takes the map and drops its container reference,
            // since an item in the world is in no container.
            _map = map;
            IsInWorld = true;
            _container = null;
        }

        public override void RemovedFromWorld(Map map)
        {
            base.RemovedFromWorld(map);
            IsInWorld = false;
        }

        #endregion

        #region Cloning and loading

        /// <summary>
        /// Shallow copy used for data-driven items: the copy gets its own identity, lists and
        /// collision state.
        /// </summary>
        public virtual InventoryItem Clone()
        {
            // MemberwiseClone copies references, so the texture, LuaTable, EquipmentEffects and
            // _grinderOverrideDrops stay shared with the original. Only the lists below get their
            // own copies.
            InventoryItem clone = (InventoryItem)MemberwiseClone();
            // A new ItemID and Guid keep the copy distinct. It is not added to the Guid registry
            // here.
            clone.ItemID = _nextItemID++;
            clone.InventoryItemGuid = Guid.NewGuid();
            clone._container = null;
            clone._itemCollisionRects = new List<Rectangle>(_itemCollisionRects);
            clone._itemContainers = new List<Rectangle>(_itemContainers);
            clone._tags = new List<string>(_tags);
            // The copy starts outside any world and any container, and alive.
            clone.IsInWorld = false;
            clone.IsDead = false;
            return clone;
        }

        public virtual void PostClone()
        {
        }

        /// <summary>
        /// Mod items get their type from the hash of "mod.identifier" (each part cut to 32
        /// characters), so the number is the same on every run and every peer.
        /// </summary>
        public virtual void PostJSONInitialization(string uniqueModName)
        {
            if (UniqueIdentifier != null)
            {
                // Example: mod "mymod" and identifier "pickaxe" give "mymod.pickaxe". That string
                // is hashed to an int and cast to the enum, so the value need not match a named
                // member.
                string typeString = uniqueModName.Substring(0, Math.Min(uniqueModName.Length, 32)) + "." + UniqueIdentifier.Substring(0, Math.Min(UniqueIdentifier.Length, 32));
                ItemTypeIDString = typeString;
                NewInventoryItemType = (InventoryItemType)StringUtils.GetHashedIntFromString(typeString);
            }
            // Having a slot name makes the item equippable. Without one, CanEquip keeps whatever
            // value it had.
            if (EquipSlotName != null)
            {
                CanEquip = true;
            }
        }

        public virtual void PostLuaInitialization(Lua luaState, string uniqueModName)
        {
        }

        #endregion

        #region Serialisation

        public virtual void WriteXMLAttributes(XmlWriter xmlWriter)
        {
            // an item in a container keeps its place in the window
            WriteAttribute(xmlWriter, "X", (IsInWorld ? X : LocalX).ToString(CultureInfo.InvariantCulture));
            WriteAttribute(xmlWriter, "Y", (IsInWorld ? Y : LocalY).ToString(CultureInfo.InvariantCulture));
            WriteAttribute(xmlWriter, "Amount", _amount.ToString(CultureInfo.InvariantCulture));
            WriteAttribute(xmlWriter, "Guid", InventoryItemGuid.ToString());
            // Undyed items omit the attribute; reading then keeps the Transparent default.
            if (HueColor != Color.Transparent)
            {
                WriteAttribute(xmlWriter, "HueColor", HueColor.PackedValue.ToString(CultureInfo.InvariantCulture));
            }
            // Name is written only for renamable items, and Flipped only when true.
            if (CanRename)
            {
                WriteAttribute(xmlWriter, "Name", Name);
            }
            if (IsFlipped)
            {
                WriteAttribute(xmlWriter, "Flipped", "True");
            }
        }

        static void WriteAttribute(XmlWriter xmlWriter, string name, string value)
        {
            // WriteString escapes the value for XML.
            xmlWriter.WriteStartAttribute(name);
            xmlWriter.WriteString(value);
            xmlWriter.WriteEndAttribute();
        }

        public virtual void ReadXMLAttributes(XElement itemXMLData)
        {
            // Every attribute is optional; a missing one keeps the current value. X and Y go into
            // both world and local coordinates, because the file does not say which the item was
            // using.
            XAttribute attribute = itemXMLData.Attribute("X");
            if (attribute != null)
            {
                X = LocalX = float.Parse(attribute.Value, CultureInfo.InvariantCulture);
            }
            attribute = itemXMLData.Attribute("Y");
            if (attribute != null)
            {
                Y = LocalY = float.Parse(attribute.Value, CultureInfo.InvariantCulture);
            }
            // Snaps the drawn position to the loaded one, so the item does not ease in from its
            // old position.
            DisplayPos = Pos;
            attribute = itemXMLData.Attribute("Amount");
            if (attribute != null)
            {
                _amount = int.Parse(attribute.Value, CultureInfo.InvariantCulture);
            }
            attribute = itemXMLData.Attribute("Guid");
            Guid guid;
            // A missing or unparsable Guid keeps the one made in the constructor.
            if (attribute != null && Guid.TryParse(attribute.Value, out guid))
            {
                InventoryItemGuid = guid;
            }
            attribute = itemXMLData.Attribute("HueColor");
            if (attribute != null)
            {
                // Reverses the PackedValue written by WriteXMLAttributes.
                HueColor = new Color { PackedValue = uint.Parse(attribute.Value, CultureInfo.InvariantCulture) };
            }
            attribute = itemXMLData.Attribute("Name");
            // A stored name is ignored unless the item is renamable, matching the writer.
            if (attribute != null && CanRename)
            {
                Name = attribute.Value;
            }
            attribute = itemXMLData.Attribute("Flipped");
            if (attribute != null)
            {
                // bool.Parse ignores case, so "True" works, but any other text throws.
                IsFlipped = bool.Parse(attribute.Value);
            }
        }

        /// <summary>
        /// The type id is written before this by InventoryItemHandler; subclasses append their
        /// own state after the base's.
        /// </summary>
        public virtual void NetworkSerialize(BinaryWriter outmsg)
        {
            // Layout: 16 Guid bytes, Int32 amount, two Singles, UInt32 colour, Boolean, then a
            // length-prefixed string. NetworkDeserialize reads the same order, and subclass fields
            // follow it.
            outmsg.Write(InventoryItemGuid.ToByteArray());
            outmsg.Write(_amount);
            outmsg.Write(X);
            outmsg.Write(Y);
            outmsg.Write(HueColor.PackedValue);
            outmsg.Write(IsFlipped);
            // A string is always written, empty when the item is not renamable or has no name, so
            // the reader's ReadString stays in step.
            outmsg.Write(CanRename ? (Name ?? "") : "");
        }

        public virtual void NetworkDeserialize(BinaryReader inmsg)
        {
            InventoryItemGuid = new Guid(inmsg.ReadBytes(16));
            _amount = inmsg.ReadInt32();
            X = inmsg.ReadSingle();
            Y = inmsg.ReadSingle();
            // Snaps the drawn position so the received position is not eased toward.
            DisplayPos = Pos;
            HueColor = new Color { PackedValue = inmsg.ReadUInt32() };
            IsFlipped = inmsg.ReadBoolean();
            string name = inmsg.ReadString();
            // An empty name, or a non-renamable item, leaves Name unchanged.
            if (CanRename && name.Length > 0)
            {
                Name = name;
            }
        }

        #endregion

        #region Items by GUID

        public static InventoryItem GetInventoryItemByGuid(Guid guid)
        {
            // Null when no item is registered under the Guid.
            InventoryItem item = null;
            lock (_inventoryItemsByGuid)
            {
                _inventoryItemsByGuid.TryGetValue(guid, out item);
            }
            return item;
        }

        /// <summary>
        /// Registers the item and, for a container item, everything inside it.
        /// </summary>
        public static void AddInventoryItemToDictionaryRecursively(InventoryItem item)
        {
            if (item == null)
            {
                return;
            }
            lock (_inventoryItemsByGuid)
            {
                // The indexer replaces any entry with the same Guid instead of throwing.
                _inventoryItemsByGuid[item.InventoryItemGuid] = item;
            }
            ContainerItem containerItem = item as ContainerItem;
            // Recurses through the container's contents to any depth; the lock is released before
            // recursing.
            if (containerItem != null && containerItem.GetContainerUI() != null)
            {
                foreach (InventoryItem content in containerItem.GetContainerUI().Contents)
                {
                    AddInventoryItemToDictionaryRecursively(content);
                }
            }
        }

        public static void RemoveInventoryItemFromDictionaryRecursively(InventoryItem item)
        {
            if (item == null)
            {
                return;
            }
            lock (_inventoryItemsByGuid)
            {
                InventoryItem registered;
                // Removes the entry only when it is this very instance, so another instance
                // registered under the same Guid stays.
                if (_inventoryItemsByGuid.TryGetValue(item.InventoryItemGuid, out registered) && ReferenceEquals(registered, item))
                {
                    _inventoryItemsByGuid.Remove(item.InventoryItemGuid);
                }
            }
            ContainerItem containerItem = item as ContainerItem;
            if (containerItem != null && containerItem.GetContainerUI() != null)
            {
                foreach (InventoryItem content in containerItem.GetContainerUI().Contents)
                {
                    RemoveInventoryItemFromDictionaryRecursively(content);
                }
            }
        }

        #endregion
    }
}
