using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Dialogue;
using SignsOfLife.Entities.Items;
using SignsOfLife.Utils;
using SignsOfLife.XML;

namespace SignsOfLife.Entities
{
    /// <summary>
    /// AGIS, the AI companion: a small hovering projection that floats by its player's head (or
    /// sits in an AGIS panel when it has no player), shows its mood on its face, speaks the
    /// dialogue boxes it is handed, points things out with a beam of light, and holds the minimap
    /// marker sprites.
    /// </summary>
    class AIEntity : Entity
    {
        private const string _texturePath = "SpriteSheets/hudSpriteSheet";
        private const string _textureMapPath = "SpriteSheets/hudSpriteSheetMap";
        private const float FOLLOW_LERP = 0.08f;
        private const int EMOTION_HOLD_MS = 3000;

        public Texture2D _texture;
        public Rectangle _blueArrow, _greenArrow, _yellowArrow;
        public Rectangle _POIIndicator, _POIIndicatorKey, _playerIndicator;
        public Rectangle _backpackIndicator, _backpackIndicatorOutline;
        public Rectangle _zoomDisplayIndicator, _zoomDisplayBar;
        private Rectangle _glowBounds, _beamBounds;
        private Dictionary<AIEmotionalStateType, Rectangle> _faceBounds = new Dictionary<AIEmotionalStateType, Rectangle>();

        public bool IsActive;
        public bool _facingLeft;
        public bool DrawProjectionGlow = true;
        public float _highlightAlpha;
        public DialogueBox _curDialogueBox;

        private PlayerEntity _player;
        private AIEmotionalStateType _emotionalState = AIEmotionalStateType.AI_NORMAL;
        private int _emotionHoldMS;
        private Entity _overrideTarget;
        private Vector2 _highlightPosition;
        private float _highlightTimeMS;
        private float _bobTimeMS;

        public AIEntity(PlayerEntity player)
            : base(0f, 0f, 24, 24)
        {
            _player = player;
            _texture = ContentHandler.GetTexture(_texturePath);
            _blueArrow = GetBounds("minimap_arrow_blue");
            _greenArrow = GetBounds("minimap_arrow_green");
            _yellowArrow = GetBounds("minimap_arrow_yellow");
            _POIIndicator = GetBounds("minimap_poi");
            _POIIndicatorKey = GetBounds("minimap_poi_key");
            _playerIndicator = GetBounds("minimap_player");
            _backpackIndicator = GetBounds("minimap_backpack");
            _backpackIndicatorOutline = GetBounds("minimap_backpack_outline");
            _zoomDisplayIndicator = GetBounds("minimap_zoom_indicator");
            _zoomDisplayBar = GetBounds("minimap_zoom_bar");
            _glowBounds = GetBounds("agis_glow");
            _beamBounds = GetBounds("agis_beam");
            foreach (AIEmotionalStateType state in Enum.GetValues(typeof(AIEmotionalStateType)))
            {
                if (state != AIEmotionalStateType.NULL)
                    _faceBounds[state] = GetBounds(GetPortraitNameByEmotionalState(state));
            }
        }

        private static Rectangle GetBounds(string spriteName)
        {
            return ContentHandler.GetCompiledRectangle(_textureMapPath, spriteName);
        }

        /// <summary>The dialogue portrait (and face sprite) of a mood.</summary>
        public static string GetPortraitNameByEmotionalState(AIEmotionalStateType emotionalState)
        {
            switch (emotionalState)
            {
                case AIEmotionalStateType.AI_ANGRY: return "portrait_agis_angry";
                case AIEmotionalStateType.AI_CONFUSED: return "portrait_agis_confused";
                case AIEmotionalStateType.AI_DISABLED: return "portrait_agis_disabled";
                case AIEmotionalStateType.AI_DISTRESSED: return "portrait_agis_distressed";
                case AIEmotionalStateType.AI_HAPPY: return "portrait_agis_happy";
                case AIEmotionalStateType.AI_JOYOUS: return "portrait_agis_joyous";
                case AIEmotionalStateType.AI_SAD: return "portrait_agis_sad";
                case AIEmotionalStateType.AI_PUFFY: return "portrait_agis_puffy";
                default: return "portrait_agis_normal";
            }
        }

