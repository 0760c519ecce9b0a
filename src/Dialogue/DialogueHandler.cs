/*
 * Keeps the static list of dialogue boxes on screen and forwards update, draw and hit-testing to
 * each. Update walks the list backwards, so removing a box that its own update or an earlier touch
 * marked dead does not skip the next box. Boxes are drawn in the order they were added, and a
 * point query returns the first box in that order that contains the point.
 * IsEntityAlreadyDoingDialogue compares targets by reference. CleanUp drops every box at once
 * without marking any dead.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities;
using System.Collections.Generic;

namespace SignsOfLife.Dialogue
{
    class DialogueHandler
    {
        private static List<DialogueBox> _curDialogues = new List<DialogueBox>();
        
        public static void CleanUp()
        {
            _curDialogues.Clear();
        }

        public static void Update(GameTime gameTime)
        {
            // Iterating from the end keeps indices valid after RemoveAt.
            for (int i = _curDialogues.Count - 1; i >= 0; i--)
            {
                _curDialogues[i].Update(gameTime);

                if (_curDialogues[i].IsDead)
                {
                    _curDialogues.RemoveAt(i);
                }
            }
        }

        public static bool IsEntityAlreadyDoingDialogue(Entity entity)
        {
            foreach (DialogueBox box in _curDialogues)
            {
                // A null entity matches any box created without a target.
                if (box.GetTargetEntity() == entity)
                {
                    return true;
                }
            }

            return false;
        }

        public static bool IsDialogActive()
        {
            if (_curDialogues.Count > 0)
            {
                return true;
            }

            return false;
        }

        public static void Draw(SpriteBatch spriteBatch)
        {
            foreach (DialogueBox box in _curDialogues)
            {
                box.Draw(spriteBatch);
            }
        }

        public static void AddDialogue(DialogueBox dialogue)
        {
            _curDialogues.Add(dialogue);
        }

        public static DialogueBox GetDialogueBoxAtPoint(Vector2 globalPosition)
        {
            foreach (DialogueBox box in _curDialogues)
            {
                if (box.IsAtPoint(globalPosition))
                {
                    return box;
                }
            }

            return null;
        }
    }
}
