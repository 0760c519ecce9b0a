/*
 * Shows one clicker project as a text panel. The constructor builds a fixed project needing 100
 * platinum ingots and 100 D6 polymer, plus three text buttons. UpdateDisplay places the buttons on
 * the character grid for the given bounds and stores the hover flag. Draw builds the panel text,
 * hands it to the SpaceClicker through SetDisplayString, and draws the buttons, firing
 * ButtonPressed on a fresh left click. Draw relies on the positions and hover flag that
 * UpdateDisplay last stored.
 */
namespace SignsOfLife.Clickers
{
    using System.Collections.Generic;
    using System.Text;
    using FontStashSharp;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using SignsOfLife.Clicker;

    internal class ProjectState : ClickerState
    {
        public ClickerProject _curProject;

        private TextButton _increaseDroneButton;
        
        private TextButton _decreaseDroneButton;

        private TextButton _backButton;

        /// <summary>
        /// Buttons are drawn and hit-tested in this order; ButtonPressed tells them apart by
        /// reference.
        /// </summary>
        private List<TextButton> _textButtons = new List<TextButton>();

        private int _dronesAssigned;

        private string _droneLabel = "DRONES ASSIGNED: ";

        private bool _hovering;


        public ProjectState(SpaceClicker spaceClicker) : base(spaceClicker)
        {
            this._curProject = new ClickerProject();
            this._curProject.ProjectName = "Space Laser";
            var requirements = new List<ClickerProjectRequiredMaterial>();
            var cpr = new ClickerProjectRequiredMaterial();
            cpr.InventoryItemType = SignsOfLife.Entities.Items.InventoryItemType.PLATINUM_INGOT;
            cpr.RequiredQuantity = 100;
            requirements.Add(cpr);
            cpr = new ClickerProjectRequiredMaterial();
            cpr.InventoryItemType = SignsOfLife.Entities.Items.InventoryItemType.D6_POLYMER;
            cpr.RequiredQuantity = 100;

            requirements.Add(cpr);
            this._curProject.RequiredMaterials = requirements;

            
            this._increaseDroneButton = new TextButton("[+]", spaceClicker.GetFont(), Color.Cyan, Color.White, Color.Yellow);

            this._decreaseDroneButton = new TextButton("[-]", spaceClicker.GetFont(), Color.Cyan, Color.White, Color.Yellow);

            this._backButton = new TextButton("[BACK]", spaceClicker.GetFont(), Color.Cyan, Color.White, Color.Yellow);

            this._textButtons.Add(this._increaseDroneButton);

            this._textButtons.Add(this._decreaseDroneButton);

            this._textButtons.Add(this._backButton);
        }

        public override void Update(Microsoft.Xna.Framework.GameTime gameTime)
        {
        }

        public override void UpdateDisplay(GameTime gameTime, Rectangle worldBounds, bool isHovering)
        {
            // Row of the drone line: project header, materials header, one row per material, then
            // the separator. With two materials it is row 5, and the back button goes one row
            // below.
            int materialLength = 2 + this._curProject.RequiredMaterials.Count + 1;
            // Three extra columns after the label leave room for the drone count. With the
            // 17-character label, [+] starts at column 21 and [-] three columns later.
            int labelLength = this._droneLabel.Length + 3;
            Vector2 charSize = this._spaceClicker.GetCharSize();
            this._increaseDroneButton.X = worldBounds.X + (int)((labelLength + 1) * charSize.X);

            this._increaseDroneButton.Y = worldBounds.Y + (int)((materialLength) * charSize.Y);

            this._decreaseDroneButton.X = worldBounds.X + (int)((labelLength + 1 + this._increaseDroneButton.ButtonLabel.Length) * charSize.X);

            this._decreaseDroneButton.Y = worldBounds.Y + (int)((materialLength) * charSize.Y);

            int backButtonIndex = materialLength + 1;

            this._backButton.X = worldBounds.X;

            this._backButton.Y = worldBounds.Y + (int)((backButtonIndex) * charSize.Y);

            this._hovering = isHovering;

        }

