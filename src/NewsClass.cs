/*
 * Holds one news item: its link, headline and date as text.
 */
namespace ROMHelper
{
    class NewsClass
    {
        public string url { get; set; }
        public string title { get; set; }
        public string date { get; set; }
    }
}
