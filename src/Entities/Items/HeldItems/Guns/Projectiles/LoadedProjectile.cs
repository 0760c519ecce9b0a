using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using NLua;
using SignsOfLife.Maps;
using SignsOfLife.Modding;
using SignsOfLife.Particles;
using SignsOfLife.Utils;
using System;
using System.Collections.Generic;

namespace SignsOfLife.Entities.Items.HeldItems.Guns.Projectiles
{
    /// <summary>
    /// A projectile type defined by a mod. Its Lua script can override per-frame behaviour and the
    /// block and creature hit handling. Clone gives each live instance its own copy.
    /// </summary>
    class LoadedProjectile : Projectile
    {
        /// <summary>
        /// Unique name, indentifier is: "examplemodname:bluelaser_examplemodname"
        /// </summary>
        public string UniqueIdentifier { get; set; }

        /// <summary>
        /// Path to Mod Directory (where the mod.json file is)
        /// </summary>
        public string ModDirectoryPath { get; set; }

        /// <summary>
        /// Unique prefix for this mod, to prevent collisions with other mods.
        /// </summary>
        public string UniqueModPrefix { get; set; }

        /// <summary>
        /// Unique id of this object type in the game (particle, prefab, loaded projectile, etc..)
        /// </summary>
        public int TypeID { get; set; }

        /// <summary>
        /// path to sprite sheet relative to current mod directory path
        /// </summary>
        public string ProjectileSpriteSheetPath { get; set; }

        /// <summary>
        /// path to sprite sheet map file relative to current mod directory path
        /// </summary>
        public string ProjectileSpriteSheetMapPath { get; set; }

        /// <summary>
        /// Name if requested sprite to use in sprite sheet (actives off of sprite sheet map file, can be null)
        /// </summary>
        public string ProjectileSpriteName { get; set; }

        /// <summary>
        /// path to lua script relative to the current mod directory path
        /// </summary>
        public string LuaScriptPath { get; set; }

        /// <summary>
        /// List of tags affixed to Projectile mostly used to give Projectiles certain properties.
        /// </summary>
        public List<string> Tags { get; set; }

        /// <summary>
        /// List of any particle effects that need to be instantiated, and kept track of
        /// </summary>
        public List<PFXData> PFXData { get; set; }

        /// <summary>
        /// Public texture variable
        /// </summary>
        public Texture2D Texture;

        /// <summary>
        /// Sprite Bounds for default sprite drawing in update
        /// </summary>
        public Rectangle SpriteBounds;

        /// <summary>
        /// Quick dictionary of sprites available.
        /// </summary>
        public Dictionary<string, Rectangle> TextureDictionary { get; set; }

        /// <summary>
        /// Does this projectile hit mobs
        /// </summary>
        public bool HitsMobs { get { return HarmsMobs; } set { HarmsMobs = value; } }

        /// <summary>
        /// Does this projectile hit players
        /// </summary>
        public bool HitsPlayers { get { return HarmsPlayers; } set { HarmsPlayers = value; } }

        /// <summary>
        /// Does this projectile hit it's own owner
        /// </summary>
        public bool HitsOwner { get { return HarmsOwner; } set { HarmsOwner = value; } }

        /// <summary>
        /// Does this projectile fall downwards over time.
        /// </summary>
        public bool HasGravity { get { return NoticesGravity; } set { NoticesGravity = value; } }

        /// <summary>
        /// Does this projectile base sprite is visible
        /// </summary>
        public bool BaseSpriteVisible { get; set; } = true;

        /// <summary>
        /// Dictionary from internal particle key, to runtime particleID for trigger purposes.
        /// </summary>
        public Dictionary<string, int> _particleKeyToParticleID = new Dictionary<string, int>();

        /// <summary>
        /// Dictionary from internal particle key to PFX data for trigger data.
        /// </summary>
        public Dictionary<string, PFXData> _particleKeyToPFXData = new Dictionary<string, PFXData>();

        /// <summary>
        /// Dictionary of named SoundEffect instances.
        /// </summary>
        private Dictionary<string, SoundEffect> _soundEffectsByName = new Dictionary<string, SoundEffect>();

        // lua variables
        protected LuaTable _luaTable;
        /// <summary>
        /// Each of these is null when the script does not define that function, and the built-in C#
        /// behaviour runs in its place.
        /// </summary>
        protected LuaFunction Func_Update, Func_HitBlock, Func_HitCreature;

        /// <summary>
        /// This is true when the position has not changed since the previous Update. It is reset
        /// every frame.
        /// </summary>
        private bool _settled;
        private Vector2 _lastSettlePos = Vector2.Zero;

