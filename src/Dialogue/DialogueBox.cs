/*
 * Shows one conversation as a framed box with a portrait, placed above a target entity. The
 * constructor loads sprite-sheet regions and enters node 1 through SetNode. SetNode wraps the
 * node's message and any option texts to a width picked by the font-size setting, then turns each
 * row into a DialogueLine whose '@' highlight state carries on to the next row. Update blinks the
 * next arrow and re-runs SetNode when the font changes. Draw rebuilds the layout each frame,
 * including the option hit rectangles, the hovered option and the overall bounds. Touched uses the
 * option rectangles from the latest Draw to move to another node or to mark the box dead.
 */
using FontStashSharp;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities;
using SignsOfLife.Entities.Items;
using SignsOfLife.IO;
using SignsOfLife.Prefabs.StaticPrefabs;
using SignsOfLife.Utils;
using System.Collections.Generic;

namespace SignsOfLife.Dialogue
{
    class DialogueBox
    {
        /// <summary>
        /// Padding in pixels between the frame and the text area, added on each side of the text.
        /// </summary>
        private static int _buffer = 5;

        /// <summary>
        /// Texture path and map path; the map supplies named source rectangles within the texture.
        /// </summary>
        private string _dialogueTexturePath = "SpriteSheets/dialogueSpriteSheet";
        private string _dialogueTextureMapPath = "SpriteSheets/dialogueSpriteSheetMap";

        private Texture2D _dialogueTexture;

        /// <summary>
        /// Source region of the portrait. Stays an empty rectangle until a node supplies a portrait
        /// path or a non-zero emotional state.
        /// </summary>
        private Rectangle _portraitBounds;

        private Rectangle _portraitHolderBounds;

        /// <summary>
        /// Frame pieces within the sprite sheet; LoadAssets narrows the edges and background to
        /// 1-pixel strips that Draw stretches.
        /// </summary>
        private Rectangle _topRightCornerBounds;
        private Rectangle _bottomRightCornerBounds;
        private Rectangle _bottomLeftCornerBounds;
        private Rectangle _topHorizBounds;
        private Rectangle _bottomHorizBounds;
        private Rectangle _leftVertBounds;
        private Rectangle _rightVertBounds;
        private Rectangle _backgroundBounds;

        private Rectangle _nextArrowBounds;

        /// <summary>
        /// One entry per drawn row: the wrapped message rows, then a blank row and the wrapped
        /// option rows when the node has options.
        /// </summary>
        private List<DialogueLine> _dLines = new List<DialogueLine>();
        /// <summary>
        /// Hit rectangles rebuilt by every Draw; index i matches _dialogueOptions[i].
        /// </summary>
        private List<Rectangle> _optionBounds = new List<Rectangle>();
        /// <summary>
        /// Index of the option under the mouse, or -1 when none.
        /// </summary>
        private int _selectedOptionIndex = -1;

        private string _message;
        /// <summary>
        /// Name drawn above the portrait; SetPortrait replaces it.
        /// </summary>
        private string _portraitName = "AGIS";
        private Entity _targetEntity;

        private DialogueData _dialogueData;

        /// <summary>
        /// Blink interval of the next arrow in milliseconds; the current value accumulates frame
        /// time in Update.
        /// </summary>
        private int _nextArrowNextFlipTime = 500;
        private int _curNextArrowNextFlipTime = 0;
        private bool _nextArrowOn = true;

        private DialogueNode _curDialogueNode;

        private Rectangle _bounds;

        /// <summary>
        /// Text-area widths in pixels for font-size settings 0, 1 and any other value. SetNode
        /// wraps to them and Draw sizes the box to them.
        /// </summary>
        private int _smallFontWidth = 219;
        private int _mediumFontWidth = 250;
        private int _largeFontWidth = 319;

        private bool _isDead = false;

        /// <summary>
        /// Set only when a node with no options and no next node is touched.
        /// </summary>
        public bool CompletedDialogue = false;

        /// <summary>
        /// When false, the final node draws no "END" label.
        /// </summary>
        public bool ShowEnd = true;

