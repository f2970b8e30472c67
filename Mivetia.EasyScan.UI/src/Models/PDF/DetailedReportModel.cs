/*
 * Holds everything the detailed PDF report needs: its title, a logo as base64 text, page title,
 * date-range description, column header texts and the list of result rows.
 */
using System.Collections.Generic;

namespace Mivetia.EasyScan.UI.Models.PDF
{
    public class DetailedReportModel
    {
        public string Title { get; set; }
        public string LogoBase64Source { get; set; }
        public string PageTitle { get; set; }
        public string FromToDateDescription { get; set; }
        public string ContractTypeColumnHeader { get; set; }
        public string IdentifierColumnHeader { get; set; }
        public string AcceptedVoucherColumnHeader { get; set; }
        public string AcceptedAmountColumnHeader { get; set; }
        public string NumberAcceptedColumnHeader { get; set; }
        public string TotalAcceptedColumnHeader { get; set; }
        public string NumberOutOfDateColumnHeader { get; set; }
        public string TotalOutOfDateColumnHeader { get; set; }
        public string ValueColumnHeader { get; set; }
        /// <summary>
        /// Nothing here creates this list, so it stays null until a caller assigns it.
        /// </summary>
        public List<DetailedResultModel> Results { get; set;}
    }
}
