namespace Mivetia.EasyScan.UI.Models
{
    /// <summary>
    /// Model used to represent a configuration Code (operationType and Parameters)
    /// </summary>
    public class ConfigurationCodeModel
    {
        #region Public Properties
        /// <summary>
        /// Gets or sets the type of operation
        /// </summary>
        public ConfigurationCodeType OperationType { get; set; }
        /// <summary>
        /// Gets or sets the Status of the configuration code
        /// </summary>
        public ConfigurationCodeStatus Status { get; set; }
        /// <summary>
        /// Gets or sets the First parameter of a code
        /// </summary>
        public string Param1 { get; set; }
        /// <summary>
        /// Gets or sets the Second parameter of a code
        /// </summary>
        public string Param2 { get; set; }
        #endregion
    }
}