        public int DialogueID = -1;

        /// <summary>
        /// Rows before the first option row: the message rows plus the blank separator. Stays 0
        /// when the node has no options.
        /// </summary>
        private int _messageDLineCount;

        /// <summary>
        /// Item the player's AI entity is steered toward while the node's MoveToSubTarget is set;
        /// SetSubTarget clears the prefab when it sets this.
        /// </summary>
        private InventoryItem _subTargetItem;
        private StaticPrefab _subTargetPrefab;

        /// <summary>
        /// Font in use at the last SetNode; Update compares it with the current font to re-wrap.
        /// </summary>
        private SpriteFontBase _lastSpriteFont;

        /// <summary>
        /// Starts at node id 1, so the data needs a node with that id. The target entity is set
        /// before SetNode, so InitializeNode can apply an emotional state to it.
        /// </summary>
        public DialogueBox(DialogueData dialogueData, string displayName, Entity targetEntity = null)
        {
            _dialogueData = dialogueData;

            LoadAssets();

            if (targetEntity != null)
            {
                SetTargetEntity(targetEntity);
            }

            SetNode(_dialogueData.GetNode(1));
        }

        public void LoadAssets()
        {
            // Each region is looked up by name in the compiled map of the dialogue sprite sheet.
            _dialogueTexture = ContentHandler.GetTexture(_dialogueTexturePath);

            _portraitHolderBounds = ContentHandler.GetCompiledRectangle(_dialogueTextureMapPath, "portraitHolder");

            _topRightCornerBounds = ContentHandler.GetCompiledRectangle(_dialogueTextureMapPath, "topRightCorner");
            _bottomRightCornerBounds = ContentHandler.GetCompiledRectangle(_dialogueTextureMapPath, "bottomRightCorner");
            _bottomLeftCornerBounds = ContentHandler.GetCompiledRectangle(_dialogueTextureMapPath, "bottomLeftCorner");
            _topHorizBounds = ContentHandler.GetCompiledRectangle(_dialogueTextureMapPath, "topHoriz");
            _bottomHorizBounds = ContentHandler.GetCompiledRectangle(_dialogueTextureMapPath, "bottomHoriz");
            _leftVertBounds = ContentHandler.GetCompiledRectangle(_dialogueTextureMapPath, "leftVert");
            _rightVertBounds = ContentHandler.GetCompiledRectangle(_dialogueTextureMapPath, "rightVert");
            _backgroundBounds = ContentHandler.GetCompiledRectangle(_dialogueTextureMapPath, "background");

            _nextArrowBounds = ContentHandler.GetCompiledRectangle(_dialogueTextureMapPath, "nextArrow");

            // fix render offsets
            _topHorizBounds.X += 1;
            // Each edge and the background are cut to a 1-pixel strip one pixel inside their
            // region. For example, topHoriz at X=10 becomes X=11, width 1. Draw then scales that
            // strip to the needed length.
            _topHorizBounds.Width = 1;
            _bottomHorizBounds.X += 1;
            _bottomHorizBounds.Width = 1;
            _topHorizBounds.Width = 1;
            _leftVertBounds.Y += 1;
            _leftVertBounds.Height = 1;
            _rightVertBounds.Y += 1;
            _rightVertBounds.Height = 1;
            _backgroundBounds.X += 1;
            _backgroundBounds.Width = 1;
            _backgroundBounds.Y += 1;
            _backgroundBounds.Height = 1;
        }

