/*
 * Drives the main screen as the main view does: it scans text, erases the last voucher and changes
 * the user. The model's counts, amounts, rows and selection are checked, along with the job file
 * saved after each action. The screen takes its user from ConfigurationHelper.LastUser when it is
 * built.
 */
using System;
using System.IO;
using System.Linq;
using Mivetia.EasyScan.UI.Helpers;
using Mivetia.EasyScan.UI.ViewModel.Main;
using Xunit;
using static EasyScan.Tests.TestSupport;
using JobLineStatusLabels = Mivetia.EasyScan.UI.Resources.Main.JobLineStatus;

namespace EasyScan.Tests
{
    /// <summary>
    /// The main screen's jobs, through MainViewModel as the main view drives it.
    /// </summary>
    public class MainViewModelTests : UiProfileTest
    {
        private static readonly DateTime Today = DateTime.Today;

        /// <summary>
        /// LastUser is set before building, because the screen reads the user when it is created.
        /// </summary>
        private MainViewModel MainScreenOf(string user)
        {
            ConfigurationHelper.LastUser = user;
            return new MainViewModel();
        }

        /// <summary>
        /// The voucher ids in CurJob.dat, the first field of each line.
        /// </summary>
        private string[] SavedVouchers()
        {
            return File.ReadAllLines(Path.Combine(ProfilePath, "CurJob.dat")).Select(x => x.Split(';')[0]).ToArray();
        }

        [Fact]
        public void ScanningShowsTheLinesAndTotalsAndSavesTheJob()
        {
            var main = MainScreenOf("anna");
            var valid = Ocr(1, 1050, Today.AddMonths(6), 1);
            var outOfDate = Ocr(1, 700, Today.AddMonths(-3), 2);

            main.AddVoucherCommand.Execute(valid);
            main.AddVoucherCommand.Execute(outOfDate);
            // Type 03 has no contract and is rejected but still counted as read.
            main.AddVoucherCommand.Execute(Ocr(3, 500, Today.AddMonths(6), 3));
            // Too long and blank input are neither counted nor shown, so only three scans are read
            // and three rows appear.
            main.AddVoucherCommand.Execute(valid + "12345678901");
            main.AddVoucherCommand.Execute("   ");

            var model = main.MainModel;
            Assert.Equal(new[] { "anna", "3", "1", "1", "1" },
                         new[] { model.User, model.VoucherRead, model.VoucherAccepted, model.VoucherOutOfDate, model.VoucherRejected });
            Assert.Equal(string.Format("{0:0.00}", 10.5), model.AmountAccepted);
            Assert.Equal(string.Format("{0:0.00}", 7.0), model.AmountOutOfDate);
            // A valid row has an empty status label.
            Assert.Equal(new[] { string.Empty, JobLineStatusLabels.StatusOutOfDate, JobLineStatusLabels.StatusNonManaged },
                         model.JobLines.Select(x => x.Status));
            // The selection follows the last row added, index 2 of three.
            Assert.Equal(2, model.SelectedJobLineIndex);
            // The non-managed voucher is shown but not saved.
            Assert.Equal(new[] { valid, outOfDate }, SavedVouchers());
        }

        [Fact]
        public void ErasingTheLastVoucherAddsADeletedRowAndSavesTheJobWithoutIt()
        {
            var main = MainScreenOf("anna");
            var first = Ocr(1, 1050, Today.AddMonths(6), 1);
            var second = Ocr(1, 1050, Today.AddMonths(6), 2);
            main.AddVoucherCommand.Execute(first);
            main.AddVoucherCommand.Execute(second);

            main.EraseLastVoucherCommand.Execute(null);

            Assert.Equal("1", main.MainModel.VoucherRead);
            // Erasing adds a third row for the deleted voucher instead of removing the second.
            Assert.Equal(new[] { first, second, second }, main.MainModel.JobLines.Select(x => x.VoucherId));
            Assert.Equal(JobLineStatusLabels.StatusDeleted, main.MainModel.JobLines.Last().Status);
            Assert.Equal(new[] { first }, SavedVouchers());
        }

        [Fact]
        public void ChangingTheUserTakesTheTypedNameAndRemembersIt()
        {
            var main = MainScreenOf("anna");
            main.AddVoucherCommand.Execute(Ocr(1, 1050, Today.AddMonths(6), 1));

            new UserViewModel(main) { NewUserName = "Bob" }.RefreshUserCommand.Execute(null);
            main.AddVoucherCommand.Execute(Ocr(1, 1050, Today.AddMonths(6), 2));

            Assert.Equal("Bob", main.MainModel.User);
            Assert.Equal("Bob", ConfigurationHelper.LastUser);
            // Earlier lines keep the user they were scanned with.
            Assert.Equal(new[] { "anna", "Bob" }, main.MainModel.JobLines.Select(x => x.UserName));
            Assert.Equal("Bob", new MainViewModel().MainModel.User);

            // A name with a semicolon is refused, so the remembered user stays "Bob".
            new UserViewModel(main) { NewUserName = "a;b" }.RefreshUserCommand.Execute(null);
            Assert.Equal("Bob", ConfigurationHelper.LastUser);
        }
    }
}
