namespace Mivetia.EasyScan.UI.Helpers
{
    /// <summary>
    /// The documents PdfHelper writes; the name prefixes the templates (src/Templates/&lt;PdfType&gt;.Main.html…)
    /// and the PDF files.
    /// </summary>
    public enum PdfType
    {
        SummaryReport,
        DetailedReport,
        Remittance
    }
}
