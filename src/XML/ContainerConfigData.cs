/*
 * Holds six container settings, all passed together to the constructor and each exposed by a plain
 * get/set property. No value is checked, so a negative radius or weight is stored exactly as
 * given.
 */
using Microsoft.Xna.Framework;

namespace SignsOfLife.XML
{
    class ContainerConfigData
    {
        string _textureName;
        Rectangle _itemBounds;
        Vector2 _closeButtonCenter;
        float _closeButtonRadius;
        string _autoOrganizeString;
        float _maxItemWeight;

        /// <summary>
        /// Rectangle and Vector2 are XNA structs, so ItemBounds and CloseButtonCenter are copied in
        /// and out; editing a returned copy leaves the stored value unchanged.
        /// </summary>
        public ContainerConfigData(string textureName, Rectangle itemBounds, Vector2 closeButtonCenter, float closeButtonRadius, string autoOrganizeString, float maxItemWeight)
        {
            _textureName = textureName;
            _itemBounds = itemBounds;
            _closeButtonCenter = closeButtonCenter;
            _closeButtonRadius = closeButtonRadius;
            _autoOrganizeString = autoOrganizeString;
            _maxItemWeight = maxItemWeight;
        }

        public string TextureName
        {
            get { return _textureName; }
            set { _textureName = value; }
        }

        /// <summary>
        /// To change one edge of ItemBounds, read the rectangle, modify the copy and assign the
        /// whole copy back.
        /// </summary>
        public Rectangle ItemBounds
        {
            get { return _itemBounds; }
            set { _itemBounds = value; }
        }

        public Vector2 CloseButtonCenter
        {
            get { return _closeButtonCenter; }
            set { _closeButtonCenter = value; }
        }

        public float CloseButtonRadius
        {
            get { return _closeButtonRadius; }
            set { _closeButtonRadius = value; }
        }

        public string AutoOrganizeString
        {
            get { return _autoOrganizeString; }
            set { _autoOrganizeString = value; }
        }

        public float MaxItemWeight
        {
            get { return _maxItemWeight; }
            set { _maxItemWeight = value; }
        }
    }
}
