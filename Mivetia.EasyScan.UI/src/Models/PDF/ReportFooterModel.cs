/*
 * Two preformatted strings for a report footer: generation time and paging text.
 */
namespace Mivetia.EasyScan.UI.Models.PDF
{
    public class ReportFooterModel
    {
        public string GeneratedAt { get; set; }
        public string Paging { get; set; }
    }
}
