// Stand-in for PdfSharp.Xps's XpsConverter; there is no XPS-to-PDF converter here, so it reports that.
using System;

namespace PdfSharp.Xps
{
    public static class XpsConverter
    {
        public static void Convert(string xpsFilename, string pdfFilename, int docIndex)
        {
            throw new NotSupportedException("XPS to PDF conversion is not available: " + xpsFilename + " -> " + pdfFilename);
        }
    }
}