        public LoadedProjectile()
        {
            // Mod projectiles bounce by default and skip the base motion blur, because DrawInWorld
            // draws their own faint trail.
            Bounces = true;
            _hasMotionBlur = false;
        }

        /// <summary>
        /// Does this projectile have a given tag.
        /// </summary>
        /// <param name="tag"></param>
        /// <returns></returns>
        public bool HasTag(string tag)
        {
            // A projectile with no Tags list has no tags, so this does not throw.
            if (Tags == null) return false;
            if (Tags.Contains(tag))
                return true;
            return false;
        }

        /// <summary>
        /// Load a sound effect by path under a given label.
        /// </summary>
        /// <param name="label"></param>
        /// <param name="path"></param>
        public void LoadSoundEffect(string label, string path)
        {
            // The first load of a label wins. Later calls with the same label are ignored, even
            // when the path is different.
            if (_soundEffectsByName.ContainsKey(label)) return;

            // Path is appended to ModDirectoryPath as it is, so ModDirectoryPath must already end
            // with a separator.
            string realpath = ModDirectoryPath + path;

            // A missing file is skipped silently. Playing that label later then does nothing.
            if(System.IO.File.Exists(realpath))
            {
                using (System.IO.Stream stream = System.IO.File.OpenRead(realpath))
                {
                    _soundEffectsByName.Add(label, ContentHandler.GetSoundEffectRuntime(ModDirectoryPath + path, stream));
                }
            }
        }

        /// <summary>
        /// Play a sound effect by label with volume and pitch adjustments.
        /// </summary>
        /// <param name="label"></param>
        /// <param name="volume"></param>
        /// <param name="pitch"></param>
        public void PlaySoundEffect(string label, float volume = 1.0f, float pitch = 0.0f)
        {
            float adjVolume = volume;
            float distToPlayer = GeomUtils.distance(SpaceGame._playerEntity.CurGlobalCenter,Pos);
            // The volume falls off in a straight line and reaches zero at 1500 units from the
            // player. For example, volume 1 at 750 units plays at 0.5.
            adjVolume *= 1.0f - (distToPlayer / 1500f);
            if (adjVolume > 1) adjVolume = 1.0f;
            // At exactly 1500 units the volume is 0 and the sound still plays. Beyond 1500 units
            // it is skipped.
            if (adjVolume < 0) return;

            SoundEffect soundEffect;
            _soundEffectsByName.TryGetValue(label, out soundEffect);
            if (soundEffect != null)
            {
                soundEffect.Play(adjVolume, pitch, 0.0f);
            }
        }

        public override void Update(Map map, GameTime gameTime)
        {
            base.Update(map, gameTime);

            // This turns the velocity into a sprite angle. Atan2(X, Y) measures from +Y, and
            // subtracting about PI/2 lines it up with the sprite's facing.
            _rotation = -(float)Math.Atan2(_vel.X, _vel.Y) - 1.5707f;

            // you want to run the update after updating everything so that you can set more direct values on velocity.
            if (Func_Update != null)
            {
                // The script runs after base physics and the rotation, so any velocity it sets
                // stays in place until the next frame.
                Func_Update.Call(_luaTable, gameTime);
            }

            _settled = false;
            // Exact float equality is used. Any sub-pixel movement counts as not settled.
            if(_lastSettlePos.X == Pos.X && _lastSettlePos.Y == Pos.Y)
            {
                _settled = true;
            }
            _lastSettlePos = new Vector2(Pos.X, Pos.Y);
        }

        /// <summary>
        /// Trigger this continious particle effect at whatever location this projectile has. can also set an offset.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="offsetX"></param>
        /// <param name="offsetY"></param>
        public void TriggerContinuousPFX(string key, float offsetX = 0.0f, float offsetY = 0.0f)
        {
            // This throws KeyNotFoundException if the key was never registered in both
            // dictionaries.
            int particleID = _particleKeyToParticleID[key];
            PFXData pfxData = _particleKeyToPFXData[key];
            // Effect paths are resolved under "ParticleEffects/". The particleID lets the same
            // persistent effect be reused and moved instead of being spawned again.
            ParticleHandler.TriggerManagedPersistent(particleID, "ParticleEffects/" + pfxData.PFXPath, Pos + new Vector2(offsetX, offsetY),pfxData.ParticleDepth);
        }

        /// <summary>
        /// Trigger a single instance particle effect at whatever location this particle is.
        /// </summary>
        /// <param name="key"></param>
        public void TriggerOneShotPFX(string key)
        {
            // Only the PFX data is needed here. A one-shot effect has no runtime ID to track.
            PFXData pfxData = _particleKeyToPFXData[key];
            ParticleHandler.TriggerManagedOnce("ParticleEffects/" + pfxData.PFXPath, Pos,pfxData.ParticleDepth);
        }

