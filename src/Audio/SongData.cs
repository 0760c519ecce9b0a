namespace SignsOfLife.Audio
{
    /// <summary>
    /// One music track from MusicData.xml. Time is dawn, day, dusk, night, any or never; Location
    /// is surface, underground, any or nowhere.
    /// </summary>
    class SongData
    {
        public string Name { get; set; }
        public string Author { get; set; }
        public string Path { get; set; }
        public string Time { get; set; }
        public string Location { get; set; }
        public float VolumeModifier { get; set; }

        public SongData()
        {
            Time = "any";
            Location = "any";
            VolumeModifier = 1.0f;
        }
    }
}
