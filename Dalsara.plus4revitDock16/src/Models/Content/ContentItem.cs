/*
 * One content entry with a link, an image, a group and a name, held as plain auto-properties.
 */
namespace Dalsara.plus4revitDock16.Models.Content
{
    public class ContentItem
    {
        public string Url
        {
            get;
            set;
        }

        public string ImageUrl
        {
            get;
            set;
        }

        public string Group
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }
    }
}
