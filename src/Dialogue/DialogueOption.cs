/*
 * Pairs an option's text with its target node id; -1 ends the dialogue when chosen.
 */
namespace SignsOfLife.Dialogue
{
    class DialogueOption
    {
        public string Message;
        public int NextNode;

        public DialogueOption(string message, int nextNode)
        {
            Message = message;
            NextNode = nextNode;
        }
    }
}
