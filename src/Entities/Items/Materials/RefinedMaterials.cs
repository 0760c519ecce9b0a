/*
 * Gathers most of the processed crafting materials: fabrics, fasteners, padding, straps,
 * electronics, polymers, plates, and the strange alloy and dynamo items. Most classes are
 * stackable Materials that set a sprite key, name, inventory type and, in most cases, a
 * description. The exceptions are MaterialCharcoal, an Ore with fuel value 20;
 * Material_CrudeHandgunParts, which takes stacking from Material_GunParts; and MaterialRubber,
 * which adds MaterialSap's timed tree-tap check. The broken alloy and dynamo classes each pick a
 * random sprite variant at construction through a static helper.
 */
using System.Linq;

namespace SignsOfLife.Entities.Items.Materials
{
    /// <summary>
    /// Stackable ball bearing with the BALL_BEARING type. No fuel value or grinder override is set
    /// here.
    /// </summary>
    class MaterialBallBearing : Material
    {
        public MaterialBallBearing() : base("ball_bearing")
        {
            this.Name = "Ball Bearing";
            this.Description = "A round metal ball, used in the construction of various gadgets and gizmos.";
            this.Stackable = true;
            this.NewInventoryItemType = InventoryItemType.BALL_BEARING;
        }
    }

    /// <summary>
    /// Cotton cloth bolt. Its sprite key and COTTON_BOLT type follow the bolt naming shared with
    /// the linen, silk and wool bolts.
    /// </summary>
    class MaterialBoltCotton : Material
    {
        public MaterialBoltCotton() : base("bolt_cotton")
        {
            this.Name = "Cotton Bolt";
            this.Description = "A bolt of cotton cloth.";
            this.Stackable = true;
            this.NewInventoryItemType = InventoryItemType.COTTON_BOLT;
        }
    }

    /// <summary>
    /// Linen bolt, described as cloth made from plant fibers, the same fiber MaterialCorn spawns
    /// when it is shucked.
    /// </summary>
    class MaterialBoltLinen : Material
    {
        public MaterialBoltLinen() : base("bolt_linen")
        {
            this.Name = "Linen Bolt";
            this.Description = "A fine cloth, crafted from plant fibers.";
            this.Stackable = true;
            this.NewInventoryItemType = InventoryItemType.LINEN_BOLT;
        }
    }

    /// <summary>
    /// Silk bolt, using the sprite key "bolt_silk" and the SILK_BOLT type.
    /// </summary>
    class MaterialBoltSilk : Material
    {
        public MaterialBoltSilk() : base("bolt_silk")
        {
            this.Name = "Silk Bolt";
            this.Stackable = true;
            this.NewInventoryItemType = InventoryItemType.SILK_BOLT;
        }
    }

    /// <summary>
    /// Wool bolt, the fourth cloth bolt, sharing its sprite-key naming with cotton, linen and silk.
    /// </summary>
    class MaterialBoltWool : Material
    {
        public MaterialBoltWool() : base("bolt_wool")
        {
            this.Name = "Wool Bolt";
            this.Description = "A large sheet of wool cloth, ready to be used to make some fancy winter jacket or something.";
            this.Stackable = true;
            this.NewInventoryItemType = InventoryItemType.WOOL_BOLT;
        }
    }

    /// <summary>
    /// Copper buckle, one of two metal fasteners here. It differs from the iron buckle only in
    /// sprite key, name, description and inventory type.
    /// </summary>
    class MaterialBuckleCopper : Material
    {
        public MaterialBuckleCopper() : base("buckle_copper")
        {
            this.Name = "Copper Buckle";
            this.Description = "A copper fastener.";
            this.Stackable = true;
            this.NewInventoryItemType = InventoryItemType.BUCKLE_COPPER;
        }
    }

    /// <summary>
    /// Iron buckle, using the BUCKLE_IRON type and the sprite key "buckle_iron".
    /// </summary>
    class MaterialBuckleIron : Material
    {
        public MaterialBuckleIron() : base("buckle_iron")
        {
            this.Name = "Iron Buckle";
            this.Description = "An iron fastener.";
            this.Stackable = true;
            this.NewInventoryItemType = InventoryItemType.BUCKLE_IRON;
        }
    }