        // highlight after the first string splitter
        public void SetNode(DialogueNode dialogueNode)
        {
            // The node is stored first because InitializeNode and the ANALYZE check read
            // _curDialogueNode.
            _curDialogueNode = dialogueNode;

            // Recorded so Update can detect a font change and rebuild the wrapped lines.
            _lastSpriteFont = ContentHandler.SpriteFont;

            string msg = StringUtils.FilterKeyWords(dialogueNode.Message, "@", true);
            // The filtered text is written back into the node, so a later SetNode on the same node
            // (after a font change) filters text that is already filtered.
            dialogueNode.Message = msg;

            int maxWidth = 0;

            if (Settings.SpriteFontSize == 0)
            {
                maxWidth = _smallFontWidth;
            }
            else if (Settings.SpriteFontSize == 1)
            {
                maxWidth = _mediumFontWidth;
            }
            else
            {
                maxWidth = _largeFontWidth;
            }

            // WrapText3 returns the message with '\n' at wrap points, each row no wider than
            // maxWidth for the current font.
            _message = StringUtils.WrapText3(ContentHandler.SpriteFont, dialogueNode.Message, maxWidth);

            _dLines.Clear();

            _messageDLineCount = 0;

            List<string> lines = new List<string>(_message.Split('\n'));

            if (dialogueNode.HasOptions())
            {
                // A blank row separates message and options. With 3 message rows,
                // _messageDLineCount becomes 4 and the first option row has index 4.
                lines.Add("");

                _messageDLineCount = lines.Count;
                foreach (DialogueOption opt in dialogueNode._dialogueOptions)
                {
                    // Each option is wrapped on its own, so a long option adds several rows.
                    string[] l = StringUtils.WrapText3(ContentHandler.SpriteFont, opt.Message, maxWidth).Split('\n');
                    lines.AddRange(l);
                }
            }

            int len = lines.Count;
            // flip carries an unclosed '@' highlight into the next row. A row with an even segment
            // count, such as "see @the" (2 segments), leaves the highlight open, so the next row
            // starts highlighted. A row that starts highlighted stays open after an odd count
            // above 1, such as "a@b@c".
            bool flip = false;

            for (int l = 0; l < len; l++)
            {
                bool startsHighlighted = false;

                if (flip)
                {
                    startsHighlighted = true;
                    flip = false;
                }

                // The row index passed here sets the row's vertical offset when the row draws
                // itself.
                DialogueLine dline = new DialogueLine(lines[l], l);
                dline.StartsHighlighted = startsHighlighted;

                if (!startsHighlighted)
                {
                    if (dline.GetNumSegments() > 1 && dline.GetNumSegments() % 2 == 0)
                    {
                        flip = true;
                    }

                }
                else
                {
                    if (dline.GetNumSegments() > 1 && dline.GetNumSegments() % 2 == 1)
                    {
                        flip = true;
                    }
                }

                _dLines.Add(dline);
            }

            // The ANALYZE action switches game input to sub-targeting while this node is shown.
            if (_curDialogueNode.CurSpecialAction == SpecialAction.ANALYZE)
            {
                GameInput.SetTargetType(GameInput.TargetType.SUB);
            }

            // Runs after the lines are built; it sets the portrait and the emotional state for the
            // new node.
            InitializeNode();
        }

        private void SetPortrait(string portraitNamePath, string portraitName)
        {
            _portraitBounds = ContentHandler.GetCompiledRectangle(_dialogueTextureMapPath, portraitNamePath);
            _portraitName = portraitName;
        }

        public void SetTargetEntity(Entity entity)
        {
            _targetEntity = entity;
        }

        public void Update(GameTime gameTime)
        {
            // The arrow blinks only for linear nodes. Subtracting the interval keeps the
            // remainder: after 512 ms the state flips and 12 ms carry over.
            if (_curDialogueNode.HasNextNode())
            {
                _curNextArrowNextFlipTime += gameTime.ElapsedGameTime.Milliseconds;
                if (_curNextArrowNextFlipTime >= _nextArrowNextFlipTime)
                {
                    _curNextArrowNextFlipTime -= _nextArrowNextFlipTime;
                    _nextArrowOn = !_nextArrowOn;
                }
            }

            // A font change in settings re-wraps the current node. This also re-runs
            // InitializeNode, which applies the emotional state again.
            if (ContentHandler.SpriteFont != _lastSpriteFont)
            {
                SetNode(_curDialogueNode);
            }

            // While the node asks for it, the player's AI entity has its target overridden every
            // frame with the item from SetSubTarget.
            if (_curDialogueNode.MoveToSubTarget)
            {
                if (_targetEntity != null)
                {
                    if (_targetEntity is PlayerEntity)
                    {
                        PlayerEntity pe = _targetEntity as PlayerEntity;
                        if (pe.AIEntity != null)
                        {
                            pe.AIEntity.OverrideTargetThisFrame(_subTargetItem);
                        }
                    }
                }
            }
        }

