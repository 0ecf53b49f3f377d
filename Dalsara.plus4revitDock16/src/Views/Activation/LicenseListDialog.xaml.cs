/*
 * Shows a license list in a window whose system menu is removed, and offers PDF export of that
 * list. Export builds a new LicenseListGrid sharing the window's DataContext, auto-sizes its
 * columns and collapses the last one, then ReturnFixedDoc places it under a bold title in a single
 * scaled FixedPage that PdfExporter writes out. The export button is enabled at load only when the
 * displayed grid has rows, and the click handler checks this again. CloneXamlElement makes a copy
 * of an element through a XAML round trip.
 */
using System;
using System.IO;
using System.Printing;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Xps;

using System.Xml;

using Ac.Mui;

using Dalsara.plus4revitDock16.Utils;

namespace Dalsara.plus4revitDock16.Views.Activation
{
    /// <summary>
    /// Interaction logic for LicenseListDialog.xaml
    /// </summary>
    public partial class LicenseListPage : Window
    {
        /// <summary>
        /// Read and write the native window style through GWL_STYLE, so that a single bit can be
        /// cleared.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        private static extern uint GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, uint dwNewLong);
        private const int GWL_STYLE = -16;
        /// <summary>
        /// Clearing this style bit removes the window's system menu along with its caption buttons.
        /// </summary>
        private const uint WS_SYSMENU = 0x00080000;

        public LicenseListPage()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Serializes the element with XamlWriter and parses it back, giving a new element tree
        /// with no parent; only what XamlWriter.Save writes out is copied, and the cast throws if
        /// the root is not a T.
        /// </summary>
        public static T CloneXamlElement<T>(object xamlElement)
        {
            string output = XamlWriter.Save(xamlElement);
            StringReader stringReader = new StringReader(output);
            XmlReader xmlReader = XmlReader.Create(stringReader);
            return (T)XamlReader.Load(xmlReader);
        }

        /// <summary>
        /// Any exception is swallowed, so a failure returns a document with no pages instead of
        /// throwing.
        /// </summary>
        public FixedDocument ReturnFixedDoc(FrameworkElement elementToExport)
        {
            FixedDocument resFixedDoc = new FixedDocument();

            try
            {
                PageContent pageContent = new PageContent();
                FixedPage page = new FixedPage();

                page.Margin = new Thickness(48.0, 0.0, 48.0, 0.0);

                // Measuring against unlimited space yields the element's natural size, which the
                // scale below depends on.
                elementToExport.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                elementToExport.UpdateLayout();

                // The added 96 accounts for the 48-unit left and right page margins.
                double elementWidth = elementToExport.DesiredSize.Width + 96.0;
                // Takes the tighter of the width and height ratios; e.g. a page 800 wide and an
                // element 808 wide gives 800 / (808 + 96) ≈ 0.885 unless the height ratio is
                // smaller. The height ratio ignores the title label, and a small element yields a
                // scale above 1.
                double scale = Math.Min(resFixedDoc.DocumentPaginator.PageSize.Width / elementWidth, resFixedDoc.DocumentPaginator.PageSize.Height / elementToExport.DesiredSize.Height);

                page.LayoutTransform = new System.Windows.Media.ScaleTransform(scale, scale);

                Label titleLabel = new Label();
                titleLabel.Content = this.Title;
                titleLabel.HorizontalContentAlignment = HorizontalAlignment.Center;
                titleLabel.HorizontalAlignment = HorizontalAlignment.Center;
                titleLabel.FontWeight = FontWeights.Bold;
                titleLabel.FontSize = 20.0;
                titleLabel.Margin = new Thickness(0.0, 50.0, 0.0, 20.0);

                titleLabel.UpdateLayout();

                StackPanel stackPanel = new StackPanel();
                stackPanel.Children.Add(titleLabel);
                // Adding throws if the element already has a parent, which leaves an empty
                // document; the export path passes a newly created grid.
                stackPanel.Children.Add(elementToExport);

                page.Children.Add(stackPanel);

                ((IAddChild)pageContent).AddChild(page);
                resFixedDoc.Pages.Add(pageContent);
            }
            catch
            {
            }

            return resFixedDoc;
        }

        #region Button Actions
        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void ButtonExportPDF_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                {
                    LicenseListGrid licenseListControl = new LicenseListGrid();
                    licenseListControl.DataContext = this.DataContext;
                    // Counts rows in the grid the window displays, not in the new copy, which has
                    // not been laid out yet; an empty list shows a message instead of exporting.
                    if (this.LicenseListControl.licensesGrid.Items.Count == 0)
                    {
                        MessageBoxUtils.ShowInfoMessage(Localization.GetString("messageNothingToExport", "Nothing to export."));
                        return;
                    }
                    // Auto width makes each column fit its content, and the last column is left
                    // out of the PDF.
                    for (int i = 0; i < licenseListControl.licensesGrid.Columns.Count; i++)
                    {
                        licenseListControl.licensesGrid.Columns[i].Width = new DataGridLength(0, DataGridLengthUnitType.Auto);
                        if (i == licenseListControl.licensesGrid.Columns.Count - 1)
                        {
                            licenseListControl.licensesGrid.Columns[i].Visibility = System.Windows.Visibility.Collapsed;
                        }
                    }

                    licenseListControl.UpdateLayout();

                    // The second argument is the name passed to the exporter for the output.
                    PdfExporter.ExportToPDF(ReturnFixedDoc(licenseListControl), "TOOLS4BIM_LicenseInfo");
                }
            }
            catch
            {
            }
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            // The window handle exists only from SourceInitialized on, which is why the style is
            // changed here.
            IntPtr hwnd = new WindowInteropHelper(this).Handle;
            SetWindowLong(hwnd, GWL_STYLE, GetWindowLong(hwnd, GWL_STYLE) & ~WS_SYSMENU);
            base.OnSourceInitialized(e);
        }
        #endregion

        private void Window_Loaded_1(object sender, RoutedEventArgs e)
        {
            try
            {
                // Set once at load, so later changes to the grid's items do not update the button.
                this.buttonExportPDF.IsEnabled = this.LicenseListControl.licensesGrid.Items.Count > 0;
            }
            catch
            {
            }
        }
    }
}
