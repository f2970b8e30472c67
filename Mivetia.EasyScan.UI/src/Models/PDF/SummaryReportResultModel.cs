/*
 * Holds one row of a summary report: counts and totals of accepted and out-of-date results over a
 * date range, all kept as strings, so any formatting happens before they are set.
 */
namespace Mivetia.EasyScan.UI.Models.PDF
{
    public class SummaryReportResultModel
    {
        public string Identifier { get; set; }

        public string ContractType { get; set; }

        public string FromDate { get; set; }

        public string ToDate { get; set; }

        public string NumberAccepted { get; set; }

        public string TotalAccepted { get; set; }

        public string NumberOutOfDate { get; set; }

        public string TotalOutOfDate { get; set; }

        public SummaryReportResultModel() { }
    }
}
