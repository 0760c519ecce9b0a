/*
 * Sets up a dog mob with its clips and adds two behaviours on top of the base mob. On each AI tick
 * it claims an owner from the map's players. On each update and draw it passes itself to any
 * attached equipment after the base work is done.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Mobs;
using SignsOfLife.Maps;
using SignsOfLife.Utils;
using Microsoft.Xna.Framework.Graphics;

namespace SignsOfLife.Entities.NPCs.Dog
{
    /// <summary>
    /// A dog. It adopts the nearest player as its owner, follows them about and bites what they
    /// fight; the equipment strapped to it (a DogEquipment) aims and fires at its target.
    /// </summary>
    class DogNPC : SimpleRiggedMob
    {
        public DogEquipment.DogEquipment Equipment;

        public DogNPC()
            : base("Dog", 50, 40, 8f)
        {
            _livingEntityType = LivingEntityType.DOG;
            AddAnimation("idle", ContentHandler.GetAnimation("Animations/Mobs/Dog/dog_idle"));
            AddAnimation("walk", ContentHandler.GetAnimation("Animations/Mobs/Dog/dog_walk"));
            AddAnimation("run", ContentHandler.GetAnimation("Animations/Mobs/Dog/dog_run"));
            AddAnimation("attack", ContentHandler.GetAnimation("Animations/Mobs/Dog/dog_attack"));
            AddAnimation("die", ContentHandler.GetAnimation("Animations/Mobs/Dog/dog_die"));
            StartIdle();
            _wanderAttackRange = 35f;
            fp = 0.6f;
            fo = 1.6f;
            HostileToPlayer = false;
            // Tall grass is excluded from the entity types it may pick as a target.
            _blacklistTargetTypes.Add(LivingEntityType.TALL_GRASS_0);
            AddBoneCollisionPoint("dog_head");
        }

        /// <summary>Without an owner, it takes the nearest player within 300 px.</summary>
        protected override void UpdateWithAI(GameTime gameTime)
        {
            base.UpdateWithAI(gameTime);
            // This runs after the base AI, so an owner claimed here only affects the next tick.
            // The scan takes the first player in the map's list order that is within 300 px.
            if (!(Owner is PlayerEntity))
            {
                foreach (PlayerEntity player in _map.Players)
                {
                    if (GeomUtils.isWithin(player.CurGlobalCenter, CurGlobalCenter, 300f))
                    {
                        Owner = player;
                        OwnerUUID = player.PlayerUUID;
                        break;
                    }
                }
            }
        }

        public override void Update(GameTime gameTime, Map map)
        {
            base.Update(gameTime, map);
            // Equipment updates after the base update has moved the dog, and it stops updating
            // once the dog is dying.
            if (!Dying && Equipment != null)
                Equipment.UpdateAttached(gameTime, this);
        }

        public override void DrawInWorld(SpriteBatch spriteBatch)
        {
            base.DrawInWorld(spriteBatch);
            // Equipment is drawn after the base body so it appears over it, and it is not drawn at
            // all once the dog is dead.
            if (!IsDead && Equipment != null)
                Equipment.DrawAttached(spriteBatch, Vector2.Zero, this);
        }

        protected override void InitializeDrops()
        {
            AddDrop(InventoryItemType.RAW_RED_MEAT, 1, 1, 1f);
        }
    }
}
