/*
 * Exposes the player entity's private state as properties, as one part of the partial PlayerEntity
 * class. Almost every property passes straight through to its field with no validation, clamping
 * or change notification, so a write is seen at once by every later reader. The setters for
 * Equipment, SkinColor, HairColor and Rolling are private, and Serializer has no setter.
 * IsLocalPlayer is not stored; it is worked out on each read from the game's static player
 * reference.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SignsOfLife.Entities.HeldItems;
using SignsOfLife.Entities.Player;
using SignsOfLife.Utils;
using Steamworks;
using System;
namespace SignsOfLife.Entities
{
    partial class PlayerEntity : RiggedEntity, IDisposable
    {
        /// <summary>
        /// Rotations are stored exactly as given, with no wrapping to one turn and no clamping, so
        /// a value such as 7.0 stays 7.0.
        /// </summary>
        public float HeadRotation
        {
            get
            {
                return _headRotation;
            }
            set
            {
                _headRotation = value;
            }
        }

        /// <summary>
        /// The setter only stores the target; nothing here moves the current hold rotation toward
        /// it.
        /// </summary>
        public float DestHoldRotation
        {
            get
            {
                return _destHoldRotation;
            }
            set
            {
                _destHoldRotation = value;
            }
        }

        public float PointRotation
        {
            get
            {
                return _pointRotation;
            }
            set
            {
                _pointRotation = value;
            }
        }

        public float DestPointRotation
        {
            get
            {
                return _destPointRotation;
            }
            set
            {
                _destPointRotation = value;
            }
        }

        /// <summary>
        /// As a plain float this has no null state, so the setter cannot mark the override as
        /// absent.
        /// </summary>
        public float OverrideDestHoldRotation
        {
            get
            {
                return _overrideDestHoldRotation;
            }
            set
            {
                _overrideDestHoldRotation = value;
            }
        }

        public float DestHeadRotation
        {
            get
            {
                return _destHeadRotation;
            }
            set
            {
                _destHeadRotation = value;
            }
        }

        public int WarTime
        {
            get
            {
                return _warTime;
            }
            set
            {
                _warTime = value;
            }
        }

        /// <summary>
        /// The getter returns the player's own list, not a copy, so adding or removing points
        /// through it changes the player's data. The setter replaces the reference and accepts
        /// null.
        /// </summary>
        public List<IntPoint> ExtendedBottomPoints
        {
            get
            {
                return _extendedBottomPoints;
            }
            set
            {
                _extendedBottomPoints = value;
            }
        }

        public int ComboFailureTime
        {
            get
            {
                return _comboFailureTime;
            }
            set
            {
                _comboFailureTime = value;
            }
        }

        /// <summary>
        /// Mouse coordinates are kept as int, so a caller with fractional coordinates must convert
        /// them before assigning.
        /// </summary>
        public int LastMouseX
        {
            get
            {
                return _lastMouseX;
            }
            set
            {
                _lastMouseX = value;
            }
        }

        public int LastMouseY
        {
            get
            {
                return _lastMouseY;
            }
            set
            {
                _lastMouseY = value;
            }
        }

        public bool FacingLeft
        {
            get
            {
                return _facingLeft;
            }
            set
            {
                _facingLeft = value;
            }
        }

        /// <summary>
        /// This is a separate field from PlayerId; setting one never updates the other.
        /// </summary>
        public int LocalPlayerId
        {
            get
            {
                return _localPlayerId;
            }
            set
            {
                _localPlayerId = value;
            }
        }

        /// <summary>
        /// Any reference, including null, is stored without checks, and the mounted entity is not
        /// told about the change.
        /// </summary>
        public Entity EntityMountedOn
        {
            get
            {
                return _entityMountedOn;
            }
            set
            {
                _entityMountedOn = value;
            }
        }

        /// <summary>
        /// This has the same shared-reference behaviour as ExtendedBottomPoints: callers modify the
        /// player's actual list.
        /// </summary>
        public List<HeldItem> ActiveQuickSlotHeldItems
        {
            get
            {
                return _activeQuickSlotHeldItems;
            }
            set
            {
                _activeQuickSlotHeldItems = value;
            }
        }

        /// <summary>
        /// Vector2 is a struct, so the getter returns a copy. Writing LastPosition.X directly does
        /// not compile; assign a whole new Vector2 instead.
        /// </summary>
        public Vector2 LastPosition
        {
            get
            {
                return _lastPosition;
            }
            set
            {
                _lastPosition = value;
            }
        }

        public int PlayerId
        {
            get
            {
                return _playerId;
            }
            set
            {
                _playerId = value;
            }
        }

        public AIEntity AIEntity
        {
            get
            {
                return _aiEntity;
            }
            set
            {
                _aiEntity = value;
            }
        }

        /// <summary>
        /// No range is enforced, so a value below 0 or above 100 is stored unchanged.
        /// </summary>
        public float FullnessPercent
        {
            get
            {
                return _fullnessPercent;
            }
            set
            {
                _fullnessPercent = value;
            }
        }

        public Equipment Equipment
        {
            get
            {
                return _equipment;
            }
            private set
            {
                _equipment = value;
            }
        }

        /// <summary>
        /// With no setter, the serializer instance can only be replaced by assigning the field
        /// inside the class.
        /// </summary>
        public Serializer Serializer
        {
            get
            {
                return _serializer;
            }
        }

        public SkinColor SkinColor
        {
            get
            {
                return _skinColor;
            }
            private set
            {
                _skinColor = value;
            }
        }

        public HairColor HairColor
        {
            get
            {
                return _hairColor;
            }
            private set
            {
                _hairColor = value;
            }
        }

        /// <summary>
        /// Outside code can read this flag but cannot set it, because the setter is private.
        /// </summary>
        public bool Rolling
        {
            get
            {
                return _rolling;
            }
            private set
            {
                _rolling = value;
            }
        }

        /// <summary>
        /// Unlike Rolling, this flag has a public setter, so any caller can change it.
        /// </summary>
        public bool Downed
        {
            get
            {
                return _downed;
            }
            set
            {
                _downed = value;
            }
        }

        public CSteamID SteamID
        {
            get
            {
                return _steamID;
            }
            set
            {
                _steamID = value;
            }
        }

        /// <summary>
        /// This compares the instance with SpaceGame._playerEntity on every read, so the result
        /// follows whichever player that static field holds at the time and changes as soon as the
        /// field is reassigned.
        /// </summary>
        public bool IsLocalPlayer
        {
            get
            {
                return this == SpaceGame._playerEntity;
            }
        }

        public bool CurrentlyRespawning
        {
            get
            {
                return _currentlyRespawning;
            }
            set
            {
                _currentlyRespawning = value;
            }
        }

        /// <summary>
        /// This only forwards to the base implementation, so player movement behaves exactly as the
        /// base class's movement does.
        /// </summary>
        protected override void HandleMovement(GameTime gameTime)
        {
            base.HandleMovement(gameTime);
        }
    }
}
