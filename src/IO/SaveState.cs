/*
 * Container for a map's saved state: map and universe names, time, chunks and players to update,
 * the map GUID, world event bytes, flags and counts. The properties only wrap their fields and add
 * no logic.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SignsOfLife.Entities;
using SignsOfLife.Maps;

namespace SignsOfLife.IO
{
    class SaveState
    {
        private string _mapName;
        private string _universeName;
        private int _timeMS;
        public int CurTimeSinceEvent;

        public string MapName
        {
            get { return _mapName; }
            set { _mapName = value; }
        }

        public string UniverseName
        {
            get { return _universeName; }
            set { _universeName = value; }
        }

        public int TimeMS
        {
            get { return _timeMS; }
            set { _timeMS = value; }
        }

        public List<Chunk> ChunksToUpdateContents;
        public string PlayerToRespawnerGuidString;
        private List<PlayerEntity> _updatePlayers;
        /// <summary>
        /// The CSV string defaults to empty, so it is not null before it is assigned.
        /// </summary>
        private string _celestialObjectsRotCSV = "";
        public Guid MapGUID;
        /// <summary>
        /// The event state defaults to an empty array, so it is not null before it is assigned.
        /// </summary>
        public byte[] WorldEventState = new byte[] { };
        public string BooleanFlags;
        public int NumXenoidNatives;
        public int SurfaceTileY;

        public string CelestialObjectsRotCSV
        {
            get { return _celestialObjectsRotCSV; }
            set { _celestialObjectsRotCSV = value; }
        }

        public List<PlayerEntity> UpdatePlayers
        {
            get
            {
                return _updatePlayers;
            }
            set
            {
                _updatePlayers = value;
            }
        }
    }
}
