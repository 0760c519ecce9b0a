/*
 * A container item shaped like a pumpkin bucket that can also be stood on. Everything is set up in
 * the constructor; opening, damage and drawing come from ContainerItem.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities.Items.RiggedItems;
using SignsOfLife.Maps;
using SignsOfLife.UI;
using SignsOfLife.UI.Containers;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.Items.Containers {
    class PlasticPumpkinBucket : ContainerItem {

        public PlasticPumpkinBucket()
            : base(0, 0, new PlasticPumpkinBucketContainer(100, 100), ContentHandler.GetItemTextureBounds("container_pumpkin_bucket")) {

            Name = "Plastic Pumpkin Bucket";
            Description = "A plastic bucket designed to look like a Jack O' Lantern. This will be useful when you go trick or treating at all the houses in your neighborhood. Oh wait, I forgot that you are probably the last human. Well, you can put other stuff in it too I guess.";

            // Links the container UI back to this item.
            GetContainerUI().SetPhysicalItem(this);
            // StandOnOptional is set together with StandOn, which makes standing on it a choice
            // rather than always the case.
            StandOn = true;
            StandOnOptional = true;

            NewInventoryItemType = InventoryItemType.PLASTIC_PUMPKIN_BUCKET;

        }


    }
}
