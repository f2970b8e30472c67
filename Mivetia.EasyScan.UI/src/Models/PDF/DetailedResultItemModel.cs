namespace Mivetia.EasyScan.UI.Models.PDF
{
    /// <summary>
    /// One face value of a detailed report row, its counts and totals already formatted as strings.
    /// </summary>
    public class DetailedResultItemModel
    {
        public string Value { get; set; }
        public string NumberAccepted { get; set; }
        public string TotalAccepted { get; set; }
        public string NumberOutOfDate { get; set; }
        public string TotalOutOfDate { get; set; }
    }
}
