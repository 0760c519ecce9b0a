/*
 * A totem spell built from an element symbol, which it maps to a totem spell type and an icon,
 * with a fixed animate-action and totem-target symbol pair. Casting launches a TotemBolt in the
 * aim direction, tags it with the element so it knows which totem to become, adds it to the
 * projectile list and plays a cast sound.
 */
using Microsoft.Xna.Framework;

using SignsOfLife.Entities.Items.HeldItems.Xenoid.Spells.SpellProjectiles;
using SignsOfLife.UI.Gumps;
using SignsOfLife.Maps;

namespace SignsOfLife.Entities.Items.HeldItems.Xenoid.Spells
{
    class Spell_Totem : Spell
    {
        public Spell_Totem(XeniteSymbol elementSymbol)
        {
            SpellType = GetTotemSpellType(elementSymbol);
            XeniteSymbolElement = elementSymbol;
            XeniteSymbolAction = XeniteSymbol.ACTION_ANIMATE;
            XeniteSymbolTarget = XeniteSymbol.TARGET_TOTEM;
            BindIconBounds = GetTotemSpellIcon(elementSymbol);

            // This cost is also passed to each TotemBolt as its alien-energy value.
            AlienEnergyCostPerShot = 2;
        }

        private Rectangle GetTotemSpellIcon(XeniteSymbol elementSymbol)
        {
            switch (elementSymbol)
            {
                case XeniteSymbol.ELEMENT_BODY:     
                    return ContentHandler.GetItemTextureBounds("xenoid_tablet_icon_mendingBeam");
                case XeniteSymbol.ELEMENT_CHAOS:    
                    return ContentHandler.GetItemTextureBounds("xenoid_tablet_icon_totemChaotic");
                case XeniteSymbol.ELEMENT_ENERGY:   
                    return ContentHandler.GetItemTextureBounds("xenoid_tablet_icon_totemEnergyMissile");
                case XeniteSymbol.ELEMENT_FROST:    
                    return ContentHandler.GetItemTextureBounds("xenoid_tablet_icon_totemFrostBeam");
                case XeniteSymbol.ELEMENT_HEAT:     
                    return ContentHandler.GetItemTextureBounds("xenoid_tablet_icon_totemFlamewave");
                case XeniteSymbol.ELEMENT_MATTER:   
                    return ContentHandler.GetItemTextureBounds("xenoid_tablet_icon_totemHarvest");
                case XeniteSymbol.ELEMENT_MIND:     
                    return ContentHandler.GetItemTextureBounds("xenoid_tablet_icon_totemPacify");
                case XeniteSymbol.ELEMENT_SPACETIME: 
                    return ContentHandler.GetItemTextureBounds("xenoid_tablet_icon_totemHomeNode");
            }
            // A symbol that is not one of the eight elements gets an empty icon rectangle.
            return Rectangle.Empty;
        }

        private SpellType GetTotemSpellType(XeniteSymbol elementSymbol)
        {
            switch (elementSymbol)
            {
                case XeniteSymbol.ELEMENT_BODY:       return SpellType.TOTEM_BODY;
                case XeniteSymbol.ELEMENT_CHAOS:      return SpellType.TOTEM_CHAOS;
                case XeniteSymbol.ELEMENT_ENERGY:     return SpellType.TOTEM_ENERGY;
                case XeniteSymbol.ELEMENT_FROST:      return SpellType.TOTEM_FROST;
                case XeniteSymbol.ELEMENT_HEAT:       return SpellType.TOTEM_HEAT;
                case XeniteSymbol.ELEMENT_MATTER:     return SpellType.TOTEM_MATTER;
                case XeniteSymbol.ELEMENT_MIND:       return SpellType.TOTEM_MIND;
                case XeniteSymbol.ELEMENT_SPACETIME: return SpellType.TOTEM_SPACETIME;
            }
            // A symbol that is not one of the eight elements falls back to TOTEM_BODY.
            return SpellType.TOTEM_BODY;
        }

        public override bool AttemptCast(Map map, LivingEntity owner, Vector2 emitPoint, Vector2 directionVector, int seed, float damageMod)
        {
            // The base cast runs first, but its return value is not used. The bolt is launched and
            // true is returned after it.
            base.AttemptCast(map, owner, emitPoint, directionVector, seed, damageMod);

            // The bolt's speed is 15 times the length of directionVector, so a unit direction
            // gives a speed of 15. The spell's per-shot cost is passed as the bolt's alien-energy
            // value.
            TotemBolt bolt = new TotemBolt(this, map, emitPoint.X, emitPoint.Y, directionVector * 15, owner, null, AlienEnergyCostPerShot, damageMod);
            bolt.Owner = owner;
            // Owner and totem type are both set before the bolt is added to the map, so they are
            // in place before the first update.
            bolt.SetTotemType(XeniteSymbolElement);
            EntityHandler.AddTopProjectile(map, bolt);

            Audio.AudioHandler.PlayPositionalSoundFX("Animate Matter Cast", emitPoint, 0);
            
            return true;
        }
    }
}
