/*
 * Drives a placeable wall panel that powers up when the player comes near, hosts an AI entity that
 * speaks tutorial dialogue, and points the player at the objects to use next. Update runs in a
 * fixed order each frame: it records finished dialogues as player flags, highlights the next
 * tutorial object, may dispense one access card per map, advances the OFF, POWERUP, IDLE, ACTIVE,
 * POWERDOWN state machine, and picks the light frame that DrawInWorld renders. Use chooses a
 * dialogue from player flags and nearby prefabs and starts it through SayDialogue; Update later
 * polls that box through _curDialogBox to return the panel to IDLE.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using NLua;
using SignsOfLife.Dialogue;
using SignsOfLife.Entities.Items.HeldItems;
using SignsOfLife.Entities.Items.HeldItems.Consumables;
using SignsOfLife.Entities.Items.Materials;
using SignsOfLife.Maps;
using SignsOfLife.Prefabs.StaticPrefabs;
using SignsOfLife.UI;
using SignsOfLife.Utils;
using SignsOfLife.XML;
using System.Collections.Generic;

namespace SignsOfLife.Entities.Items.Furniture
{
    /// <summary>
    /// Panel item whose state machine and dialogue flow are driven from Update and Use; the AI
    /// entity it owns is repositioned, turned toward the nearest player and updated by the panel
    /// every frame.
    /// </summary>
    class AGISPanel: Placeable
    {
        /// <summary>
        /// Created in the constructor with a null argument; its IsActive flag links dialogue start
        /// (SayDialogue and Say set it true) to the state machine (the ACTIVE case clears it when
        /// the dialogue ends).
        /// </summary>
        public AIEntity _aiEntity;
        /// <summary>
        /// Dialogue box last started by this panel; Update reads its DialogueID and
        /// CompletedDialogue to set tutorial completion flags, and the ACTIVE state ends once it is
        /// null or dead.
        /// </summary>
        DialogueBox _curDialogBox = null;

        /// <summary>
        /// Direction of the idle button pulse: true while _buttonGlowAlpha rises toward 1, false
        /// while it falls toward 0.
        /// </summary>
        bool _buttonGlowUp = true;
        /// <summary>
        /// Milliseconds; Use sets it to 125 and Update subtracts elapsed time, so it can end
        /// slightly below zero, which still counts as released.
        /// </summary>
        int _buttonDepressedTime = 0; //if > 0, button is depressed

        Rectangle _depressedBounds;

        /// <summary>
        /// Four light frames chosen by _lightFrame in DrawInWorld; frame 3 also doubles as the look
        /// shown while a highlight runs.
        /// </summary>
        Rectangle _lightBounds0;
        Rectangle _lightBounds1;
        Rectangle _lightBounds2;
        Rectangle _lightBounds3;
        Rectangle _screenOffBounds;
        Rectangle _buttonGlowBounds;

        /// <summary>
        /// Offsets from Pos where the light, screen overlay and button glow sprites are drawn;
        /// _lightLocation is also the base of the highlight beam.
        /// </summary>
        Vector2 _lightLocation = new Vector2(26, 0);
        Vector2 _screenPos = new Vector2(8, 13);
        Vector2 _buttonGlowOffset = new Vector2(16, 36);
        /// <summary>
        /// Pulses between 0 and 1 at 3 units per second while IDLE, so a full rise takes about 333
        /// ms.
        /// </summary>
        float _buttonGlowAlpha = 0;

        /// <summary>
        /// Milliseconds for a full power-up or power-down; also the divisor for the light radius
        /// ratio, the screen-off overlay alpha and the light frame.
        /// </summary>
        int _totalPowerupTime = 500;

        /// <summary>
        /// When false, Use still calls the base implementation but then ignores the press entirely:
        /// no button animation and no dialogue.
        /// </summary>
        public bool CanUse = true;

        /// <summary>
        /// Always 0 to 3, derived at the end of Update from _powerupTime, or forced to 3 while a
        /// highlight is running.
        /// </summary>
        int _lightFrame = 0;

        PanelState _panelState = PanelState.OFF;
        /// <summary>
        /// Climbs from 0 to _totalPowerupTime during POWERUP and back down to 0 during POWERDOWN,
        /// clamped at both ends.
        /// </summary>
        int _powerupTime = 0; //time since power on

        /// <summary>
        /// Texture bounds for the beam drawn from the light to the highlighted object; its Width
        /// scales both the beam's length and its breadth.
        /// </summary>
        public Rectangle _whiteTriangleFade;
        /// <summary>
        /// Remaining highlight time in ms; HighlightObject sets it and Update counts it down,
        /// pulsing _highlightAlpha only while it is positive.
        /// </summary>
        float _highlightTimeMS = 0;
        bool _highlightAlphaIncreasing = false;
        /// <summary>
        /// Pulses between 0.3 and 1.0 at 2 units per second during a highlight; Update copies it
        /// into the highlighted item's outline alpha so the beam and outline pulse together.
        /// </summary>
        public float _highlightAlpha = 0;
        Vector2 _highlightPosition = Vector2.Zero;
        /// <summary>
        /// Static, which lets it be passed in the base constructor call; the constructor also
        /// assigns it to Name.
        /// </summary>
        static string _myName = "A.G.I.S. Call Panel";
        /// <summary>
        /// Resolves every sprite sub-rectangle once by name through ContentHandler, so drawing only
        /// reuses stored Rectangles; also marks the panel usable in the world with the AGIS cursor.
        /// </summary>
        public AGISPanel() : base(_myName, "agisPanel")
        {
            Name = _myName;
            Description = "This is a panel used for communicating with the A.G.I.S. help system.";

            NewInventoryItemType = InventoryItemType.AGIS_PANEL;

            CanAttachBackground = true;
            SetAllSprites(_spriteBounds);
            PlaceableLevel = PLACEABLE_LEVEL.STEEL;

            // The panel's own AI entity, with its projection glow turned off; Update sets its
            // position every frame.
            _aiEntity = new AIEntity(null);
            _aiEntity.DrawProjectionGlow = false;
            _whiteTriangleFade = ContentHandler.GetItemTextureBounds("whiteTriangleFade");
            _depressedBounds = ContentHandler.GetItemTextureBounds("agisPanelButtonDepressed");
            _lightBounds0 = ContentHandler.GetItemTextureBounds("agisPanelLightFrame0");
            _lightBounds1 = ContentHandler.GetItemTextureBounds("agisPanelLightFrame1");
            _lightBounds2 = ContentHandler.GetItemTextureBounds("agisPanelLightFrame2");
            _lightBounds3 = ContentHandler.GetItemTextureBounds("agisPanelLightFrame3");
            _screenOffBounds = ContentHandler.GetItemTextureBounds("agisPanelScreenOff");
            _buttonGlowBounds = ContentHandler.GetItemTextureBounds("agisPanelButtonGlow");

            WorldCursorOverrideType = CursorType.AGIS;
            IsUsableInWorld = true;
        }

        /// <summary>
        /// Linear scan of CurChunk.NearbyItems for the item of the given type whose center is
        /// closest to the panel's; returns null when none match, and on equal distances keeps the
        /// first found because the comparison is strict. CurChunk must be non-null.
        /// </summary>
        InventoryItem GetNearestItem(InventoryItemType itemType)
        {
            InventoryItem nearestItem = null;
            float nearestDistance = float.MaxValue;
            foreach (var item in CurChunk.NearbyItems)
            {
                if (item.NewInventoryItemType == itemType)
                {
                    float curDistance = GeomUtils.distance(CurGlobalCenter, item.CurGlobalCenter);
                    if (nearestItem == null || curDistance < nearestDistance)
                    {
                        nearestDistance = curDistance;
                        nearestItem = item;
                    }
                }
            }
            return nearestItem;
        }

        /// <summary>
        /// Order matters: completion flags are set before the guidance chain reads them in the same
        /// frame, and _lightFrame is computed last so a highlight renewed this frame already forces
        /// frame 3.
        /// </summary>
        public override void Update(GameTime gameTime, Map map)
        {
            base.Update(gameTime, map);

            // When a tracked dialogue finishes, the box reference is dropped and the matching
            // completion flag set; dropping it also lets the ACTIVE case below return to IDLE and
            // deactivate the AI in this same frame.
            if (_curDialogBox != null && _curDialogBox.DialogueID == 301 && _curDialogBox.CompletedDialogue)
            {
                _curDialogBox = null;
                SpaceGame._playerEntity.SetFlagValue("AGISPANELSAIDHELLO_COMPLETE", true);
            }
            if (_curDialogBox != null && _curDialogBox.DialogueID == 302 && _curDialogBox.CompletedDialogue)
            {
                _curDialogBox = null;
                SpaceGame._playerEntity.SetFlagValue("TOLDTOEATAPPLE_COMPLETE", true);
            }
            if (_curDialogBox != null && _curDialogBox.DialogueID == 303 && _curDialogBox.CompletedDialogue)
            {
                _curDialogBox = null;
                SpaceGame._playerEntity.SetFlagValue("TOLDTOPUTONCLOTHES_COMPLETE", true);
            }

            // Guidance only runs while the player is within 1000 units. The else-if chain picks
            // one step by priority (backpack, apple, clothes, access card); the first true
            // condition wins even if its target object is not found, so later steps are not tried.
            if (GeomUtils.isWithin(SpaceGame._playerEntity.CurGlobalCenter, CurGlobalCenter, 1000))
            {
                PlayerEntity playerEntity = SpaceGame._playerEntity;
                // Dressed means shirt, pants and shoes are all equipped; any one missing counts as
                // undressed.
                bool playerFullyDressed = true;
                if (playerEntity.Equipment.Shirt == null || playerEntity.Equipment.Pants == null || playerEntity.Equipment.Shoes == null)
                {
                    playerFullyDressed = false;
                }
                if (!SpaceGame._playerEntity.GetFlagValue("HAS_BACKPACK_BUTTON") && SpaceGame._playerEntity.GetFlagValue("AGISPANELSAIDHELLO_COMPLETE"))
                {
                    if (CurChunk != null)
                    {
                        PlayerBackpack nearestBackpack = GetNearestItem(InventoryItemType.PLAYER_BACKPACK) as PlayerBackpack;
                        if (nearestBackpack != null && GeomUtils.isWithin(nearestBackpack.CurGlobalCenter, CurGlobalCenter, 500))
                        {
                            // Each frame the target stays within 500 units, the highlight and the
                            // item's outline are renewed for 100 ms, so both fade out within about
                            // 100 ms of the item leaving range or disappearing.
                            HighlightObject(nearestBackpack.CurGlobalCenter, 100);
                            nearestBackpack._outlineTimeMS = 100;
                            nearestBackpack._outlineAlpha = _highlightAlpha;
                        }
                    }
                }
                else if (!SpaceGame._playerEntity.GetFlagValue("EATENAPPLE") && SpaceGame._playerEntity.GetFlagValue("TOLDTOEATAPPLE_COMPLETE"))
                {
                    if (CurChunk != null)
                    {
                        FruitApple nearestApple = GetNearestItem(InventoryItemType.FRUIT_APPLE) as FruitApple;
                        if (nearestApple != null && GeomUtils.isWithin(nearestApple.CurGlobalCenter, CurGlobalCenter, 500))
                        {
                            HighlightObject(nearestApple.CurGlobalCenter, 100);
                            nearestApple._outlineTimeMS = 100;
                            nearestApple._outlineAlpha = _highlightAlpha;
                        }
                    }
                }
                else if (!playerFullyDressed && SpaceGame._playerEntity.GetFlagValue("TOLDTOPUTONCLOTHES_COMPLETE"))
                {
                    if (CurChunk != null)
                    {
                        TechDresser nearestDresser = GetNearestItem(InventoryItemType.TECH_DRESSER) as TechDresser;
                        if (nearestDresser != null && GeomUtils.isWithin(nearestDresser.CurGlobalCenter, CurGlobalCenter, 500))
                        {
                            HighlightObject(nearestDresser.CurGlobalCenter, 100);
                            nearestDresser._outlineTimeMS = 100;
                            nearestDresser._outlineAlpha = _highlightAlpha;
                        }
                    }
                }
                else if (SpaceGame._playerEntity.GetKeyItemIfExists(InventoryItemType.ACCESS_CARD) == null)
                {
                    // Last step, taken only while the player holds no access card as a key item.
                    AccessCard nearestAccessCard = GetNearestItem(InventoryItemType.ACCESS_CARD) as AccessCard;
                    if (nearestAccessCard != null && GeomUtils.isWithin(nearestAccessCard.CurGlobalCenter, CurGlobalCenter, 500))
                    {
                        HighlightObject(nearestAccessCard.CurGlobalCenter, 100);
                        nearestAccessCard._outlineTimeMS = 100;
                        nearestAccessCard._outlineAlpha = _highlightAlpha;
                    }
                }
            }

            // Alpha bounces between 0.3 and 1.0. Example: at 16 ms per frame it moves 0.032 per
            // frame, so a swing from 0.3 to 1.0 takes about 22 frames, roughly 350 ms.
            if(_highlightTimeMS> 0)
            {
                _highlightTimeMS -= (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                if(_highlightAlphaIncreasing)
                {
                    _highlightAlpha += (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000f) * 2.0f;
                    if(_highlightAlpha >= 1.0f)
                    {
                        _highlightAlpha = 1.0f;
                        _highlightAlphaIncreasing = false;
                    }
                }
                else
                {
                    _highlightAlpha -= (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000f) * 2.0f;
                    if (_highlightAlpha <= 0.3f)
                    {
                        _highlightAlpha = 0.3f;
                        _highlightAlphaIncreasing = true;
                    }
                }
            }

            // Pins the AI entity at a fixed offset of 27, 24 from the panel's position so it moves
            // with the panel.
            _aiEntity.X = X + 27;
            _aiEntity.Y = Y + 24;
            AIFacePlayer();
            // One access card per map: the map flag is set just before dispensing, so once a
            // dispenser takes the request this block never runs again on that map.
            if(!map.GetFlagValue("DISPENSED_ONE_MULTIPASS"))
            {
                // Nearest player who is both within 500 units and in line of sight of the panel;
                // players failing either test are ignored.
                PlayerEntity nearestPlayer = null;
                float nearestDistance = float.MaxValue;
                foreach(var player in map.Players)
                {
                    if (GeomUtils.isWithin(player.CurGlobalCenter, CurGlobalCenter, 500) && map.IsLineOfSight(player.CurGlobalCenter, CurGlobalCenter))
                    {
                        float curDistance = GeomUtils.distance(player.CurGlobalCenter, CurGlobalCenter);
                        if (nearestPlayer == null || curDistance < nearestDistance)
                        {
                            nearestDistance = curDistance;
                            nearestPlayer = player;
                        }
                    }
                }
                if(nearestPlayer != null)
                {
                    bool nearestPlayerCanHackToy = true;
                    if(nearestPlayer.GetFlagValue("HASAIACTIVATOR"))
                    {
                        nearestPlayerCanHackToy = false;
                    }
                    // The card is dispensed only for a player without HASAIACTIVATOR who has
                    // finished every earlier step (greeting, backpack button, apple, full outfit)
                    // and still lacks the card.
                    if(nearestPlayerCanHackToy && nearestPlayer.GetFlagValue("AGISPANELSAIDHELLO") && nearestPlayer.GetFlagValue("HAS_BACKPACK_BUTTON") && nearestPlayer.GetFlagValue("EATENAPPLE") && nearestPlayer.Equipment.Shirt != null && nearestPlayer.Equipment.Pants != null && nearestPlayer.Equipment.Shoes != null && nearestPlayer.GetKeyItemIfExists(InventoryItemType.ACCESS_CARD) == null)
                    {
                        bool nearbyAccessCardExists = false;
                        // Any AccessCard among the chunk's nearby items, at any distance,
                        // suppresses dispensing so a second card is not added.
                        foreach(var item in CurChunk.NearbyItems)
                        {
                            if(item is AccessCard)
                            {
                                nearbyAccessCardExists = true;
                            }
                        }
                        if(!nearbyAccessCardExists)
                        {
                            SP_MaterialDispenser nearestDispenser = null;
                            float nearestDispenserDistance = float.MaxValue;
                            foreach(StaticPrefab prefab in CurChunk.NearbyStaticPrefabs)
                            {
                                if(prefab is SP_MaterialDispenser)
                                {
                                    float curDistance = GeomUtils.distance(prefab.GlobalCenter.X, prefab.GlobalCenter.Y, CurGlobalCenter.X, CurGlobalCenter.Y);
                                    if(nearestDispenser == null || curDistance < nearestDispenserDistance)
                                    {
                                        nearestDispenser = prefab as SP_MaterialDispenser;
                                        nearestDispenserDistance = curDistance;
                                    }
                                }
                            }
                            // A busy dispenser is skipped without setting the flag, so the request
                            // is retried on later frames.
                            if(nearestDispenser != null && !nearestDispenser.IsDispensing())
                            {
                                map.SetFlagValue("DISPENSED_ONE_MULTIPASS", true);
                                nearestDispenser.DispenseItems(new List<InventoryItemType>() { InventoryItemType.ACCESS_CARD }, new List<int>() { 1 });
                            }
                        }
                    }
                }
            }

            // Panel state machine; every powered state also feeds a light radius of up to 4 into
            // the map.
            switch (_panelState)
            {
                case PanelState.OFF:
                    // Power-up needs line of sight and either an active AI or the player within
                    // GrabRange minus half the panel width; IDLE powers down only beyond GrabRange
                    // plus half the width. Example: with GrabRange 100 and width 32 the panel
                    // wakes inside 84 and sleeps beyond 116, so it does not flicker at the edge.
                    if (_aiEntity.IsActive || GeomUtils.isWithin(CurGlobalCenter.X, CurGlobalCenter.Y, SpaceGame._playerEntity.X, SpaceGame._playerEntity.Y, SpaceGame._playerEntity.GrabRange - Width / 2))
                    {
                        if(map.IsLineOfSight(CurGlobalCenter, SpaceGame._playerEntity.CurGlobalCenter))
                        {
                            _panelState = PanelState.POWERUP;
                        }
                    }
                    break;
                case PanelState.POWERUP:
                    // Example: after 250 ms the ratio is 0.5 and the light radius 2; at 500 ms the
                    // timer is clamped, the state becomes IDLE and the radius is 4.
                    _powerupTime += gameTime.ElapsedGameTime.Milliseconds;
                    if(_powerupTime >= _totalPowerupTime)
                    {
                        _powerupTime = _totalPowerupTime;
                        _panelState = PanelState.IDLE;
                    }

                    float ratio = (float)_powerupTime / _totalPowerupTime;
                    map.LightRadiusSimple(CurGlobalCenter, ratio * 4f);
                    break;
                case PanelState.IDLE:
                    // The button pulse runs only here, matching DrawInWorld, which draws the glow
                    // only in IDLE.
                    if(_buttonGlowUp)
                    {
                        _buttonGlowAlpha += (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000f) * 3f;
                        if(_buttonGlowAlpha > 1.0f)
                        {
                            _buttonGlowAlpha = 1.0f;
                            _buttonGlowUp = false;
                        }
                    }
                    else
                    {
                        _buttonGlowAlpha -= (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000f) * 3f;
                        if(_buttonGlowAlpha < 0f)
                        {
                            _buttonGlowAlpha = 0.0f;
                            _buttonGlowUp = true;
                        }
                    }
                    map.LightRadiusSimple(CurGlobalCenter, 4f);
                    // An AI activated by Use or Say moves the panel to ACTIVE; otherwise losing
                    // range or line of sight starts power-down, and either check alone is enough.
                    if(_aiEntity.IsActive)
                    {
                        _panelState = PanelState.ACTIVE;
                    }
                    else
                    {
                        if(!GeomUtils.isWithin(CurGlobalCenter.X, CurGlobalCenter.Y, SpaceGame._playerEntity.X, SpaceGame._playerEntity.Y, SpaceGame._playerEntity.GrabRange + Width / 2))
                        {
                            _panelState = PanelState.POWERDOWN;
                        }
                        if(!map.IsLineOfSight(CurGlobalCenter, SpaceGame._playerEntity.CurGlobalCenter))
                        {
                            _panelState = PanelState.POWERDOWN;
                        }
                    }
                    break;
                case PanelState.ACTIVE:
                    // Ends the conversation once no box is tracked or the tracked box is dead;
                    // clearing IsActive here keeps IDLE from jumping straight back to ACTIVE.
                    if(_curDialogBox == null || (_curDialogBox != null && _curDialogBox.IsDead))
                    {
                        _panelState = PanelState.IDLE;
                        _curDialogBox = null;
                        _aiEntity.IsActive = false;
                    }
                    map.LightRadiusSimple(CurGlobalCenter, 4f);
                    break;
                case PanelState.POWERDOWN:
                    // Counts the same timer back down, so the light radius shrinks with it and the
                    // screen-off overlay in DrawInWorld fades back in.
                    _powerupTime -= gameTime.ElapsedGameTime.Milliseconds;
                    if (_powerupTime <= 0)
                    {
                        _powerupTime = 0;
                        _panelState = PanelState.OFF;
                    }

                    float ratio2 = (float)_powerupTime / _totalPowerupTime;
                    map.LightRadiusSimple(CurGlobalCenter, ratio2 * 4f);
                    break;
            }

            // Runs after the state machine, so the AI entity sees any IsActive change made this
            // frame.
            _aiEntity.Update(gameTime, SpaceGame._playerEntity);

            if(_buttonDepressedTime > 0)
            {
                _buttonDepressedTime -= gameTime.ElapsedGameTime.Milliseconds;
            }

            // timePerFrame is 500 / 3 = 166 by integer division, so 0 to 165 ms gives frame 0, 166
            // to 331 frame 1, 332 to 497 frame 2 and 498 to 500 frame 3; a running highlight
            // forces frame 3.
            int timePerFrame = _totalPowerupTime / 3;
            _lightFrame = _powerupTime / timePerFrame;
            if(_highlightTimeMS > 0)
            {
                _lightFrame = 3;
            }
        }

        /// <summary>
        /// Only records target and duration; Update pulses the alpha and DrawInWorld draws the beam
        /// while the time stays positive, so calling it every frame with a short duration keeps the
        /// highlight alive.
        /// </summary>
        public void HighlightObject(Vector2 position, float timeMS)
        {
            _highlightPosition = position;
            _highlightTimeMS = timeMS;
        }

        /// <summary>
        /// Runs only while the AI is active. Picks the player closest by X, Y position, then faces
        /// the AI right when that player's center lies past the panel's horizontal midpoint and
        /// left otherwise, including exactly at it.
        /// </summary>
        private void AIFacePlayer()
        {
            if (_aiEntity.IsActive)
            {
                List<PlayerEntity> players = _map.Players;
                float minDist = float.MaxValue;
                PlayerEntity closestPlayer = null;
                foreach (var player in players)
                {
                    var temp = GeomUtils.distance(player.X, player.Y, CurGlobalCenter.X, CurGlobalCenter.Y);
                    if (temp < minDist)
                    {
                        minDist = temp;
                        closestPlayer = player;
                    }
                }

                if (closestPlayer != null)
                {
                    if (closestPlayer.CurGlobalCenter.X > X + Width / 2)
                    {
                        _aiEntity._facingLeft = false;
                    }
                    else
                        _aiEntity._facingLeft = true;
                }
            }
        }

        /// <summary>
        /// Layering: base sprite, highlight beam, AI entity, button, light frame, then the
        /// screen-off overlay on top.
        /// </summary>
        public override void DrawInWorld(SpriteBatch spriteBatch)
        {
            base.DrawInWorld(spriteBatch);

            if(_highlightTimeMS>0)
            {
                // The beam starts at the light sprite's center, rotates by the aim angle plus Pi
                // around its top-middle origin, and stretches along Y by 0.8 times distance over
                // texture width. Example: a 64-wide texture and a target 160 units away give a Y
                // scale of 2.0. The color is cyan at half strength times the pulsing alpha.
                Vector2 lightCenter = Pos + _lightLocation + new Vector2(_lightBounds0.Width / 2, _lightBounds0.Height / 2);
                float angle = GeomUtils.getAimAngleRad(lightCenter, _highlightPosition);
                float distance = GeomUtils.distance(lightCenter, _highlightPosition) / _whiteTriangleFade.Width;
                distance *= 0.8f;
                float whiteTriangleFadeScaleX = 58.0f / _whiteTriangleFade.Width;
                whiteTriangleFadeScaleX *= 0.8f;
                spriteBatch.Draw(ga, lightCenter, _whiteTriangleFade, Color.Cyan * 0.5f * _highlightAlpha, angle + MathHelper.Pi, new Vector2(_whiteTriangleFade.Width / 2, 0), new Vector2(whiteTriangleFadeScaleX, distance), SpriteEffects.None, 0f);
            }

            _aiEntity.Draw(spriteBatch, Vector2.Zero, false);

            //Draw Button
            if (_buttonDepressedTime > 0)
            {
                // A press shows the depressed sprite for 125 ms and hides the glow meanwhile.
                spriteBatch.Draw(ga, Pos + new Vector2(19, 38), _depressedBounds, Color.White);
            }
            else if(_panelState == PanelState.IDLE)
            {
                spriteBatch.Draw(ga, Pos + _buttonGlowOffset, _buttonGlowBounds, Color.White * _buttonGlowAlpha);
            }

            //Draw Light
            switch(_lightFrame)
            {
                // Because _lightFrame is always 0 to 3, exactly one light sprite is drawn.
                case 0:
                    spriteBatch.Draw(ga, Pos + _lightLocation, _lightBounds0, Color.White);
                    break;
                case 1:
                    spriteBatch.Draw(ga, Pos + _lightLocation, _lightBounds1, Color.White);
                    break;
                case 2:
                    spriteBatch.Draw(ga, Pos + _lightLocation, _lightBounds2, Color.White);
                    break;
                case 3:
                    spriteBatch.Draw(ga, Pos + _lightLocation, _lightBounds3, Color.White);
                    break;
            }


            //Draw Off state over with decreasing alpha
            float alpha = 1.0f - (float)_powerupTime / _totalPowerupTime;
            // Overlay alpha is 1 minus the power ratio: opaque when OFF, 0.5 at 250 ms of
            // power-up, and skipped once fully powered.
            if(alpha > 0)
            {
                spriteBatch.Draw(ga, Pos + _screenPos, _screenOffBounds, Color.White * alpha);
            }
        }

        /// <summary>
        /// Every accepted press animates the button, but dialogue starts only in IDLE and when the
        /// AI is not already in a dialogue. Players with HASAIACTIVATOR are answered through their
        /// own AI entity about a nearby utility arm; others get the next tutorial line chosen by
        /// their flags.
        /// </summary>
        public override void Use(PlayerEntity playerEntity)
        {
            base.Use(playerEntity);

            if(!CanUse)
            {
                return;
            }

            _buttonDepressedTime = 125;

            if(_panelState == PanelState.IDLE && !DialogueHandler.IsEntityAlreadyDoingDialogue(_aiEntity))
            {
                int dialogueId = -1;
                // Stays -1 when no case picks a line, which skips the SayDialogue calls at the end
                // of both branches.
                if(playerEntity.GetFlagValue("HASAIACTIVATOR"))
                {
                    // Returns without dialogue if the player's AI cannot be interrupted; the
                    // button still animates.
                    if(!playerEntity.AIEntity.CanInterrupt())
                    {
                        return;
                    }
                    SP_HephaestusUtilityArm nearestArm = null;
                    // Keeps the last arm in enumeration order lying within 500 units; there is no
                    // distance comparison among several such arms.
                    foreach(StaticPrefab prefab in CurChunk.NearbyStaticPrefabs)
                    {
                        if(prefab.StaticPrefabType == StaticPrefabType.HEPHAESTUS_UTILITY_ARM)
                        {
                            if(GeomUtils.isWithin(prefab.GlobalCenter, CurGlobalCenter, 500f))
                            {
                                nearestArm = prefab as SP_HephaestusUtilityArm;
                            }
                        }
                    }
                    if(nearestArm != null)
                    {
                        // Once diagnostics are done, a fixed line plays and the hangar security
                        // gate nearest the arm is opened if closed; the arm-state dialogues are
                        // skipped.
                        if(SpaceGame._playerEntity.GetFlagValue("MEG_DIAGNOSTICS_COMPLETE"))
                        {
                            SpaceGame._playerEntity.AIEntity.SayDialogue(426);
                            StaticPrefab sp = CurChunk.GetNearestPrefab(nearestArm.GlobalCenter, StaticPrefabType.HANGAR_SECURITY_GATE);
                            if(sp.State == "closed")
                            {
                                sp.SetState("opening");
                            }
                            return;
                        }
                        // The dialogue is chosen from the arm's state string; unknown states leave
                        // dialogueId at -1 and nothing is said.
                        switch (nearestArm.State)
                        {
                            case "deployLight":
                                dialogueId = 420;
                                break;
                            case "deployGrab":
                                dialogueId = 421;
                                break;
                            case "deployDig":
                                if (nearestArm.IsWaitingForPlace())
                                {
                                    // Looks for a test block by name in the player's inventory,
                                    // then replaces it with any nearby block item of tile ID 147
                                    // the arm can see; finding either gives 423, finding neither
                                    // gives 425 and re-applies the deployDig state.
                                    InventoryItem invItem = SpaceGame._playerEntity.GetInventory().FindMatchingItem("Hephaestus Test Block");
                                    foreach (var item in CurChunk.NearbyItems)
                                    {
                                        if (item.NewInventoryItemType == InventoryItemType.BLOCK_ITEM)
                                        {
                                            BlockItem blockItem = item as BlockItem;
                                            if (blockItem.TileData.ID == 147 && _map.IsLineOfSight(nearestArm.GlobalCenter, blockItem.CurGlobalCenter, nearestArm))
                                            {
                                                invItem = blockItem;
                                            }
                                        }
                                    }
                                    if (invItem != null)
                                    {
                                        dialogueId = 423;
                                    }
                                    else
                                    {
                                        dialogueId = 425;
                                        nearestArm.SetState("deployDig");
                                    }
                                }
                                else
                                {
                                    dialogueId = 422;
                                }
                                break;
                            case "deployScan":
                                dialogueId = 424;
                                break;
                            default:
                                break;
                        }
                        if(dialogueId != -1)
                        {
                            SpaceGame._playerEntity.AIEntity.SayDialogue(dialogueId);
                        }
                    }
                    else
                    {
                        // No arm within 500 units: a fixed line plays and the HUD AGIS button is
                        // set to blink.
                        SpaceGame._playerEntity.AIEntity.SayDialogue(309);
                        NewHUD.AgisButtonBlinking = true;
                    }
                }
                else
                {
                    // Sets ACTIVE up front; if HASLEFTROOM is already set nothing is said, and the
                    // ACTIVE case in Update drops back to IDLE once _curDialogBox is null or dead.
                    _panelState = PanelState.ACTIVE;

                    if(!playerEntity.GetFlagValue("HASLEFTROOM"))
                    {
                        // Steps are tried in order and only the first unmet one speaks: greeting,
                        // backpack button, apple, clothing, access card, then a closing line.
                        if(!playerEntity.GetFlagValue("AGISPANELSAIDHELLO"))
                        {
                            _panelState = PanelState.ACTIVE;
                            // The greeting is started here and its flag set at once; its
                            // completion flag is set later by Update when dialogue 301 finishes.
                            SayDialogue(301);
                            _curDialogBox.DialogueID = 301;
                            playerEntity.SetFlagValue("AGISPANELSAIDHELLO", true);
                        }
                        else if(!playerEntity.GetFlagValue("HAS_BACKPACK_BUTTON"))
                        {
                            dialogueId = 306;
                        }
                        else if(!playerEntity.GetFlagValue("EATENAPPLE"))
                        {
                            // Dialogue 302 plays in every case here; an apple is dispensed from
                            // the nearest dispenser only when no consumable lies within 256 units
                            // in line of sight and none is in the player's inventory.
                            dialogueId = 302;
                            
                            //Test to see if the player has an apple before AGIS grabs him one.
                            bool needsAnApple = false;
                            // needsAnApple becomes true when any consumable is found, and that is
                            // what suppresses the dispense below.
                            foreach(var item in CurChunk.NearbyItems)
                            {
                                if(item is Consumable && GeomUtils.isWithin(item.CurGlobalCenter.X,item.CurGlobalCenter.Y,CurGlobalCenter.X,CurGlobalCenter.Y,256) && _map.IsLineOfSight(item.CurGlobalCenter,CurGlobalCenter))
                                {
                                    needsAnApple = true;
                                }
                            }
                            if(!needsAnApple)
                            {
                                foreach (var item in playerEntity.GetInventory().Contents)
                                {
                                    if (item is Consumable)
                                    {
                                        needsAnApple = true;
                                    }
                                    
                                }
                            }
                            if(!needsAnApple)
                            {
                                SP_MaterialDispenser nearestDispenser = null;
                                float nearestDispenserDistance = float.MaxValue;
                                foreach (StaticPrefab prefab in CurChunk.NearbyStaticPrefabs)
                                {
                                    if (prefab is SP_MaterialDispenser)
                                    {
                                        float curDistance = GeomUtils.distance(prefab.GlobalCenter.X, prefab.GlobalCenter.Y, CurGlobalCenter.X, CurGlobalCenter.Y);
                                        if (nearestDispenser == null || curDistance < nearestDispenserDistance)
                                        {
                                            nearestDispenser = prefab as SP_MaterialDispenser;
                                            nearestDispenserDistance = curDistance;
                                        }
                                    }
                                }
                                if (nearestDispenser != null)
                                {
                                    nearestDispenser.DispenseItems(new List<InventoryItemType>() { InventoryItemType.FRUIT_APPLE }, new List<int>() { 1 });
                                }
                            }
                        }
                        else if(playerEntity.Equipment.Shirt == null || playerEntity.Equipment.Pants == null || playerEntity.Equipment.Shoes == null)
                        {
                            dialogueId = 303;
                        }
                        else if(playerEntity.GetKeyItemIfExists(InventoryItemType.ACCESS_CARD) == null)
                        {
                            // Dialogue 304 always plays here; a card is dispensed only if no
                            // AccessCard is among the chunk's nearby items. Unlike the dispense in
                            // Update, this path neither sets the map flag nor checks IsDispensing.
                            dialogueId = 304;

                            bool needsAccessCard = false;
                            foreach (var item in CurChunk.NearbyItems)
                            {
                                if (item is AccessCard)
                                {
                                    needsAccessCard = true;
                                }

                            }
                            if (!needsAccessCard)
                            {
                                SP_MaterialDispenser nearestDispenser = null;
                                float nearestDispenserDistance = float.MaxValue;
                                foreach (StaticPrefab prefab in CurChunk.NearbyStaticPrefabs)
                                {
                                    if (prefab is SP_MaterialDispenser)
                                    {
                                        float curDistance = GeomUtils.distance(prefab.GlobalCenter.X, prefab.GlobalCenter.Y, CurGlobalCenter.X, CurGlobalCenter.Y);
                                        if (nearestDispenser == null || curDistance < nearestDispenserDistance)
                                        {
                                            nearestDispenser = prefab as SP_MaterialDispenser;
                                            nearestDispenserDistance = curDistance;
                                        }
                                    }
                                }
                                if (nearestDispenser != null)
                                {
                                    nearestDispenser.DispenseItems(new List<InventoryItemType>() { InventoryItemType.ACCESS_CARD }, new List<int>() { 1 });
                                }
                            }
                        }
                        else
                        {
                            // All steps done: 310 if a utility arm lies within 500 units of the
                            // panel, otherwise 305.
                            StaticPrefab nearestArm = CurChunk.GetNearestPrefab(CurGlobalCenter, StaticPrefabType.HEPHAESTUS_UTILITY_ARM);
                            if(nearestArm != null && GeomUtils.isWithin(nearestArm.GlobalCenter, CurGlobalCenter, 500f))
                            {
                                dialogueId = 310;
                            }
                            else
                            {
                                dialogueId = 305;
                            }
                        }
                        
                        if(dialogueId != -1)
                        {
                            SayDialogue(dialogueId);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Starts a dialogue by ID from Config: activates the AI, tracks the new box, registers it
        /// with DialogueHandler, sets the AI's emotion from the first node and updates the box once
        /// with the current game time so it shows at once. Because IsActive is set, Update moves
        /// the panel to ACTIVE on its next IDLE pass.
        /// </summary>
        public void SayDialogue(int dialogueID)
        {
            _aiEntity.IsActive = true;
            var dialogData = Config.GetDialogueData(dialogueID);
            DialogueBox dialogueBox = new DialogueBox(dialogData, "AGIS", _aiEntity);
            _curDialogBox = dialogueBox;
            _curDialogBox.DialogueID = dialogueID;
            DialogueHandler.AddDialogue(dialogueBox);
            _aiEntity.SetEmotionalState(dialogueBox.CurDialogueNode.AIEmotionalStateType, true);
            dialogueBox.Update(SpaceGame._curGameTime);
        }

        /// <summary>
        /// Like SayDialogue but builds a one-node dialogue (node 1, next -1) from a raw message and
        /// state, attaching the AI as target after construction. No DialogueID is set, so none of
        /// Update's completion checks match it.
        /// </summary>
        public void Say(AIEmotionalStateType aiState, string message)
        {
            _aiEntity.IsActive = true;
            DialogueData dd = new DialogueData();
            dd.AddNode(new DialogueNode(1, -1, message, aiState), 1);
            DialogueBox d = new DialogueBox(dd, "AGIS", null);
            _curDialogBox = d;
            _curDialogBox.SetTargetEntity(_aiEntity);
            DialogueHandler.AddDialogue(d);
            _aiEntity.SetEmotionalState(d.CurDialogueNode.AIEmotionalStateType, true);
            d.Update(SpaceGame._curGameTime);
        }
    }
}
