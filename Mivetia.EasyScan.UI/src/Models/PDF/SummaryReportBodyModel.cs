using System.Collections.Generic;

namespace Mivetia.EasyScan.UI.Models.PDF
{
    /// <summary>
    /// Data for the summary PDF report: the title, the logo, the criteria of the last search with
    /// their labels, the column headers and the result rows, all as ready strings.
    /// </summary>
    public class SummaryReportBodyModel
    {
        public string Title { get; set; }
        public string LogoBase64Source { get; set; }
        public string ContractTypeSearchLabel { get; set; }
        public string FromDateSearchLabel { get; set; }
        public string IdentifierSearchLabel { get; set; }
        public string ToDateSearchLabel { get; set; }
        public string ContractTypeSearchValue { get; set; }
        public string FromDateSearchValue { get; set; }
        public string IdentifierSearchValue { get; set; }
        public string ToDateSearchValue { get; set; }
        public string ContractTypeColumnHeader { get; set; }
        public string FromDateColumnHeader { get; set; }
        public string ToDateColumnHeader { get; set; }
        public string IdentifierColumnHeader { get; set; }
        public string NumberAcceptedColumnHeader { get; set; }
        public string NumberOutOfDateColumnHeader { get; set; }
        public string TotalAcceptedColumnHeader { get; set; }
        public string TotalOutOfDateColumnHeader { get; set; }
        public List<SummaryReportResultModel> Results { get; set; }
    }
}
