/*
 * Carries everything a remittance report shows as plain strings: column headers, section labels,
 * header and value texts, a logo string and company details. It also carries two lists of results
 * split into accepted and out-of-date. Nothing is computed here; a caller fills every property.
 */
namespace Mivetia.EasyScan.UI.Models.PDF
{
    using System.Collections.Generic;

    public class RemittanceReportModel
    {
        public string HeaderTitle { get; set; }

        public string HeaderContractType { get; set; }
        
        public string TotalVoucherColumnHeader { get; set; }

        public string TotalAmountColumnHeader { get; set; }

        public string SequenceIdColumnHeader { get; set; }

        public string DateOfDispatchColumnHeader { get; set; }

        public string RemittanceNumberColumnHeader { get; set; }

        public string NumberColumnHeader { get; set; }

        public string ValueColumnHeader { get; set; }

        public string AmountColumnHeader { get; set; }

        public string RemittanceDetailsLabel { get; set; }

        public string AcceptedResultsLabel { get; set; }

        public string OutOfDateResultsLabel { get; set; }

        public string LogoBase64Source { get; set; }

        public string TotalVoucherText { get; set; }
        
        public string TotalAmountText { get; set; }

        public string SequenceIdText { get; set; }

        public string DateOfDispatchText { get; set; }

        public string AffiliateNumberCellHeader { get; set; }

        public string AffiliateNumberText { get; set; }      
        
        public string CompanyDetailsText { get; set; }

        /// <summary>
        /// The parameterless constructor creates neither list, so both stay null until a caller
        /// assigns them.
        /// </summary>
        public List<RemittanceResultModel> AcceptedResults { get; set; }

        public List<RemittanceResultModel> OutOfDateResults { get; set; }

        public RemittanceReportModel() { }
    }
}
