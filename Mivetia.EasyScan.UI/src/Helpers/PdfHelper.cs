using System;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using EvoHtmlToPdfExtension;
using Mivetia.EasyScan.Data;

namespace Mivetia.EasyScan.UI.Helpers
{
    /// <summary>
    /// Fills the embedded HTML templates of a PdfType (Main, Header, Footer, Last; a missing one
    /// counts as none) with the models, writes the PDF into the current profile's folder as
    /// &lt;PdfType&gt;_yyyyMMdd_HHmmssfff.pdf and opens it with the system's viewer.
    /// </summary>
    public class PdfHelper
    {
        private const string LicenseKeySetting = "EvoPdfLicenseKey";
        private const string FileDateFormat = "yyyyMMdd_HHmmssfff";
        private const bool Landscape = false;

        private readonly PdfType _type;

        public PdfHelper(PdfType type)
        {
            _type = type;
        }

        /// <summary>
        /// Returns the path of the PDF written.
        /// </summary>
        public string Transform<TMain, THeader, TFooter>(TMain main, THeader header, TFooter footer)
        {
            return Transform<TMain, THeader, TFooter, object>(main, header, footer, null);
        }

        /// <summary>
        /// Returns the path of the PDF written; the last model fills the closing block (Last template).
        /// </summary>
        public string Transform<TMain, THeader, TFooter, TLast>(TMain main, THeader header, TFooter footer, TLast last)
        {
            var fileName = string.Format("{0}_{1}.pdf", _type, DateTime.Now.ToString(FileDateFormat, CultureInfo.InvariantCulture));
            var path = Path.Combine(Config.Default.ProfilePath, fileName);

            var evoHtmlToPdfHelper = new EvoHtmlToPdfHelper(ConfigurationManager.AppSettings[LicenseKeySetting]);
            evoHtmlToPdfHelper.GeneratePdfFromHtmlTemplate(
                path,
                GetTemplate("Main"),
                GetTemplate("Header"),
                GetTemplate("Footer"),
                GetTemplate("Last"),
                main,
                header,
                footer,
                last,
                Landscape);

            Process.Start(path);

            return path;
        }

        private string GetTemplate(string part)
        {
            var assembly = typeof(PdfHelper).Assembly;
            var ending = string.Format(".{0}.{1}.html", _type, part);
            var resourceName = assembly.GetManifestResourceNames().FirstOrDefault(x => x.EndsWith(ending));

            if (resourceName == null)
            {
                return null;
            }

            using (var reader = new StreamReader(assembly.GetManifestResourceStream(resourceName)))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
