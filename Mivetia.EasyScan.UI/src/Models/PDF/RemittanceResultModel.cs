namespace Mivetia.EasyScan.UI.Models.PDF
{
    /// <summary>
    /// One face value of a remittance slip, already formatted: the number of vouchers, the face
    /// value and their amount.
    /// </summary>
    public class RemittanceResultModel
    {
        public string Number { get; set; }

        public string Value { get; set; }

        public string Amount { get; set; }
    }
}
