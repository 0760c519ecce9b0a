/*
 * Runs a melee weapon whose settings come from JSON properties and whose behavior can come from an
 * optional Lua script table. SetMeleeWeaponLuaTable looks up the script's callbacks by name,
 * stores this weapon in the table's "item" entry and runs "initialize". After that, attack
 * start/update/stop, keyframe triggers, animation completion, equip/unequip, the per-frame update
 * and hits go to a Lua callback when one is present, and to the MeleeWeapon base behavior
 * otherwise. Swing and ClickedSwing start attacks through PerformWeaponAction, which drains
 * stamina and moves the hold animation player to an attack animation. Sounds loaded by label play
 * with their volume reduced by distance from the local player. After Clone, PostClone must be
 * called to hook keyframe events on the copy's new animation player.
 */
using System.Collections.Generic;
using System.IO;
using Demina;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using NLua;
using SignsOfLife.Audio;
using SignsOfLife.Entities.HeldItems;
using SignsOfLife.Entities.Items.Weapons.Melee;
using SignsOfLife.Maps;
using SignsOfLife.Network;
using SignsOfLife.Utils;
using SignsOfLife.XML;

namespace SignsOfLife.Entities.Items.HeldItems.Melee;

//Used for modded in melee weapons configured via JSON and Lua.
internal class LoadedMeleeWeapon : MeleeWeapon
{
    /// <summary>
    /// Script table for this weapon, or null when no script was attached; several methods test it
    /// for null to choose built-in behavior, such as starting or returning to the "hold" animation.
    /// </summary>
    protected LuaTable _meleeWeaponLuaTable;

    /// <summary>
    /// Callbacks filled in by SetMeleeWeaponLuaTable; each one is null when the table has no
    /// function under its key, and the matching override then falls back to base behavior.
    /// </summary>
    protected LuaFunction Func_PrimaryAttackStart;
    protected LuaFunction Func_PrimaryAttackUpdate;
    protected LuaFunction Func_PrimaryAttackEnd;
    protected LuaFunction Func_SecondaryAttackStart;
    protected LuaFunction Func_SecondaryAttackUpdate;
    protected LuaFunction Func_SecondaryAttackEnd;
    protected LuaFunction Func_AnimationKeyframeTriggered;
    protected LuaFunction Func_HitBlock;
    protected LuaFunction Func_HitEntity;
    protected LuaFunction Func_AnimationCompleted;
    protected LuaFunction Func_UpdateWhileEquipped;
    protected LuaFunction Func_Equip;
    protected LuaFunction Func_Unequip;

    /// <summary>
    /// Sounds loaded by LoadSoundEffect, keyed by label; the first load for a label is kept.
    /// MemberwiseClone in Clone copies this reference, so a clone shares the dictionary with its
    /// original.
    /// </summary>
    private Dictionary<string, SoundEffect> _soundEffectsByName = new Dictionary<string, SoundEffect>();

    /// <summary>
    /// Set by Equipped and cleared by Unequipped; Update runs the updateWhileEquipped callback only
    /// while it is true.
    /// </summary>
    private bool _equipped;
    
    /// <summary>
    /// Read from and written to JSON as the enum member's name, not its number.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public MeleeAnimationType AnimationType { get; set; }
    public string AnimationDictionaryPath { get; set; }
    public string AnimationSpriteSheetPath { get; set; }
    public string AnimationBaseBoneName { get; set; }
    public string AnimationBaseBoneSpriteName { get; set; }
    public string AttackSoundPath { get; set; }
    public string HitSoundFXInternal { get; set; }
    public Dictionary<string, string> AnimationData { get; set; }
    public List<string> CollisionPointData { get; set; }

    /// <summary>
    /// Reads and writes the base class's collision bone name; PostJSONInitialization and
    /// PostLuaInitialization both overwrite it.
    /// </summary>
    public string CollisionBoneName
    {
        get => _collisionBoneName;
        set => _collisionBoneName = value;
    }