        /// <summary>
        /// Is this projectile settled in position and has no more motion after collision.
        /// </summary>
        /// <returns></returns>
        public bool IsProjectileSettled()
        {
            return _settled;
        }

        /// <summary>
        /// If the script defines hitCreature, it fully replaces the default damage, and the
        /// projectile is not killed automatically.
        /// </summary>
        public override void HitLivingEntity(LivingEntity lE, Vector2 collisionPoint)
        {
            if(Func_HitCreature != null)
            {
                Func_HitCreature.Call(_luaTable,lE,collisionPoint);
                return;
            }

            float damage = MinDamage;
            // When min and max are equal, the random roll is skipped. Otherwise damage is uniform
            // in [MinDamage, MaxDamage). For example, 10 and 20 with a roll of 0.25 gives 12.5.
            if (MinDamage != MaxDamage)
            {
                double random = MathUtils.random.NextDouble();
                damage = (float)random * (MaxDamage - MinDamage) + MinDamage;
            }
            lE.DamagedByDirectDamage(Owner, damage, CurGlobalCenter, DamageType.PHYSICAL);
            IsDead = true;
        }

        /// <summary>
        /// It only ever moves to Dying, so the dying and cleanup path always runs.
        /// </summary>
        public override void MakeDeadOrDying()
        {
            // cannot be killed
            Dying = true;
        }

        public override void Collided(IntPoint collidedTileLoc, BoxSide collidedSide, Vector2 velocityAtImpact, Vector2 collisionPoint)
        {
            // If the script defines hitBlock, it replaces the base bounce and collision handling,
            // and the projectile keeps living.
            if(Func_HitBlock != null)
            {
                Func_HitBlock.Call(_luaTable, collidedTileLoc.X, collidedTileLoc.Y, collisionPoint);
                return;
            }

            base.Collided(collidedTileLoc, collidedSide, velocityAtImpact, collisionPoint);

            Dying = true;
        }

        public LoadedProjectile Clone()
        {
            // MemberwiseClone shares reference fields with the template, including the tag list,
            // textures, sounds and particle dictionaries. Only the trail history and the Lua table
            // are replaced.
            LoadedProjectile lP = this.MemberwiseClone() as LoadedProjectile;

            // The clone gets its own empty trail list, so live projectiles do not share trail
            // history.
            lP._previousPositionsRotationsAndAlpha = new List<Vector4>();

            if (LuaScriptPath != null && System.IO.File.Exists(ModDirectoryPath + LuaScriptPath))
            {
                // Each clone gets a fresh Lua table, so script state is not shared between live
                // projectiles.
                lP.SetLuaTable(LuaHandler.GetLuaTable(ModDirectoryPath + LuaScriptPath));
            }

            return lP;
        }

        public void SetLuaTable(LuaTable luaTable)
        {
            _luaTable = luaTable;
            Func_Update = _luaTable["update"] as LuaFunction;
            Func_HitBlock = _luaTable["hitBlock"] as LuaFunction;
            Func_HitCreature = _luaTable["hitCreature"] as LuaFunction;
            // The script reaches this object through its "projectile" field. It is set before
            // initialize so that initialize can already use it.
            luaTable["projectile"] = this;
            (_luaTable["initialize"] as LuaFunction)?.Call(_luaTable);
        }

        public void PostClone()
        {
        }

        public override void DrawInWorld(SpriteBatch spriteBatch)
        {
            if (BaseSpriteVisible)
            {
                // This horizontal offset is applied to trail points, which are stored in unwrapped
                // coordinates.
                float loopOffset = _map.DetermineEntityLoopOffsetX(this);

                foreach (Vector4 v in _previousPositionsRotationsAndAlpha)
                {
                    // Ghost copies along the trail are drawn at 15% of each stored alpha (W), with
                    // the stored rotation in Z.
                    spriteBatch.Draw(Texture, new Vector2(loopOffset + v.X, v.Y), SpriteBounds, Color.White * v.W * 0.15f, v.Z, new Vector2(SpriteBounds.Width / 2, SpriteBounds.Height / 2), Vector2.One, SpriteEffects.None, 0.0f);
                }

                spriteBatch.Draw(Texture, Pos, SpriteBounds, Color.White, _rotation, new Vector2(SpriteBounds.Width / 2, SpriteBounds.Height / 2), 1, SpriteEffects.None, 0.0f);
            }
        }
    }
}