    /// <summary>
    /// Built on Ores.Ore through a fully qualified name rather than on Material, with fuel value 20
    /// like Coal. Unlike its neighbours, it sets no Stackable here.
    /// </summary>
    class MaterialCharcoal : Entities.Items.Materials.Ores.Ore
    {
        public MaterialCharcoal() : base("charcoal")
        {
            this.Name = "Charcoal";
            this.Description = "Brittle carbon, contains a good amount of energy.";
            this.NewInventoryItemType = InventoryItemType.CHARCOAL;
            this.FuelValue = 20;
        }
    }

    /// <summary>
    /// Cotton padding. It shares the padding_&lt;fibre&gt; sprite-key pattern with
    /// MaterialWoolPadding further down.
    /// </summary>
    class MaterialCottonPadding : Material
    {
        public MaterialCottonPadding() : base("padding_cotton")
        {
            this.Name = "Cotton Padding";
            this.Description = "Fluffy cotton padding, typically used to pad things.";
            this.Stackable = true;
            this.NewInventoryItemType = InventoryItemType.COTTON_PADDING;
        }
    }

    /// <summary>
    /// Stackable D6 polymer with the D6_POLYMER type. Its description mentions plastic and
    /// anthracite, which exist in these files as MaterialPlastic and AnthraciteOre.
    /// </summary>
    class D6Polymer : Material
    {
        public D6Polymer() : base("d6_polymer")
        {
            this.Name = "D6 Polymer";
            this.Stackable = true;
            this.Description = "A high quality polymer used in the production of many high tech furniture and gadgets. Composed of plastic with anthracite used as an additive.";
            this.NewInventoryItemType = InventoryItemType.D6_POLYMER;
        }
    }

    /// <summary>
    /// The class and display names say Glass, while the sprite key and inventory type both carry
    /// the word unrefined.
    /// </summary>
    class MaterialGlass : Material
    {
        public MaterialGlass() : base("unrefined_glass")
        {
            this.Name = "Glass";
            this.Description = "Some kind of hard clear material.";
            this.Stackable = true;
            this.NewInventoryItemType = InventoryItemType.UNREFINED_GLASS;
        }
    }

    /// <summary>
    /// Crude handgun parts, the one tiered gun-part class kept in this file. As a
    /// Material_GunParts, it inherits stacking instead of setting Stackable itself.
    /// </summary>
    class Material_CrudeHandgunParts : Material_GunParts
    {
        public Material_CrudeHandgunParts() : base("parts_handgun_crude")
        {
            this.Name = "Crude Handgun Parts";
            this.Description = "Basic components used for crafting a variety of handguns.";
            this.NewInventoryItemType = InventoryItemType.GUN_PARTS_CRUDE_HANDGUN;
        }
    }

    /// <summary>
    /// Launcher parts without a tier. They derive from Material directly rather than
    /// Material_GunParts, so they set Stackable themselves and use LAUNCHER_PARTS instead of a
    /// GUN_PARTS_ type.
    /// </summary>
    class MaterialLauncherParts : Material
    {
        public MaterialLauncherParts() : base("launcher_parts")
        {
            this.Name = "Launcher Parts";
            this.Stackable = true;
            this.NewInventoryItemType = InventoryItemType.LAUNCHER_PARTS;
        }
    }

    /// <summary>
    /// Leather strap, one of three strap materials here along with the plated hide and xenohide
    /// straps.
    /// </summary>
    class MaterialLeatherStrap : Material
    {
        public MaterialLeatherStrap() : base("strap_leather")
        {
            this.Name = "Leather Strap";
            this.Description = "A tough strip of leather.";
            this.Stackable = true;
            this.NewInventoryItemType = InventoryItemType.LEATHER_STRAP;
        }
    }
    /// <summary>
    /// LED item, whose sprite key "LED" is written in upper case, unlike the other keys in these
    /// files.
    /// </summary>
    class MaterialLED : Material
    {
        public MaterialLED() : base("LED")
        {
            this.Name = "LED";
            this.Description = "A small light emitting diode.";
            this.Stackable = true;
            this.NewInventoryItemType = InventoryItemType.LED;
        }
    }

