/*
 * Holds the settings for one HTML-to-PDF task and is shaped for XmlSerializer: the version is
 * written as an attribute, and derived members are marked XmlIgnore. Margins, manual sizes and
 * prepend/append page ranges are kept as strings. ParseIntegerSettings converts them into the
 * internal *AsInt properties and gathers every failure into one comma-separated message.
 * LoadHtmlDocument parses Html into an HtmlAgilityPack document and caches it for the HtmlDocument
 * property. Call both of these before reading their results.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Connector.EdgeService.Html2Pdf;
using Connector.EdgeService.Html2PdfBuilder.Html2Pdf.Validation;
using HtmlAgilityPack;

namespace Connector.EdgeService.Html2PdfBuilder.Html2Pdf
{
    public class Html2PdfTaskConfig
    {
        public Html2PdfTaskConfig()
        {
        }

        public const string ConfigFilenameTag = "fileName";

        public const string ConfigPrependRecTag = "prependRec";

        public const string ConfigAppendRecTag = "appendRec";

        public const string ConfigMarginTopTag = "marginTop";

        public const string ConfigMarginBottomTag = "marginBottom";

        public const string ConfigMarginLeftTag = "marginLeft";

        public const string ConfigMarginRightTag = "marginRight";

        public const string ConfigManualXSizeTag = "manualXSize";

        public const string ConfigManualYSizeTag = "manualYSize";

        public const string ConfigHtmlTag = "html";

        public const string ConfigImageTag = "image";

        public const string ConfigPrependStartPageTag = "prependStartPage";

        public const string ConfigPrependEndPageTag = "prependEndPage";

        public const string ConfigAppendStartPageTag = "appendStartPage";

        public const string ConfigAppendEndPageTag = "appendEndPage";

        public string FileName { get; set; } = string.Empty;

        public string Stylesheet { get; set; }

        /// <summary>
        /// Serialized as the "version" attribute rather than as an element, and defaults to 2 for
        /// new instances.
        /// </summary>
        [XmlAttribute("version")]
        public int TaskConfigVersion { get; set; } = 2;

        public string Html { get; set; }

        public PdfSharp.PageOrientation PageOrientation { get; set; }

        public PdfSharp.PageSize PageSize { get; set; } =
            PdfSharp.PageSize.A4;

        public bool EnablePrependPdf { get; set; }

        public bool EnableAppendPdf { get; set; }

        public bool ManualPageLayout { get; set; }

        /// <summary>
        /// The "-1" default parses as an integer, so an untouched margin passes validation. These
        /// strings must not be null, because ValidatePageMargins calls Trim on them without a null
        /// check.
        /// </summary>
        public string MarginTop { get; set; } = "-1";

        public string MarginBottom { get; set; } = "-1";

        public string MarginLeft { get; set; } = "-1";

        public string MarginRight { get; set; } = "-1";

        /// <summary>
        /// An empty value counts as "not set" and yields 0 in the matching AsInt property. A null
        /// value would throw in ValidatePageMargins.
        /// </summary>
        public string ManualXSize { get; set; } = String.Empty;

        public string ManualYSize { get; set; } = String.Empty;

        public bool EnableLegacyTags { get; set; }
        public string ImageScript { get; set; }

        public string PrependRecScript { get; set; }

        public string AppendRecScript { get; set; }

        public string PrependStartPage { get; set; }

        public string PrependEndPage { get; set; }

        public string AppendStartPage { get; set; }

        public string AppendEndPage { get; set; }


        /// <summary>
        /// While this is true, PrependStartPage and PrependEndPage are parsed but never reported as
        /// errors.
        /// </summary>
        public bool PrependUseAllPages { get; set; } = true;

        public bool AppendUseAllPages { get; set; } = true;

        public bool IsReversible { get; set; }

        /// <summary>
        /// Each AsInt property stays 0 until ParseIntegerSettings runs. It is also 0 whenever its
        /// string failed to parse.
        /// </summary>
        [XmlIgnore]
        internal int MarginTopAsInt { get; private set; }

        [XmlIgnore]
        internal int MarginBottomAsInt { get; private set; }

        [XmlIgnore]
        internal int MarginLeftAsInt { get; private set; }

        [XmlIgnore]
        internal int MarginRightAsInt { get; private set; }

        [XmlIgnore]
        internal int ManualXSizeAsInt { get; private set; }

        [XmlIgnore]
        internal int ManualYSizeAsInt { get; private set; }

        [XmlIgnore]
        internal int PrependStartPageAsInt { get; private set; }

        [XmlIgnore]
        internal int PrependEndPageAsInt { get; private set; }

        [XmlIgnore]
        internal int AppendStartPageAsInt { get; private set; }

        [XmlIgnore]
        internal int AppendEndPageAsInt { get; private set; }

        /// <summary>
        /// Null until LoadHtmlDocument has been called at least once.
        /// </summary>
        [XmlIgnore]
        internal HtmlAgilityPack.HtmlDocument HtmlDocument
        {
            get => htmlDocument;
        }


        private HtmlAgilityPack.HtmlDocument htmlDocument;

        internal Func<string, Stream> ImagesData { get; set; }


        /// <summary>
        /// Each call replaces the cached document. A null or whitespace Html still produces a new,
        /// empty document.
        /// </summary>
        internal HtmlAgilityPack.HtmlDocument LoadHtmlDocument()
        {
            htmlDocument = new HtmlAgilityPack.HtmlDocument();
            if (!String.IsNullOrWhiteSpace(Html))
            {
                htmlDocument.LoadHtml(Html);
            }

            return htmlDocument;
        }


        /// <summary>
        /// Returns true only when no message was collected. For example, with MarginTop "abc",
        /// EnablePrependPdf true, PrependUseAllPages false and PrependEndPage "x", it returns false
        /// with "Margin Top must be an integer. Current value: abc, Prepend End Page must be an
        /// integer or empty. Current value: x".
        /// </summary>
        public bool ParseIntegerSettings(out String errorString)
        {
            List<string> errorStringList = new List<string>();

            ValidatePageMargins(errorStringList);

            // Page fields are checked only when that PDF is enabled and a partial page range is
            // chosen. Otherwise bad text quietly becomes 0.
            bool prependPagesUsed = EnablePrependPdf && !PrependUseAllPages;
            bool appendPagesUsed = EnableAppendPdf && !AppendUseAllPages;
            PrependStartPageAsInt = ParsePage(PrependStartPage, "Prepend Start Page", prependPagesUsed, errorStringList);
            PrependEndPageAsInt = ParsePage(PrependEndPage, "Prepend End Page", prependPagesUsed, errorStringList);
            AppendStartPageAsInt = ParsePage(AppendStartPage, "Append Start Page", appendPagesUsed, errorStringList);
            AppendEndPageAsInt = ParsePage(AppendEndPage, "Append End Page", appendPagesUsed, errorStringList);

            // An empty list joins to an empty string, which makes the method return true.
            errorString = String.Join(", ", errorStringList);


            return String.IsNullOrEmpty(errorString);
        }

        /// <summary>
        /// Trims the value before parsing and tolerates null through the ?. operator. On failure it
        /// returns 0, whether or not an error was recorded. For example, " 3 " gives 3, while "" or
        /// an unused "x" gives 0 with no message.
        /// </summary>
        private static int ParsePage(string value, string name, bool inUse, List<string> errorStringList)
        {
            int result;
            // An error is added only when parsing fails, the field is in use and the text is not
            // blank. Whitespace-only text is therefore accepted as empty.
            if (!int.TryParse(value?.Trim(), out result) && inUse && !String.IsNullOrWhiteSpace(value))
            {
                errorStringList.Add($"{name} must be an integer or empty. Current value: {value}");
            }

            return result;
        }


        /// <summary>
        /// Margins must always be integers, and an empty margin is an error. The manual sizes may
        /// be empty. Because that emptiness check reads the untrimmed string, a whitespace-only
        /// size is still reported.
        /// </summary>
        private void ValidatePageMargins(List<string> errorStringList)
        {
            int marginTopAsInt;
            int marginLeftAsInt;
            int marginRightAsInt;
            int marginBottomAsInt;
            int manualXSizeAsInt;
            int manualYSizeAsInt;

            if (!int.TryParse(MarginTop.Trim(), out marginTopAsInt))
            {
                errorStringList.Add($"Margin Top must be an integer. Current value: {MarginTop}");
            }

            if (!int.TryParse(MarginLeft.Trim(), out marginLeftAsInt))
            {
                errorStringList.Add($"Margin Left must be an integer. Current value: {MarginLeft}");
            }

            if (!int.TryParse(MarginRight.Trim(), out marginRightAsInt))
            {
                errorStringList.Add($"Margin Right must be an integer. Current value: {MarginRight}");
            }

            if (!int.TryParse(MarginBottom.Trim(), out marginBottomAsInt))
            {
                errorStringList.Add($"Margin Bottom must be an integer. Current value: {MarginBottom}");
            }

            if (!int.TryParse(ManualXSize.Trim(), out manualXSizeAsInt) && !String.IsNullOrEmpty(ManualXSize))
            {
                errorStringList.Add($"Manual X-size must be an integer or empty. Current value: {ManualXSize}");
            }

            if (!int.TryParse(ManualYSize.Trim(), out manualYSizeAsInt) && !String.IsNullOrEmpty(ManualYSize))
            {
                errorStringList.Add($"Manual Y-size must be an integer or empty. Current value: {ManualYSize}");
            }

            // These assignments run even when parsing failed, so a rejected field reads as 0.
            // Callers must check ParseIntegerSettings' result before trusting these values.
            MarginTopAsInt = marginTopAsInt;
            MarginLeftAsInt = marginLeftAsInt;
            MarginRightAsInt = marginRightAsInt;
            MarginBottomAsInt = marginBottomAsInt;
            ManualXSizeAsInt = manualXSizeAsInt;
            ManualYSizeAsInt = manualYSizeAsInt;
        }
    }

}
