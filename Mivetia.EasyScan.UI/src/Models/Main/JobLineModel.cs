using System;

namespace Mivetia.EasyScan.UI.Models.Main
{
    /// <summary>
    /// One row of the main screen's job list, as shown.
    /// </summary>
    public class JobLineModel
    {
        public int Number { get; set; }
        public DateTime Date { get; set; }
        public string Status { get; set; }
        public string VoucherId { get; set; }
        public string UserName { get; set; }
    }
}
