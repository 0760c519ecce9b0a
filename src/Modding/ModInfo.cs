namespace SignsOfLife.Modding
{
    /// <summary>
    /// Contents of a mod's modinfo.json (or the globals of its modinfo.lua).
    /// </summary>
    class ModInfo
    {
        public string UniqueModName { get; set; }
        public string DisplayName { get; set; }
        public string Description { get; set; }
    }
}