        public void SetSubTarget(InventoryItem item)
        {
            _subTargetItem = item;
            _subTargetPrefab = null;
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            // message
            Vector2 textSize = ContentHandler.SpriteFont.MeasureString(_message);
            // The message height counts only the rows before the options (0 when there are none).
            // Option rectangles start below this height.
            textSize.Y = ContentHandler.SpriteFont.FontSize * _messageDLineCount;

            // The box height covers all rows, including option rows.
            Vector2 dialogSize = new Vector2(textSize.X, ContentHandler.SpriteFont.FontSize * _dLines.Count);

            // The width is forced to the wrap width so the frame matches the text that SetNode
            // wrapped.
            if (Settings.SpriteFontSize == 0)
            {
                dialogSize.X = _smallFontWidth;
            }
            else if (Settings.SpriteFontSize == 1)
            {
                dialogSize.X = _mediumFontWidth;
            }
            else
            {
                dialogSize.X = _largeFontWidth;
            }

            // Minimum text-area height of 60 pixels, so short messages still get a full-sized box.
            if (dialogSize.Y < 60)
            {
                dialogSize.Y = 60;
            }

            // Without a target nothing is drawn, and _bounds keeps its previous value.
            if (_targetEntity == null)
            {
                return;
            }

            // the dialogue box gets attached above the entity based on its global size.
            Vector2 targetEntityPos = new Vector2(_targetEntity.X, _targetEntity.Y + _targetEntity.Width / 2) + CameraHandler._screenShakeOffset;

            // The box is centred horizontally on the entity, counting the portrait holder. For
            // example, with X=500, width 250, buffer 5 and a holder 40 wide, X = 500-125-5-20 =
            // 350. Vertically it sits above the entity by the text height, two buffers and 16
            // pixels.
            Vector2 dialogPos = new Vector2((int)(targetEntityPos.X - (dialogSize.X / 2) - _buffer - _portraitHolderBounds.Width / 2),
                (int)(targetEntityPos.Y - (_buffer) - dialogSize.Y - _buffer - 4 * 4));

            // For the player entity, the box is centred on the camera horizontally instead.
            if (_targetEntity == SpaceGame._playerEntity)
            {
                Vector2 cp = SpaceGame.GetCamera().Pos;
                dialogPos.X = cp.X - (dialogSize.X / 2) - _buffer - _portraitHolderBounds.Width / 2;
            }

            // Hover state and hit rectangles are rebuilt each frame from the current layout.
            _selectedOptionIndex = -1;

            _optionBounds.Clear();
            if (_curDialogueNode != null)
            {
                if (_curDialogueNode.HasOptions())
                {
                    Vector2 start = new Vector2(dialogPos.X, dialogPos.Y + textSize.Y + _buffer);
                    int yOff = (int)start.Y;

                    int len = _curDialogueNode._dialogueOptions.Count;
                    for (int i = 0; i < len; i++)
                    {
                        DialogueOption opt = _curDialogueNode._dialogueOptions[i];
                        // Each option's height is the measured height of its wrapped text, so a
                        // rectangle spans every row of that option.
                        Vector2 subTextSize = ContentHandler.SpriteFont.MeasureString(StringUtils.WrapText3(ContentHandler.SpriteFont, opt.Message, dialogSize.X));
                        Rectangle oBounds = new Rectangle((int)start.X + _buffer + _portraitHolderBounds.Width, yOff, (int)dialogSize.X, (int)subTextSize.Y);
                        yOff += oBounds.Height;

                        _optionBounds.Add(oBounds);
                    }

                    Vector2 mPos = GameInput.GetGlobalMousePosition();
                    int count = _optionBounds.Count;
                    // If rectangles overlap, the last one containing the mouse wins.
                    for (int g = 0; g < count; g++)
                    {
                        if (GeomUtils.IsWithinBounds(mPos.X, mPos.Y, _optionBounds[g]))
                        {
                            _selectedOptionIndex = g;
                        }
                    }
                }
            }

            // The portrait holder fills the top-left corner. The other frame pieces are positioned
            // from its width and height plus the text area and buffers.
            spriteBatch.Draw(_dialogueTexture, new Vector2((int)dialogPos.X, (int)dialogPos.Y), _portraitHolderBounds, Color.White);

            spriteBatch.Draw(_dialogueTexture, new Vector2((int)(dialogPos.X + _portraitHolderBounds.Width + _buffer + dialogSize.X + _buffer),
                (int)dialogPos.Y), _topRightCornerBounds, Color.White);

            spriteBatch.Draw(_dialogueTexture, new Vector2((int)(dialogPos.X + _portraitHolderBounds.Width + _buffer + dialogSize.X + _buffer),
                (int)(dialogPos.Y + _buffer + dialogSize.Y + _buffer)), _bottomRightCornerBounds, Color.White);

            spriteBatch.Draw(_dialogueTexture, new Vector2((int)dialogPos.X, (int)(dialogPos.Y + _buffer + dialogSize.Y + _buffer)),
                _bottomLeftCornerBounds, Color.White);

            // Top edge: the 1-pixel strip is scaled across the buffers and the text area, to the
            // right of the holder.
            spriteBatch.Draw(_dialogueTexture, new Vector2((int)(dialogPos.X + _portraitHolderBounds.Width),
                (int)(dialogPos.Y)), _topHorizBounds, Color.White, 0, Vector2.Zero,
                new Vector2(_buffer + dialogSize.X + _buffer, 1), SpriteEffects.None, 0);

            // Bottom edge: it starts one corner-width in and spans the holder plus the text area,
            // minus that corner width.
            spriteBatch.Draw(_dialogueTexture, new Vector2((int)(dialogPos.X + _bottomRightCornerBounds.Width),
                (int)(dialogPos.Y + _buffer + dialogSize.Y + _buffer)), _bottomHorizBounds, Color.White, 0, Vector2.Zero,
                new Vector2(_portraitHolderBounds.Width + _buffer + dialogSize.X + _buffer - _bottomRightCornerBounds.Width, 1), SpriteEffects.None, 0);

            // Left edge: it starts below the holder and fills the rest of the box height.
            spriteBatch.Draw(_dialogueTexture, new Vector2((int)dialogPos.X,
                (int)(dialogPos.Y + _portraitHolderBounds.Height)), _leftVertBounds, Color.White, 0, Vector2.Zero,
                new Vector2(1, _buffer + dialogSize.Y + _buffer - _portraitHolderBounds.Height), SpriteEffects.None, 0);

            spriteBatch.Draw(_dialogueTexture, new Vector2((int)(dialogPos.X + _portraitHolderBounds.Width + _buffer + dialogSize.X + _buffer + 1),
                (int)(dialogPos.Y + _topRightCornerBounds.Height)), _rightVertBounds, Color.White, 0, Vector2.Zero,
                new Vector2(1, _buffer + dialogSize.Y + _buffer - _bottomRightCornerBounds.Height), SpriteEffects.None, 0);

            // The background is filled in two parts: the text area, and the column under the
            // portrait holder (next draw).
            spriteBatch.Draw(_dialogueTexture, new Vector2((int)(dialogPos.X + _portraitHolderBounds.Width),
                (int)(dialogPos.Y + _topHorizBounds.Height)), _backgroundBounds, Color.White, 0, Vector2.Zero,
                new Vector2(_buffer + dialogSize.X + _buffer + 1, _buffer + dialogSize.Y + _buffer - _bottomRightCornerBounds.Height),
                SpriteEffects.None, 0);

            spriteBatch.Draw(_dialogueTexture, new Vector2((int)(dialogPos.X + _leftVertBounds.Width),
                (int)(dialogPos.Y + _portraitHolderBounds.Height)), _backgroundBounds, Color.White, 0, Vector2.Zero,
                new Vector2(_portraitHolderBounds.Width - _leftVertBounds.Width, _buffer + dialogSize.Y + _buffer - _portraitHolderBounds.Height),
                SpriteEffects.None, 0);

            if (_targetEntity != null)
            {
                // The portrait faces normally when the player is left of the target and is
                // mirrored otherwise.
                if (SpaceGame._playerEntity.CurGlobalCenter.X < _targetEntity.CurGlobalCenter.X)
                {
                    // The position equals dialogPos. With the origin at the region's centre, the
                    // portrait is centred on the box's top-left corner.
                    spriteBatch.Draw(_dialogueTexture, new Vector2((int)(dialogPos.X - 48 + 48), (int)(dialogPos.Y - 48 + 48)), _portraitBounds, Color.White, 0,
                        new Vector2(_portraitBounds.Width / 2, _portraitBounds.Height / 2), Vector2.One, SpriteEffects.None, 0);
                }
                else
                {
                    spriteBatch.Draw(_dialogueTexture, new Vector2((int)(dialogPos.X - 48 + 48), (int)(dialogPos.Y - 48 + 48)), _portraitBounds, Color.White, 0,
                        new Vector2(_portraitBounds.Width / 2, _portraitBounds.Height / 2), Vector2.One, SpriteEffects.FlipHorizontally, 0);
                }
            }
            else
            {
                spriteBatch.Draw(_dialogueTexture, new Vector2((int)(dialogPos.X - 48 + 48), (int)(dialogPos.Y - 48 + 48)), _portraitBounds, Color.White, 0,
                    new Vector2(_portraitBounds.Width / 2, _portraitBounds.Height / 2), Vector2.One, SpriteEffects.None, 0);
            }

            // A 1×1 source pixel of the white square is scaled over the hovered option rectangle
            // and tinted cyan at half alpha.
            Rectangle selectionBounds = new Rectangle(1, 1, 1, 1);

            if (_selectedOptionIndex >= 0)
            {
                spriteBatch.Draw(Graphics._whiteSquare, new Vector2(_optionBounds[_selectedOptionIndex].X, _optionBounds[_selectedOptionIndex].Y), selectionBounds, Color.Cyan * 0.5f, 0, Vector2.Zero,
                    new Vector2(_optionBounds[_selectedOptionIndex].Width + 2, _optionBounds[_selectedOptionIndex].Height), SpriteEffects.None, 0);
            }

            int count2 = _dLines.Count;
            for (int i = 0; i < count2; i++)
            {
                // All rows get the same origin; each row adds its own offset of line number × font
                // size.
                _dLines[i].Draw(spriteBatch, new Vector2((int)(dialogPos.X + _buffer + _portraitHolderBounds.Width), (int)(dialogPos.Y + _buffer)));
            }

            // The name is centred on the box's left edge and sits 40 pixels plus the measured name
            // height above it.
            Vector2 codenameSize = ContentHandler.SpriteFontLarge.MeasureString(_portraitName);
            Graphics.DrawString(spriteBatch, _portraitName, new Vector2((int)(dialogPos.X - (codenameSize.X / 2)), (int)(dialogPos.Y - 40 - codenameSize.Y)), DrawStringParams.Create(Color.Cyan, ContentHandler.SpriteFont));

            // Linear nodes show the blinking arrow. A node with neither options nor a next node
            // shows "END" unless ShowEnd is off.
            if (!_curDialogueNode.HasOptions())
            {
                if (_curDialogueNode.HasNextNode())
                {
                    if (_nextArrowOn)
                    {
                        spriteBatch.Draw(_dialogueTexture, new Vector2((int)(dialogPos.X + _portraitHolderBounds.Width + _buffer + dialogSize.X + _buffer - _nextArrowBounds.Width - 6),
                           (int)(dialogPos.Y + _buffer + dialogSize.Y + _buffer - 6)), _nextArrowBounds, Color.Cyan);
                    }
                }
                else
                {
                    if (ShowEnd)
                    {
                        Graphics.DrawString(spriteBatch, "END", new Vector2((int)(dialogPos.X + _portraitHolderBounds.Width + _buffer + dialogSize.X + _buffer - _nextArrowBounds.Width - 13),
                       (int)(dialogPos.Y + _buffer + dialogSize.Y + _buffer - 8)), DrawStringParams.Create(Color.Cyan, ContentHandler.SpriteFontLarge));
                    }
                }
            }

            // Stored for IsAtPoint. It covers the holder, text area and buffers plus a few pixels
            // of frame.
            _bounds = new Rectangle((int)dialogPos.X, (int)dialogPos.Y, (int)(_portraitHolderBounds.Width + _buffer + dialogSize.X + _buffer + 3), (int)(_buffer + dialogSize.Y + _buffer + 12));
        }

