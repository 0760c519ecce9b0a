/*
 * Describes spells by three symbols, an icon and an energy cost, builds them from a SpellType and
 * casts them. GetNewSpellBySpellType maps each type to its symbols, icon and cost, or hands totem
 * types to Spell_Totem. AttemptCast normalizes the aim, picks a target when the target symbol is
 * seeking or the spell is ENERGYBOLT_SELF, and adds the matching projectile at the emit point.
 * FindNearestTarget searches only the mobs listed near the emit point's chunk.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using SignsOfLife.Entities.Items.HeldItems.Xenoid.Spells.SpellProjectiles;
using SignsOfLife.Entities.Items.Weapons.Guns.Projectiles;
using SignsOfLife.Maps;
using SignsOfLife.UI.Gumps;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.Items.HeldItems.Xenoid.Spells
{
    /// <summary>
    /// A xenoid spell: the element, action and target symbols that spell it out, its icon, its
    /// alien energy cost, and casting, which looses the spell's bolt from the emit point (a
    /// seeking spell aims its bolt at the nearest creature).
    /// </summary>
    class Spell
    {
        /// <summary>
        /// Seeking spells pass over any creature at this distance or farther from the emit point.
        /// </summary>
        const float SEEK_RANGE = 800f;
        /// <summary>
        /// Every bolt starts at this speed, because the direction is normalized first, so the
        /// length of the direction given does not matter.
        /// </summary>
        const float BOLT_SPEED = 15f;

        public SpellType SpellType;
        public XeniteSymbol XeniteSymbolElement;
        public XeniteSymbol XeniteSymbolAction;
        public XeniteSymbol XeniteSymbolTarget;
        public Rectangle BindIconBounds;
        /// <summary>
        /// Stays at 2 when the full constructor is not used, as for the blank spell.
        /// </summary>
        public int AlienEnergyCostPerShot = 2;

        /// <summary>
        /// Leaves every field at its default, with the cost at 2; used for the blank spell and by
        /// subclasses.
        /// </summary>
        protected Spell()
        {
        }

        /// <summary>
        /// Private: outside this class hierarchy, full spells come from GetNewSpellBySpellType.
        /// </summary>
        Spell(SpellType spellType, XeniteSymbol element, XeniteSymbol action, XeniteSymbol target, string iconName, int cost)
        {
            SpellType = spellType;
            XeniteSymbolElement = element;
            XeniteSymbolAction = action;
            XeniteSymbolTarget = target;
            // The icon is looked up in the item texture atlas once, when the spell is built.
            BindIconBounds = ContentHandler.GetItemTextureBounds(iconName);
            AlienEnergyCostPerShot = cost;
        }

        /// <summary>
        /// Every real spell type; SpellType.NULL is none.
        /// </summary>
        public static IEnumerable<SpellType> AllSpellTypes
        {
            // Rebuilt on each enumeration, in the order Enum.GetValues gives, with NULL left out.
            get { return ((SpellType[])Enum.GetValues(typeof(SpellType))).Where(spellType => spellType != SpellType.NULL); }
        }

        /// <summary>
        /// SpellType.NULL, an unbound capsule's spell, is a blank spell without symbols; an
        /// unknown type is null.
        /// </summary>
        public static Spell GetNewSpellBySpellType(SpellType spellType)
        {
            // Each seeking variant keeps its plain bolt's element and action, swaps in
            // TARGET_SEEKING and costs one more energy: fireball 3 to 4, energy bolt 2 to 3, calm
            // mind 2 to 3, ice dart 2 to 3.
            switch (spellType)
            {
                case SpellType.NULL: return new Spell();
                case SpellType.FIREBALL: return new Spell(spellType, XeniteSymbol.ELEMENT_HEAT, XeniteSymbol.ACTION_HARM, XeniteSymbol.TARGET_DUMBFIRE, "xenoid_tablet_icon_fireball", 3);
                case SpellType.FIREBALL_SEEKING: return new Spell(spellType, XeniteSymbol.ELEMENT_HEAT, XeniteSymbol.ACTION_HARM, XeniteSymbol.TARGET_SEEKING, "xenoid_tablet_icon_fireballSeeking", 4);
                case SpellType.ANIMATE_MATERIAL_GOLEM: return new Spell(spellType, XeniteSymbol.ELEMENT_MATTER, XeniteSymbol.ACTION_ANIMATE, XeniteSymbol.TARGET_DUMBFIRE, "xenoid_tablet_icon_golem", 5);
                case SpellType.ENERGYBOLT: return new Spell(spellType, XeniteSymbol.ELEMENT_ENERGY, XeniteSymbol.ACTION_HARM, XeniteSymbol.TARGET_DUMBFIRE, "xenoid_tablet_icon_energyBolt", 2);
                case SpellType.ENERGYBOLT_SEEKING: return new Spell(spellType, XeniteSymbol.ELEMENT_ENERGY, XeniteSymbol.ACTION_HARM, XeniteSymbol.TARGET_SEEKING, "xenoid_tablet_icon_energyBoltSeeking", 3);
                case SpellType.ENERGYBOLT_SELF: return new Spell(spellType, XeniteSymbol.ELEMENT_ENERGY, XeniteSymbol.ACTION_CREATE, XeniteSymbol.TARGET_DUMBFIRE, "xenoid_tablet_icon_energyReturn", 1);
                case SpellType.FLARE: return new Spell(spellType, XeniteSymbol.ELEMENT_ENERGY, XeniteSymbol.ACTION_CREATE, XeniteSymbol.TARGET_AREA, "xenoid_tablet_icon_flare", 1);
                case SpellType.CALM_MIND: return new Spell(spellType, XeniteSymbol.ELEMENT_MIND, XeniteSymbol.ACTION_AFFECT, XeniteSymbol.TARGET_DUMBFIRE, "xenoid_tablet_icon_calmMind", 2);
                case SpellType.CALM_MIND_SEEKING: return new Spell(spellType, XeniteSymbol.ELEMENT_MIND, XeniteSymbol.ACTION_AFFECT, XeniteSymbol.TARGET_SEEKING, "xenoid_tablet_icon_calmMindSeeking", 3);
                case SpellType.HOMEWARD: return new Spell(spellType, XeniteSymbol.ELEMENT_SPACETIME, XeniteSymbol.ACTION_TELEPORT, XeniteSymbol.TARGET_DUMBFIRE, "xenoid_tablet_icon_homeward", 4);
                case SpellType.MEND_AREA: return new Spell(spellType, XeniteSymbol.ELEMENT_BODY, XeniteSymbol.ACTION_MEND, XeniteSymbol.TARGET_AREA, "xenoid_tablet_icon_mendArea", 3);
                case SpellType.FLASH_FREEZE: return new Spell(spellType, XeniteSymbol.ELEMENT_FROST, XeniteSymbol.ACTION_AFFECT, XeniteSymbol.TARGET_AREA, "xenoid_tablet_icon_flashFreeze", 3);
                case SpellType.ICEDART: return new Spell(spellType, XeniteSymbol.ELEMENT_FROST, XeniteSymbol.ACTION_HARM, XeniteSymbol.TARGET_DUMBFIRE, "xenoid_tablet_icon_iceDart", 2);
                case SpellType.ICEDART_SEEKING: return new Spell(spellType, XeniteSymbol.ELEMENT_FROST, XeniteSymbol.ACTION_HARM, XeniteSymbol.TARGET_SEEKING, "xenoid_tablet_icon_iceDartSeeking", 3);
                case SpellType.CHAOS_BOLTS: return new Spell(spellType, XeniteSymbol.ELEMENT_CHAOS, XeniteSymbol.ACTION_HARM, XeniteSymbol.TARGET_DUMBFIRE, "xenoid_tablet_icon_chaosBolts", 3);
                // All eight totem types are built by Spell_Totem from the element alone.
                case SpellType.TOTEM_BODY: return new Spell_Totem(XeniteSymbol.ELEMENT_BODY);
                case SpellType.TOTEM_CHAOS: return new Spell_Totem(XeniteSymbol.ELEMENT_CHAOS);
                case SpellType.TOTEM_ENERGY: return new Spell_Totem(XeniteSymbol.ELEMENT_ENERGY);
                case SpellType.TOTEM_FROST: return new Spell_Totem(XeniteSymbol.ELEMENT_FROST);
                case SpellType.TOTEM_HEAT: return new Spell_Totem(XeniteSymbol.ELEMENT_HEAT);
                case SpellType.TOTEM_MATTER: return new Spell_Totem(XeniteSymbol.ELEMENT_MATTER);
                case SpellType.TOTEM_MIND: return new Spell_Totem(XeniteSymbol.ELEMENT_MIND);
                case SpellType.TOTEM_SPACETIME: return new Spell_Totem(XeniteSymbol.ELEMENT_SPACETIME);
                // Any type without a case gives null, so callers must check the result.
                default: return null;
            }
        }

        /// <summary>
        /// Looses the spell's bolt; a subclass that makes its own projectile calls this first
        /// and then adds it. Returns whether the spell went off.
        /// </summary>
        public virtual bool AttemptCast(Map map, LivingEntity owner, Vector2 emitPoint, Vector2 directionVector, int seed, float damageMod)
        {
            // The blank spell of an unbound capsule never fires and makes no projectile.
            if (SpellType == SpellType.NULL)
            {
                return false;
            }
            // A zero direction is left as it is, so the bolt starts still instead of getting NaN
            // from normalizing.
            if (directionVector != Vector2.Zero)
            {
                directionVector.Normalize();
            }
            LivingEntity target = null;
            // Seeking spells take the nearest creature, which may be none; ENERGYBOLT_SELF takes
            // the caster; every other spell gets no target.
            if (XeniteSymbolTarget == XeniteSymbol.TARGET_SEEKING)
            {
                target = FindNearestTarget(map, owner, emitPoint);
            }
            else if (SpellType == SpellType.ENERGYBOLT_SELF)
            {
                target = owner;
            }

            // A direction of (3, 4) becomes (0.6, 0.8) and so a velocity of (9, 12).
            Vector2 velocity = directionVector * BOLT_SPEED;
            float x = emitPoint.X;
            float y = emitPoint.Y;
            // Each projectile gets this spell, the cost and damageMod; a type with no case here,
            // such as a totem, adds nothing yet still returns true.
            switch (SpellType)
            {
                case SpellType.FIREBALL:
                case SpellType.FIREBALL_SEEKING:
                    EntityHandler.AddTopProjectile(map, new Fireball(this, map, x, y, velocity, owner, target, AlienEnergyCostPerShot, damageMod));
                    break;
                case SpellType.ANIMATE_MATERIAL_GOLEM:
                    EntityHandler.AddTopProjectile(map, new AnimateMaterialGolemBolt(this, map, x, y, velocity, owner, target, AlienEnergyCostPerShot, damageMod));
                    break;
                case SpellType.ENERGYBOLT:
                case SpellType.ENERGYBOLT_SEEKING:
                    EntityHandler.AddTopProjectile(map, new EnergyBolt(this, map, x, y, velocity, owner, target, AlienEnergyCostPerShot, damageMod));
                    break;
                case SpellType.ENERGYBOLT_SELF:
                    EntityHandler.AddTopProjectile(map, new AlienEnergyReturnBolt(this, map, x, y, velocity, owner, target, AlienEnergyCostPerShot, damageMod));
                    break;
                case SpellType.FLARE:
                    EntityHandler.AddTopProjectile(map, new XeniteFlare(this, map, x, y, velocity, owner, target, AlienEnergyCostPerShot, damageMod));
                    break;
                case SpellType.CALM_MIND:
                case SpellType.CALM_MIND_SEEKING:
                    EntityHandler.AddTopProjectile(map, new CalmMindBolt(this, map, x, y, velocity, owner, target, AlienEnergyCostPerShot, damageMod));
                    break;
                case SpellType.HOMEWARD:
                    EntityHandler.AddTopProjectile(map, new HomewardBolt(this, map, x, y, velocity, owner, target, AlienEnergyCostPerShot, damageMod));
                    break;
                case SpellType.MEND_AREA:
                    EntityHandler.AddTopProjectile(map, new MendAreaBolt(this, map, x, y, velocity, owner, target, AlienEnergyCostPerShot, damageMod));
                    break;
                case SpellType.FLASH_FREEZE:
                    EntityHandler.AddTopProjectile(map, new FlashFreezeBolt(this, map, x, y, velocity, owner, target, AlienEnergyCostPerShot, damageMod));
                    break;
                case SpellType.ICEDART:
                case SpellType.ICEDART_SEEKING:
                    EntityHandler.AddTopProjectile(map, new IceDart(this, map, x, y, velocity, owner, target, AlienEnergyCostPerShot, damageMod));
                    break;
                case SpellType.CHAOS_BOLTS:
                    // Two bolts spiralling the opposite ways, their turn speed from the seed.
                    Random random = new Random(seed);
                    // Between 0.1 and 0.2, and the same seed always gives the same value.
                    float rotationSpeed = 0.1f + (float)random.NextDouble() * 0.1f;
                    // The two bolts differ only in the bool, true for one and false for the other.
                    EntityHandler.AddTopProjectile(map, new ChaosBolt(this, map, x, y, velocity, owner, target, AlienEnergyCostPerShot, rotationSpeed, true, damageMod));
                    EntityHandler.AddTopProjectile(map, new ChaosBolt(this, map, x, y, velocity, owner, target, AlienEnergyCostPerShot, rotationSpeed, false, damageMod));
                    break;
            }
            return true;
        }

        static LivingEntity FindNearestTarget(Map map, LivingEntity owner, Vector2 emitPoint)
        {
            // Only mobs listed near the emit point's chunk are searched; a point outside any chunk
            // finds nothing.
            Chunk chunk = map.GetChunkAtPoint(emitPoint);
            if (chunk == null)
            {
                return null;
            }
            LivingEntity nearest = null;
            // Starting at SEEK_RANGE also makes it the cut-off: a creature must be strictly
            // closer, and on a tie the first one found is kept.
            float nearestDistance = SEEK_RANGE;
            foreach (LivingEntity livingEntity in chunk.NearbyMobs)
            {
                // The caster and dead or dying creatures are never picked.
                if (livingEntity == owner || livingEntity.IsDead || livingEntity.Dying)
                {
                    continue;
                }
                float distance = GeomUtils.distance(emitPoint, livingEntity.CurGlobalCenter);
                if (distance < nearestDistance)
                {
                    nearest = livingEntity;
                    nearestDistance = distance;
                }
            }
            return nearest;
        }
    }
}
