/*
 * Checks and builds numeric configuration codes. A code is the prefix "997", a three-digit
 * operation type and that type's parameters. For AddContract, the parameters are followed by a
 * two-digit checksum equal to the first 14 digits mod 97, which makes 16 digits in all.
 * ValidateConfigurationCode first runs the private format check, then splits the code into type
 * and parameters and compares the checksum. GetAddContractConfigurationCode assembles codes in the
 * same layout, so its output passes that validation.
 */
using Mivetia.EasyScan.UI.Models;
using Mivetia.EasyScan.UI.Resources.Error;
using System;

namespace Mivetia.EasyScan.UI.Helpers
{
    public static class ConfigurationCodeHelper
    {
        /// <summary>
        /// Every valid code must begin with these three digits; the format check rejects any code
        /// that does not.
        /// </summary>
        private const string StartNumber = "997";
        /// <summary>
        /// Both building and validating use this modulus, so the checksum is always 0 to 96 and
        /// fits two digits.
        /// </summary>
        private const int CheckSumModulo = 97;

        /// <summary>
        /// Never throws for bad input. A bad format yields WrongConfigurationCode, and a checksum
        /// mismatch or unhandled type yields InvalidConfigurationCode.
        /// </summary>
        public static ConfigurationCodeModel ValidateConfigurationCode(string configurationCode)
        {
            ConfigurationCodeModel configCodeModel = new ConfigurationCodeModel();

            if(!ValidateCodeLengthAndNumeric(configurationCode))
            {
                configCodeModel.Status = ConfigurationCodeStatus.WrongConfigurationCode;
                return configCodeModel;
            }

            // This parse cannot fail here because the format check has already confirmed that the
            // code is at least 8 digits.
            configCodeModel.OperationType = (ConfigurationCodeType) int.Parse(configurationCode.Substring(3,3));
            var valid = false;
            switch(configCodeModel.OperationType)
            {
                case ConfigurationCodeType.AddContract:
                    // Layout for AddContract: digits 6-11 are Param1 and digits 12-13 are Param2.
                    // The format check guarantees these substrings exist by requiring exactly 16
                    // digits.
                    configCodeModel.Param1 = configurationCode.Substring(6, 6);
                    configCodeModel.Param2 = configurationCode.Substring(12, 2);
                    int checkSum = int.Parse(configurationCode.Substring(14, 2));
                    // A long is needed because a 14-digit number exceeds the int range. If the
                    // prefix mod 97 is 5, the last two digits must be "05" for the code to be
                    // valid.
                    long rest = long.Parse(configurationCode.Substring(0, 14)) % CheckSumModulo;
                    valid = rest == checkSum;
                    break;

                default:
                        valid = false;
                    break;
            }
            configCodeModel.Status = valid ? ConfigurationCodeStatus.Correct : ConfigurationCodeStatus.InvalidConfigurationCode;
            return configCodeModel;
        }

        /// <summary>
        /// Throws ArgumentNullException for a blank affiliateId or productType. It throws
        /// ArgumentException when affiliateId is not exactly 6 digits or productType is not exactly
        /// 2 digits.
        /// </summary>
        public static string GetAddContractConfigurationCode(string affiliateId, string productType)
        {
            if(String.IsNullOrWhiteSpace(affiliateId))
                throw new ArgumentNullException(Errors.ConfigurationCodeWithoutAffiliateId);

            if (String.IsNullOrWhiteSpace(productType))
                throw new ArgumentNullException(Errors.ConfigurationCodeWithoutProductType);

            if (affiliateId.Length != 6)
                throw new ArgumentException(Errors.ConfigurationCodeAffiliateIdLengthIncorrect);

            if (productType.Length != 2)
                throw new ArgumentException(Errors.ConfigurationCodeProductTypeLengthIncorrect);

            if (!IsAllDigits(affiliateId))
                throw new ArgumentException(Errors.ConfigurationCodeAffiliateIdOnlyDigits);

            if (!IsAllDigits(productType))
                throw new ArgumentException(Errors.ConfigurationCodeProductTypeOnlyDigits);

            string config = String.Format("{0}{1}{2}{3}", StartNumber, ((int)ConfigurationCodeType.AddContract).ToString("000"), affiliateId, productType);

            // config is exactly 14 characters here: 3 + 3 + 6 + 2. ToString("00") below pads
            // checksums under 10, so the result is always 16 digits.
            long checkSum = long.Parse(config.Substring(0, 14)) % CheckSumModulo;

            return String.Format("{0}{1}", config, checkSum.ToString("00"));
        }

        #region Private Methods

        /// <summary>
        /// Accepts only ASCII '0'-'9', so other Unicode digits fail. An empty string returns true.
        /// </summary>
        private static bool IsAllDigits(string text)
        {
            foreach(char c in text)
            {
                if (c < '0' || c > '9')
                    return false;
            }
            return true;
        }

        /// <summary>
        /// The length of 8 guarantees that the type substring exists. Only AddContract codes can
        /// pass, and only with exactly 16 digits; every other type is rejected here.
        /// </summary>
        private static bool ValidateCodeLengthAndNumeric(string configurationCode)
        {
            if (String.IsNullOrWhiteSpace(configurationCode)
                || configurationCode.Length < 8 
                || !IsAllDigits(configurationCode)
                || !configurationCode.StartsWith(StartNumber))
                return false;

            var type = configurationCode.Substring(3, 3);

            try
            {
                var ctype = (ConfigurationCodeType)int.Parse(type);

                switch(ctype)
                {
                    case ConfigurationCodeType.AddContract:
                        return configurationCode.Length == 16;

                    default:
                        return false;
                }
            }
            catch
            {
                return false;
            }
        }

        #endregion
    }
}