    /// <summary>
    /// Passed to HandleMotionBlur on each Update while motion blur is on; 1 keeps the base
    /// duration.
    /// </summary>
    public float MotionBlurDurationMultiplier = 1f;

    /// <summary>
    /// Optional custom swing sound; while it is null, PlaySwingSound falls back to the base sound.
    /// </summary>
    private SoundEffect _attackSound;

    public void SetAttackSound(SoundEffect soundEffect)
    {
        _attackSound = soundEffect;
    }

    protected override void PlaySwingSound()
    {
        if (_attackSound == null)
        {
            base.PlaySwingSound();
            return;
        }
        _attackSound.Play();
    }

    /// <summary>
    /// Motion blur starts enabled, so Update runs HandleMotionBlur and DrawHeldItem draws the blur
    /// unless a caller turns HasMotionBlur off.
    /// </summary>
    public LoadedMeleeWeapon()
    {
        HasMotionBlur = true;
    }

    public override void Update(GameTime gameTime, Map map, PlayerEntity playerEntity)
    {
        base.Update(gameTime, map, playerEntity);

        if (HasMotionBlur)
        {
            HandleMotionBlur(gameTime, _collisionBoneName, MotionBlurDurationMultiplier);
        }

        // Per-frame script hook; it only runs between Equipped and Unequipped, and it gets the
        // script table and no frame time.
        if (_equipped && Func_UpdateWhileEquipped != null)
        {
            Func_UpdateWhileEquipped.Call(_meleeWeaponLuaTable);
        }
        
        //Reset collision points if we're done attacking.
        if (!Attacking)
        {
            LastGlobalCollisionPoints.Clear();
        }
    }

    public override InventoryItem Clone()
    {
        // MemberwiseClone makes a shallow copy, so every reference field (the Lua table, cached
        // callbacks, sound dictionary) still points at the original's objects until it is replaced
        // below.
        var item = MemberwiseClone() as LoadedMeleeWeapon;

        // Gives the copy its own player so the two items animate independently; the Animation
        // objects themselves are added by reference, not copied.
        item._holdAnimationPlayer = new AnimationPlayer();

        // Keys and values are gathered in two separate passes and paired by their enumeration
        // position before being added to the new player.
        int count = _holdAnimationPlayer.animations.Count;
        string[] keys = new string[count];
        Animation[] values = new Animation[count];

        int index = 0;
        foreach (string key in _holdAnimationPlayer.animations.Keys)
        {
            keys[index] = key;
            index++;
        }

        index = 0;
        foreach (Animation val in _holdAnimationPlayer.animations.Values)
        {
            values[index] = val;
            index++;
        }

        for (index = 0; index < count; index++)
        {
            item._holdAnimationPlayer.AddAnimation(keys[index], values[index]);
        }

        // The copy gets its own script table only when a script path is set and the file exists
        // under the mod directory; otherwise it keeps the original's table and callbacks from the
        // shallow copy.
        if (LuaScriptPath != null && File.Exists(ModDirectoryPath + LuaScriptPath))
        {
            // Runs the script's initialize again, this time with "item" pointing at the clone.
            item.SetMeleeWeaponLuaTable(LuaHandler.GetLuaTable(ModDirectoryPath + LuaScriptPath));
        }
        
        return item;
    }

    public override void PostClone()
    {
        // The player created in Clone has no handler yet; without this call, keyframe triggers
        // never reach the copy.
        _holdAnimationPlayer.KeyframeTriggerEvent += KeyframeTriggerEvent;
    }

