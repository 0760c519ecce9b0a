/*
 * Holds one step of a conversation: its id, the id of the next node (-1 when none), the message,
 * the portrait data and the choices. The constructor that takes an emotional state also derives
 * the portrait path from it. The other constructor leaves both at their defaults, so only
 * portraits set later are shown. HasOptions and HasNextNode drive how DialogueBox reacts to a
 * touch: options first, then the next id, otherwise the conversation ends. The Message setter lets
 * DialogueBox store the filtered text back into the node.
 */
using SignsOfLife.Entities;
using System.Collections.Generic;

namespace SignsOfLife.Dialogue
{
    class DialogueNode
    {
        private int _dialogueNodeId = -1;

        /// <summary>
        /// -1 means the node has no linear successor.
        /// </summary>
        private int _nextDialogueNodeId = -1;

        private string _message;

        private string _portraitPath;
        private string _portraitName;

        private AIEmotionalStateType _aiEmotionalStateType;

        /// <summary>
        /// Option i's rectangle in DialogueBox is at index i, so list order sets the on-screen
        /// order.
        /// </summary>
        public List<DialogueOption> _dialogueOptions = new List<DialogueOption>();
        public SpecialAction CurSpecialAction = SpecialAction.NULL;

        public bool AGIS_Targetting = false;

        /// <summary>
        /// While set, DialogueBox steers the player's AI entity toward its sub-target item every
        /// frame.
        /// </summary>
        public bool MoveToSubTarget = false;

        public DialogueNode(int dialogueNodeId, int nextDialogueNodeId, string message, AIEmotionalStateType aiEmotionalStateType)
        {
            _dialogueNodeId = dialogueNodeId;
            _nextDialogueNodeId = nextDialogueNodeId;
            _message = message;
            _aiEmotionalStateType = aiEmotionalStateType;

            // The portrait region name comes from the emotional state; DialogueBox later
            // recomputes it only for a non-zero state.
            _portraitPath = AIEntity.GetPortraitNameByEmotionalState(_aiEmotionalStateType);
        }

        public DialogueNode(int dialogueNodeId, int nextDialogueNodeId, string message)
        {
            _dialogueNodeId = dialogueNodeId;
            _nextDialogueNodeId = nextDialogueNodeId;
            _message = message;
        }

        public void SetOptions(List<DialogueOption> dialogueOptions)
        {
            // The list is stored as given, not copied.
            _dialogueOptions = dialogueOptions;
        }

        public bool HasOptions()
        {
            return _dialogueOptions.Count > 0;
        }

        public bool HasNextNode()
        {
            if (_nextDialogueNodeId == -1)
            {
                return false;
            }

            return true;
        }

        public int ID
        {
            get
            {
                return _dialogueNodeId;
            }
            set
            {
                _dialogueNodeId = value;
            }
        }

        public int NextID
        {
            get
            {
                return _nextDialogueNodeId;
            }
            set
            {
                _nextDialogueNodeId = value;
            }
        }

        public string Message
        {
            get
            {
                return _message;
            }
            set
            {
                _message = value;
            }
        }

        public string PortraitPath
        {
            get
            {
                return _portraitPath;
            }
            set
            {
                _portraitPath = value;
            }
        }

        public string PortraitName
        {
            get
            {
                return _portraitName;
            }
            set
            {
                _portraitName = value;
            }
        }

        public AIEmotionalStateType AIEmotionalStateType
        {
            get
            {
                return _aiEmotionalStateType;
            }
            set
            {
                _aiEmotionalStateType = value;
            }
        }
    }
}
