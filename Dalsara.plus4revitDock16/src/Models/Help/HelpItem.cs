/*
 * Describes one help entry for display: a title, text as a plain string or a flow document, an
 * optional link and an image. LinkVisible is derived from Link. The image defaults to a width of
 * 48 with a margin of 10 left, top and right and 0 below.
 */
using System;
using System.Windows;
using System.Windows.Documents;

namespace Dalsara.plus4revitDock16.Models.Help
{
    public class HelpItem
    {
        private Thickness imageMargin = new Thickness(10,10,10,0);
        private double imageWidth = 48;
        public string Title { get; set; }
        public string Text { get; set; }
        public FlowDocument FlowDocumentText { get; set; }
        public Uri Link { get; set; }
        public string LinkText { get; set; }
        public string ImageSource { get; set; }
        public bool IsGettingStartedHelpItem { get; set; }
        
        /// <summary>
        /// True only while Link is non-null. A link with empty text still counts as visible.
        /// </summary>
        public bool LinkVisible { get { return Link != null; } }
        public Thickness ImageMargin
        {
            get { return imageMargin; }
            set { imageMargin = value; }
        }
        public double ImageWidth
        {
            get { return imageWidth; }
            set { imageWidth = value; }
        }
        public HelpItem()
        {
        }

        /// <summary>
        /// Leaves FlowDocumentText null and IsGettingStartedHelpItem false, and keeps the default
        /// image size and margin.
        /// </summary>
        public HelpItem(string title, string text, Uri link, string linkText, string imageSource)
        {
            this.Title = title;
            this.Text = text;
            this.Link = link;
            this.LinkText = linkText;
            this.ImageSource = imageSource;
        }
    }
}