    /// <summary>
    /// When there is no Lua callback, only four trigger strings are acted on: enableCollisions
    /// turns on hit checks and plays the swing sound, disableCollisions turns them off, attackStart
    /// sets AttackPosture and animationComplete runs AnimationCompleted. Any other string is
    /// ignored.
    /// </summary>
    protected override void KeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e)
    {
        //Keyframe events are ALWAYS handled by LUA scripts if available. Make sure there's no issues in your LUA code!
        if (Func_AnimationKeyframeTriggered != null)
        {
            Func_AnimationKeyframeTriggered.Call(_meleeWeaponLuaTable, e.TriggerString);
            return;
        }
        
        if (e.TriggerString == "enableCollisions")
        {
            CollisionsEnabled = true;
            PlaySwingSound();
            return;
        }

        if (e.TriggerString == "disableCollisions")
        {
            CollisionsEnabled = false;
            return;
        }

        if (e.TriggerString == "attackStart")
        {
            AttackPosture = true;
            return;
        }
        
        if (e.TriggerString == "animationComplete")
        {
            AnimationCompleted();
            return;
        }
    }

    protected override void AnimationCompleted()
    {
        //If there is a lua table associated with this item, call the lua animation completed function
        if (Func_AnimationCompleted != null)
        {
            // Passes the name of the animation that finished, so the script can tell which attack
            // ended.
            Func_AnimationCompleted.Call(_meleeWeaponLuaTable, _holdAnimationPlayer.CurrentAnimation);
            return;
        }
        base.AnimationCompleted();
    }

    /// <summary>
    /// Loads each label only once, from a path relative to ModDirectoryPath. A missing file is
    /// skipped without error, and a later call with the same label but a different path has no
    /// effect.
    /// </summary>
    public void LoadSoundEffect(string label, string path)
    {
        //Check if the sound effect is already loaded
        if(_soundEffectsByName.ContainsKey(label)) return;
        
        string fullPath = ModDirectoryPath + path;

        
        // The using declaration disposes the file stream when this if block ends, after the sound
        // has been built from it.
        if (File.Exists(fullPath))
        {
            using Stream stream = File.OpenRead(fullPath);
            _soundEffectsByName.Add(label, ContentHandler.GetSoundEffectRuntime(ModDirectoryPath + path, stream));
        }
    }
    
    /// <summary>
    /// Plays a loaded sound once; an unknown label plays nothing. For another player's weapon,
    /// volume is scaled by 1 - distance/1500 and clamped at 0. For example, volume 0.8 at a
    /// distance of 750 becomes 0.8 * 0.5 = 0.4, and at 1500 or more it is 0.
    /// </summary>
    public void PlaySoundEffect(string label, float volume = 1f, float pitch = 0f)
    {
        float trueVolume = volume;
        //If we aren't the main player, cut the volume down based on how far away we are
        if (_curPlayerEntity != SpaceGame._playerEntity)
        {
            var distanceToPlayer = GeomUtils.distance(SpaceGame._playerEntity.CurGlobalCenter, _curPlayerEntity.CurGlobalCenter);
            trueVolume *= 1 - (distanceToPlayer / 1500);
            if (trueVolume < 0) trueVolume = 0;
        }

        _soundEffectsByName.TryGetValue(label, out var effect);

        if (effect != null)
        {
            effect.Play(trueVolume, pitch, 0);
        }
    }

    /// <summary>
    /// Uses the same distance attenuation as PlaySoundEffect, but only once at start; the volume is
    /// not updated as the players move. The instance is registered with AudioHandler and returned
    /// so the caller can stop it; null is returned when the label is not loaded.
    /// </summary>
    public SoundEffectInstance PlayLoopingSoundEffect(string label, float volume = 1f, float pitch = 0f)
    {
        float trueVolume = volume;
        //If we aren't the main player, cut the volume down based on how far away we are
        if (_curPlayerEntity != SpaceGame._playerEntity)
        {
            var distanceToPlayer = GeomUtils.distance(SpaceGame._playerEntity.CurGlobalCenter, _curPlayerEntity.CurGlobalCenter);
            trueVolume *= 1 - (distanceToPlayer / 1500);
            if (trueVolume < 0) trueVolume = 0;
        }

        _soundEffectsByName.TryGetValue(label, out var effect);

        if (effect != null)
        {
            var effectInstance = effect.CreateInstance();

            effectInstance.IsLooped = true;
            effectInstance.Volume = trueVolume;
            effectInstance.Pitch = pitch;
            effectInstance.Play();
            
            AudioHandler.AddLoopingInstance(effectInstance);

            return effectInstance;
        }

        return null;
    }

    /// <summary>
    /// Paused and stopped instances both count as not playing.
    /// </summary>
    public bool IsSoundPlaying(SoundEffectInstance instance)
    {
        if (instance.State == SoundState.Playing) return true;
        
        return false;
    }
    
    /// <summary>
    /// JSON setup: the collision bone comes from AnimationBaseBoneName, "hold" starts only when no
    /// script is attached, the origin and man_* arm and hand bones are hidden from the weapon
    /// animation, and collision texture bounds are taken from AnimationBaseBoneSpriteName.
    /// </summary>
    public override void PostJSONInitialization(string uniqueModName)
    {
        base.PostJSONInitialization(uniqueModName);
        
        _collisionBoneName = AnimationBaseBoneName;
            
        if (_meleeWeaponLuaTable == null)
        {
            _holdAnimationPlayer.StartAnimation("hold", false);
        }

        hide("origin");
        hide("man_upperarm_front");
        hide("man_forearm_front");
        hide("man_upperarm_back");
        hide("man_forearm_back");
        hide("man_hand_front");
        hide("man_hand_back");
            
        _collisionBoneTextureBounds = ContentHandler.GetTextureBounds(AnimationBaseBoneSpriteName,
            AnimationTextureDictionary);
    }

    /// <summary>
    /// Expects a non-null table that defines an "initialize" function. The script key "hitCreature"
    /// feeds Func_HitEntity, and "keyframeTriggerEvent" feeds Func_AnimationKeyframeTriggered.
    /// </summary>
    public void SetMeleeWeaponLuaTable(LuaTable luaTable)
    {
        _meleeWeaponLuaTable = luaTable;
            
        Func_PrimaryAttackStart = _meleeWeaponLuaTable["primaryAttackStart"] as LuaFunction;
        Func_PrimaryAttackEnd = _meleeWeaponLuaTable["primaryAttackEnd"] as LuaFunction;
        Func_PrimaryAttackUpdate = _meleeWeaponLuaTable["primaryAttackUpdate"] as LuaFunction;
        Func_SecondaryAttackStart = _meleeWeaponLuaTable["secondaryAttackStart"] as LuaFunction;
        Func_SecondaryAttackEnd = _meleeWeaponLuaTable["secondaryAttackEnd"] as LuaFunction;
        Func_SecondaryAttackUpdate = _meleeWeaponLuaTable["secondaryAttackUpdate"] as LuaFunction;

        Func_AnimationKeyframeTriggered = _meleeWeaponLuaTable["keyframeTriggerEvent"] as LuaFunction;
        Func_HitBlock = _meleeWeaponLuaTable["hitBlock"] as LuaFunction;
        Func_HitEntity = _meleeWeaponLuaTable["hitCreature"] as LuaFunction;
        Func_AnimationCompleted = _meleeWeaponLuaTable["animationCompleted"] as LuaFunction;
        Func_UpdateWhileEquipped = _meleeWeaponLuaTable["updateWhileEquipped"] as LuaFunction;
        Func_Equip = _meleeWeaponLuaTable["equip"] as LuaFunction;
        Func_Unequip = _meleeWeaponLuaTable["unequip"] as LuaFunction;
            
        // Set before initialize runs, so the script can already call back into this weapon during
        // initialization, for example LoadSoundEffect or AddCollisionPoint.
        _meleeWeaponLuaTable["item"] = this;
        
        var initFunc = _meleeWeaponLuaTable["initialize"] as LuaFunction;
        initFunc.Call(_meleeWeaponLuaTable);
    }

    /// <summary>
    /// Lua setup: unlike the JSON path, the collision bone name is read from the global
    /// "animationBaseBoneName" in the given Lua state. The script's "start" function is called
    /// last, after the bones are hidden and the bounds are set.
    /// </summary>
    public override void PostLuaInitialization(Lua luaState, string uniqueModName)
    {
        base.PostLuaInitialization(luaState, uniqueModName);


        if (_meleeWeaponLuaTable == null)
        {
            _holdAnimationPlayer.StartAnimation("hold", false);
        }

        hide("origin");
        hide("man_upperarm_front");
        hide("man_forearm_front");
        hide("man_upperarm_back");
        hide("man_forearm_back");
        hide("man_hand_front");
        hide("man_hand_back");

        _collisionBoneName = luaState["animationBaseBoneName"] as string;
            
        _collisionBoneTextureBounds = ContentHandler.GetTextureBounds(AnimationBaseBoneSpriteName,
            AnimationTextureDictionary);
        var startFunc = _meleeWeaponLuaTable["start"] as LuaFunction;
        startFunc.Call(_meleeWeaponLuaTable);
    }

    /// <summary>
    /// The holder is stored before the equip callback, so sounds the script plays there are
    /// attenuated relative to this player; _equipped becomes true only after the callback returns.
    /// </summary>
    public override void Equipped(PlayerEntity playerEntity)
    {
        base.Equipped(playerEntity);
        
        _curPlayerEntity = playerEntity;
        if(Func_Equip != null) Func_Equip.Call(_meleeWeaponLuaTable);
        _equipped = true;
    }

    public override void Unequipped()
    {
        base.Unequipped();

        if(Func_Unequip != null) Func_Unequip.Call(_meleeWeaponLuaTable);
        _equipped = false;
    }

    /// <summary>
    /// With a script attached, the script controls the hold animation, so nothing is started here.
    /// </summary>
    public override void StartHoldAnimation()
    {
        if (_meleeWeaponLuaTable == null)
        {
            base.StartHoldAnimation();
        }
    }

    /// <summary>
    /// Adds the point to the base list as given, with no origin offset (the Screwdriver constructor
    /// subtracts the texture origin instead).
    /// </summary>
    public void AddCollisionPoint(float x, float y)
    {
        CollisionPoints.Add(new Vector2(x, y));
    }

    /// <summary>
    /// The blur is drawn first so the weapon sprite is drawn over it.
    /// </summary>
    protected override void DrawHeldItem(SpriteBatch spriteBatch)
    {
        if (HasMotionBlur)
        {
            DrawMotionBlur(spriteBatch, AnimationTextureDictionary.Texture);
        }

        _holdAnimationPlayer.Draw(ref spriteBatch, Color.White, Vector2.Zero);
    }

    /// <summary>
    /// Only used without a script: once an attack has ended, it blends back to "hold" over 0.25
    /// unless it is already there or mid-transition; the hold animation also plays at AttackSpeed.
    /// </summary>
    public override void HandleAnimations(GameTime gameTime, PlayerEntity playerEntity)
    {
        if (_meleeWeaponLuaTable == null)
        {

            if (!Attacking)
            {
                if (_holdAnimationPlayer.CurrentAnimation != "hold")
                {
                    if (!_holdAnimationPlayer.Transitioning)
                    {
                        _holdAnimationPlayer.TransitionToAnimation("hold", 0.25f);

                        _holdAnimationPlayer.PlaySpeedMultiplier = AttackSpeed;
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// WarTime is set on every click, even when the attack is refused. Identifier 0 is primary, 1
    /// is secondary, and any other value does nothing. Unlike Swing, a transition in progress does
    /// not block the attack.
    /// </summary>
    protected override void ClickedSwing(PlayerEntity playerEntity, int identifier)
    {
        playerEntity.WarTime = 5000;
        if (!Attacking)
        {
            if (identifier == 0)
            {
                PerformWeaponAction(playerEntity, WeaponAction.PRIMARY_ATTACK);
                SteamNetworkClient.SendPlayerWeaponAction(playerEntity, WeaponAction.PRIMARY_ATTACK);
            }
            else if (identifier == 1)
            {
                PerformWeaponAction(playerEntity, WeaponAction.SECONDARY_ATTACK);
                SteamNetworkClient.SendPlayerWeaponAction(playerEntity, WeaponAction.SECONDARY_ATTACK);
            }
        }
    }

    /// <summary>
    /// Order: base hit handling, then the script's hitBlock (which gets only its table, not the
    /// tile or location), then the positional hit sound at the hit location.
    /// </summary>
    public override void HitBlock(PlayerEntity playerEntity, Map map, int tileX, int tileY, Vector2 hitLocation)
    {
        base.HitBlock(playerEntity, map, tileX, tileY, hitLocation);

        if (Func_HitBlock != null)
        {
            Func_HitBlock.Call(_meleeWeaponLuaTable);
        }

        if (HitSoundFXInternal != null)
        {
            AudioHandler.PlayPositionalSoundFX(HitSoundFXInternal, hitLocation);
        }
    }

    protected override void HitEntity(LivingEntity livingEntity, Vector2 hitLocation)
    {
        base.HitEntity(livingEntity, hitLocation);
        
        Func_HitEntity?.Call(_meleeWeaponLuaTable);
    }

    /// <summary>
    /// Same as ClickedSwing, except that an attack is also refused while the animation player is
    /// transitioning.
    /// </summary>
    protected override void Swing(PlayerEntity playerEntity, int identifier)
    {
        playerEntity.WarTime = 5000;
        
        if (identifier == 0)
        {
            if (!Attacking)
            {
                if (!_holdAnimationPlayer.Transitioning)
                {
                    PerformWeaponAction(playerEntity, WeaponAction.PRIMARY_ATTACK);
                    SteamNetworkClient.SendPlayerWeaponAction(playerEntity, WeaponAction.PRIMARY_ATTACK);
                }
            }
        }
        else if (identifier == 1)
        {
            if (!Attacking)
            {
                if (!_holdAnimationPlayer.Transitioning)
                {
                    PerformWeaponAction(playerEntity, WeaponAction.SECONDARY_ATTACK);
                    SteamNetworkClient.SendPlayerWeaponAction(playerEntity, WeaponAction.SECONDARY_ATTACK);
                }
            }
        }
    }

    /// <summary>
    /// Stamina drain is StaminaDrainMeleeDefault * PrimaryStaminaModifier *
    /// MeleeStaminaCostPercent; for example 10 * 1.5 * 0.8 removes 12. Both cases compute it the
    /// same way and blend into their attack animation over 0.1.
    /// </summary>
    protected override void PerformWeaponAction(PlayerEntity playerEntity, WeaponAction weaponAction, float transitionTime = 0.25f)
    {
        switch (weaponAction)
        {
            case WeaponAction.PRIMARY_ATTACK:

                var drainMPrim = Config.PlayerConfig.StaminaDrainMeleeDefault * PrimaryStaminaModifier;
                
                drainMPrim *= playerEntity.LivingEntityStatusEffects.MeleeStaminaCostPercent;
                playerEntity.AdjustStamina(-drainMPrim, true, true, true);

                // Starts the new swing with no collision points carried over from the previous
                // one.
                LastGlobalCollisionPoints.Clear();

                playerEntity.WarTime = 5000;
                // While Attacking is true, Swing and ClickedSwing refuse new attacks; Update
                // clears the collision points each frame once it is false again.
                Attacking = true;
                _holdAnimationPlayer.TransitionToAnimation("primaryAttack", 0.1f);
                _holdAnimationPlayer.PlaySpeedMultiplier = AttackSpeed;
                break;

            case WeaponAction.SECONDARY_ATTACK:
                
                var drainMSec = Config.PlayerConfig.StaminaDrainMeleeDefault * PrimaryStaminaModifier;
                
                drainMSec *= playerEntity.LivingEntityStatusEffects.MeleeStaminaCostPercent;
                playerEntity.AdjustStamina(-drainMSec, true, true, true);
                
                LastGlobalCollisionPoints.Clear();

                playerEntity.WarTime = 5000;
                Attacking = true;
                _holdAnimationPlayer.TransitionToAnimation("secondaryAttack", 0.1f);
                _holdAnimationPlayer.PlaySpeedMultiplier = AttackSpeed;
                break;
        }
    }

    /// <summary>
    /// Attack hooks run only for the local player's weapon; for any other holder this returns
    /// before both Lua and base.
    /// </summary>
    public override void PrimaryAttackStart(PlayerEntity playerEntity)
    {
        if (playerEntity != SpaceGame._playerEntity) return;
        
        if (Func_PrimaryAttackStart != null)
        {
            Func_PrimaryAttackStart.Call(_meleeWeaponLuaTable);
            return;
        }
        
        base.PrimaryAttackStart(playerEntity);
    }

    public override void PrimaryAttackStop(PlayerEntity playerEntity)
    {
        if (playerEntity != SpaceGame._playerEntity) return;

        if (Func_PrimaryAttackEnd != null)
        {
            Func_PrimaryAttackEnd.Call(_meleeWeaponLuaTable);
            return;
        }
        
        base.PrimaryAttackStop(playerEntity);
    }

    public override void PrimaryAttackUpdate(GameTime gameTime, PlayerEntity playerEntity)
    {
        if (playerEntity != SpaceGame._playerEntity) return;

        if (Func_PrimaryAttackUpdate != null)
        {
            Func_PrimaryAttackUpdate.Call(_meleeWeaponLuaTable);
            return;
        }
        
        base.PrimaryAttackUpdate(gameTime, playerEntity);
    }

    public override void SecondaryAttackStart(PlayerEntity playerEntity)
    {
        if (playerEntity != SpaceGame._playerEntity) return;

        if (Func_SecondaryAttackStart != null)
        {
            Func_SecondaryAttackStart.Call(_meleeWeaponLuaTable);
            return;
        }
        
        base.SecondaryAttackStart(playerEntity);
    }

    public override void SecondaryAttackStop(PlayerEntity playerEntity)
    {
        if (playerEntity != SpaceGame._playerEntity) return;

        if (Func_SecondaryAttackEnd != null)
        {
            Func_SecondaryAttackEnd.Call(_meleeWeaponLuaTable);
            return;
        }
        
        // After the base stop, a looping secondary animation is ended here by returning to hold
        // and clearing Attacking; a non-looping one is left to finish on its own.
        base.SecondaryAttackStop(playerEntity);

        Animation activeAnim;
        
        activeAnim = _holdAnimationPlayer.animations[_holdAnimationPlayer.CurrentAnimation];

        if (_holdAnimationPlayer.Transitioning)
        {
            // During a transition, the target animation is checked instead of the current one.
            activeAnim = (_holdAnimationPlayer.animations[_holdAnimationPlayer.TransitionAnimation]);
        }
        
        if (activeAnim.Loop)
        {
            TransitionToHoldAnimation();
            Attacking = false;
        }
    }

    public override void SecondaryAttackUpdate(GameTime gameTime, PlayerEntity playerEntity)
    {
        if (playerEntity != SpaceGame._playerEntity) return;
        
        if (Func_SecondaryAttackUpdate != null)
        {
            Func_SecondaryAttackUpdate.Call(_meleeWeaponLuaTable);
            return;
        }
        
        base.SecondaryAttackUpdate(gameTime, playerEntity);
    }
}