        public AIEmotionalStateType EmotionalState
        {
            get { return _emotionalState; }
        }

        /// <summary>
        /// Changes the face; a held mood lasts a few seconds past the end of what was said.
        /// </summary>
        public void SetEmotionalState(AIEmotionalStateType emotionalState, bool hold = false)
        {
            if (emotionalState == AIEmotionalStateType.NULL)
                return;
            _emotionalState = emotionalState;
            _emotionHoldMS = hold ? EMOTION_HOLD_MS : 0;
        }

        #region Speaking

        /// <summary>True when nothing is being said, so a new line may start.</summary>
        public bool CanInterrupt()
        {
            return _curDialogueBox == null || _curDialogueBox.IsDead || _curDialogueBox.CompletedDialogue;
        }

        /// <summary>Speaks a dialogue box that has been added to the dialogue handler.</summary>
        public void Say(DialogueBox dialogueBox)
        {
            _curDialogueBox = dialogueBox;
            IsActive = true;
            if (dialogueBox.CurDialogueNode != null)
                SetEmotionalState(dialogueBox.CurDialogueNode.AIEmotionalStateType, true);
        }

        /// <summary>Says one line of its own, to its player.</summary>
        public void SayQuiet(AIEmotionalStateType emotionalState, string text, float durationScale = 1f)
        {
            DialogueData dialogueData = new DialogueData();
            dialogueData.AddNode(new DialogueNode(1, -1, text, emotionalState), 1);
            DialogueBox dialogueBox = new DialogueBox(dialogueData, "AGIS", null);
            dialogueBox.SetTargetEntity(_player ?? SpaceGame._playerEntity);
            DialogueHandler.AddDialogue(dialogueBox);
            Say(dialogueBox);
            _emotionHoldMS = (int)(EMOTION_HOLD_MS * durationScale);
        }

        /// <summary>Says the dialogue of the given id from the dialogue data.</summary>
        public void SayDialogue(int dialogueId)
        {
            DialogueData dialogueData = Config.GetDialogueData(dialogueId);
            if (dialogueData == null)
                return;
            DialogueBox dialogueBox = new DialogueBox(dialogueData, "AGIS", null);
            dialogueBox.DialogueID = dialogueId;
            dialogueBox.SetTargetEntity(_player ?? SpaceGame._playerEntity);
            DialogueHandler.AddDialogue(dialogueBox);
            Say(dialogueBox);
        }

        /// <summary>
        /// Answers the AGIS button: describes the thing under the cursor when there is one,
        /// otherwise says how its player is doing.
        /// </summary>
        public void SayAssist()
        {
            PlayerEntity player = _player ?? SpaceGame._playerEntity;
            if (player == null || !CanInterrupt())
                return;

            Vector2 mouse = GameInput.GetGlobalMousePosition();
            if (player.CurChunk != null)
            {
                foreach (LivingEntity mob in player.CurChunk.NearbyMobs)
                {
                    if (mob.IsAtPointSemiOptimized(mouse))
                    {
                        HighlightObject(mob.CurGlobalCenter, 2000);
                        SayQuiet(AIEmotionalStateType.AI_NORMAL, mob.GetAGISAnalyzeDescription());
                        return;
                    }
                }
                foreach (InventoryItem item in player.CurChunk.NearbyItems)
                {
                    if (item.IsPointWithinRoughBoundingBox(mouse))
                    {
                        HighlightObject(item.CurGlobalCenter, 2000);
                        SayQuiet(AIEmotionalStateType.AI_NORMAL, item.GetAGISAnalyzeDescription());
                        return;
                    }
                }
            }

            if (player.Health < player.MaxHealth * 0.25f)
                SayQuiet(AIEmotionalStateType.AI_DISTRESSED, "Your vitals are critical. Please find something to heal with.");
            else if (player.Health < player.MaxHealth * 0.5f)
                SayQuiet(AIEmotionalStateType.AI_SAD, "You are hurt. Do be careful.");
            else
                SayQuiet(AIEmotionalStateType.AI_HAPPY, "All systems nominal. Point me at something and I will analyse it.");
        }

        /// <summary>Flies to the given thing this frame instead of following its player.</summary>
        public void OverrideTargetThisFrame(Entity target)
        {
            _overrideTarget = target;
        }