        public bool IsAtPoint(Vector2 globalPosition)
        {
            // Strict comparisons, so a point exactly on the edge counts as outside.
            if (globalPosition.X > _bounds.X && globalPosition.X < _bounds.X + _bounds.Width && globalPosition.Y > _bounds.Y && globalPosition.Y < _bounds.Y + _bounds.Height)
            {
                return true;
            }

            return false;
        }

        public void Touched(Vector2 globalTouchPosition)
        {
            // With options, only a touch inside an option rectangle acts; a touch elsewhere
            // returns without change. The rectangles come from the last Draw.
            if (_curDialogueNode.HasOptions())
            {
                int len = _curDialogueNode._dialogueOptions.Count;
                for (int i = 0; i < len; i++)
                {
                    if (GeomUtils.IsWithinBounds(globalTouchPosition.X, globalTouchPosition.Y, _optionBounds[i]))
                    {
                        int nextNode = _curDialogueNode._dialogueOptions[i].NextNode;
                        // An option leading to -1 closes the box without setting
                        // CompletedDialogue.
                        if (nextNode == -1)
                        {
                            IsDead = true;
                            return;
                        }
                        DialogueNode opt = _dialogueData.GetNode(nextNode);
                        SetNode(opt);
                        return;
                    }
                }
                return;
            }
            else if(_curDialogueNode.HasNextNode())
            {
                int nextId = _curDialogueNode.NextID;
                DialogueNode opt = _dialogueData.GetNode(nextId);
                SetNode(opt);
                return;
            }
            // Reached only for a node with neither options nor a next node; it counts as finishing
            // the conversation.
            CompletedDialogue = true;
            IsDead = true;
        }

