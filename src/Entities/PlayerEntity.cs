using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ProjectMercury.Emitters;
using ProjectMercury.Renderers;
using SignsOfLife.Core.DataPersistence.Handlers;
using SignsOfLife.Entities.Carryables;
using SignsOfLife.Entities.HeldItems;
using SignsOfLife.Entities.Items.Containers;
using SignsOfLife.Entities.Items.Recipes;
using SignsOfLife.Leveling;
using SignsOfLife.Prefabs.StaticPrefabs;
using SignsOfLife.Prefabs.StaticPrefabs.PioneerStation.ComputerScreens;
using SignsOfLife.Rendering;
using SignsOfLife.UI;
using SignsOfLife.Audio;
using SignsOfLife.Core;
using SignsOfLife.Utils;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace SignsOfLife.Entities
{
    partial class PlayerEntity : RiggedEntity, IDisposable
    {
        public ResearchProgress GetResearchProgress(String key)
        {
            if (this._researchProgress.ContainsKey(key))
            {
                return this._researchProgress[key];
            }
            return null;
        }

        public void AddResearchProgress(ResearchProgress researchProgress)
        {
            // Dictionary.Add throws if this research key is already present, so each key may be
            // added only once; use GetResearchProgress first when unsure.
            this._researchProgress.Add(researchProgress._researchData._key, researchProgress);
            // The flag is set on the shared SpaceGame._playerEntity rather than on this instance,
            // so it only reaches this object when the two are the same.
            SpaceGame._playerEntity.ResearchChanged = true;
        }

        public void BandageTorso()
        {
            if(this.HeldItem != null)
            {
                // With nothing held, the previous bandage type is kept; every body part shares
                // this one type, alpha and timer, so bandaging any part restarts the shared timer.
                this._bandageType = this.HeldItem.NewInventoryItemType;
            }
            this._torsoBandaged = true;
            this._bandageAlpha = 1.0f;
            this._curBandageTime = _maxBandageTime;
        }

        public void BandageThigh()
        {
            if (this.HeldItem != null)
            {
                this._bandageType = this.HeldItem.NewInventoryItemType;
            }
            this._thighBandaged = true;
            this._bandageAlpha = 1.0f;
            this._curBandageTime = _maxBandageTime;
        }

        public void BandageUpperArm()
        {
            if (this.HeldItem != null)
            {
                this._bandageType = this.HeldItem.NewInventoryItemType;
            }
            this._upperArmBandaged = true;
            this._bandageAlpha = 1.0f;
            this._curBandageTime = _maxBandageTime;
        }

        public void SetLastXenolithGUID(SP_Xenolith xenolith)
        {
            // Writes to the per-map dictionary are made under the inventory lock, while the
            // readers below read it without taking that lock.
            lock (this._inventory.LockObject())
            {
                // Remove before Add because Add throws on a duplicate key; this keeps at most one
                // remembered crystal per map, the newest replacing the older.
                if (this._mapGUIDToLastXenolithGUIDDict.ContainsKey(this._map.MapGuid))
                {
                    this._mapGUIDToLastXenolithGUIDDict.Remove(this._map.MapGuid);
                }
                this._mapGUIDToLastXenolithGUIDDict.Add(this._map.MapGuid, xenolith.Guid);
            }
        }

        public void SetLastXenolithGUID(Guid xenolithGuid)
        {
            lock (this._inventory.LockObject())
            {
                if (this._mapGUIDToLastXenolithGUIDDict.ContainsKey(this._map.MapGuid))
                {
                    this._mapGUIDToLastXenolithGUIDDict.Remove(this._map.MapGuid);
                }
                this._mapGUIDToLastXenolithGUIDDict.Add(this._map.MapGuid, xenolithGuid);
            }
        }

        public Guid GetLastXenolithGuid()
        {
            if (this._mapGUIDToLastXenolithGUIDDict.ContainsKey(this._map.MapGuid))
            {
                return this._mapGUIDToLastXenolithGUIDDict[this._map.MapGuid];
            }
            return Guid.Empty;
        }

        public SP_Xenolith GetLastXenolith() {

            if (this._mapGUIDToLastXenolithGUIDDict.ContainsKey(this._map.MapGuid))
            {
                Guid lastXenolithGuid = this._mapGUIDToLastXenolithGUIDDict[this._map.MapGuid];
                // Guid.Empty stored for a map is treated as no crystal remembered, the same as a
                // map with no entry.
                if (lastXenolithGuid != Guid.Empty)
                {
                    foreach (SP_Xenolith xenolith in this._map._xenoliths)
                    {
                        if (xenolith.Guid == lastXenolithGuid)
                        {
                            return xenolith;
                        }
                    }
                }
            }
            // Also null when the remembered crystal is not in the current map's list.
            return null;
        }

        public SP_Xenolith GetClosestXenolith() {

            SP_Xenolith closest = null;
            float closestDistance = float.MaxValue;

            foreach (SP_Xenolith xenolith in this._map._xenoliths)
            {
                float curDistance = GeomUtils.distance(xenolith.GlobalCenter,this.CurGlobalCenter);
                // The null check makes the first crystal win even when its distance equals
                // float.MaxValue; returns null only when the map has no crystals.
                if (closest == null || curDistance < closestDistance)
                {
                    closest = xenolith;
                    closestDistance = curDistance;
                }
            }
            return closest;
        }

        public void CreateCraftingPouch()
        {
            CraftingSatchel pouch = new CraftingSatchel();
            // The pouch field is assigned whatever happens inside AddItemRandom, so the reference
            // is set even if the inventory does not place the pouch.
            this._inventory.AddItemRandom(pouch, false);
            this._craftingPouch = pouch;
        }

        public void CreateBlockPouch()
        {
            BlockSatchel pouch = new BlockSatchel();
            this._inventory.AddItemRandom(pouch, false);
            this._blockPouch = pouch;
        }

        public void CreateKeyItemsPouch()
        {
            KeyItemSatchel pouch = new KeyItemSatchel();
            this._inventory.AddItemRandom(pouch, false);
            this._keyItemPouch = pouch;
        }

        public void CreateTrashPouch()
        {
            TrashSatchel pouch = new TrashSatchel();
            this._inventory.AddItemRandom(pouch, false);
            this._trashPouch = pouch;
        }

        public void FixGraphicsDispose()
        {
            this._itemTexture = ContentHandler.GetTexture("SpriteSheets/InventorySpriteSheet");
            this._effectsTexture = ContentHandler.GetTexture(_effectTexturePath);
            // Textures are fetched again after a graphics reset, and the animations are reloaded
            // for the current gender.
            this.LoadAnimations(this._playerGender);
        }

        public void ChangeGender(PlayerGender gender)
        {
            this._playerGender = gender;
            this.LoadAnimations(this._playerGender);
            // The crouch offset is reapplied after the animations are reloaded, keeping the
            // current crouch state.
            this.SetCrouchOffset(isCrouched);
        }
    }
}
