/*
 * Stores dialogue nodes by integer id. GetNode returns null for an id that was never added, and
 * AddNode throws on a duplicate id.
 */
using System.Collections.Generic;

namespace SignsOfLife.Dialogue
{
    class DialogueData
    {
        private Dictionary<int, DialogueNode> _dialogueNodes = new Dictionary<int, DialogueNode>();

        public DialogueData()
        {

        }

        public void AddNode(DialogueNode dialogueNode, int dialogueNodeId)
        {
            // Dictionary.Add throws ArgumentException if the id is already present.
            _dialogueNodes.Add(dialogueNodeId, dialogueNode);
        }

        public DialogueNode GetNode(int dialogueId)
        {
            if(_dialogueNodes.ContainsKey(dialogueId))
            {
                return _dialogueNodes[dialogueId];
            }

            return null;
        }

        public int GetNumNodes()
        {
            return _dialogueNodes.Count;
        }
    }
}
