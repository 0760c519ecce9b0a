using Microsoft.Xna.Framework;

namespace SignsOfLife.UI.Gumps
{
    /// <summary>
    /// One help entry, looked up by its key.
    /// </summary>
    class HelpData
    {
        public string _key;
        public bool _isDefault;
        //The label of the element
        public string _label;
        //The category tag of the element.
        public string _category;
        public string _helpText;

        public HelpData(string key, bool isDefault, string label, string category, string helpText)
        {
            _key = key;
            _isDefault = isDefault;
            _label = label;
            _category = category;
            _helpText = helpText;
        }
    }
}