        public override void Draw(SpriteBatch spriteBatch, Rectangle worldBounds, SpriteFontBase font)
        {
           
            StringBuilder sB = new StringBuilder();

            
            // With no project, nothing is drawn: neither the text nor the buttons.
            if (this._curProject == null) {
                return;
             
                
                }
            Vector2 charSize = this._spaceClicker.GetCharSize();
            // Number of character cells that fit across the bounds, used to centre the headers.
            int glyphsPerLine = (int)(worldBounds.Width / charSize.X);
            this.DrawHeader(sB, this._curProject.ProjectName.ToUpper(), '#', 1, glyphsPerLine);
            this.DrawHeader(sB, "REQUIRED MATERIALS", '-', 1, glyphsPerLine);
            foreach (ClickerProjectRequiredMaterial rm in this._curProject.RequiredMaterials)
            {
                string name = SignsOfLife.Entities.Items.InventoryItemHandler.GetItemName(rm.InventoryItemType);
                int current = 0;
                int required = rm.RequiredQuantity;
                sB.Append('\t').Append(current).Append('/').Append(required).Append(" - ").Append(name).AppendLine();
            }

            // An empty title with no padding gives a plain dashed separator line.
            this.DrawHeader(sB, "", '-', 0, glyphsPerLine);

            sB.Append(this._droneLabel).Append(this._dronesAssigned);

            this._spaceClicker.SetDisplayString(sB.ToString());

            if (this._hovering){
                Vector2 mousePos = GameInput.GetGlobalMousePosition();
                foreach (TextButton tB in this._textButtons)
                {
                    if (tB.IsAtPoint(mousePos))
                    {
                        // While the left button is held over a button, it is drawn in its press
                        // colour.
                        bool isPressing = GameInput._currentMouseState.LeftButton == ButtonState.Pressed;
                        tB.Draw(spriteBatch, font, true, isPressing);
                        // The old mouse state must be unpressed, so only the frame where the click
                        // starts counts and holding the button does not repeat the action.
                        if (isPressing && GameInput._oldMouseState.LeftButton != ButtonState.Pressed)
                        {
                            this.ButtonPressed(tB);
                        }

                    }
                    else
                    {
                        tB.Draw(spriteBatch, font, false, false);
                    }
                }
            }
            else {
                foreach (TextButton tB in this._textButtons)
                {
                    tB.Draw(spriteBatch, font, false, false);
                }
            }
        }

        public void DrawHeader(StringBuilder sB, string title, char headerChar, int padding, int glyphsPerLine)
        {
            int numChars = title.Length;
            // Integer division splits the leftover width evenly. Width 40, title "SPACE LASER"
            // (11) and padding 1 give 13 marks on each side, a 39-character line. A negative
            // result makes the mark loops do nothing.
            int numHeaders = (glyphsPerLine - numChars - (padding * 2)) / 2;
            for (int i = 0; i < numHeaders; i++)
            {
                sB.Append(headerChar);
            }
            for (int i = 0; i < padding; i++)
            {
                sB.Append(' ');
            }
            sB.Append(title);
            for (int i = 0; i < padding; i++)
            {
                sB.Append(' ');
            }
            for (int i = 0; i < numHeaders; i++)
            {
                sB.Append(headerChar);
            }
            sB.AppendLine();
        }

        public void ButtonPressed(TextButton textButton) {

            if (textButton == this._increaseDroneButton)
            {
                this._dronesAssigned++;
            }
            else if (textButton == this._decreaseDroneButton) {
                this._dronesAssigned--;
                // Clamps at zero so the count never goes negative.
                if (_dronesAssigned < 0) {
                    _dronesAssigned = 0;
                    
                    }


            }
        }
    }
}