        /// <summary>Points a pulsing beam at a spot for the given time.</summary>
        public void HighlightObject(Vector2 globalPosition, float timeMS)
        {
            _highlightPosition = globalPosition;
            _highlightTimeMS = Math.Max(_highlightTimeMS, timeMS);
            IsActive = true;
        }

        #endregion

        #region Update and draw

        /// <summary>
        /// Floats to its spot (beside the player's head, behind them, or to the thing it was told
        /// to show) and keeps its mood and beam up to date. An AI with no player of its own stays
        /// where its panel puts it.
        /// </summary>
        public void Update(GameTime gameTime, PlayerEntity player)
        {
            float elapsedMS = (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            _bobTimeMS += elapsedMS;

            if (_player != null && player != null)
            {
                Vector2 goal;
                if (_overrideTarget != null)
                {
                    goal = _overrideTarget.CurGlobalCenter + new Vector2(0f, -40f);
                }
                else
                {
                    float side = player.IsFlipped ? -1f : 1f;
                    goal = new Vector2(player.CurGlobalCenter.X - side * 40f, player.Y - 10f);
                }
                Vector2 pos = Vector2.Lerp(new Vector2(X, Y), goal - new Vector2(Width / 2, Height / 2), FOLLOW_LERP);
                _facingLeft = goal.X + Width / 2 < X || (_overrideTarget == null && player.CurGlobalCenter.X < X);
                X = pos.X;
                Y = pos.Y;
            }
            _overrideTarget = null;

            if (_highlightTimeMS > 0f)
            {
                _highlightTimeMS -= elapsedMS;
                _highlightAlpha = 0.5f + 0.5f * (float)Math.Sin(_bobTimeMS / 150f);
            }
            else
            {
                _highlightAlpha = 0f;
            }

            bool speaking = !CanInterrupt();
            if (!speaking && _emotionHoldMS > 0)
            {
                _emotionHoldMS -= (int)elapsedMS;
                if (_emotionHoldMS <= 0)
                    _emotionalState = AIEmotionalStateType.AI_NORMAL;
            }
            if (_player != null)
            {
                IsActive = speaking || _highlightTimeMS > 0f || _emotionHoldMS > 0;
            }
            if (!speaking)
            {
                _curDialogueBox = null;
            }
        }

        /// <summary>Draws the projection in the world while it is active.</summary>
        public override void DrawInWorld(SpriteBatch spriteBatch)
        {
            if (!IsActive)
                return;
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, SpaceGame.GetCamera().get_transformation());
            Draw(spriteBatch, Vector2.Zero, true);
            spriteBatch.End();
        }

        /// <summary>
        /// Draws the projection at its position plus offset: the glow under it, the face of its
        /// mood, and the highlight beam when pointing something out.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, Vector2 offset, bool bob)
        {
            Vector2 center = new Vector2(X + Width / 2, Y + Height / 2) + offset;
            if (bob)
                center.Y += (float)Math.Sin(_bobTimeMS / 400f) * 3f;

            if (_highlightTimeMS > 0f)
            {
                float angle = GeomUtils.getAimAngleRad(center, _highlightPosition);
                float length = GeomUtils.distance(center, _highlightPosition) / Math.Max(_beamBounds.Height, 1);
                spriteBatch.Draw(_texture, center, _beamBounds, Color.Cyan * 0.5f * _highlightAlpha, angle - MathHelper.PiOver2,
                    new Vector2(_beamBounds.Width / 2, 0f), new Vector2(1f, length), SpriteEffects.None, 0f);
            }
            if (DrawProjectionGlow)
            {
                spriteBatch.Draw(_texture, center, _glowBounds, Color.White * 0.6f, 0f,
                    new Vector2(_glowBounds.Width / 2, _glowBounds.Height / 2), 1f, SpriteEffects.None, 0f);
            }
            Rectangle face;
            if (_faceBounds.TryGetValue(_emotionalState, out face))
            {
                spriteBatch.Draw(_texture, center, face, Color.White, 0f, new Vector2(face.Width / 2, face.Height / 2), 1f,
                    _facingLeft ? SpriteEffects.FlipHorizontally : SpriteEffects.None, 0f);
            }
        }

        #endregion
    }
}
