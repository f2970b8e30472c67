namespace Mivetia.EasyScan.UI.Models
{
    /// <summary>
    /// Operation of a configuration code; the value is the code's 3-digit operation type.
    /// </summary>
    public enum ConfigurationCodeType
    {
        AddContract = 1
    }
}