    /// <summary>
    /// Steel machine parts. The sprite key "machine_parts" names no metal, while the
    /// MACHINE_PARTS_STEEL type does.
    /// </summary>
    class MaterialMachinePartsSteel : Material
    {
        public MaterialMachinePartsSteel() : base("machine_parts")
        {
            this.Name = "Steel Machine Parts";
            this.Stackable = true;
            this.Description = "Steel cogs and sprockets and whatnot. Its all very technical and you probably wouldn't understand it, but lets just say that the things are used in the construction of machines.";
            this.NewInventoryItemType = InventoryItemType.MACHINE_PARTS_STEEL;
        }
    }
    /// <summary>
    /// Stackable microchip with the MICROCHIP inventory type.
    /// </summary>
    class MaterialMicrochip : Material
    {
        public MaterialMicrochip() : base("microchip")
        {
            this.Name = "Microchip";
            this.Stackable = true;
            this.Description = "A marvel of modern technology, Microchips are used in all manner of gadgets and gizmos.";
            this.NewInventoryItemType = InventoryItemType.MICROCHIP;
        }
    }
    /// <summary>
    /// Plastic, the polymer named in D6Polymer's description.
    /// </summary>
    class MaterialPlastic : Material
    {
        public MaterialPlastic() : base("plastic")
        {
            this.Name = "Plastic";
            this.Stackable = true;
            this.Description = "A synthetic polymer, prized for its low weight, cheapness and convenience.";
            this.NewInventoryItemType = InventoryItemType.PLASTIC;
        }
    }

    /// <summary>
    /// Plated hide, the hide material whose strap form is MaterialPlatedHideStrap below.
    /// </summary>
    class MaterialPlatedHide : Material
    {
        public MaterialPlatedHide() : base("plated_hide")
        {
            this.Name = "Plated Hide";
            this.Description = "A bit of leathery flesh with hard chitinous plates attached.";
            this.Stackable = true;
            this.NewInventoryItemType = InventoryItemType.PLATED_HIDE;
        }
    }

    /// <summary>
    /// Plated hide strap, whose sprite key follows the strap_&lt;material&gt; pattern used by the
    /// leather and xenohide straps.
    /// </summary>
    class MaterialPlatedHideStrap : Material
    {
        public MaterialPlatedHideStrap() : base("strap_plated_hide")
        {
            this.Name = "Plated Hide Strap";
            this.Description = "An armored strap of plated hide.";
            this.Stackable = true;
            this.NewInventoryItemType = InventoryItemType.PLATED_HIDE_STRAP;
        }
    }

    /// <summary>
    /// Stackable propellant, using the sprite key "propellant" and the PROPELLANT type.
    /// </summary>
    class MaterialPropellant : Material
    {
        public MaterialPropellant() : base("propellant")
        {
            this.Name = "Propellant";
            this.Stackable = true;
            this.NewInventoryItemType = InventoryItemType.PROPELLANT;
        }
    }

    /// <summary>
    /// The class name and sprite key say puncher, while the player sees Chitinous Plate and the
    /// type is CHITINOUS_PLATE.
    /// </summary>
    class MaterialPuncherPlate : Material
    {
        public MaterialPuncherPlate() : base("puncher_plate")
        {
            this.Name = "Chitinous Plate";
            this.Description = "A hard chitinous chunk of material that used to be part of the skull of some poor creature. You'll probably want to turn this into some kind of hat I suppose.";
            this.Stackable = true;
            this.NewInventoryItemType = InventoryItemType.CHITINOUS_PLATE;
        }
    }
    /// <summary>
    /// Rubber runs the same floating tree-tap check as MaterialSap, with its own copies of the
    /// timer fields and the same 1000 ms interval.
    /// </summary>
    class MaterialRubber : Material
    {
        /// <summary>
        /// Milliseconds since the last tap check; it starts at 0 for each new rubber item and is
        /// reset to 0 whenever the check runs.
        /// </summary>
        public int _curCheckForTapTime = 0;
        public int _maxCheckForTapTime = 1000;
        public MaterialRubber() : base("rubber")
        {
            this.Name = "Rubber";
            this.Description = "An organic polymer that can be used to make bouncy balls make me a bouncy ball.";
            this.Stackable = true;
            this.NewInventoryItemType = InventoryItemType.RUBBER;
        }

