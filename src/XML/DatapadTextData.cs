/*
 * Plain text record whose bestiary category and title default to "UNDEFINED".
 */
namespace SignsOfLife.XML
{
    class DatapadTextData
    {
        public int _id;
        public string _text;
        public string BestiaryCategory = "UNDEFINED";
        public string BestiaryTitle = "UNDEFINED";
    }
}
