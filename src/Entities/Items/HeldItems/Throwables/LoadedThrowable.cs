/*
 * Throwable whose behavior is scripted through a Lua table. SetLuaTable binds the hook functions,
 * stores the item in the table, runs initialize and shares the table as _heldItemLuaTable. Update
 * runs the base update and then updateInWorld each tick, and calls removedFromWorld once, on the
 * tick the item turns dead. PostJSONInitialization turns type names into the list that
 * HitLivingEntity uses to skip targets.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;

using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.HeldItems;
using SignsOfLife.Maps;
using SignsOfLife.Particles;

using NLua;

namespace SignsOfLife.Entities.Items.HeldItems.Throwables
{
    class LoadedThrowable : Throwable
    {
        protected LuaTable _luaTable;

        /// <summary>
        /// A constructor for a LUA throwable from LUA.
        /// </summary>
        public LoadedThrowable()
            : base()
        {
        }

        /// <summary>
        /// A constructor for a LUA throwable from DAT.
        /// </summary>
        public LoadedThrowable(string spriteName)
            : base(spriteName)
        {
        }

        public void SetLuaTable(LuaTable luaTable)
        {
            _luaTable = luaTable;

            // A missing key yields null here, so each hook is optional and is checked before use.
            Func_HitBlock = _luaTable["hitBlock"] as LuaFunction;
            Func_HitCreature = _luaTable["hitEntity"] as LuaFunction;
            Func_UpdateInWorld = _luaTable["updateInWorld"] as LuaFunction;
            Func_RemovedFromWorld = _luaTable["removedFromWorld"] as LuaFunction;

            // Stored before initialize runs, so the script's initialize can already reach the item
            // through the table.
            _luaTable["item"] = this;

            (_luaTable["initialize"] as LuaFunction).Call(_luaTable);

            _heldItemLuaTable = _luaTable;
        }

        public override void PostJSONInitialization(string uniqueModName)
        {
            base.PostJSONInitialization(uniqueModName);

            if (IgnoreLivingEntityTypeNames != null)
            {
                IgnoreLivingEntityTypes = new List<LivingEntityType>();
                foreach (string name in IgnoreLivingEntityTypeNames)
                {
                    LivingEntityType newEntityType = LivingEntityType.NULL;

                    // Names parse case-insensitively, and unknown names, NULL and repeats are
                    // dropped, so two spellings that differ only in case add one entry.
                    if (Enum.TryParse(name, true, out newEntityType))
                    {
                        if (newEntityType != LivingEntityType.NULL && (!IgnoreLivingEntityTypes.Contains(newEntityType)))
                            IgnoreLivingEntityTypes.Add(newEntityType);
                    }
                }
            }
        }

        public override void Update(GameTime gameTime, Map map)
        {
            // Taken before the base update, so a switch to dead during this tick can be detected
            // below.
            bool wasDead = IsDead;

            base.Update(gameTime, map);

            if (Func_UpdateInWorld != null)
                Func_UpdateInWorld.Call(_luaTable, gameTime);

            if (IsDead && !wasDead)
            {
                //Is dead, but wasn't last frame.
                if (Func_RemovedFromWorld != null)
                    Func_RemovedFromWorld.Call(_luaTable);
            }
        }

        public override void RemovedFromWorld(Map map)
        {
            base.RemovedFromWorld(map);
        }

        protected override void HitLivingEntity(LivingEntity livingEntity)
        {
            // The ignore list applies only when the owner is not a player; a player's throw can
            // hit any type.
            if (!(Owner is PlayerEntity))
            {
                //This isn't a player throwing this. Only damage targeted LivingEntities.
                if (IgnoreLivingEntityTypes != null)
                {
                    if (IgnoreLivingEntityTypes.Contains(livingEntity.LivingEntityType))
                        return;
                }
            }

            // A script hitEntity replaces the base hit handling instead of running alongside it.
            if (Func_HitCreature != null)
                Func_HitCreature.Call(_luaTable, livingEntity);
            else
            {
                base.HitLivingEntity(livingEntity);
            }
        }
    }
}
