/*
 * Builds the list of help cards for the help view, choosing one of four hard-coded sets by the
 * "Vendor" theme value. HelpCollection fills itself lazily: the first read of an empty list calls
 * InitializeDefaultHelpItems. That method reads the vendor from ThemeManager and hands off to
 * exactly one per-vendor builder. Each builder creates HelpItem objects in list order, setting a
 * title, plain or markup Text, an optional Link, an image path and, for richer cards, a WPF
 * FlowDocument whose hyperlinks run AppCommands with a URL or mailto string. The builders share no
 * state and each returns a new list; an exception inside one ends it early, returning the cards
 * added so far.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using Dalsara.plus4revitDock16.Views.Themes;
using Ac.Mui;
using System;
using Dalsara.plus4revitDock16.Views.WPF;
using Dalsara.plus4revitDock16.Views;

namespace Dalsara.plus4revitDock16.Models.Help
{
  /// <summary>
  /// Holds one list of HelpItem objects per instance; the static builders can also be called
  /// directly without an instance.
  /// </summary>
  public class HelpItemsCollection
  {
    /// <summary>
    /// Starts as an empty list rather than null, so the getter's Count test works on a new instance
    /// and triggers the default fill on the first read.
    /// </summary>
    private List<HelpItem> _helpCollection = new List<HelpItem>();

    /// <summary>
    /// Reads are lazy and repeatable: whenever the backing list is empty, a new default list
    /// replaces it. So an empty list assigned through the setter, or a builder that returned no
    /// cards, leads to another rebuild on the next read. A null assigned here makes the next read
    /// throw, because Count is read before anything else.
    /// </summary>
    public List<HelpItem> HelpCollection
    {
      get
      {
        if (_helpCollection.Count == 0)
        {
          _helpCollection = InitializeDefaultHelpItems();
        }
        return _helpCollection;
      }
      set
      {
        _helpCollection = value;
      }
    }

    /// <summary>
    /// Does no work; the list is built only when HelpCollection is first read.
    /// </summary>
    public HelpItemsCollection()
    {
    }

    /// <summary>
    /// Picks the card set from the "Vendor" theme value. Matching is exact and case-sensitive:
    /// "ITX" selects the ITX set, while "itx", "AGA " with a trailing space, or any unknown value
    /// falls to the default branch and gets the AGA set.
    /// </summary>
    public static List<HelpItem> InitializeDefaultHelpItems()
    {
      var vendor = ThemeManager.GetValue("Vendor");

      // A null, empty or whitespace-only value is mapped to "AGA" before the switch, so it never
      // reaches the default branch; the result is the same set either way.
      if (string.IsNullOrWhiteSpace(vendor))
        vendor = "AGA";

      switch (vendor)
      {
        case "ITX":
          return InitializeITXHelpItems();
        case "SYMEZA":
          return InitializeSYMEZAHelItems();
        case "AGA":
          return InitializeAGAHelItems();
        case "DALSARA":
          return InitializeDALSARAHelItems();
        default:
          return InitializeAGAHelItems();
      }
    }

        /// <summary>
        /// Builds four cards in English: getting started, tool help, support and social media. All
        /// four carry a FlowDocument, and only the first has a Link. The whole body sits in one try
        /// block, so a throw at any step returns just the cards already added. For example, the
        /// list is empty if the getting-started link cannot be turned into a Uri.
        /// </summary>
        public static List<HelpItem> InitializeAGAHelItems()
        {
            List<HelpItem> helpCollection = new List<HelpItem>();

            try
            {
                //// Get Started

                HelpItem helpItem = new HelpItem();
                helpItem.Title = "Get Started";
                helpItem.Text = "How to use TOOLS 4 BIM Dock";

                // The first paragraph is handed to the FlowDocument constructor, which makes it
                // the first block; later paragraphs are appended with Blocks.Add and appear after
                // it in call order.
                Paragraph para = new Paragraph();
                para.Inlines.Add(new Bold(new Run("How to use TOOLS 4 BIM Dock")));

                helpItem.FlowDocumentText = new FlowDocument(para);

                // A new Paragraph is needed for each block, because a WPF text element can belong
                // to only one parent; adding the same instance a second time would throw.
                para = new Paragraph();
                para.Inlines.Add(new Run("Follow a few simple step-by-step instructions to ensure proper Dock installation and usage."));
                helpItem.FlowDocumentText.Blocks.Add(para);

                // new Uri throws if GetGettingStartedLink returns null or a string that is not an
                // absolute URI. The empty catch then yields an empty list, and since
                // HelpCollection refills whenever its list is empty, the lookup is retried on each
                // read.
                helpItem.Link = new Uri(ThemeManager.GetGettingStartedLink());
                helpItem.LinkText = string.Empty;
                // ImageSource holds a component path string, not a loaded image, unlike the inline
                // icons below that are built as BitmapImage objects from pack URIs.
                helpItem.ImageSource = "/Dalsara.plus4revitDock16;component/Resources/Help/Start48x48.png";

                helpCollection.Add(helpItem);

                /////////////////////////////////////////////////////////////////////////////////
                //// Help button

                helpItem = new HelpItem();
                helpItem.Title = "How to use PELRELIA Tools";
                helpItem.Text = "How to use a Tool";

                para = new Paragraph();
                para.Inlines.Add(new Bold(new Run("How to use a Tool")));

                helpItem.FlowDocumentText = new FlowDocument(para);

                para = new Paragraph();
                para.Inlines.Add(new Run("Every product has "));
                para.Inlines.Add(new Bold(new Run("e-Help")));
                para.Inlines.Add(new Run(" with video tutorials, technical documentation, and more."));
                helpItem.FlowDocumentText.Blocks.Add(para);

                para = new Paragraph();
                para.Inlines.Add(new Run("Press F1 or click the "));

                // The 14x14 icon sits inside the sentence: InlineCollection.Add wraps the Image in
                // an InlineUIContainer so it flows with the runs around it.
                Image image = new Image { Width = 14, Height = 14 };
                image.Source = new BitmapImage(new Uri("pack://application:,,,/Dalsara.plus4revitDock16;component/Resources/Help/IconInfo14X14.png", UriKind.RelativeOrAbsolute));

                para.Inlines.Add(image);
                para.Inlines.Add(new Run(" button on the product menu in the Tools dialog."));
                helpItem.FlowDocumentText.Blocks.Add(para);

                para = new Paragraph();
                para.Inlines.Add(new Run("Please follow the instructions to start using the software properly."));
                helpItem.FlowDocumentText.Blocks.Add(para);

                // Link is left null and the text holds no hyperlink, so this card carries no URL
                // at all.
                helpItem.Link = null;
                helpItem.LinkText = string.Empty;
                helpItem.ImageSource = "/Dalsara.plus4revitDock16;component/Resources/Help/eHelpAGA.png";

                helpCollection.Add(helpItem);

                /////////////////////////////////////////////////////////////////////////////////
                //// Support

                helpItem = new HelpItem();
                // The key string is passed exactly as written; the Support cards of the other
                // vendor sets use the same key, so a change must be made in all of them together.
                helpItem.Title = Localization.GetString("labelSupprot", "Support");
                // Text keeps a markup form of the same message, with the address inside an anchor
                // tag, while FlowDocumentText rebuilds it as WPF elements. The two live in
                // separate properties, so an edit to the message has to be made in both.
                helpItem.Text = "We strive to respond thoughtfully to the needs of every client.<br /><br />Contact us: <a rel=\"nofollow\" href=\"mailto:support@vendor-help.example\">support@vendor-help.example</a><br /><br />Please explain the problem/question in detail.";
                // Unlike the first two cards, this one starts with an empty FlowDocument and adds
                // every paragraph through Blocks.Add.
                helpItem.FlowDocumentText = new FlowDocument();

                para = new Paragraph();
                para.Inlines.Add(new Run("We strive to respond thoughtfully to the needs of every client."));
                helpItem.FlowDocumentText.Blocks.Add(para);

                para = new Paragraph();

                Hyperlink hyperlink = new Hyperlink();
                // Adding a string to Inlines wraps it in a Run, so the link shows the address
                // itself as its text.
                hyperlink.Inlines.Add("support@vendor-help.example");
                // The mail link runs SupportMailWithLicenses rather than OpenLink, with the mailto
                // string as its parameter. The DALSARA support entry uses OpenLink for the same
                // kind of link, so the two vendors behave differently on click.
                hyperlink.Command = AppCommands.SupportMailWithLicenses;
                hyperlink.CommandParameter = "mailto:support@vendor-help.example";

                para.Inlines.Add(hyperlink);
                helpItem.FlowDocumentText.Blocks.Add(para);

                para = new Paragraph();
                para.Inlines.Add(new Run("Please explain the problem/question in detail."));
                helpItem.FlowDocumentText.Blocks.Add(para);

                helpItem.Link = null;
                helpItem.LinkText = "";
                helpItem.ImageSource = "/Dalsara.plus4revitDock16;component/Resources/Help/SupportAGA.png";

                helpCollection.Add(helpItem);

                /////////////////////////////////////////////////////////////////////////////////
                //// Social Media

                helpItem = new HelpItem();
                helpItem.Title = Localization.GetString("labelSocialMedia", "Social Media");
                // The img tags here carry Width and Height of 28, matching the 28x28 Image objects
                // built for the FlowDocument below.
                helpItem.Text = "<strong>Join PELRELIA TOOLS4BIM Community</strong><br /><br />Connect with us to find out the latest news, ask questions and get feedback from the community.<br /><br /><a rel=\"nofollow\" href=\"https://www.youtube.com/user/ExampleVendorChannel\"><img src=\"/Dalsara.plus4revitDock16;component/Resources/Help/youtube.png\" Width=\"28\" Height=\"28\"/></a> <a rel=\"nofollow\" href=\"https://www.facebook.com/ExampleVendorPage\"><img src=\"/Dalsara.plus4revitDock16;component/Resources/Help/facebook.png\" Width=\"28\" Height=\"28\"/></a> <a rel=\"nofollow\" href=\"https://www.linkedin.com/company/example-vendor\"><img src=\"/Dalsara.plus4revitDock16;component/Resources/Help/linedin.png\" Width=\"28\" Height=\"28\"/></a> <a rel=\"nofollow\" href=\"https://twitter.com/examplevendor\"><img src=\"/Dalsara.plus4revitDock16;component/Resources/Help/twitter.png\" Width=\"28\" Height=\"28\"/></a>";

                helpItem.FlowDocumentText = new FlowDocument();

                para = new Paragraph();
                para.Inlines.Add(new Bold(new Run("Join PELRELIA TOOLS4BIM Community")));
                helpItem.FlowDocumentText.Blocks.Add(para);

                para = new Paragraph();
                para.Inlines.Add(new Run("Join us to find out the latest news, ask questions and get feedback from the community."));
                helpItem.FlowDocumentText.Blocks.Add(para);

                para = new Paragraph();

                // The four icons share one paragraph, so they render in a single row. Each gets
                // its own Image and Hyperlink, since a WPF element cannot sit under two parents.
                image = new Image { Width = 28, Height = 28 };
                image.Source = new BitmapImage(new Uri("pack://application:,,,/Dalsara.plus4revitDock16;component/Resources/Help/youtube.png", UriKind.RelativeOrAbsolute));
                // Wrapping the Image in a Hyperlink makes the icon clickable; on click WPF
                // executes OpenLink with the URL string from CommandParameter.
                hyperlink = new Hyperlink(); hyperlink.Inlines.Add(image);
                hyperlink.Command = AppCommands.OpenLink;
                hyperlink.CommandParameter = "https://www.youtube.com/user/ExampleVendorChannel";
                para.Inlines.Add(hyperlink);

                // A left margin of 5 puts a gap between neighbouring icons; the first icon has
                // none, so the row starts flush with the text above.
                image = new Image { Width = 28, Height = 28, Margin = new Thickness(5, 0, 0, 0) };
                image.Source = new BitmapImage(new Uri("pack://application:,,,/Dalsara.plus4revitDock16;component/Resources/Help/facebook.png", UriKind.RelativeOrAbsolute));
                hyperlink = new Hyperlink(); hyperlink.Inlines.Add(image);
                hyperlink.Command = AppCommands.OpenLink;
                hyperlink.CommandParameter = "https://www.facebook.com/ExampleVendorPage";
                para.Inlines.Add(hyperlink);

                image = new Image { Width = 28, Height = 28, Margin = new Thickness(5, 0, 0, 0) };
                image.Source = new BitmapImage(new Uri("pack://application:,,,/Dalsara.plus4revitDock16;component/Resources/Help/linedin.png", UriKind.RelativeOrAbsolute));
                hyperlink = new Hyperlink(); hyperlink.Inlines.Add(image);
                hyperlink.Command = AppCommands.OpenLink;
                hyperlink.CommandParameter = "https://www.linkedin.com/company/example-vendor";
                para.Inlines.Add(hyperlink);

                image = new Image { Width = 28, Height = 28, Margin = new Thickness(5, 0, 0, 0) };
                image.Source = new BitmapImage(new Uri("pack://application:,,,/Dalsara.plus4revitDock16;component/Resources/Help/twitter.png", UriKind.RelativeOrAbsolute));
                hyperlink = new Hyperlink(); hyperlink.Inlines.Add(image);
                hyperlink.Command = AppCommands.OpenLink;
                hyperlink.CommandParameter = "https://twitter.com/examplevendor";
                para.Inlines.Add(hyperlink);

                helpItem.FlowDocumentText.Blocks.Add(para);

                //// END Connect with us
                /////////////////////////////////////////////////////////////////////////////////

                helpItem.Link = null;
                helpItem.LinkText = "";
                helpItem.ImageSource = "/Dalsara.plus4revitDock16;component/Resources/Help/social_media.png";

                // The card is added only after its last paragraph is in place, so a throw partway
                // through leaves this card out rather than adding a half-built one.
                helpCollection.Add(helpItem);
            }
            catch {}

            // Reached both after a full build and after the empty catch; callers get no signal of
            // which happened beyond the list's length.
            return helpCollection;
        }
        /// <summary>
        /// Builds three cards in German: getting started, support and social media. The
        /// getting-started card has only Text and Link and no FlowDocument. The other two build
        /// FlowDocuments as the AGA set does, and the social card leaves Text empty, so its message
        /// exists only in the FlowDocument.
        /// </summary>
        public static List<HelpItem> InitializeDALSARAHelItems()
        {
            List<HelpItem> helpCollection = new List<HelpItem>();

            try
            {
                    HelpItem helpItem = new HelpItem();
                    helpItem.Title = "Erste Schritte";
                    helpItem.Text = "Mit ein paar einfachen Schritten schnell zu den Mehrwerten des Dock.";
                    // As in the AGA set, a failing Uri here happens before the first add, so the
                    // build ends with an empty list.
                    helpItem.Link = new Uri(ThemeManager.GetGettingStartedLink());

                    helpItem.LinkText = string.Empty;
                    helpItem.ImageSource = "/Dalsara.plus4revitDock16;component/Resources/Help/Start48x48.png";

                    helpCollection.Add(helpItem);


                /////////////////////////////////////////////////////////////////////////////////
                //// Support

                helpItem = new HelpItem();
                helpItem.Title = Localization.GetString("labelSupprot", "Support");
                // The markup in Text and the paragraphs below carry the same support message in
                // two forms and must be kept in step by hand.
                helpItem.Text = "Wir versuchen immer, auf die Belange unserer Kunden einzugehen.<br /><br /><a rel=\"nofollow\" href=\"mailto:team@dock-help.example\">team@dock-help.example</a><br /><br />Bitte beschreibt eure Fragen/Probleme detailliert.";
                helpItem.FlowDocumentText = new FlowDocument();

                Paragraph para = new Paragraph();
                para.Inlines.Add(new Run("Wir versuchen immer, auf die Belange unserer Kunden einzugehen."));

                helpItem.FlowDocumentText.Blocks.Add(para);

                para = new Paragraph();

                Hyperlink hyperlink = new Hyperlink();
                hyperlink.Inlines.Add("team@dock-help.example");
                hyperlink.Command = AppCommands.OpenLink;
                hyperlink.CommandParameter = "mailto:team@dock-help.example";

                para.Inlines.Add(hyperlink);

                helpItem.FlowDocumentText.Blocks.Add(para);

                para = new Paragraph();
                para.Inlines.Add(new Run("Bitte beschreibt eure Fragen/Probleme detailliert."));
                helpItem.FlowDocumentText.Blocks.Add(para);

                helpItem.Link = null;
                helpItem.LinkText = "";
                helpItem.ImageSource = "/Dalsara.plus4revitDock16;component/Resources/Help/telefoon.png";

                helpCollection.Add(helpItem);

                /////////////////////////////////////////////////////////////////////////////////
                //// Social Media

                helpItem = new HelpItem();
                helpItem.Title = Localization.GetString("labelSocialMedia", "Social Media");

                helpItem.Text = "";


                helpItem.FlowDocumentText = new FlowDocument();

                para = new Paragraph();
                para.Inlines.Add(new Bold(new Run("Tretet der Dalsara plus4revit Community bei!")));
                helpItem.FlowDocumentText.Blocks.Add(para);

                para = new Paragraph();
                para.Inlines.Add(new Run("Folgt uns und erhaltet die neuesten Nachrichten, Tipps & Tricks, stellt eure Fragen und erhaltet Antworten aus der Community."));
                helpItem.FlowDocumentText.Blocks.Add(para);

                para = new Paragraph();

                // This row holds two icons, facebook first and youtube second, which is the
                // reverse of the AGA order; only the second gets the 5-unit left margin.
                var image = new Image { Width = 28, Height = 28 };
                image.Source = new BitmapImage(new Uri("pack://application:,,,/Dalsara.plus4revitDock16;component/Resources/Help/facebook.png", UriKind.RelativeOrAbsolute));
                hyperlink = new Hyperlink(); hyperlink.Inlines.Add(image);
                hyperlink.Command = AppCommands.OpenLink;
                hyperlink.CommandParameter = "https://www.facebook.com/ExampleDockPage";
                para.Inlines.Add(hyperlink);

                image = new Image { Width = 28, Height = 28, Margin = new Thickness(5, 0, 0, 0) };
                image.Source = new BitmapImage(new Uri("pack://application:,,,/Dalsara.plus4revitDock16;component/Resources/Help/youtube.png", UriKind.RelativeOrAbsolute));
                hyperlink = new Hyperlink(); hyperlink.Inlines.Add(image);
                hyperlink.Command = AppCommands.OpenLink;
                hyperlink.CommandParameter = "https://www.youtube.com/channel/YOUR_CHANNEL_ID";
                para.Inlines.Add(hyperlink);

                helpItem.FlowDocumentText.Blocks.Add(para);

                //// END Connect with us
                /////////////////////////////////////////////////////////////////////////////////

                helpItem.Link = null;
                helpItem.LinkText = "";
                helpItem.ImageSource = "/Dalsara.plus4revitDock16;component/Resources/Help/social_media_dalsara.png";

                helpCollection.Add(helpItem);

            }
            catch {}

            return helpCollection;
        }
        /// <summary>
        /// Builds six cards in Dutch: getting started, tool help, a remote-support download, a
        /// customer portal, phone support and social media. Only the tool-help and social cards
        /// carry a FlowDocument; the others rely on Text, Link and LinkText.
        /// </summary>
        public static List<HelpItem> InitializeITXHelpItems()
    {
      List<HelpItem> helpCollection = new List<HelpItem>();

      try
      {

            HelpItem helpItem = new HelpItem();
            helpItem.Title = "Get Started";
            helpItem.Text = "How to use TOOLS 4 BIM Dock.";
            // Unlike the AGA and DALSARA sets, this URL is a fixed literal and does not come from
            // ThemeManager.GetGettingStartedLink, so the theme's link has no effect here.
            helpItem.Link = new Uri("http://www.bim-tools.example");
            helpItem.LinkText = string.Empty;
            helpItem.ImageSource = "/Dalsara.plus4revitDock16;component/Resources/Help/Start48x48.png";

            helpCollection.Add(helpItem);


        //// Help button
        /////////////////////////////////////////////////////////////////////////////////

            helpItem = new HelpItem();
            helpItem.Title = "Hoe kunt u TOOLS 4 BIM tools gebruiken?";
            helpItem.Text = "Hoe kunt u TOOLS 4 BIM tools gebruiken?";

            // The FlowDocument starts straight with the body text; there is no bold heading
            // paragraph as in the AGA version of this card.
            Paragraph para = new Paragraph();
            para.Inlines.Add(new Run("Elk product heeft "));
            para.Inlines.Add(new Bold(new Run("e-learning")));
            para.Inlines.Add(new Run(" met video’s, technische documentatie etc."));

            helpItem.FlowDocumentText = new FlowDocument(para);

            para = new Paragraph();
            para.Inlines.Add(new Run("Druk op F1 of klik op het "));

            Image image = new Image { Width = 14, Height = 14 };
            image.Source = new BitmapImage(new Uri("pack://application:,,,/Dalsara.plus4revitDock16;component/Resources/Help/IconInfo14X14.png", UriKind.RelativeOrAbsolute));

            para.Inlines.Add(image);
            para.Inlines.Add(new Run(" in het productmenu."));

            helpItem.FlowDocumentText.Blocks.Add(para);

            helpItem.Link = null;
            helpItem.LinkText = string.Empty;
            helpItem.ImageSource = "/Dalsara.plus4revitDock16;component/Resources/Help/eHelpBlack48x48.png";

            helpCollection.Add(helpItem);




            /////////////////////////////////////////////////////////////////////////////////
            //// QuickSupport

            helpItem = new HelpItem();
            helpItem.Title = "QuickSupport";
            helpItem.Text = "Met QuickSupport kunnen wij met u meekijken op uw scherm. Start deze tool als een supportmedewerker hierom vraagt.";
            // This card and the next pair Link with a non-empty LinkText; every other card in the
            // file leaves LinkText empty.
            helpItem.Link = new Uri("https://www.reseller-nl.example/downloads/QuickSupport.exe");
            helpItem.LinkText = "starten";
            helpItem.ImageSource = "/Dalsara.plus4revitDock16;component/Resources/Help/QuickSupport.png";

            helpCollection.Add(helpItem);

            /////////////////////////////////////////////////////////////////////////////////
            //// Customer Portal

            helpItem = new HelpItem();
            helpItem.Title = "KlantenPortal";
            helpItem.Text = "Via ons klantenportal kunt u een overzicht van uw support-historie inzien en een nieuwe supportcall toevoegen.";
            helpItem.Link = new Uri("http://portal.reseller-nl.example");
            helpItem.LinkText = "inloggen";
            helpItem.ImageSource = "/Dalsara.plus4revitDock16;component/Resources/Help/website.png";

            helpCollection.Add(helpItem);

            /////////////////////////////////////////////////////////////////////////////////
            //// Phone Support

            helpItem = new HelpItem();
            helpItem.Title = "SupportPhone";
            // The \n is a literal newline character inside plain Text, where some other cards use
            // <br /> tags in their markup instead.
            helpItem.Text = "Naast het klantenportal kunt u ook via onze telefonische supportdesk uw vragen stellen.\nBel 000 - 123 45 67, optie 3.";
            helpItem.Link = null;
            helpItem.LinkText = string.Empty;
            helpItem.ImageSource = "/Dalsara.plus4revitDock16;component/Resources/Help/telefoon.png";

            helpCollection.Add(helpItem);


            /////////////////////////////////////////////////////////////////////////////////
            //// Social Media

            helpItem = new HelpItem();
            // Only the Social Media title goes through Localization in this set; the other titles
            // are literal Dutch strings.
            helpItem.Title = Localization.GetString("labelSocialMedia", "Social Media");

            // Text and the FlowDocument below each hold their own set of social URLs, so changing
            // one does not change the other.
            helpItem.Text = "<strong>Join IXVIRA Community</strong><br /><br />Connect with us to find out the latest news, ask questions and get feedback from the community.<br /><br /><a rel=\"nofollow\" href=\"https://www.youtube.com/user/ExampleVendorChannel\"><img src=\"/Dalsara.plus4revitDock16;component/Resources/Help/youtube.png\" Width=\"28\" Height=\"28\"/></a> <a rel=\"nofollow\" href=\"https://www.facebook.com/ExampleVendorPage\"><img src=\"/Dalsara.plus4revitDock16;component/Resources/Help/facebook.png\" Width=\"28\" Height=\"28\"/></a> <a rel=\"nofollow\" href=\"https://www.linkedin.com/company/example-vendor\"><img src=\"/Dalsara.plus4revitDock16;component/Resources/Help/linedin.png\" Width=\"28\" Height=\"28\"/></a> <a rel=\"nofollow\" href=\"https://twitter.com/examplevendor\"><img src=\"/Dalsara.plus4revitDock16;component/Resources/Help/twitter.png\" Width=\"28\" Height=\"28\"/></a>";


            helpItem.FlowDocumentText = new FlowDocument();

            para = new Paragraph();
            para.Inlines.Add(new Bold(new Run("Join IXVIRA Community")));
            helpItem.FlowDocumentText.Blocks.Add(para);

            para = new Paragraph();

            image = new Image { Width = 28, Height = 28 };
            image.Source = new BitmapImage(new Uri("pack://application:,,,/Dalsara.plus4revitDock16;component/Resources/Help/youtube.png", UriKind.RelativeOrAbsolute));
            Hyperlink hyperlink = new Hyperlink(); hyperlink.Inlines.Add(image);
            hyperlink.Command = AppCommands.OpenLink;
            hyperlink.CommandParameter = "https://www.youtube.com/user/ExampleResellerNl";
            para.Inlines.Add(hyperlink);

            image = new Image { Width = 28, Height = 28, Margin = new Thickness(5, 0, 0, 0) };
            image.Source = new BitmapImage(new Uri("pack://application:,,,/Dalsara.plus4revitDock16;component/Resources/Help/facebook.png", UriKind.RelativeOrAbsolute));
            hyperlink = new Hyperlink(); hyperlink.Inlines.Add(image);
            hyperlink.Command = AppCommands.OpenLink;
            hyperlink.CommandParameter = "https://www.facebook.com/ExampleResellerNl";
            para.Inlines.Add(hyperlink);

            image = new Image { Width = 28, Height = 28, Margin = new Thickness(5, 0, 0, 0) };
            image.Source = new BitmapImage(new Uri("pack://application:,,,/Dalsara.plus4revitDock16;component/Resources/Help/linedin.png", UriKind.RelativeOrAbsolute));
            hyperlink = new Hyperlink(); hyperlink.Inlines.Add(image);
            hyperlink.Command = AppCommands.OpenLink;
            hyperlink.CommandParameter = "https://www.linkedin.com/company/example-reseller-nl";
            para.Inlines.Add(hyperlink);

            image = new Image { Width = 28, Height = 28, Margin = new Thickness(5, 0, 0, 0) };
            image.Source = new BitmapImage(new Uri("pack://application:,,,/Dalsara.plus4revitDock16;component/Resources/Help/twitter.png", UriKind.RelativeOrAbsolute));
            hyperlink = new Hyperlink(); hyperlink.Inlines.Add(image);
            hyperlink.Command = AppCommands.OpenLink;
            hyperlink.CommandParameter = "https://twitter.com/exampleresellernl";
            para.Inlines.Add(hyperlink);

            helpItem.FlowDocumentText.Blocks.Add(para);

            //// END Connect with us
            /////////////////////////////////////////////////////////////////////////////////

            helpItem.Link = null;
            helpItem.LinkText = "";
            helpItem.ImageSource = "/Dalsara.plus4revitDock16;component/Resources/Help/social_media.png";

            // Last add inside the try block; a full build ends with six cards.
            helpCollection.Add(helpItem); 

        }
      catch
      {
      }

      return helpCollection;
    }

    /// <summary>
    /// Builds four cards in Polish: getting started, tool help, activation and support. Only the
    /// tool-help card has a FlowDocument. The others hold their links as anchor markup in Text, and
    /// getting started and activation also repeat the same URL in Link.
    /// </summary>
    public static List<HelpItem> InitializeSYMEZAHelItems()
    {
      List<HelpItem> helpCollection = new List<HelpItem>();

      try
      {
        //// Get Started

        HelpItem helpItem = new HelpItem();
        helpItem.Title = Localization.GetString("labelGetStarted", "Get Started");
        helpItem.Text = "Pierwsze kroki z SYMEZA Tools4Revit. Poznaj aplikacje i jej mozliwosci. <a rel=\"nofollow\" href=\"http://www.reseller-pl.example/start\">Kliknij tutaj>>></a>";
        helpItem.Link = new Uri("http://www.reseller-pl.example/start");
        helpItem.LinkText = string.Empty;
        // This image comes from the Resources folder rather than Resources/Help. ImageMargin and
        // ImageWidth are set only here and on the activation card; every other card leaves both at
        // HelpItem's own values.
        helpItem.ImageSource = "/Dalsara.plus4revitDock16;component/Resources/Start78x77.png";
        helpItem.ImageMargin = new Thickness(0);
        helpItem.ImageWidth = 68;

        helpCollection.Add(helpItem);


        //// Help button
        /////////////////////////////////////////////////////////////////////////////////

        helpItem = new HelpItem();
        helpItem.Title = "Jak używać Tools4Revit";
        helpItem.Text = "Jak używać aplikacje";

        Paragraph para = new Paragraph();
        para.Inlines.Add(new Run("Każdy produkt posiada "));
        para.Inlines.Add(new Bold(new Run("e-help")));
        para.Inlines.Add(new Run(" z plikami wideo, dokumentacją techniczną i więcej..."));

        helpItem.FlowDocumentText = new FlowDocument(para);

        para = new Paragraph();
        para.Inlines.Add(new Run("Wybierz F1 albo kliknij na znaku "));

        // The info icon is built again here rather than shared with other sets, since each Image
        // can have only one parent.
        Image image = new Image { Width = 14, Height = 14 };
        image.Source = new BitmapImage(new Uri("pack://application:,,,/Dalsara.plus4revitDock16;component/Resources/Help/IconInfo14X14.png", UriKind.RelativeOrAbsolute));

        para.Inlines.Add(image);
        para.Inlines.Add(new Run(" w menu produktu w zakładce \"Tools\""));

        helpItem.FlowDocumentText.Blocks.Add(para);

        helpItem.Link = null;
        helpItem.LinkText = string.Empty;
        helpItem.ImageSource = "/Dalsara.plus4revitDock16;component/Resources/Help/eHelpAGA.png";

        helpCollection.Add(helpItem);

        /////////////////////////////////////////////////////////////////////////////////
        //// Activation

        helpItem = new HelpItem();
        // Uses its own localization key, and reuses the getting-started image with the same zero
        // margin and width of 68.
        helpItem.Title = Localization.GetString("labelActivation", "Activation");
        helpItem.Text = "Dowiedz się jak aktywować pakiet narzędzi SYMEZA Tools4Revit. <a rel=\"nofollow\" href=\"http://www.reseller-pl.example/activation\">Kliknij tutaj>>></a>";
        helpItem.Link = new Uri("http://www.reseller-pl.example/activation");
        helpItem.LinkText = string.Empty;
        helpItem.ImageSource = "/Dalsara.plus4revitDock16;component/Resources/Start78x77.png";
        helpItem.ImageMargin = new Thickness(0);
        helpItem.ImageWidth = 68;

        helpCollection.Add(helpItem);

        /////////////////////////////////////////////////////////////////////////////////
        //// Support

        helpItem = new HelpItem();
        helpItem.Title = Localization.GetString("labelSupprot", "Support");
        helpItem.Text = "W wypadku pytań technicznych prosimy o kontakt pod adresem e-mail: <a rel=\"nofollow\" href=\"mailto:support@reseller-pl.example\">support@reseller-pl.example</a> lub pod telefonem: 800 000 000";
        // Link stays null, so the e-mail address exists only inside the anchor markup in Text.
        helpItem.Link = null;
        helpItem.LinkText = string.Empty;
        helpItem.ImageSource = "/Dalsara.plus4revitDock16;component/Resources/Help/SupportAGA.png";

        helpCollection.Add(helpItem);
      }
      catch
      {
      }

      return helpCollection;
    }
  }
}
