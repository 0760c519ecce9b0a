/*
 * Process-wide static store of user options, shared by every caller with no instance needed. Most
 * options are ints, many of them set to 0 or 1 as on/off values, and others hold indexes, volumes
 * or sizes. Some options are public fields; others sit behind get/set properties that only read
 * and write their backing field. A few backing fields are themselves public, so the field and the
 * property change the same value. Fields without an initializer start at 0, and the string starts
 * as null.
 */
namespace SignsOfLife.IO
{
    class Settings
    {
        /// <summary>
        /// These private defaults apply until a setter changes them; for example, FontSize is 16
        /// and InventoryScale is 1.
        /// </summary>
        private static int _fontSize = 16;
        private static int _simpleParallax = 0;
        private static int _inventoryScale = 1;
        private static int _edgePeek = 0;

        /// <summary>
        /// These public fields are read and written directly, with no property in between.
        /// </summary>
        public static int AutoPickup = 0;
        public static int DodgeType = 0;
        public static int MinimapType = 0;
        public static int PreventFriendlyFire = 0;
        public static int AllowCheats = 0;
        /// <summary>
        /// This field is public and is also exposed through SingleBlockAsSlopeWhileWalking, so both
        /// paths change the same value. The same holds for the three underscore fields further
        /// down.
        /// </summary>
        public static int _singleBlockAsSlopeWhileWalking = 0;
        public static int RetrieveUpdates = 1;
        public static int AutomaticSlots = 1;
        public static int GridlessDefault = 1;
        public static int EnergyWeaponsBreakBlocks = 1;
        public static int VSync = 0;
        public static int _holsterToPickUpItems = 1;
        public static int _openInventoryToPickUpItems = 0;
        public static int _newRecipeNotifications = 0;
        public static int InstantBlockPlacement = 0;
        public static int AllowAutoJoin = 0;
        public static int AllowMultiplayer = 0;

        /// <summary>
        /// These have no initializer, so the ints read as 0 and the string as null until they are
        /// assigned.
        /// </summary>
        private static int _lastPlayerID;
        private static int _resolutionX;
        private static int _resolutionY;
        private static int _screenModeIndex;
        private static int _antialisingIndex;
        private static int _shadowQualityIndex;
        private static int _musicVolume;
        private static int _soundFXVolume;
        private static int _tooltipsActive;
        private static int _allowAttackInMenu;
        private static int _spriteFontSize;
        private static int _autoRun;
        private static string _lastReadUpdatesVersionString;

        public static int LastPlayerID
        {
            get { return _lastPlayerID; }
            set { _lastPlayerID = value; }
        }

        public static int ResolutionX
        {
            get { return _resolutionX; }
            set { _resolutionX = value; }
        }

        public static int ResolutionY
        {
            get { return _resolutionY; }
            set { _resolutionY = value; }
        }

        public static int ScreenModeIndex
        {
            get { return _screenModeIndex; }
            set { _screenModeIndex = value; }
        }

        public static int AntiAliasingIndex
        {
            get { return _antialisingIndex; }
            set { _antialisingIndex = value; }
        }

        public static int ShadowQualityIndex
        {
            get { return _shadowQualityIndex; }
            set { _shadowQualityIndex = value; }
        }

        public static int MusicVolume
        {
            get { return _musicVolume; }
            set { _musicVolume = value; }
        }

        public static int SoundFXVolume
        {
            get { return _soundFXVolume; }
            set { _soundFXVolume = value; }
        }

        public static int TooltipsActive
        {
            get { return _tooltipsActive; }
            set { _tooltipsActive = value; }
        }

        /// <summary>
        /// This getter always returns 1 and has no setter, so the value cannot be changed through
        /// it.
        /// </summary>
        public static int AllowAttackInMenu
        {
            get { return 1; }
        }

        public static int SpriteFontSize
        {
            get { return _spriteFontSize; }
            set { _spriteFontSize = value; }
        }

        public static int FontSize
        {
            get { return _fontSize; }
            set { _fontSize = value; }
        }

        /// <summary>
        /// This returns null until a value is assigned.
        /// </summary>
        public static string LastReadUpdatesVersionString
        {
            get { return _lastReadUpdatesVersionString; }
            set { _lastReadUpdatesVersionString = value; }
        }

        public static int AutoRun
        {
            get { return _autoRun; }
            set { _autoRun = value; }
        }

        public static int SimpleParallax
        {
            get { return _simpleParallax; }
            set { _simpleParallax = value; }
        }

        public static int EdgePeek
        {
            get { return _edgePeek; }
            set { _edgePeek = value; }
        }

        public static int SingleBlockAsSlopeWhileWalking
        {
            get { return _singleBlockAsSlopeWhileWalking; }
            set { _singleBlockAsSlopeWhileWalking = value; }
        }

        public static int HolsterToPickupItems
        {
            get { return _holsterToPickUpItems; }
            set { _holsterToPickUpItems = value; }
        }

        public static int OpenInventoryToPickUpItems
        {
            get { return _openInventoryToPickUpItems; }
            set { _openInventoryToPickUpItems = value; }
        }

        public static int NewRecipeNotifications
        {
            get { return _newRecipeNotifications; }
            set { _newRecipeNotifications = value; }
        }

        public static int InventoryScale
        {
            get { return _inventoryScale; }
            set { _inventoryScale = value; }
        }
    }
}
