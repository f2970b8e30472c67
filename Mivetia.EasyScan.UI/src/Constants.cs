using System.Collections.Generic;

namespace Mivetia.EasyScan.UI
{
    public static class Constants
    {
        /// <summary>
        /// Language codes (lower case) of the program's resources and their display names.
        /// </summary>
        public static readonly IDictionary<string, string> Languages = new Dictionary<string, string>
        {
            { "en", "English" },
            { "es", "Español" }
        };
    }
}
