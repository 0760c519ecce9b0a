/*
 * A screwdriver tool that is held and animated like a melee weapon, with an idle "hold" animation,
 * a stab as its primary attack and a screw as its secondary. The constructor loads the animations
 * and texture dictionary, turns the configured collision points into offsets from the collision
 * bone texture's origin, and starts "hold". A secondary attack lasts as long as its input is held:
 * SecondaryAttackUpdate sets a flag, and Update clears Attacking once the screw animation is
 * current and no update set the flag, then resets it. HandleAnimations then blends back to hold.
 */
using System.Collections.Generic;
using Demina;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities.HeldItems;
using SignsOfLife.Entities.Items.Weapons.Melee;
using SignsOfLife.Maps;
using SignsOfLife.Network;
using SignsOfLife.XML;

namespace SignsOfLife.Entities.Items.HeldItems.Tools;

internal class Screwdriver : MeleeWeapon
{
    protected Texture2D _compiledTexture;
    protected TextureDictionary _dict;
    
    /// <summary>
    /// Update reads this flag and then resets it, so it records whether SecondaryAttackUpdate ran
    /// since the previous Update.
    /// </summary>
    private bool _wasHoldingSecondary;

    private static string _itemName = "Screwdriver"; 
    private static string _heldCollisionBoneTextureName = "screwdriver_base"; 
    private static string _itemTextureName = "tool_screwdriver"; 
    private static string _collisionBoneName = "screwdriver_base";
    
    private static string _textureDictPath = "Animations/Tools/Screwdriver/screwdriverDict"; 
    
    public Screwdriver() : base(_itemName, _itemTextureName, _collisionBoneName)
    {
        Name = _itemName;
        AddAnimation("hold", ContentHandler.GetAnimation("Animations/Tools/Screwdriver/screwdriver_idle"));
        AddAnimation("primaryAttack", ContentHandler.GetAnimation("Animations/Tools/Screwdriver/screwdriver_stab"));
        AddAnimation("secondaryAttack", ContentHandler.GetAnimation("Animations/Tools/Screwdriver/screwdriver_screw"));

        _dict = ContentHandler.getTextureDictionary(_textureDictPath);
        _compiledTexture = _dict.Texture;
        
        _collisionBoneTextureBounds = ContentHandler.getTextureBounds(_heldCollisionBoneTextureName, _textureDictPath);
        // Config entry looked up by item name; only its collision points are used.
        var rapierData = Config.GetMeleeWeaponConfigData(_itemName);
            
        var origin = _collisionBoneTextureBounds.Origin;
        var points = rapierData.CollisionPoints;
        List<Vector2> realPoints = new List<Vector2>();
            
        foreach (var point in points)
        {
            // Shifts each point by the texture origin; for example, point (12, 5) with origin (4,
            // 4) becomes (8, 1).
            realPoints.Add(new Vector2(point.X - origin.X, point.Y - origin.Y));
        }
            
        CollisionPoints = realPoints;
        
        HasWarTime = false;
        
        _holdAnimationPlayer.StartAnimation("hold", false);
        
        hide("origin");
        hide("man_upperarm_front");
        hide("man_forearm_front");
        hide("man_upperarm_back");
        hide("man_forearm_back");
        hide("man_hand_front");
        hide("man_hand_back");

        NewInventoryItemType = InventoryItemType.TOOL_SCREWDRIVER;
    }

    /// <summary>
    /// The base handling runs first; on "attackStart" this tool also enables collisions and plays
    /// its swing sound.
    /// </summary>
    protected override void KeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e)
    {
        base.KeyframeTriggerEvent(sender, e);

        if (e.TriggerString == "attackStart")
        {
            CollisionsEnabled = true;
            PlaySwingSound();
        }
    }


    public override void Update(GameTime gameTime, Map map, PlayerEntity playerEntity)
    {
        base.Update(gameTime, map, playerEntity);

        // Ends the secondary attack only after the screw animation is fully current (not
        // mid-transition) and the input was not held during this frame.
        if (!_holdAnimationPlayer.Transitioning && _holdAnimationPlayer.CurrentAnimation == "secondaryAttack" && !_wasHoldingSecondary)
        {
            Attacking = false;    
        }

        _wasHoldingSecondary = false;
    }

    public override void SecondaryAttackUpdate(GameTime gameTime, PlayerEntity playerEntity)
    {
        base.SecondaryAttackUpdate(gameTime, playerEntity);

        _wasHoldingSecondary = true;
    }

    /// <summary>
    /// Starts a secondary attack as if clicked, for the player stored in _curPlayerEntity, with the
    /// same not-attacking and not-transitioning checks.
    /// </summary>
    public void ForceAnim()
    {
        ClickedSwing(_curPlayerEntity, 1);
    }
    
    /// <summary>
    /// Identifier 0 is primary and 1 is secondary; unlike LoadedMeleeWeapon, no WarTime is set
    /// here. Swing below applies exactly the same checks.
    /// </summary>
    protected override void ClickedSwing(PlayerEntity playerEntity, int identifier)
    {
        if (identifier == 0)
        {
            if (!Attacking && !_holdAnimationPlayer.Transitioning)
            {
                PerformWeaponAction(playerEntity, WeaponAction.PRIMARY_ATTACK);
                SteamNetworkClient.SendPlayerWeaponAction(playerEntity, WeaponAction.PRIMARY_ATTACK);
            }
        }
        else if (identifier == 1)
        {
            if (!Attacking && !_holdAnimationPlayer.Transitioning)
            {
                PerformWeaponAction(playerEntity, WeaponAction.SECONDARY_ATTACK);
                SteamNetworkClient.SendPlayerWeaponAction(playerEntity, WeaponAction.SECONDARY_ATTACK);
            }
        }
        
    }

    protected override void Swing(PlayerEntity playerEntity, int identifier)
    {
        if (identifier == 0)
        {
            if (!Attacking && !_holdAnimationPlayer.Transitioning)
            {
                PerformWeaponAction(playerEntity, WeaponAction.PRIMARY_ATTACK);
                SteamNetworkClient.SendPlayerWeaponAction(playerEntity, WeaponAction.PRIMARY_ATTACK);
            }
        }
        else if (identifier == 1)
        {
            if (!Attacking && !_holdAnimationPlayer.Transitioning)
            {
                PerformWeaponAction(playerEntity, WeaponAction.SECONDARY_ATTACK);
                SteamNetworkClient.SendPlayerWeaponAction(playerEntity, WeaponAction.SECONDARY_ATTACK);
            }
        }
    }

    /// <summary>
    /// Blends into hold over 0.25 instead of jumping to it.
    /// </summary>
    public override void StartHoldAnimation()
    {
        _holdAnimationPlayer.TransitionToAnimation("hold", 0.25f);

    }

    public override void HandleAnimations(GameTime gameTime, PlayerEntity playerEntity)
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

    /// <summary>
    /// Empty override: none of the base equip logic runs for this tool.
    /// </summary>
    public override void Equipped(PlayerEntity playerEntity)
    {
    }

    /// <summary>
    /// Draws only the animation, with no motion blur pass.
    /// </summary>
    protected override void DrawHeldItem(SpriteBatch spriteBatch)
    {
        _holdAnimationPlayer.Draw(ref spriteBatch, Color.White, Vector2.Zero);
    }
}
