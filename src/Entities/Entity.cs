/*
 * Holds the shared base state for anything placed in the world: position, size, facing, current
 * tile and chunk, and a cached center. The constructor derives the starting tile from 32-pixel
 * cells and the chunk from 2048-pixel cells. It then takes a unique id from a static counter
 * shared with GetNextEntityId and calls the LoadContent hook. Most of the remaining members are
 * plain accessors or empty virtual hooks that subclasses override. AGIS_Investigate turns the
 * entity's description into a one-line dialogue spoken by the player's AI.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Maps;
using SignsOfLife.Particles;
using SignsOfLife.Utils;
using SignsOfLife.Dialogue;

namespace SignsOfLife.Entities
{
    class Entity
    {
        /// <summary>
        /// Shared by every constructor call and by GetNextEntityId, so ids from both paths come
        /// from one increasing sequence.
        /// </summary>
        private static int _nextEntityId = 0;
        public int _animationOffsetX;
        public int _animationOffsetY;
        public Vector2 _globalDisplayCenter;
        public int _Id;
        public Map _map;
        protected int _width;
        protected int _height;
        protected bool _isFlipped;
        protected Vector2 _pos;
        protected IntPoint _curTile;
        protected Chunk _curChunk;
        private bool _initialized = false;
        private bool _standOn = false;
        private bool _standOnOptional = false;

        // convenience variable to calculate globalCenter only once per update cycle.
        protected Vector2 _globalCenter = new Vector2(0, 0); 

        /// <summary>
        /// Radius used by DynamicEntity.IsWithinRoughBoundingRadius around the cached center.
        /// </summary>
        protected int _boundingRadiusRough = 200;

        private Vector2 _useAnimationOffset = new Vector2(0, 0);

        protected IntPoint _curChunkLoc = new IntPoint(0, 0);

        private Entity _entitySittingOnMe;

        private bool _hasCustomItemCollisions = false;

        private bool _reversedDirection = false;

        public bool CanStomp = false;

        // AGIS Investigate stuff.
        protected string _agisDescriptionString = "I have no idea what that is.";
        public bool ShowBestiaryDrops = true;

        public Entity(float x, float y, int width, int height)
        {
            _pos.X = x;
            _pos.Y = y;
            _width = width;
            _height = height;
            _isFlipped = false;

            _globalCenter = GetGlobalCenter();
            _globalDisplayCenter = _globalCenter;
            CurTile = new IntPoint((int)Math.Floor(_globalCenter.X / 32f), (int)Math.Floor(_globalCenter.Y / 32f));
            // The starting chunk is computed from 2048-pixel cells. DynamicEntity.Moved later uses
            // Map.GetChunkCoordsAtPoint instead.
            CurChunkLoc = new IntPoint((int)Math.Floor(_globalCenter.X / 2048f), (int)Math.Floor(_globalCenter.Y / 2048f));

            _Id = _nextEntityId;
            _nextEntityId++;

            // This virtual call runs before derived constructor bodies. Overrides can see derived
            // field initializers but nothing that a subclass constructor assigns.
            LoadContent();
        }

        protected virtual void LoadContent()
        {
        }

        protected virtual void UnloadContent()
        {
        }

        public virtual void Dispose()
        {
            UnloadContent();
        }

        protected ParticleDepth PFXStringToLightingDepth(string lightingTypeString)
        {
            // Any unrecognised string, including null, falls back to OVER_LIGHTING.
            switch (lightingTypeString)
            {
                case "UND_LGT":
                    return ParticleDepth.UNDER_LIGHTING;

                case "OVR_LGT":
                    return ParticleDepth.OVER_LIGHTING;

                default:
                    return ParticleDepth.OVER_LIGHTING;
            }
        }
        

        #region listeners

        public virtual void Reached(Entity entity)
        {
        }

        #endregion

        public bool Initialized
        {
            get
            {
                return _initialized;
            }
            set
            {
                _initialized = value;
            }
        }

        public float X
        {
            get { return _pos.X; }
            set { _pos.X = value; }
        }

        public float Y
        {
            get { return _pos.Y; }
            set { _pos.Y = value; }
        }

        // The chunk location this entity was last at
        public IntPoint CurChunkLoc
        {
            get { return _curChunkLoc; }
            set { _curChunkLoc = value; }
        }

        public Chunk CurChunk
        {
            get { return _curChunk; }
            set { _curChunk = value; }
        }

        public IntPoint CurTile
        {
            get { return _curTile; }
            set { _curTile = value; }
        }

        public Vector2 Pos
        {
            get { return _pos; }
            set { _pos = value; }
        }

        public bool IsFlipped
        {
            get { return _isFlipped; }
            set { _isFlipped = value; }
        }

        public int Width
        {
            get { return _width; }
            set { _width = value; }
        }

        public int Height
        {
            get { return _height; }
            set { _height = value; }
        }

        public Vector2 CurGlobalCenter
        {
            get { return _globalCenter; }
            set { _globalCenter = value; }
        }

        /// <summary>
        /// Returns a new value without touching the cache. Width and height use integer halving, so
        /// width 33 gives an offset of 16.
        /// </summary>
        public Vector2 GlobalCenter()
        {
            return new Vector2(X + _width / 2, Y + _height / 2);
        }

        public Map GetMap()
        {
            return _map;
        }

        public int BoundingRadiusRough {
            get { return _boundingRadiusRough; }
            set { _boundingRadiusRough = value; }
        }

        public bool StandOn {
            get { return _standOn; }
            set { _standOn = value; }
        }

        public bool StandOnOptional {
            get { return _standOnOptional; }
            set { _standOnOptional = value; }
        }

        public bool HasCustomItemCollisions
        {
            get {
                return _hasCustomItemCollisions;
            }
            set {
                _hasCustomItemCollisions = value;
            }
        }

        public Vector2 UseAnimationOffset
        {
            get { return _useAnimationOffset; }
            set { _useAnimationOffset = value; }
        }

        public Entity EntitySittingOnMe
        {
            get { return _entitySittingOnMe; }
            set { _entitySittingOnMe = value; }
        }
        
        public bool ReversedDirection
        {
            get { return _reversedDirection; }
            set { _reversedDirection = value; }
        }

        public Vector2 GetGlobalCenter()
        {
            // Refreshes the cached center that CurGlobalCenter and IsWithinRoughBoundingRadius
            // read.
            _globalCenter.X = X + Width / 2;
            _globalCenter.Y = Y + Height / 2;
            return _globalCenter;
        }

        public virtual Vector2 GetGlobalDisplayCenter() {
            return GetGlobalCenter();
        }

        public Chunk GetCurChunk()
        {
            // This needs _map to be set, which AddedToMap does for dynamic entities; it looks the
            // chunk up each time rather than returning CurChunk.
            return _map.GetChunk(CurChunkLoc.X, CurChunkLoc.Y);
        }

        public virtual void DrawInWorld(SpriteBatch spriteBatch, Vector2 offset)
        {
        }

        public virtual void DrawInWorld(SpriteBatch spriteBatch)
        {
        }

        public virtual void Update(GameTime gameTime, Map map)
        {
        }

        public virtual void PlacedInWorld(Map map)
        {
        }

        public virtual void RemovedFromWorld(Map map)
        {
        }

        public bool IsPointWithinRoughBoundingBox(Vector2 point)
        {
            // Strict comparisons exclude points that lie exactly on the box edges.
            return (point.X > X && point.X < X + Width &&
                    point.Y > Y && point.Y < Y + Height);
        }

        public virtual bool CanIgnite()
        {
            return true;
        }

        public static int GetNextEntityId()
        {
            // Post-increment returns the current value and advances the counter, so the next
            // constructed entity gets the following id.
            return (_nextEntityId++);
        }

        #region virtual_methods

        public virtual string GetAGISAnalyzeDescription()
        {
            return this._agisDescriptionString;
        }

        public virtual void AGIS_Investigate()
        {
            DialogueData dd = new DialogueData();
            // A single node carries the description; the second argument is -1.
            DialogueNode node1 = new DialogueNode(1, -1, GetAGISAnalyzeDescription(), AIEmotionalStateType.AI_NORMAL);

            dd.AddNode(node1, 1);
            DialogueBox box = new DialogueBox(dd, "AGIS", null);
            // The dialogue targets the player entity and is spoken by the player's AI, so
            // _playerEntity and its AIEntity must exist before this is called.
            box.SetTargetEntity(SpaceGame._playerEntity);
            DialogueHandler.AddDialogue(box);
            SpaceGame._playerEntity.AIEntity.Say(box);
        }

        #endregion
    }
}
