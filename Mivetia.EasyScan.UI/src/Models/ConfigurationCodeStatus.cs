namespace Mivetia.EasyScan.UI.Models
{
    /// <summary>
    /// Result of checking a configuration code: correct, wrong format, or wrong check digits or
    /// operation.
    /// </summary>
    public enum ConfigurationCodeStatus
    {
        Correct,
        WrongConfigurationCode,
        InvalidConfigurationCode
    }
}
