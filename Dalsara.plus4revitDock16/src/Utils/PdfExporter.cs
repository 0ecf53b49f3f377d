using System;
using System.IO;
using System.Windows.Documents;
using System.Windows.Xps.Packaging;
using System.Windows.Xps;
using Ac.Mui;

namespace Dalsara.plus4revitDock16.Utils
{
   /// <summary>
   /// Writes a FixedDocument to a temporary XPS package, converts that package to PDF, then deletes
   /// it.
   /// </summary>
   public static class PdfExporter
   {
      /// <summary>
      /// Exports a FixedDocument to Pdf using dialog to select a filename
      /// </summary>
      /// <param name="doc"></param>
      /// <param name="defaultFileName"></param>
      public static void ExportToPDF( FixedDocument doc, string defaultFileName = "SmartAssembliesReport" )
      {
         
         try
         {
            var saveFileDialog = new Microsoft.Win32.SaveFileDialog
            {
               FileName = defaultFileName,
               DefaultExt = ".pdf",
               Filter = "PDF Documents (.pdf)|*.pdf"
            };


            // Show save file dialog box
            var result = saveFileDialog.ShowDialog();
            // Process save file dialog box results
            if (result == true)
            {
               // Save document
               var filename = saveFileDialog.FileName;
               // The temporary XPS file goes to the temp folder, so it never is the chosen PDF.
               var xpsPath = Path.Combine(Path.GetTempPath(), Path.ChangeExtension(saveFileDialog.SafeFileName, ".xps"));
               // Open document
               var xpsPackage = new XpsDocument(xpsPath, FileAccess.Write);
               // Get a document-writer for this package
               var xpsWriter = XpsDocument.CreateXpsDocumentWriter(xpsPackage);
               // Write the document paginator (visual of our document) to the package
               xpsWriter.Write(doc);
               // Close the package
               xpsPackage.Close();
               // Convert this XPS package to PDF
               PdfSharp.Xps.XpsConverter.Convert(xpsPath, filename, 0);
               // and delete old xps file after convertion
               File.Delete(xpsPath);
            }
         }
         catch (Exception ex)
         {
            // Any failure, including in the dialog or the conversion, is reported to the user in a
            // message instead of being thrown.
            MessageBoxUtils.ShowErrorMessage(string.Format(Localization.GetString("messagePdfExportFailed", "Pdf export failed.\n{0}"), ex.Message));
         }
      }
   }
}