        private void InitializeNode()
        {
            // A portrait path sets the portrait, and the name falls back to "AGIS" when the node
            // has none.
            if (_curDialogueNode.PortraitPath != null)
            {
                if (_curDialogueNode.PortraitName != null)
                {
                    SetPortrait(_curDialogueNode.PortraitPath, _curDialogueNode.PortraitName);
                }
                else
                {
                    SetPortrait(_curDialogueNode.PortraitPath, "AGIS");
                }
            }

            // A non-zero emotional state goes to the target if it is an AI entity and otherwise to
            // the player's AI entity. The portrait from that state replaces any path-based
            // portrait set above.
            if (_curDialogueNode.AIEmotionalStateType != 0)
            {
                if (_targetEntity is AIEntity)
                {
                    (_targetEntity as AIEntity).SetEmotionalState(_curDialogueNode.AIEmotionalStateType);
                }
                else
                {
                    SpaceGame._playerEntity.AIEntity.SetEmotionalState(_curDialogueNode.AIEmotionalStateType);
                }

                SetPortrait(AIEntity.GetPortraitNameByEmotionalState(_curDialogueNode.AIEmotionalStateType), "AGIS");
            }
        }

        public Entity GetTargetEntity()
        {
            return _targetEntity;
        }

        /// <summary>
        /// The setter bypasses SetNode, so the lines, portrait and highlight rows are not rebuilt.
        /// </summary>
        public DialogueNode CurDialogueNode
        {
            get
            {
                return _curDialogueNode;
            }
            set
            {
                _curDialogueNode = value;
            }
        }

        public bool IsDead
        {
            get
            {
                return _isDead;
            }
            set
            {
                _isDead = value;
            }
        }
    }
}
