/*
 * Checks that printing a remittance slip writes one new PDF in the profile folder. The slip should
 * list one contract's vouchers split into accepted and out-of-date rows, with the affiliate
 * number, the totals and a sequence number that goes up by one per slip. MainScreenWith feeds OCR
 * lines into a new main view model as user anna. PrintSlip selects a contract type, prints, and
 * reads back only the newly created PDF's text runs. Between and Summary cut sections and the
 * summary row out of those runs.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Mivetia.EasyScan.UI.Helpers;
using Mivetia.EasyScan.UI.ViewModel.Main;
using Xunit;
using static EasyScan.Tests.TestSupport;

namespace EasyScan.Tests
{
    /// <summary>
    /// The deposit slip printed from the remittance screen for a job scanned on the main screen.
    /// </summary>
    public class RemittanceViewModelTests : UiProfileTest
    {
        /// <summary>
        /// Expiry dates are set relative to this value: six months ahead counts as in date and
        /// three months back as out of date.
        /// </summary>
        private static readonly DateTime Today = DateTime.Today;

        private MainViewModel MainScreenWith(params string[] vouchers)
        {
            ConfigurationHelper.LastUser = "anna";
            var main = new MainViewModel();
            foreach (var voucher in vouchers)
            {
                // Each voucher string goes through the same command a scan uses.
                main.AddVoucherCommand.Execute(voucher);
            }
            return main;
        }

        /// <summary>
        /// Prints the slip of the contract type starting with the given type and returns the text
        /// lines of the new PDF (one per table row).
        /// </summary>
        private string[] PrintSlip(RemittanceViewModel remittance, string masterType)
        {
            // The existing slips are noted first so the new file can be found by set difference;
            // Single then fails if printing wrote no file or more than one.
            var before = Directory.GetFiles(ProfilePath, "Remittance_*.pdf");
            // Contract type entries begin with the master type and a space (for example "01 - Meal
            // voucher"); Single throws unless exactly one matches.
            remittance.SelectedContractType = remittance.ContractTypes.Single(x => x.StartsWith(masterType + " "));
            remittance.PrintCommand.Execute(null);

            // Latin-1 (code page 28591) maps each byte to one character, so the PDF bytes can be
            // searched as text.
            var pdf = File.ReadAllText(Directory.GetFiles(ProfilePath, "Remittance_*.pdf").Except(before).Single(),
                                       Encoding.GetEncoding(28591));
            // Matches each PDF "(string) Tj" text operator, letting the string hold backslash
            // escapes; the replace drops the backslash so that "\(" yields "(".
            return Regex.Matches(pdf, @"\(((?:\\.|[^\\)])*)\) Tj")
                        .Cast<Match>()
                        .Select(x => Regex.Replace(x.Groups[1].Value, @"\\(.)", "$1"))
                        .ToArray();
        }

        private static string[] Between(string[] lines, string first, string last)
        {
            // Gives the lines strictly between the two markers; if the first is missing the result
            // is empty, and if the last is missing it runs to the end.
            return lines.SkipWhile(x => x != first).Skip(1).TakeWhile(x => x != last).ToArray();
        }

        /// <summary>
        /// Affiliate no., sequence no., date of dispatch, total vouchers, total amount.
        /// </summary>
        private static string[] Summary(string[] lines)
        {
            // The only row under the header is split on spaces; the test reads index 0 as the
            // affiliate, 1 as the sequence, 3 as the count and 4 as the amount.
            return Between(lines, "Affiliate no. Sequence no. Date of dispatch Total vouchers Total amount", "Details of the remittance")
                   .Single().Split(' ');
        }

        [Fact]
        public void PrintingTheSlipWritesTheRowsTotalsAndSequenceAndTheNextSlipTakesTheNextNumber()
        {
            // Amounts appear with a decimal comma, so 1050 prints as 10,50; type 5 lands on
            // contract 01's slip, and the last voucher is expired.
            var main = MainScreenWith(Ocr(1, 1050, Today.AddMonths(6), 1),
                                      Ocr(1, 700, Today.AddMonths(6), 2),
                                      Ocr(1, 1050, Today.AddMonths(6), 3),
                                      Ocr(5, 500, Today.AddMonths(6), 4),
                                      Ocr(1, 800, Today.AddMonths(-3), 5));
            var remittance = main.RemittanceViewModel;

            var slip = PrintSlip(remittance, "01");

            const string rowHeader = "Number of vouchers Face value Amount";
            // Accepted rows group equal face values, so the two 10,50 vouchers give "2 10,50
            // 21,00". The row header is filtered out of the section.
            Assert.Equal(new[] { "1 5,00 5,00", "1 7,00 7,00", "2 10,50 21,00" },
                         Between(slip, "Accepted vouchers", "Out-of-date vouchers").Where(x => x != rowHeader));
            Assert.Equal(new[] { rowHeader, "1 8,00 8,00" }, slip.SkipWhile(x => x != "Out-of-date vouchers").Skip(1).Take(2));
            var summary = Summary(slip);
            var sequenceId = ulong.Parse(summary[1]);
            // The totals include the out-of-date voucher: 5 vouchers and 5,00 + 7,00 + 21,00 +
            // 8,00 = 41,00.
            Assert.Equal(new[] { "100001", "5", "41,00" }, new[] { summary[0], summary[3], summary[4] });
            Assert.Contains("Remittance no. " + sequenceId, slip);
            Assert.Contains(slip, x => x.Contains("Affiliate no. 100001 - remittance no. " + sequenceId));

            // A second print of the same type takes the next sequence number after the one just
            // read.
            var next = Summary(PrintSlip(remittance, "01"));
            Assert.Equal(new[] { "100001", (sequenceId + 1).ToString() }, next.Take(2));
        }

        [Fact]
        public void EachContractsSlipHoldsOnlyItsOwnVouchersAndAffiliateNumber()
        {
            // Adds a second contract 200002 for master type 12, which takes the type 14 and type
            // 12 vouchers.
            AddContract("200002", "12");
            var main = MainScreenWith(Ocr(1, 1050, Today.AddMonths(6), 1),
                                      Ocr(14, 600, Today.AddMonths(6), 2),
                                      Ocr(12, 900, Today.AddMonths(-3), 3));
            var remittance = main.RemittanceViewModel;
            Assert.Equal(2, remittance.ContractTypes.Count);

            var slip12 = PrintSlip(remittance, "12");
            var slip01 = PrintSlip(remittance, "01");

            // Skips the sequence number and date. The count of 2 includes the expired type 12
            // voucher, and 6,00 + 9,00 = 15,00.
            Assert.Equal(new[] { "200002", "2", "15,00" }, Summary(slip12).Where((x, i) => i != 1 && i != 2));
            Assert.Contains("1 6,00 6,00", slip12);
            Assert.Contains("1 9,00 9,00", slip12);
            // The 10,50 voucher of type 1 must not appear on contract 12's slip.
            Assert.DoesNotContain("1 10,50 10,50", slip12);
            Assert.Equal(new[] { "100001", "1", "10,50" }, Summary(slip01).Where((x, i) => i != 1 && i != 2));
        }
    }
}
