using System.Collections.Generic;
using Newtonsoft.Json;

namespace SignsOfLife.Modding
{
    /// <summary>
    /// A mod prepared for Workshop upload, read from its JSON file. ContentFolder and PreviewImage
    /// may be relative to the folder the JSON file is in (SourceDirectory).
    /// </summary>
    class WorkshopCandidateInfo
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public string ContentFolder { get; set; }
        public string PreviewImage { get; set; }
        public string ChangeNote { get; set; }
        public List<string> Tags { get; set; }

        [JsonIgnore]
        public string SourceDirectory { get; set; }

        public WorkshopCandidateInfo()
        {
            Title = "";
            Description = "";
            ChangeNote = "";
            Tags = new List<string>();
        }
    }
}
