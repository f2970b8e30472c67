/*
 * Tests the report view model handed out by a main view model. It checks how searches over user,
 * contract type and date range add scanned lines into rows, and that the summary and detailed
 * prints write PDFs into the profile folder. ReportOnJob seeds a saved job file with two earlier
 * lines, then scans three more through the main screen for two users. Search sets the four
 * filters, runs the search command and flattens each result into a pipe-joined string. The first
 * entry of each list means no filter, and the identifiers list has a grouped entry second.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Mivetia.EasyScan.UI.Helpers;
using Mivetia.EasyScan.UI.ViewModel.Main;
using Mivetia.EasyScan.UI.ViewModel.Report;
using Xunit;
using static EasyScan.Tests.TestSupport;

namespace EasyScan.Tests
{
    /// <summary>
    /// The report screen's searches and prints, through the ReportViewModel the main screen hands
    /// out for a job scanned through it.
    /// </summary>
    public class ReportViewModelTests : UiProfileTest
    {
        /// <summary>
        /// Saved lines and the date lists both use this format; under the invariant culture "/" and
        /// ":" print as themselves.
        /// </summary>
        private const string DateFormat = "dd/MM/yyyy HH:mm:ss";
        private const string Meal = "01 - Meal voucher";
        private const string Transport = "12 - Transport voucher";

        private static readonly DateTime Today = DateTime.Today;

        // Two lines of earlier days, loaded from the saved job: the 28th of last month comes
        // before the 1st of this month but sorts after it as text.
        private static readonly DateTime LastMonth = new DateTime(Today.Year, Today.Month, 1).AddMonths(-1).AddDays(27).AddHours(9);
        /// <summary>
        /// One second into the first day of this month, so it sorts after LastMonth in time.
        /// </summary>
        private static readonly DateTime ThisMonth = new DateTime(Today.Year, Today.Month, 1).AddSeconds(1);

        /// <summary>
        /// anna: 01 10,50 (28th of last month), 05 7,00 out of date and 14 3,00 (now);
        /// bob: 05 5,00 (1st of this month) and 01 2,50 (now). 05 is a product of master 01,
        /// 14 of master 12, which a second contract accepts.
        /// </summary>
        private ReportViewModel ReportOnJob()
        {
            // A contract for master 12 is what makes the transport type appear beside meal.
            AddContract("100002", "12");
            // The job file is written before the main view model is built, so its two lines are
            // part of the report.
            File.WriteAllLines(Path.Combine(ProfilePath, "CurJob.dat"), new[]
            {
                SavedLine(Ocr(1, 1050, Today.AddMonths(6), 1), LastMonth, "anna"),
                SavedLine(Ocr(5, 500, Today.AddMonths(6), 2), ThisMonth, "bob")
            });

            ConfigurationHelper.LastUser = "anna";
            var main = new MainViewModel();
            // Expired, so anna's 05 voucher counts as out of date (7,00).
            main.AddVoucherCommand.Execute(Ocr(5, 700, Today.AddMonths(-3), 3));
            main.AddVoucherCommand.Execute(Ocr(14, 300, Today.AddMonths(6), 4));
            // Switches the current user to bob so the next scan is recorded under bob.
            new UserViewModel(main) { NewUserName = "bob" }.RefreshUserCommand.Execute(null);
            main.AddVoucherCommand.Execute(Ocr(1, 250, Today.AddMonths(6), 5));

            return main.ReportViewModel;
        }

        private static string SavedLine(string ocr, DateTime date, string user)
        {
            // A saved line is the OCR text, the scan time and the user, separated by semicolons.
            return string.Join(";", ocr, date.ToString(DateFormat, CultureInfo.InvariantCulture), user);
        }

        /// <summary>
        /// Sets the four filters as the screen's lists offer them, searches and returns the rows
        /// as "contract|identifier|number accepted|total accepted|number out of date|total out of date".
        /// </summary>
        private static string[] Search(ReportViewModel report, string user, string contractType, string fromDate, string toDate)
        {
            // Each value must be one the screen's lists offer, so the test only makes choices a
            // user could make.
            Assert.Contains(user, report.Identifiers);
            Assert.Contains(contractType, report.ContractTypes);
            Assert.Contains(fromDate, report.FromDates);
            Assert.Contains(toDate, report.ToDates);

            report.ReportModel.User = user;
            report.ReportModel.ContractType = contractType;
            report.ReportModel.FromDate = fromDate;
            report.ReportModel.ToDate = toDate;
            report.SearchCommand.Execute(null);

            return report.ReportModel.Results
                .Select(x => string.Join("|", x.ContractType, x.Identifier, x.NumberAccepted, x.TotalAccepted, x.NumberOutOfDate, x.TotalOutOfDate))
                .ToArray();
        }

        private static string[] SearchAll(ReportViewModel report, string user)
        {
            // Index 0 of each list is the unfiltered entry: every contract type and the widest
            // date range.
            return Search(report, user, report.ContractTypes[0], report.FromDates[0], report.ToDates[0]);
        }

        private string PdfText(string pattern)
        {
            var file = Directory.GetFiles(ProfilePath, pattern).Single();
            // Latin-1 maps each byte to one character, so the PDF content can be searched as text.
            return Encoding.GetEncoding(28591).GetString(File.ReadAllBytes(file));
        }

        [Fact]
        public void SearchingGivesOneRowPerUserAndContractAndAUserKeepsOnlyTheirs()
        {
            var report = ReportOnJob();

            // The first two identifiers are the all-users entry and the grouped entry; the named
            // users follow.
            Assert.Equal(new[] { "anna", "bob" }, report.Identifiers.Skip(2));
            Assert.Equal(new[] { Meal, Transport }, report.ContractTypes.Skip(1));
            // Anna's meal row has 10,50 accepted and the expired 7,00. Bob has 5,00 + 2,50 = 7,50
            // from two vouchers. Anna's type 14 voucher (3,00) counts under transport.
            Assert.Equal(new[]
            {
                Meal + "|anna|1|10,50|1|7,00",
                Meal + "|bob|2|7,50|0|0,00",
                Transport + "|anna|1|3,00|0|0,00"
            }, SearchAll(report, report.Identifiers[0]));

            Assert.Equal(new[] { Meal + "|bob|2|7,50|0|0,00" }, SearchAll(report, "bob"));
        }

        [Fact]
        public void TheGroupEntryGivesOneRowPerContractForAllUsers()
        {
            var report = ReportOnJob();

            var rows = SearchAll(report, report.Identifiers[1]);

            // Grouped meal totals are 10,50 + 5,00 + 2,50 = 18,00 from three vouchers, plus the
            // single expired 7,00.
            Assert.Equal(new[] { Meal + "|All (grouped)|3|18,00|1|7,00", Transport + "|All (grouped)|1|3,00|0|0,00" }, rows);
        }

        [Fact]
        public void AContractTypeKeepsItsMasterAndOtherProductsAndStillFiltersTheUser()
        {
            var report = ReportOnJob();

            Assert.Equal(new[] { Meal + "|anna|1|10,50|1|7,00" },
                         Search(report, "anna", Meal, report.FromDates[0], report.ToDates[0]));
            Assert.Equal(new[] { Transport + "|All (grouped)|1|3,00|0|0,00" },
                         Search(report, report.Identifiers[1], Transport, report.FromDates[0], report.ToDates[0]));
        }

        [Fact]
        public void ADateRangeKeepsTheLinesScannedWithinItAndTheListsOfferScanTimesInOrder()
        {
            var report = ReportOnJob();
            var lastMonth = LastMonth.ToString(DateFormat, CultureInfo.InvariantCulture);
            var thisMonth = ThisMonth.ToString(DateFormat, CultureInfo.InvariantCulture);

            // The lists must be in time order, not text order; the 28th of last month comes before
            // the 1st here.
            var times = report.FromDates.Skip(1).Select(x => DateTime.ParseExact(x, DateFormat, CultureInfo.InvariantCulture)).ToList();
            Assert.Equal(times.OrderBy(x => x), times);
            Assert.Equal(report.FromDates.Skip(1), report.ToDates.Skip(1));

            // Starting at the first second of this month drops anna's 10,50 line but keeps bob's
            // 5,00 line at that exact time, so the start is inclusive.
            Assert.Equal(new[] { Meal + "|anna|0|0,00|1|7,00", Meal + "|bob|2|7,50|0|0,00", Transport + "|anna|1|3,00|0|0,00" },
                         Search(report, report.Identifiers[0], report.ContractTypes[0], thisMonth, report.ToDates[0]));
            // The range from last month to this month keeps only the two saved lines, with both
            // ends inclusive. The lines scanned now fall outside it, so no transport row remains.
            Assert.Equal(new[] { Meal + "|anna|1|10,50|0|0,00", Meal + "|bob|1|5,00|0|0,00" },
                         Search(report, report.Identifiers[0], report.ContractTypes[0], lastMonth, thisMonth));
        }

        [Fact]
        public void PrintingTheReportsWritesPdfsInTheProfileFolderHoldingTheResultRows()
        {
            var report = ReportOnJob();
            // The search runs first because the prints hold the current result rows.
            SearchAll(report, report.Identifiers[0]);

            report.PrintSummaryReportCommand.Execute(null);
            report.PrintDetailedReportCommand.Execute(null);

            // Single requires exactly one summary PDF in the profile folder.
            var summary = PdfText("SummaryReport_*.pdf");
            foreach (var text in new[] { "Summary report", Meal, Transport, "anna", "bob", "10,50", "7,50", "7,00", "3,00" })
            {
                Assert.Contains(text, summary);
            }
            // "To:" labels the search's end date only; its column reads "To".
            Assert.Single(Regex.Matches(summary, "To:"));

            // The detailed report's accepted amount counts out-of-date vouchers too: anna's 01 is 17,50.
            var detailed = PdfText("DetailedReport_*.pdf");
            // 17,50 is anna's accepted 10,50 plus her out-of-date 7,00.
            foreach (var text in new[] { "Detailed report", "Meal voucher", "Transport voucher", "anna", "bob", "17,50", "7,50", "3,00" })
            {
                Assert.Contains(text, detailed);
            }
        }
    }
}
