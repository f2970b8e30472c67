/*
 * Plain data holders with settable properties for PDF report output. They carry ready-formatted
 * strings, such as labels, a paging text and barcodes as base64 sources, along with a list of
 * detail items. They contain no logic of their own.
 */
using System.Collections.Generic;

namespace Mivetia.EasyScan.UI.Models.PDF
{
    public class DetailedResultModel
    {
        #region Properties

        public string Identifier { get; set; }
        public string ContractType { get; set; }
        public string AcceptedVoucher { get; set; }
        public string AcceptedAmount { get; set; }
        /// <summary>
        /// Stays null until assigned, so whoever fills the model must set the list before items are
        /// read.
        /// </summary>
        public List<DetailedResultItemModel> Items { get; set; }
        #endregion
    }
    

    public class RemittanceReportFooterModel
    {
        #region Native Properties
        public string GeneratedAt { get; set; }
        public string Paging {get; set;}
        public string FooterBIOSNumberLabel { get; set; }
        #endregion
    }

    public class RemittanceLastModel
    {
        #region Native Properties
        public string CompanyStampColumnHeader { get; set; }
        public string ReceivedWithoutControlColumnHeader { get; set; }
        public string DateColumnHeader { get; set; }
        public string AffiliateInfoLabel { get; set; }
        public string BarCode1Base64Source { get; set; }
        public string BarCode2Base64Source { get; set; }
        #endregion
    }
}
