/*
 * LoadedHeldItem builds a held item from mod data. After JSON loading, PostJSONInitialization
 * loads a Lua table if the script file exists, and then starts the "hold" animation.
 * SetHeldItemLuaTable caches the script's hook functions, exposes this object to the script as
 * "item" and runs the optional initialize function. Each override for attack, equip, keyframe and
 * update calls the base method first, then forwards to its hook through CallHook. Clone gives each
 * copy its own animation player and script table, and PostClone must follow it to connect the
 * keyframe events. Update lets HandlingPercent recover every frame.
 */
using System.Collections.Generic;
using System.IO;
using Demina;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using NLua;
using SignsOfLife.Entities.HeldItems;
using SignsOfLife.Maps;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.Items.HeldItems
{
    /// <summary>
    /// A held item defined by mod data (JSON, optionally a Lua script). Its hold animations come
    /// from AnimationData; a script table, when present, receives the attack, equip and keyframe
    /// events, and may decide whether the current ammo counts as valid.
    /// </summary>
    class LoadedHeldItem : HeldItem
    {
        /// <summary>
        /// The hook fields are filled once in SetHeldItemLuaTable. A field stays null when the
        /// script defines no function under that name, and CallHook then does nothing.
        /// </summary>
        protected LuaTable _heldItemLuaTable;
        LuaFunction Func_PrimaryAttackStart;
        LuaFunction Func_PrimaryAttackUpdate;
        LuaFunction Func_PrimaryAttackEnd;
        LuaFunction Func_SecondaryAttackStart;
        LuaFunction Func_SecondaryAttackUpdate;
        LuaFunction Func_SecondaryAttackEnd;
        LuaFunction Func_KeyframeTriggerEvent;
        LuaFunction Func_UpdateWhileEquipped;
        LuaFunction Func_Equip;
        LuaFunction Func_Unequip;
        /// <summary>
        /// Only the updateWhileEquipped hook reads this flag; it is set by Equipped and cleared by
        /// Unequipped.
        /// </summary>
        bool _equipped;

        public string AnimationDictionaryPath { get; set; }
        public string AnimationSpriteSheetPath { get; set; }
        public Dictionary<string, string> AnimationData { get; set; }
        public string UnequipAnimation { get; set; }
        public string AnimationBaseBoneName { get; set; }

        /// <summary>
        /// When set, ammo validity is whatever the script (or the network) says in
        /// OverrideAmmoValid instead of the inventory check.
        /// </summary>
        public bool DoesOverrideAmmoValid { get; set; }
        /// <summary>
        /// Scripts or network code are expected to write this. It matters only while
        /// DoesOverrideAmmoValid is true.
        /// </summary>
        public bool OverrideAmmoValid { get; set; }

        /// <summary>
        /// Aim crosshair on the HUD; it spreads as HandlingPercent drops (a script lowers it on
        /// firing) and closes again at HandlingRecoveryPerSecond.
        /// </summary>
        public bool UsesCrosshair { get; set; }
        /// <summary>
        /// Update clamps this to the range 0 to 1, so a script that lowers it below 0 is pulled
        /// back on the next update.
        /// </summary>
        public float HandlingPercent { get; set; } = 1f;
        public float HandlingRecoveryPerSecond { get; set; } = 1f;

        public bool IsAiming()
        {
            // Aiming means the secondary attack is currently held.
            return _secondaryActive;
        }

        public LoadedHeldItem()
        {
            Category = "Ranged";
        }

        public bool IsCurAmmoValid()
        {
            if (DoesOverrideAmmoValid)
            {
                return OverrideAmmoValid;
            }
            // Without a player this returns false. In this class _curPlayerEntity is set by
            // Equipped, and Unequipped does not clear it.
            return _curPlayerEntity != null && GetCombinedAmmo(_curPlayerEntity, CurAmmoType) != null;
        }

        protected override bool AllowAttack(PlayerEntity playerEntity)
        {
            if (DoesOverrideAmmoValid)
            {
                return OverrideAmmoValid;
            }
            // An item with no ammo type can always attack, unless the override is in effect.
            if (CurAmmoType == InventoryItemType.NONE)
            {
                return true;
            }
            return base.AllowAttack(playerEntity);
        }

        public void SetHeldItemLuaTable(LuaTable luaTable)
        {
            _heldItemLuaTable = luaTable;
            Func_PrimaryAttackStart = luaTable["primaryAttackStart"] as LuaFunction;
            Func_PrimaryAttackUpdate = luaTable["primaryAttackUpdate"] as LuaFunction;
            Func_PrimaryAttackEnd = luaTable["primaryAttackEnd"] as LuaFunction;
            Func_SecondaryAttackStart = luaTable["secondaryAttackStart"] as LuaFunction;
            Func_SecondaryAttackUpdate = luaTable["secondaryAttackUpdate"] as LuaFunction;
            Func_SecondaryAttackEnd = luaTable["secondaryAttackEnd"] as LuaFunction;
            Func_KeyframeTriggerEvent = luaTable["keyframeTriggerEvent"] as LuaFunction;
            Func_UpdateWhileEquipped = luaTable["updateWhileEquipped"] as LuaFunction;
            Func_Equip = luaTable["equip"] as LuaFunction;
            Func_Unequip = luaTable["unequip"] as LuaFunction;
            // The item is stored in the table before initialize runs, so initialize can already
            // use it.
            luaTable["item"] = this;
            LuaFunction initialize = luaTable["initialize"] as LuaFunction;
            if (initialize != null)
            {
                initialize.Call(luaTable);
            }
        }

        static void CallHook(LuaFunction hook, LuaTable table, params object[] args)
        {
            if (hook == null)
            {
                return;
            }
            // The table is passed as the first argument, like a Lua method call with self. For
            // example, CallHook(f, t, "fire") calls f with t and "fire".
            object[] callArgs = new object[args.Length + 1];
            callArgs[0] = table;
            args.CopyTo(callArgs, 1);
            hook.Call(callArgs);
        }

        public override void PostJSONInitialization(string uniqueModName)
        {
            base.PostJSONInitialization(uniqueModName);
            // The script path is relative to the mod directory. If the file is missing, no table
            // is set and every hook stays null.
            if (LuaScriptPath != null && File.Exists(ModDirectoryPath + LuaScriptPath))
            {
                SetHeldItemLuaTable(LuaHandler.GetLuaTable(ModDirectoryPath + LuaScriptPath));
            }
            StartHoldAnimation();
        }

        /// <summary>
        /// Copies get their own animation player (with the same animations) and script table.
        /// </summary>
        public override InventoryItem Clone()
        {
            LoadedHeldItem item = (LoadedHeldItem)base.Clone();
            // The copy gets a new player with each of the source's animations registered under the
            // same key, so it can animate independently.
            item._holdAnimationPlayer = new AnimationPlayer();
            foreach (KeyValuePair<string, Animation> animation in _holdAnimationPlayer.animations)
            {
                item._holdAnimationPlayer.AddAnimation(animation.Key, animation.Value);
            }
            if (LuaScriptPath != null && File.Exists(ModDirectoryPath + LuaScriptPath))
            {
                // The clone asks LuaHandler for its own table and caches its own hooks from it.
                item.SetHeldItemLuaTable(LuaHandler.GetLuaTable(ModDirectoryPath + LuaScriptPath));
            }
            return item;
        }

        public override void PostClone()
        {
            base.PostClone();
            // Clone does not attach this handler to the new player. PostClone must run after
            // Clone, or keyframe events never reach the script.
            _holdAnimationPlayer.KeyframeTriggerEvent += KeyframeTriggerEvent;
            StartHoldAnimation();
        }

        public override void StartHoldAnimation()
        {
            // Without a "hold" animation nothing is started, and DrawHeldItem draws nothing unless
            // some other animation is current.
            if (_holdAnimationPlayer.animations.ContainsKey("hold"))
            {
                _holdAnimationPlayer.StartAnimation("hold", false);
            }
        }

        protected override void KeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e)
        {
            base.KeyframeTriggerEvent(sender, e);
            // The animation's trigger string is passed on to the script.
            CallHook(Func_KeyframeTriggerEvent, _heldItemLuaTable, e.TriggerString);
        }

        public override void PrimaryAttackStart(PlayerEntity playerEntity)
        {
            base.PrimaryAttackStart(playerEntity);
            CallHook(Func_PrimaryAttackStart, _heldItemLuaTable);
        }

        public override void PrimaryAttackUpdate(GameTime gameTime, PlayerEntity playerEntity)
        {
            base.PrimaryAttackUpdate(gameTime, playerEntity);
            CallHook(Func_PrimaryAttackUpdate, _heldItemLuaTable);
        }

        public override void PrimaryAttackStop(PlayerEntity playerEntity)
        {
            base.PrimaryAttackStop(playerEntity);
            CallHook(Func_PrimaryAttackEnd, _heldItemLuaTable);
        }

        public override void SecondaryAttackStart(PlayerEntity playerEntity)
        {
            base.SecondaryAttackStart(playerEntity);
            CallHook(Func_SecondaryAttackStart, _heldItemLuaTable);
        }

        public override void SecondaryAttackUpdate(GameTime gameTime, PlayerEntity playerEntity)
        {
            base.SecondaryAttackUpdate(gameTime, playerEntity);
            CallHook(Func_SecondaryAttackUpdate, _heldItemLuaTable);
        }

        public override void SecondaryAttackStop(PlayerEntity playerEntity)
        {
            base.SecondaryAttackStop(playerEntity);
            CallHook(Func_SecondaryAttackEnd, _heldItemLuaTable);
        }

        public override void Equipped(PlayerEntity playerEntity)
        {
            base.Equipped(playerEntity);
            _curPlayerEntity = playerEntity;
            _equipped = true;
            CallHook(Func_Equip, _heldItemLuaTable);
        }

        public override void Unequipped()
        {
            base.Unequipped();
            _equipped = false;
            CallHook(Func_Unequip, _heldItemLuaTable);
        }

        public override void Update(GameTime gameTime, Map map, PlayerEntity playerEntity)
        {
            base.Update(gameTime, map, playerEntity);
            // HandlingPercent recovers whether or not the item is equipped. For example, 0.4 with
            // a recovery of 1 per second over a 0.1 s frame becomes 0.5.
            HandlingPercent = MathHelper.Clamp(HandlingPercent + (float)gameTime.ElapsedGameTime.TotalSeconds * HandlingRecoveryPerSecond, 0f, 1f);
            if (_equipped)
            {
                CallHook(Func_UpdateWhileEquipped, _heldItemLuaTable);
            }
        }

        protected override void DrawHeldItem(SpriteBatch spriteBatch)
        {
            if (_holdAnimationPlayer.CurrentAnimation != null)
            {
                _holdAnimationPlayer.Draw(ref spriteBatch, Color.White, Vector2.Zero);
            }
        }
    }
}
