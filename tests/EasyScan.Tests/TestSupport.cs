using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using Mivetia.EasyScan;
using Mivetia.EasyScan.Data;
using Xunit;

// Config, Company and MasterVouchersCollection are process-wide singletons.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EasyScan.Tests
{
    /// <summary>
    /// Helpers shared by the tests: a fresh profile folder, fresh singletons, optical lines and
    /// contracts.
    /// </summary>
    public static class TestSupport
    {
        public const int MonthBeforeDelete = 3;
        public const int ExtensionNumber = 7;

        /// <summary>
        /// Points Config.Default at a new empty temp folder and returns it.
        /// </summary>
        public static string UseNewProfile()
        {
            var profilePath = Path.Combine(Path.GetTempPath(), "EasyScanTests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(profilePath);

            Config.Default.ProfilePath = profilePath;
            Config.Default.MonthBeforeDelete = MonthBeforeDelete;
            Config.Default.ExtensionNumber = ExtensionNumber;

            return profilePath;
        }

        /// <summary>
        /// Drops Company.Instance and MasterVouchersCollection.Instance; the next use builds new ones.
        /// </summary>
        public static void ResetSingletons()
        {
            const BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Static;
            typeof(Company).GetField("_company", flags).SetValue(null, null);
            typeof(MasterVouchersCollection).GetField("_masterVouchersCollection", flags).SetValue(null, null);
        }

        /// <summary>
        /// The 24 digits the reader accepts: type, value in cents, currency 978, expiry, serial and
        /// check digits.
        /// </summary>
        public static string Ocr(int type, int cents, DateTime expiry, int serial)
        {
            return WithCheckDigits(string.Format(CultureInfo.InvariantCulture, "{0:00}{1:00000}978{2:yyyyMMdd}{3:0000}",
                                                 type, cents, expiry, serial));
        }

        /// <summary>
        /// Appends the two check digits (the 22 digits modulo 97).
        /// </summary>
        private static string WithCheckDigits(string digits)
        {
            int rest = 0;
            foreach (char digit in digits)
            {
                rest = (rest * 10 + (digit - '0')) % 97;
            }
            return digits + rest.ToString("00", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Loads the company first (as the program does at start), so a later load by the job does
        /// not replace the contract.
        /// </summary>
        public static Contract AddContract(string id, string voucherType)
        {
            if (!Company.Instance.IsLoaded)
            {
                Company.Instance.Load();
            }

            var contract = new Contract(id) { AcceptedVoucherType = voucherType };
            Company.Instance.AddContract(contract);
            return contract;
        }
    }

    /// <summary>
    /// Base for tests: each test gets its own profile folder and singletons, removed afterwards.
    /// </summary>
    public abstract class ProfileTest : IDisposable
    {
        protected ProfileTest()
        {
            TestSupport.ResetSingletons();
            ProfilePath = TestSupport.UseNewProfile();
        }

        protected string ProfilePath { get; private set; }

        public virtual void Dispose()
        {
            TestSupport.ResetSingletons();
            try
            {
                Directory.Delete(ProfilePath, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
