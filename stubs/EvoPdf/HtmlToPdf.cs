// Stand-in for the commercial EvoPdf renderer, which is not served: only the members ExportModels uses.
// Its licence check stays in force: no key is valid here, so nothing is ever rendered.
using System;
using System.Drawing;

namespace EvoPdf.HtmlToPdf
{
    public enum PdfPageSize { Letter }
    public enum PdfCompressionLevel { Normal }
    public enum PdfPageOrientation { Portrait }

    /// <summary>Page layout settings of a conversion.</summary>
    public class PdfDocumentOptions
    {
        public PdfPageSize PdfPageSize { get; set; }
        public PdfCompressionLevel PdfCompressionLevel { get; set; }
        public PdfPageOrientation PdfPageOrientation { get; set; }
        public float LeftMargin { get; set; }
        public float RightMargin { get; set; }
        public float TopMargin { get; set; }
        public bool ShowHeader { get; set; }
        public bool ShowFooter { get; set; }
        public bool FitWidth { get; set; }
        public bool EmbedFonts { get; set; }
        public bool LiveUrlsEnabled { get; set; }
        public bool JpegCompressionEnabled { get; set; }
    }

    /// <summary>A line of text placed in the footer.</summary>
    public class TextArea
    {
        public TextArea(float x, float y, string text, Font font)
        {
            X = x; Y = y; Text = text; Font = font;
        }

        public float X { get; }
        public float Y { get; }
        public string Text { get; }
        public Font Font { get; }
        public bool EmbedTextFont { get; set; }
    }

    /// <summary>HTML placed in the footer, with the URL its links resolve against.</summary>
    public class HtmlToPdfArea
    {
        public HtmlToPdfArea(string html, string baseUrl)
        {
            Html = html; BaseUrl = baseUrl;
        }

        public string Html { get; }
        public string BaseUrl { get; }
        public bool EmbedFonts { get; set; }
    }

    /// <summary>Footer settings of a conversion.</summary>
    public class PdfFooterOptions
    {
        public float FooterHeight { get; set; }
        public TextArea TextArea { get; set; }
        public HtmlToPdfArea HtmlToPdfArea { get; set; }
    }

    /// <summary>The converter: checks its licence key before any rendering.</summary>
    public class PdfConverter
    {
        public string LicenseKey { get; set; }
        public bool JavaScriptEnabled { get; set; }
        public PdfDocumentOptions PdfDocumentOptions { get; } = new PdfDocumentOptions();
        public PdfFooterOptions PdfFooterOptions { get; } = new PdfFooterOptions();

        /// <summary>
        /// Refuses every key: the renderer and its licences cannot be had here, so no PDF is made.
        /// </summary>
        public byte[] GetPdfBytesFromHtmlString(string html, string baseUrl)
        {
            throw new InvalidOperationException("The EvoPdf license key '" + LicenseKey + "' is invalid.");
        }
    }
}
