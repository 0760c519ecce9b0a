/*
 * Holds the per-frame movement, collision hand-off and world-position bookkeeping for entities
 * that move. Each Update runs the branch for the current MovementState. In normal or flying mode
 * that branch caps velocity and passes it through _mod to Physics.HandleTileCollisions. The
 * move-to modes steer toward a target entity, static prefab or point and call ReachedDestination
 * on arrival, which usually returns the entity to NORMAL and notifies the target. When the center
 * moves, Moved wraps X around the world width, kills most entities that leave the top or bottom,
 * and fires EnteredTile and EnteredChunk so the tile, chunk and active-chunk registration stay
 * current.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities.Vehicles;
using SignsOfLife.Flora;
using SignsOfLife.Maps;
using SignsOfLife.Particles;
using SignsOfLife.Utils;
using SignsOfLife.Prefabs.StaticPrefabs;
using SignsOfLife.Entities.Items.Furniture;

namespace SignsOfLife.Entities
{
    /// <summary>
    /// Adds velocity, movement states, vehicle riding and edge sample points on top of Entity's
    /// position and size.
    /// </summary>
    class DynamicEntity : Entity
    {
        public bool HasCollisions = true;

        public DynamicEntity _attachedToDynamicEntity;
        public SpriterPlant _attachedToSpriterPlant;
        public bool _beingDragged;
        protected IntPoint[] _bottomPoints;
        public bool _bouncedEntity;
        /// <summary>
        /// Passed to Map.AddActiveChunk when this entity enters a chunk; the constructor sets it to
        /// 1.
        /// </summary>
        protected int _chunkDelayMultiplier;
        private Vehicle _curVehicle;
        public float _diffAngle;
        private Vector2 _displayPos;
        public float _displayRot;
        /// <summary>
        /// Milliseconds left during which HandleMovement adds no self-propulsion; HandleTimers
        /// counts it down each frame.
        /// </summary>
        private int _disruptTime;
        private bool _dying;
        private int _dynamicEntityId;
        private DynamicEntityType _dynamicEntityType;
        /// <summary>
        /// Milliseconds spent with VelY held at the 31 cap in NORMAL mode; it resets to zero on any
        /// frame below the cap.
        /// </summary>
        public float _fallingTime;
        private bool _holdingSpace;
        public bool _ignoreFriction;
        private bool _isCrouched;
        private bool _isDead;
        private bool _isMoving;
        protected bool _isOnGround;
        public bool _isOnSlope;
        private bool _isRunning;
        public IntPoint? _lastChunkLoc = null;
        private IntPoint? _lastTile = null;
        /// <summary>
        /// Value of SpaceGame._curTime at the end of the last Update; zero means Update has not run
        /// yet, so HandlePassedTime is skipped.
        /// </summary>
        protected long _lastUpdateTime;
        protected IntPoint[] _leftPoints;
        protected float MinJumpHeight;
        private bool _movingLeft;
        private bool _movingRight;
        private float _nextX;
        private float _nextY;
        public BoxSide _pressedSide;
        protected IntPoint[] _rightPoints;
        public float _rotation;
        private bool _sendStateUpdate;
        public Vector2 _targetDest;
        protected Entity _targetEntity;
        protected StaticPrefab _targetStaticPrefab;
        protected IntPoint[] _topPoints;
        /// <summary>
        /// Velocity in pixels per frame. HandleCollisions adds it to _mod before handing the entity
        /// to Physics.
        /// </summary>
        protected Vector2 _vel;
        public bool _wasInAir;

        public DynamicEntity(float x, float y, int width, int height)
            : base(x, y, width, height)
        {
            // The edge sample points depend on _width and _height, which the base constructor has
            // already set.
            findCorners();
            _displayPos = new Vector2(x, y);
            _chunkDelayMultiplier = 1;
        }

        public bool _ignorePlatforms = false;

        public bool CurrentlyInteractingWithInterpretedIncline = false;

        public Elevator _wasOnElevator;

        protected List<DynamicEntity> _attachedDynamicEntities = new List<DynamicEntity>();

        protected List<CollisionParticle> _attachedParticles = new List<CollisionParticle>();

        private List<Rectangle> _collisionRects = new List<Rectangle>();
        public Vector2 _diffPos = new Vector2(0.0f, 0.0f);
        protected int _direction = -1;
        public float _frictionScale = 1.0f;
        protected float fj = 1f;
        protected Vector2 _lastVel = Vector2.Zero;
        /// <summary>
        /// Displacement pending for this frame, read by Physics.HandleTileCollisions and cleared
        /// right after it.
        /// </summary>
        protected Vector2 _mod = Vector2.Zero;
        private MovementState _movementState = MovementState.NORMAL;
        private string _name = "DEFAULT";

        public Guid OwnerUUID = Guid.Empty;

        /// <summary>
        /// Every DynamicEntity starts with LivingEntity.World as its owner until Owner is assigned.
        /// </summary>
        private DynamicEntity _owner = LivingEntity.World;

        protected float _speed = 1.37f;

        /// <summary>
        /// Only stored and exposed through the StaticVel accessors; nothing in this class adds it
        /// to the position.
        /// </summary>
        private Vector2 _staticVelocity = new Vector2(0.0f, 0.0f);
        public float BACKPEDAL_RUN_SPEED = 0.5f;
        public float HEAVY_BACKPEDAL_RUN_SPEED = 0.4f;
        public float HEAVY_RUN_SPEED = 0.6f;
        protected float JumpHeight = 10f;
        public float RUN_SPEED = 1.0f;
        public float WALK_SPEED = 0.35f;
        public float EXHAUSTED_WALK_SPEED = 0.25f;
        public float _stoppingFrictionScale = 1.0f;

        public bool CollidesWithSlopes = true;

        public bool UpdateNetworkDeath = true;

        private DateTime _lastTimeOnGround = DateTime.Now;

        public bool IsOnGround()
        {
            return _isOnGround;
        }

        /// <summary>
        /// Gives a 150 ms grace window after the last SetOnGround(true). It measures wall-clock
        /// time with DateTime.Now rather than game time, so it keeps counting while updates are
        /// paused.
        /// </summary>
        public bool RecentlyOnGround()
        {
            var timeSpan = DateTime.Now - _lastTimeOnGround;
            // For example, if SetOnGround(true) ran 120 ms ago this returns true, and after 151 ms
            // it returns false.
            if( timeSpan.TotalMilliseconds <= 150 )
                return true;
            return false;
        }

        /// <summary>
        /// Only a true value refreshes _lastTimeOnGround, so repeated false calls do not shorten
        /// the grace window.
        /// </summary>
        public void SetOnGround(bool isOnGround)
        {
            _isOnGround = isOnGround;
            if( isOnGround )
                _lastTimeOnGround = DateTime.Now;
        }

        public void SetSpeed(float speed)
        {
            _speed = speed;
        }

        public virtual bool IsValidTarget()
        {
            return !IsDead;
        }

        public virtual void DetachFrom(SpriterPlant spriterPlant)
        {
        }

        public override void Update(GameTime gameTime, Map map)
        {
            // This is captured before movement runs, so it reflects whether the entity was
            // airborne at the start of this frame.
            _wasInAir = !IsOnGround();

            var curTime = SpaceGame._curTime;
            // The difference is converted from ticks to milliseconds and later truncated to int
            // for HandlePassedTime.
            float timePassed = (curTime - _lastUpdateTime) / TimeSpan.TicksPerMillisecond; // ms
            if (_lastUpdateTime != 0)
            {
                HandlePassedTime(gameTime, (int)timePassed);
            }

            // The center is sampled before and after the state handler so Moved, with its tile,
            // chunk and wrap checks, runs only when the entity actually moved.
            Vector2 curLoc = new Vector2(X + Width / 2f, Y + Height / 2f);
            HandleMovementState(gameTime, map, curLoc);
            Vector2 newLoc = new Vector2(X + Width / 2f, Y + Height / 2f);
            if (curLoc.X != newLoc.X || curLoc.Y != newLoc.Y)
            {
                Moved(map, true);
            }

            HandleTimers(gameTime);

            // This is stored after all handlers run, so the next frame measures the full interval
            // since this one.
            _lastUpdateTime = curTime;

            // Keeps this frame's final velocity, after collisions, available as LastVelX and
            // LastVelY on the next frame.
            _lastVel.X = _vel.X;
            _lastVel.Y = _vel.Y;
        }

        protected virtual void HandleMovementState(GameTime gameTime, Map map, Vector2 curLoc)
        {
            switch (MovementState)
            {
            case MovementState.NORMAL:

                // Only positive horizontal speed is capped here; leftward speed has no cap in this
                // branch.
                if (VelX > 32.0f)
                {
                    VelX = 32.0f;
                }

                // max Y cap is less (or whatever) than the Physics.HandleCollision cap, to ensure that we detect collisions
                if (VelY > 31.0f)
                {
                    VelY = 31.0f;
                    // Falling time grows only on frames where the speed cap was hit, so a short
                    // drop never accumulates it.
                    _fallingTime += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                }
                else
                {
                    _fallingTime = 0;
                }

                // if the player is on a vehicle...
                if (_curVehicle != null && _curVehicle.IsPassenger(this))
                {
                    Vector2 offset = _curVehicle.GetPassengerPositionOffset(this);
                    X = _curVehicle.X + offset.X;
                    Y = _curVehicle.Y + offset.Y;
                    DisplayX = X;
                    DisplayY = Y;
                    VelX = 0;
                    VelY = 0;
                }
                else
                {
                    HandleMovement(gameTime);
                    HandleCollisions(map);
                }
                break;

            case MovementState.MOVE_TO_ENTITY_DYNAMIC:
            {
                // adding this to fix DynamicEntityAttach glitch caused by server.
                // Server's collision detection should not be relevant if the
                // client is already moving toward an entity/station/prefab. 
                isMoving = true;

                // The stop point mirrors with the target's facing. With target X=100, Width=64,
                // UseAnimationOffset.X=10 and own Width=20, flipped gives 100+64-10-20=134 and
                // unflipped gives 100+10=110.
                float targetX;
                if (_targetEntity.IsFlipped)
                {
                    targetX = _targetEntity.X + _targetEntity.Width - _targetEntity.UseAnimationOffset.X - Width;
                }
                else
                {
                    targetX = _targetEntity.X + _targetEntity.UseAnimationOffset.X;
                }
                // Velocity accumulates by _speed every frame toward the target. This branch has no
                // speed cap, and HandleMovement does not run here.
                if (targetX < X)
                {
                    Direction = -1;
                    VelX -= _speed;
                }
                else if (targetX > X)
                {
                    Direction = 1;
                    VelX += _speed;
                }

                // The entity snaps to targetX once the remaining gap is no larger than this
                // frame's step, so it cannot overshoot and oscillate.
                if (Math.Abs(targetX - X) <= Math.Abs(VelX))
                {
                    X = targetX;
                    DisplayX = X;
                    VelX = 0;
                    ReachedDestination();
                }

                HandleCollisions(map);
                break;
            }

            case MovementState.MOVE_TO_STATIC_PREFAB:
            {
                // adding this to fix DynamicEntityAttach glitch caused by server.
                // Server's collision detection should not be relevant if the
                // client is already moving toward an entity/station/prefab. 
                isMoving = true;

                float targetX;
                // The entity approaches whichever side of the prefab its current center is on,
                // using the left offset when it is left of the prefab's midpoint.
                if (CurGlobalCenter.X < (_targetStaticPrefab.X + (_targetStaticPrefab.Width / 2)))
                {
                    targetX = (_targetStaticPrefab.X + _targetStaticPrefab.UseAnimationOffsetLeft.X);
                }
                else
                {
                    targetX = (_targetStaticPrefab.X + _targetStaticPrefab.UseAnimationOffsetRight.X);
                }

                if (targetX < X)
                {
                    Direction = -1;
                    VelX -= _speed;
                }
                else if (targetX > X)
                {
                    Direction = 1;
                    VelX += _speed;
                }

                // attempt to prevent clipping while using station
                if (VelX > 5)
                    VelX = 5;
                else if (VelX < -5)
                    VelX = -5;

                // With VelX capped at 5, snapping happens once the entity is within 5 pixels of
                // targetX.
                if (Math.Abs(targetX - X) <= Math.Abs(VelX))
                {
                    X = targetX;
                    DisplayX = X;
                    VelX = 0;
                    ReachedDestination();
                }

                HandleCollisions(map);

                break;
            }

            // Point movement sets X and Y directly at Speed pixels per frame and skips
            // HandleCollisions, so it passes through tiles. Plain MOVE_TO_POINT stays in this
            // state after arriving and keeps re-snapping each frame, while the RELEASE_AT_END
            // variant returns to NORMAL.
            case MovementState.MOVE_TO_POINT_RELEASE_AT_END:
            case MovementState.MOVE_TO_POINT:

                VelX = 0;
                VelY = 0;

                // Within one step of the target, the entity places its center exactly on
                // _targetDest; otherwise it steps Speed pixels along the aim angle from its
                // center.
                if (GeomUtils.isWithin(curLoc.X, curLoc.Y, _targetDest.X, _targetDest.Y, Speed))
                {
                    // close enough
                    X = _targetDest.X - Width / 2f;
                    Y = _targetDest.Y - Height / 2f;
                    ReachedDestination();
                }
                else
                {
                    var angle = GeomUtils.getAimAngleDeg(curLoc.X, curLoc.Y, _targetDest.X, _targetDest.Y);
                    var angleVector = GeomUtils.angleDegToVector(angle);
                    X += angleVector.X * Speed;
                    Y += angleVector.Y * Speed;
                }
                break;

            // Flying caps both axes at 32 and runs collisions, but it does not call
            // HandleMovement, so velocity changes only from outside.
            case MovementState.FLYING:
                if (VelX > 32.0f)
                {
                    VelX = 32.0f;
                }
                if (VelY > 32.0f)
                {
                    VelY = 32.0f;
                }
                HandleCollisions(map);
                break;

            // Sitting leaves position and velocity untouched; Update still runs timers and records
            // _lastVel.
            case MovementState.SITTING:
                break;
            }
        }

        protected virtual void HandlePassedTime(GameTime gameTime, int timePassed)
        {
        }

        public virtual void HitLivingEntity(LivingEntity lE, Vector2 collisionPoint)
        {
        }


        public void AddCollisionRect(Rectangle rectangle)
        {
            _collisionRects.Add(rectangle);
        }

        public bool IsWithinRoughBoundingRadius(Microsoft.Xna.Framework.Vector2 globalPoint)
        {
            var isWithin = false;
            // This uses the cached _globalCenter, which is only as fresh as the last
            // GetGlobalCenter call; Moved makes that call each time the entity moves.
            GeomUtils.isWithin(ref globalPoint, ref _globalCenter, ref _boundingRadiusRough, out isWithin);
            return isWithin;
        }

        /// <summary>
        /// _map is set before Moved so that EnteredChunk can register the active chunk through it.
        /// </summary>
        public virtual void AddedToMap(Map map, bool activateChunk)
        {
            _map = map;
            Moved(map, activateChunk);
            _globalCenter = new Vector2(X+Width/2, Y+Height/2);
        }

        public virtual void EnteredChunk(Chunk newChunk, bool activateChunk)
        {
            // On a null chunk the entity keeps its previous chunk. Moved still records the new
            // chunk location afterwards, so the lookup is not retried until the entity crosses
            // into another chunk.
            if (newChunk == null)
            {
                Logger.WriteLine(Name + " Entered Null Chunk");
                return;
            }

            CurChunkLoc = new IntPoint(newChunk.X, newChunk.Y);
            CurChunk = newChunk;

            // The chunk is activated only when the caller requests it and a map is attached; the
            // constructor leaves _map unset.
            if (activateChunk && _map != null)
            {
                _map.AddActiveChunk(newChunk, ChunkDelayMultiplier);
            }
        }

        public virtual void EnteredTile(Map map, IntPoint tile)
        {
            CurTile = tile;
        }

        public void Moved(Map map, bool activateChunk)
        {
            Rectangle worldBounds = map.GetWorldBounds();

            Vector2 rect = GetGlobalCenter();
            // The world wraps horizontally. With a world width of 4096, Width=32 and center
            // X=4100, X becomes 4100-4096+1-16=-11, which puts the center at 5.
            if (rect.X >= worldBounds.Width)
            {
                float total = rect.X - worldBounds.Width + 1.0f - Width/2f;
                X = total;
                rect = GetGlobalCenter();
            }
            if (rect.X < 0)
            {
                // Leaving past the left edge moves the center the same distance in from the right
                // edge, using Width/2 in integer division.
                X = rect.X + worldBounds.Width - Width / 2;
                rect = GetGlobalCenter();
            }

            // Tiles are 32 pixels square, and floor keeps negative coordinates in the correct
            // tile.
            IntPoint newTile = new IntPoint((int)Math.Floor(rect.X / 32f), (int) Math.Floor(rect.Y / 32f));
            IntPoint newChunkLoc = Map.GetChunkCoordsAtPoint(rect);
            // Compares the chunk row against the chunk row at worldBounds.Height, the first row
            // below the world.
            if (newChunkLoc.Y >= Map.GetChunkCoordsAtPoint(new Vector2(rect.X, worldBounds.Height)).Y || newChunkLoc.Y < 0)
            {
                // Kill dynamic entities that are off the top or bottom
                if (!(this is PlayerEntity) && !(this is Items.InventoryItem) )
                {
                    Logger.WriteLine(Name + " Off Top Or Bottom");
                    IsDead = true;
                }
                return;
            }

            // The tile is compared against CurTile, so an override of EnteredTile that does not
            // set CurTile makes this fire every frame.
            if (newTile.X != _curTile.X || newTile.Y != _curTile.Y)
            {
                EnteredTile(map, newTile);
                _lastTile = newTile;
            }

            // When no chunk has been recorded yet, the first call always enters a chunk.
            if (!_lastChunkLoc.HasValue || newChunkLoc.X != _lastChunkLoc.X() || newChunkLoc.Y != _lastChunkLoc.Y())
            {
                Chunk newChunk = map.GetChunk(newChunkLoc.X, newChunkLoc.Y);
                EnteredChunk(newChunk, activateChunk);
                _lastChunkLoc = newChunkLoc;
            }
        }

        protected virtual void HandleMovement(GameTime gameTime)
        {
            // Dead entities add no self-propulsion, but HandleCollisions still applies any
            // velocity they already have.
            if (IsDead)
            {
                return;
            }

            // Each frame while moving, _speed is added in the facing direction (-1 is left, 1 is
            // right). It is an acceleration, and nothing in this method limits the total.
            if(isMoving && DisruptTime <= 0)
                _vel.X += _speed * _direction;
        }

        protected virtual void HandleCollisions(Map map)
        {
            // _mod carries this frame's displacement into Physics.HandleTileCollisions; it is
            // reset afterwards so that nothing carries over to the next frame.
            _mod += _vel;

            Physics.HandleTileCollisions(this);

            _mod = Vector2.Zero;
        }

        protected virtual void HandleTimers(GameTime gameTime)
        {
            if (_disruptTime > 0)
            {
                // The timer can go below zero, which HandleMovement treats the same as zero.
                _disruptTime -= gameTime.ElapsedGameTime.Milliseconds;
            }
        }

        public void MoveToPointStatic(Vector2 globalTargetLocation)
        {
            _targetDest = globalTargetLocation;
            MovementState = MovementState.MOVE_TO_POINT;
        }

        public virtual void MoveToEntityDynamic(Entity targetEntity)
        {
            // Approaching an entity that already has something sitting on it is refused silently,
            // and the current movement state is left unchanged.
            if (targetEntity.EntitySittingOnMe != null)
                return;

            _targetEntity = targetEntity;
            MovementState = MovementState.MOVE_TO_ENTITY_DYNAMIC;
        }

        public virtual void MoveToStaticPrefab(StaticPrefab staticPrefab)
        {
            _targetStaticPrefab = staticPrefab;
            MovementState = MovementState.MOVE_TO_STATIC_PREFAB;
        }

        protected virtual void ReachedDestination()
        {
            // These checks run in sequence, but each one sets NORMAL, so at most one branch fires
            // per call. The target is notified only after the state has been reset.
            if (MovementState == MovementState.MOVE_TO_POINT_RELEASE_AT_END)
            {
                MovementState = MovementState.NORMAL;
            }

            if (MovementState == MovementState.MOVE_TO_ENTITY_DYNAMIC)
            {
                MovementState = MovementState.NORMAL;
                _targetEntity.Reached(this);
            }

            if (MovementState == MovementState.MOVE_TO_STATIC_PREFAB)
            {
                MovementState = MovementState.NORMAL;
                _targetStaticPrefab.Reached(this);
            }
        }

        public virtual void Collided(IntPoint collidedTileLoc, BoxSide collidedSide, Vector2 velocityAtImpact, Vector2 collisionPoint)
        {
        }

        public virtual void CollidedHard(IntPoint collidedTileLoc, BoxSide collidedSide, Vector2 velocityAtImpact, Vector2 collisionPoint)
        {
        }

        public virtual void Jump()
        {
            // Jump sets upward velocity outright, without checking whether the entity is on the
            // ground, and discards any existing vertical speed.
            _vel.Y = -JumpHeight;
        }

        public virtual void Attack()
        {
        }

        public void findCorners()
        {
            // Each edge is sampled every 32 pixels plus one final point. With height 70,
            // ceil(70/32)=3 gives left points at y=0, 32 and 64, plus y=69, for four points in
            // total.
            int listSize = (int) Math.Ceiling((double) _height/32);
            int x;
            int y;

            _leftPoints = new IntPoint[listSize + 1];
            for (int i = 0; i < listSize; i++)
            {
                x = 0;
                y = (i*32);

                _leftPoints[i] = new IntPoint(x, y);
            }
            x = 0;
            y = (_height - 1);
            _leftPoints[listSize] = new IntPoint(x, y);

            listSize = (int) Math.Ceiling((double) _height/32);
            _rightPoints = new IntPoint[listSize + 1];
            for (int i = 0; i < listSize; i++)
            {
                // Right and bottom points sit at _width and _height, one pixel past the box, while
                // top and bottom end at _width-1. The points are not recomputed if Width or Height
                // change later, so findCorners must be called again after resizing.
                x = _width;
                y = (i*32);

                _rightPoints[i] = new IntPoint(x, y);
            }
            x = _width;
            y = (_height - 1);
            _rightPoints[listSize] = new IntPoint(x, y);

            listSize = (int) Math.Ceiling((double) _width/32);
            _topPoints = new IntPoint[listSize + 1];
            for (int i = 0; i < listSize; i++)
            {
                x = (i*32);
                y = 0;

                _topPoints[i] = new IntPoint(x, y);
            }
            x = _width - 1;
            y = 0;
            _topPoints[listSize] = new IntPoint(x, y);

            listSize = (int) Math.Ceiling((double) _width/32);
            _bottomPoints = new IntPoint[listSize + 1];
            for (int i = 0; i < listSize; i++)
            {
                x = (i*32);
                y = _height;

                _bottomPoints[i] = new IntPoint(x, y);
            }
            x = _width - 1;
            y = _height;
            _bottomPoints[listSize] = new IntPoint(x, y);
        }

        public virtual void DetachDynamicEntity(DynamicEntity dynamicEntity)
        {
            _attachedDynamicEntities.Remove(dynamicEntity);
        }

        public virtual void DetachParticle(CollisionParticle collisionParticle)
        {
            _attachedParticles.Remove(collisionParticle);
        }

        public virtual void CleanUp()
        {
            // Attached entities are stopped and told to detach, but this list itself is not
            // cleared here.
            foreach (DynamicEntity entity in _attachedDynamicEntities)
            {
                entity.VelX = 0;
                entity.VelY = 0;
                entity.Detaching();
            }
        }

        protected virtual void Detaching()
        {
        }

        public virtual void RightClicked(Vector2 globalMousePoint)
        {
        }

        public virtual void SetVehicle(Vehicle vehicle)
        {
            _curVehicle = vehicle;
        }

        #region accessors

        public virtual void DrawOver(SpriteBatch spriteBatch)
        {
        }

        public IntPoint[] getLeftPoints()
        {
            return _leftPoints;
        }

        public IntPoint[] getRightPoints()
        {
            return _rightPoints;
        }

        public IntPoint[] getTopPoints()
        {
            return _topPoints;
        }

        public IntPoint[] getBottomPoints()
        {
            return _bottomPoints;
        }

        public bool Moving
        {
            get { return _isMoving; }
            set { _isMoving = value; }
        }

        public bool SendStateUpdate
        {
            get { return _sendStateUpdate; }
            set { _sendStateUpdate = value; }
        }

        public bool MovingLeft
        {
            get { return _movingLeft; }
            set { _movingLeft = value; }
        }

        public bool MovingRight
        {
            get { return _movingRight; }
            set { _movingRight = value; }
        }

        public bool HoldingSpace
        {
            get { return _holdingSpace; }
            set { _holdingSpace = value; }
        }

        public DynamicEntity Owner
        {
            get { return _owner; }
            set { _owner = value; }
        }

        public Vector2 Mod
        {
            get { return _mod; }
            set { _mod = value; }
        }

        public float NextX
        {
            get { return _nextX; }
            // The setter moves X directly, while the getter returns _nextX.
            set { X = value; }
        }

        public float NextY
        {
            get { return _nextY; }
            set { Y = value; }
        }

        public float VelX
        {
            get { return _vel.X; }
            set { _vel.X = value; }
        }

        public float VelY
        {
            get { return _vel.Y; }
            set { _vel.Y = value; }
        }

        public Vector2 Velocity
        {
            get { return _vel; }
            set { _vel = value; }
        }

        public float LastVelX
        {
            get { return _lastVel.X; }
            set { _lastVel.X = value; }
        }

        public float LastVelY
        {
            get { return _lastVel.Y; }
            set { _lastVel.Y = value; }
        }

        public float StaticVelX
        {
            get { return _staticVelocity.X; }
            set { _staticVelocity.X = value; }
        }

        public float StaticVelY
        {
            get { return _staticVelocity.Y; }
            set { _staticVelocity.Y = value; }
        }

        public Vector2 StaticVelocity
        {
            get { return _staticVelocity; }
            set { _staticVelocity = value; }
        }

        public bool isRunning
        {
            get { return _isRunning; }
            set { _isRunning = value; }
        }

        public bool isCrouched
        {
            get { return _isCrouched; }
            set { _isCrouched = value; }
        }

        public int Direction
        {
            get { return _direction; }
            set { _direction = value; }
        }

        public bool IsDead
        {
            get { return _isDead; }
            set { _isDead = value; }
        }

        public bool Dying
        {
            get { return _dying; }
            set { _dying = value; }
        }

        public float Speed
        {
            get { return _speed; }
            set { _speed = value; }
        }

        public bool isMoving
        {
            get { return _isMoving; }
            set { _isMoving = value; }
        }

        public int DisruptTime
        {
            get { return _disruptTime; }
            set { _disruptTime = value; }
        }

        public MovementState MovementState
        {
            get { return _movementState; }
            set { _movementState = value; }
        }

        public float DisplayX
        {
            get { return _displayPos.X; }
            set { _displayPos.X = value; }
        }

        public float DisplayY
        {
            get { return _displayPos.Y; }
            set { _displayPos.Y = value; }
        }

        public Vector2 DisplayPos
        {
            get { return _displayPos; }
            set { _displayPos = value; }
        }

        public float Rotation
        {
            get { return _rotation; }
            set { _rotation = value; }
        }

        public float DisplayRotation
        {
            get { return _displayRot; }
            set { _displayRot = value; }
        }

        public DynamicEntityType DynamicEntityType
        {
            get { return _dynamicEntityType; }
            set { _dynamicEntityType = value; }
        }

        public int DynamicEntityID
        {
            get { return _dynamicEntityId; }
            set { _dynamicEntityId = value; }
        }

        public List<Rectangle> CollisionRects
        {
            // The setter replaces the list instance, so any reference obtained earlier will no
            // longer receive rectangles added later.
            get { return _collisionRects; }
            set { _collisionRects = value; }
        }

        public Vehicle CurVehicle
        {
            get { return _curVehicle; }
            set { _curVehicle = value; }
        }

        public string Name {
            get { return _name; }
            set { _name = value; }
        }

        protected int ChunkDelayMultiplier
        {
            get { return _chunkDelayMultiplier; }
        }

        /// <summary>
        /// Building this shared zero-size instance runs the Entity constructor, so it consumes one
        /// entity id when the class is first used.
        /// </summary>
        protected static readonly DynamicEntity Implement = new DynamicEntity(0, 0, 0, 0) { _name = "Implement" };

        #endregion
    }
}
