/*
 * A pile of rags that moves between the "default", "burning" and "extinguished" states. A heat
 * hit, or a heat-sink pod item lying inside its bounds, sets it burning. Five cryo hits while it
 * burns put it out. While burning, each Update gives a fire status effect to players touching it,
 * keeps a persistent particle effect and a light running, and may trigger a one-time AI hint about
 * thermothrower ammo. A burnt overlay fades in over about one second while it burns and is shown
 * at full opacity once extinguished.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities;
using SignsOfLife.Entities.HeldItems.Guns;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.StatusEffects;
using SignsOfLife.Particles;
using SignsOfLife.Utils;

namespace SignsOfLife.Prefabs.StaticPrefabs
{
    class SP_RagPile : SpriteStaticPrefab
    {
        /// <summary>
        /// One row by four columns, left at default values and shared by all instances.
        /// </summary>
        private static int[,] _tileData = new int[1, 4];

        private Rectangle _defaultBounds;
        private Rectangle _burntBounds;

        private bool _burningRags;
        private float _burningAlpha;
        private int _particleID;
        private int _curHits;
        /// <summary>
        /// Number of cryo hits that count while burning before the pile is extinguished.
        /// </summary>
        private int _requiredHits = 5;

        public SP_RagPile() : base("Rag Pile", _tileData, StaticPrefabType.RAG_PILE, "SpriteSheets/prefabSpriteSheet")
        {
            _defaultBounds = ContentHandler.GetPrefabTextureBounds("hephaestus_hangar_dirty_rags");
            _burntBounds = ContentHandler.GetPrefabTextureBounds("hephaestus_hangar_dirty_rags_burnt");
            _currentBounds = _defaultBounds;
            State = "default";
            CanBeShot = true;
            AccurateProjectileCollisions = true;
            _density = 256;
            Description = "This is a dirty pile of oily rags.";
            CodexCategory = "Human Decoration";
            // The particle ID is reserved once per instance, so the per-frame
            // TriggerManagedPersistent calls all refer to the same managed effect.
            _particleID = ParticleHandler.GetNextParticleID();
        }

        public void HitByCryo()
        {
            if (State == "burning")
            {
                // Hits only count in the "burning" state; in any other state they are ignored.
                _curHits++;
                if (_curHits >= _requiredHits)
                {
                    SetState("extinguished");
                }
            }
        }

        public void HitByHeat()
        {
            // "burning" is not re-entered, so heat hits on a burning pile do not reset the overlay
            // fade back to 0.
            if (State == "default" || State == "extinguished")
            {
                SetState("burning");
            }
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (State == "burning")
            {
                int numDamageRayPoints = 8;
                // The eight points are spread evenly across the width, excluding both edges. With
                // Width 90, spacing is 10 and the points sit at x offsets 10, 20, … 80, each 16
                // pixels below Position.
                float spacing = (float)Width / (float)(numDamageRayPoints+1);
                for (int i = 0; i < numDamageRayPoints; i++)
                {
                    Vector2 checkPoint = Position + new Vector2(spacing + (spacing*i), 16);

                    foreach (PlayerEntity player in Map.Players)
                    {
                        if (player.IsAtPointSemiOptimized(checkPoint))
                        {
                            // AddStatusEffect is called once for every sample point the player
                            // covers, without the existing-effect check used further down.
                            StatusEffect se = StatusEffect.GetStatusEffectByType(StatusEffectType.FIRE, player, 3000, 5, false, false);
                            player.AddStatusEffect(se);
                        }
                    }
                }
            }

            // The hint needs the player within 1000 units with line of sight, the pile burning,
            // the flag unset and the AI free to interrupt. The flag is only set when the player's
            // thermothrower is loaded with heat cells, so until then the check runs again each
            // frame.
            if (GeomUtils.isWithin(SpaceGame._playerEntity.CurGlobalCenter, GlobalCenter, 1000) && Map.IsLineOfSight(GlobalCenter, SpaceGame._playerEntity.CurGlobalCenter, null, false) && State == "burning" && SpaceGame._playerEntity.GetFlagValue("INFORMED_ABOUT_AMMO") == false && SpaceGame._playerEntity.AIEntity.CanInterrupt())
            {
                Thermothrower item = SpaceGame._playerEntity.GetInventory().FindMatchingItem(InventoryItemType.THERMOTHROWER) as Thermothrower;

                if (item != null && item.CurAmmoType == InventoryItemType.AMMO_HEATCELL)
                {
                    SpaceGame._playerEntity.SetFlagValue("INFORMED_ABOUT_AMMO", true);
                    SpaceGame._playerEntity.AIEntity.SayDialogue(427);
                    SpaceGame._hud._helpMenu.AddEntry("CHANGINGAMMO", true);
                }
            }

            if (_burningRags && _burningAlpha < 1)
            {
                // Alpha grows by elapsed seconds, so starting from 0 it reaches 1 after about one
                // second. A 16.7 ms frame adds about 0.0167.
                _burningAlpha += (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000d);
                if (_burningAlpha >= 1) _burningAlpha = 1;
            }

            if (State == "burning")
            {
                foreach (PlayerEntity player in Map.Players)
                {
                    // The test point is the player's centre moved down by half its height minus 4,
                    // which is near the feet. A fire effect is only added if the player has none.
                    if (GeomUtils.isWithin(player.CurGlobalCenter, GlobalCenter, 1000) && IsWithinSimpleBounds(player.CurGlobalCenter + new Vector2(0, (player.Height / 2) - 4)))
                    {
                        bool hasFireEffect = false;
                        foreach (StatusEffect effect in player._statusEffects)
                        {
                            if (effect.EffectType == StatusEffectType.FIRE) { hasFireEffect = true; }
                        }
                        if (!hasFireEffect)
                        {
                            player.AddStatusEffect(new StatusEffect(player, StatusEffectType.FIRE, 3000, 5));
                        }
                    }
                }
                // Called every frame while burning; the fixed ID keeps one effect alive instead of
                // spawning a new one each time.
                ParticleHandler.TriggerManagedPersistent(_particleID, "ParticleEffects/hephaestus_hangar_rag_fire", GlobalCenter, ParticleDepth.OVER_LIGHTING);
                Map.NaiveLightRadiusDynamic(GlobalCenter, 14);
            }

            if (State == "default")
            {
                // Without a current chunk there are no nearby items to test, so the pile cannot
                // ignite this way.
                if (CurChunk != null)
                {
                    foreach (InventoryItem item in CurChunk.NearbyItems)
                    {
                        // Any heat-sink pod item whose centre lies inside the pile's simple bounds
                        // ignites it.
                        if (item.NewInventoryItemType == InventoryItemType.POD_HEATSINK && (IsWithinSimpleBounds(item.CurGlobalCenter)))
                        {
                            SetState("burning");
                        }
                    }
                }
            }
        }

        public override void Draw(SpriteBatch spriteBatch, Matrix transformMatrix)
        {
            // Immediate mode with the scissor rasterizer; the burnt overlay is drawn over the base
            // image at the fading alpha.
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, null, null, _scissorRasterizerState, null, transformMatrix);
            spriteBatch.Draw(_texture, new Vector2(Position.X, Position.Y), _currentBounds, Color.White);

            if (_burningRags)
            {
                spriteBatch.Draw(_texture, new Vector2(Position.X, Position.Y), _burntBounds, Color.White * _burningAlpha);
            }

            spriteBatch.End();
        }

        public override void Draw(SpriteBatch spriteBatch, float screenX, float screenY, Color color, Matrix transformMatrix)
        {
            // This overload draws only the current bounds, with no burnt overlay.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, transformMatrix);
            spriteBatch.Draw(_texture, new Vector2(screenX, screenY), _currentBounds, Color.White);
            spriteBatch.End();
        }

        public override void SetState(string state, bool networkUpdate, int alternateID = 0)
        {
            State = state;
            // The base call comes before the switch. Any state not listed below changes State but
            // leaves the overlay and bounds as they were.
            base.SetState(state, networkUpdate, alternateID);

            switch (state)
            {
                case "default":
                    _burningRags = false;
                    _burningAlpha = 0;
                    _currentBounds = _defaultBounds;
                    break;
                case "burning":
                    _burningRags = true;
                    _burningAlpha = 0;
                    // The overlay starts invisible and fades in through Update.
                    _currentBounds = _defaultBounds;
                    break;
                case "extinguished":
                    // The overlay is shown at full strength at once; the rag image itself stays on
                    // _defaultBounds in every state.
                    _burningRags = true;
                    _burningAlpha = 1;
                    _currentBounds = _defaultBounds;
                    break;
            }
        }
    }
}
