/*
 * Loads the list of content items from the XML at the theme's content URL. GetDefault returns an
 * empty collection when the URL is blank or when loading or deserialization throws.
 */
using System.Collections.Generic;
using Dalsara.plus4revitDock16.Utils;

using System.Xml.Serialization;
using Dalsara.plus4revitDock16.Views.Themes;

namespace Dalsara.plus4revitDock16.Models.Content
{
    public class ContentCollection
    {
        private List<ContentItem> contentItems = new List<ContentItem>();

        public List<ContentItem> ContentItems
        {
            get { return contentItems; }
            set { contentItems = value; }
        }

        public ContentCollection()
        {

        }

        public static ContentCollection GetDefault()
        {
            try
            {
                System.Xml.XmlDocument document = new System.Xml.XmlDocument();
                var url = ThemeManager.GetContentURL();
                if (!string.IsNullOrWhiteSpace(url))
                {
                    using (System.Xml.XmlReader reader = XmlSerializerUtils.CreateXmlReader(url))
                    {
                        document.Load(reader);
                    }
                    // The as cast returns null, not an empty collection, when the deserialized
                    // object is not a ContentCollection.
                    return XmlSerializerUtils.DeserializeXml(document.OuterXml, typeof(ContentCollection)) as ContentCollection;
                }
            }
            catch { }
            return new ContentCollection();
        }

    }
}