        /// <summary>
        /// While floating, adds each frame's elapsed milliseconds. Once the total passes 1000 ms,
        /// it resets the timer and scans the current chunk's nearby items for a TreeTap. If no tap
        /// strictly contains the rubber's centre, Floating is cleared and the timer stops
        /// advancing.
        /// </summary>
        public override void Update(Microsoft.Xna.Framework.GameTime gameTime, Maps.Map map)
        {
            base.Update(gameTime, map);

            if (this.Floating)
            {
                this._curCheckForTapTime += gameTime.ElapsedGameTime.Milliseconds;
                if (this._curCheckForTapTime > this._maxCheckForTapTime)
                {
                    _curCheckForTapTime = 0;
                    bool foundTap = false;
                    foreach (InventoryItem item in this._curChunk.NearbyItems)
                    {
                        if (item is Items.Placeables.RiggedPlaceables.TreeTap)
                        {
                            // Strict bounds: for example, a tap at Y 200 with height 40 accepts
                            // centre Y values strictly between 200 and 240.
                            if (CurGlobalCenter.X > item.X
                            && CurGlobalCenter.X < item.X + item.Width
                            && CurGlobalCenter.Y > item.Y
                            && CurGlobalCenter.Y < item.Y + item.Height)
                            {
                                foundTap = true;
                                break;
                            }
                        }
                    }
                    if (!foundTap)
                    {
                        this.Floating = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Stackable structural components with the STRUCTURAL_COMPONENT type.
    /// </summary>
    class MaterialStructuralComponent : Material
    {
        public MaterialStructuralComponent() : base("structural_components")
        {
            this.Name = "Structural Components";
            this.Description = "A collection of standardized components for building structures.";
            this.NewInventoryItemType = InventoryItemType.STRUCTURAL_COMPONENT;
            this.Stackable = true;
        }
    }

    /// <summary>
    /// Twine made of plant fibers, drawn with the "silk" sprite key.
    /// </summary>
    class MaterialTwine : Material
    {
        public MaterialTwine() : base("silk")
        {
            this.Stackable = true;
            this.Name = "Twine";
            this.Description = "Plant fibers twisted together to form a thin relatively robust cord.";
            this.NewInventoryItemType = InventoryItemType.TWINE;
        }
    }

    /// <summary>
    /// Copper wire, drawn from the "wire_spool_copper" sprite.
    /// </summary>
    class MaterialWireCopper : Material
    {
        public MaterialWireCopper() : base("wire_spool_copper")
        {
            this.Name = "Copper Wire";
            this.Description = "A thin conductive wire.";
            this.Stackable = true;
            this.NewInventoryItemType = InventoryItemType.WIRE_COPPER;
        }
    }

    /// <summary>
    /// Wool padding, the wool counterpart of MaterialCottonPadding.
    /// </summary>
    class MaterialWoolPadding : Material
    {
        public MaterialWoolPadding() : base("padding_wool")
        {
            this.Name = "Wool Padding";
            this.Description = "Some wool bunched up and secured together into a padding.";
            this.Stackable = true;
            this.NewInventoryItemType = InventoryItemType.WOOL_PADDING;
        }
    }

    /// <summary>
    /// Xenohide strap, the third strap material alongside leather and plated hide.
    /// </summary>
    class MaterialXenoHideStrap : Material
    {
        public MaterialXenoHideStrap() : base("strap_xenohide")
        {
            this.Name = "Xenohide Strap";
            this.Description = "A white speckled strap of hide.";
            this.Stackable = true;
            this.NewInventoryItemType = InventoryItemType.XENOHIDE_STRAP;
        }
    }

    /// <summary>
    /// Xenoplate, a hard cartilage plate with the XENOPLATE type.
    /// </summary>
    class MaterialXenoplate : Material
    {
        public MaterialXenoplate() : base("xenoplate")
        {
            this.Name = "Xenoplate";
            this.Description = "A hard piece of cartilage and fibers.";
            this.Stackable = true;
            this.NewInventoryItemType = InventoryItemType.XENOPLATE;
        }
    }

    /// <summary>
    /// Intact strange alloy with a fixed sprite, unlike XenoidAlloyBroken, which chooses its look
    /// at random.
    /// </summary>
    class XenoidAlloy : Material
    {
        public XenoidAlloy() : base("xenoid_alloy_plate")
        {
            this.Name = "Strange Alloy";
            this.Description = "A pristine plate of strange metal.";
            this.Stackable = true;
            this.NewInventoryItemType = InventoryItemType.XENOID_ALLOY;
        }
    }

    class XenoidAlloyBroken : Material
    {
        /// <summary>
        /// The sprite is chosen when each instance is constructed, so two broken alloy items can be
        /// built with different fragment looks.
        /// </summary>
        public XenoidAlloyBroken() : base(GetRandomSpriteString())
        {
            this.Name = "Damaged Strange Alloy";
            this.Description = "It looks like a wrecked bit of strange metal. No human technology could process this into anything useful.";
            this.Stackable = true;
            this.NewInventoryItemType = InventoryItemType.XENOID_ALLOY_BROKEN;
        }

        /// <summary>
        /// Static because it is called in the base constructor argument, where instance members are
        /// not available. Results 0 to 3 select xenoid_alloy_fragment_var0 to var3.
        /// </summary>
        private static string GetRandomSpriteString()
        {
            switch (Utils.MathUtils.random.Next(0, 4))
            {
                case 0:
                    return "xenoid_alloy_fragment_var0";

                case 1:
                    return "xenoid_alloy_fragment_var1";

                case 2:
                    return "xenoid_alloy_fragment_var2";

                case 3:
                    return "xenoid_alloy_fragment_var3";
            }
            return "xenoid_dynamo_fragment_var0";
        }
    }

    /// <summary>
    /// Intact strange dynamo with a fixed sprite; its broken form is XenoidDynamoBroken.
    /// </summary>
    class XenoidDynamo : Material
    {
        public XenoidDynamo() : base("xenoid_dynamo")
        {
            this.Name = "Strange Dynamo";
            this.Description = "A strange dynamo of some kind. It seems to harvest ambient energy from all nearby sources, which can be discharged at any rate. We should be able to use this to make some neat things.";
            this.Stackable = true;
            this.NewInventoryItemType = InventoryItemType.XENOID_DYNAMO;
        }
    }

    class XenoidDynamoBroken : Material
    {
        /// <summary>
        /// Like the broken alloy, it chooses a fragment sprite per instance at construction.
        /// </summary>
        public XenoidDynamoBroken() : base(GetRandomSpriteString())
        {
            this.Name = "Broken Strange Dynamo";
            this.Description = "Best guess is that this is some kind of busted up dynamo. No human technology could process this into anything useful.";
            this.Stackable = true;
            this.NewInventoryItemType = InventoryItemType.XENOID_DYNAMO_BROKEN;
        }

        /// <summary>
        /// Next(0, 3) gives three variants here, against four for the alloy. Results 0 to 2 select
        /// var0 to var2, and any other value falls back to var0.
        /// </summary>
        private static string GetRandomSpriteString()
        {
            switch (Utils.MathUtils.random.Next(0, 3))
            {
                case 0:
                    return "xenoid_dynamo_fragment_var0";

                case 1:
                    return "xenoid_dynamo_fragment_var1";

                case 2:
                    return "xenoid_dynamo_fragment_var2";
            }
            return "xenoid_dynamo_fragment_var0";
        }
    }
}
