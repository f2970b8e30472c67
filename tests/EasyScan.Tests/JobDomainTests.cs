/*
 * Checks a job's path from scan to file: each added voucher gets a status, and the job keeps
 * running counts and amounts. Only valid and out-of-date lines are saved to the current job file,
 * and closing moves the accepted lines to a day file and empties the job. Old day files are read
 * back and later cleared by age. Every job belongs to user "anna" under one contract that accepts
 * voucher type 01, so vouchers of type 02 or 03 come out non-managed.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Mivetia.EasyScan;
using Mivetia.EasyScan.Data;
using Mivetia.EasyScan.Data.Repository;
using Mivetia.EasyScan.Exceptions;
using Mivetia.EasyScan.Resources;
using Xunit;
using static EasyScan.Tests.TestSupport;

namespace EasyScan.Tests
{
    /// <summary>
    /// Scanning, erasing, importing, closing, opening and clearing jobs, with a contract for type 01.
    /// </summary>
    public class JobDomainTests : ProfileTest
    {
        /// <summary>
        /// Read once per class, so every expiry built by Ocr and every date assertion use the same
        /// day.
        /// </summary>
        private static readonly DateTime Today = DateTime.Today;
        /// <summary>
        /// Fetched only after AddContract has loaded the company.
        /// </summary>
        private readonly User _user;

        public JobDomainTests()
        {
            // AddContract loads the company before adding, so a later load by a Job keeps contract
            // 1001 for type 01.
            AddContract("1001", "01");
            _user = Company.Instance.GetUser("anna");
        }

        /// <summary>
        /// The job file that Save writes and Close empties.
        /// </summary>
        private string CurJob { get { return Path.Combine(ProfilePath, "CurJob.dat"); } }

        /// <summary>
        /// A type 01 voucher of 1050 cents (10.50) expiring in six months; each serial gives a
        /// distinct Id.
        /// </summary>
        private static string Valid(int serial)
        {
            return Ocr(1, 1050, Today.AddMonths(6), serial);
        }

        /// <summary>
        /// A Job built without a file name reads back what the last Save wrote, as the assertions
        /// after each Save expect.
        /// </summary>
        private Job LoadCurrentJob()
        {
            var job = new Job(_user);
            job.Load();
            return job;
        }

        [Fact]
        public void ScannedVouchersAreSortedCountedSavedAndLoadedAgain()
        {
            var job = new Job(_user);
            var valid = job.AddVoucher(new Voucher(Valid(1)));
            var redundant = job.AddVoucher(new Voucher(Valid(1)));
            var outOfDate = job.AddVoucher(new Voucher(Ocr(1, 700, Today.AddMonths(-3), 2)));
            var nonManaged = job.AddVoucher(new Voucher(Ocr(2, 500, Today.AddMonths(6), 3)));
            // Keeps the first 22 digits and replaces the two check digits, so the modulo 97 check
            // no longer matches.
            var invalid = job.AddVoucher(new Voucher(Valid(4).Substring(0, 22) + "99"));

            Assert.Equal(
                new[] { JobLineStatus.Valid, JobLineStatus.Redundant, JobLineStatus.OutOfDate, JobLineStatus.NonManaged, JobLineStatus.Invalid },
                new[] { valid.Status, redundant.Status, outOfDate.Status, nonManaged.Status, invalid.Status });
            // Read counts all five scans; rejected counts the duplicate, the type 02 voucher and
            // the bad check digits.
            Assert.Equal(new[] { 5, 1, 1, 3 }, new[] { job.VoucherRead, job.VoucherAccepted, job.VoucherOutOfDate, job.VoucherRejected });
            // 1050 cents from the single accepted voucher; the 700 cents of the expired one are
            // kept apart on the next line.
            Assert.Equal(10.5, job.AmountAccepted);
            Assert.Equal(7.0, job.AmountOutOfDate);

            job.Save();

            var loaded = LoadCurrentJob();
            // Only the valid and out-of-date lines come back; the three rejected ones are never
            // saved.
            Assert.Equal(new[] { valid.Voucher.Id, outOfDate.Voucher.Id }, loaded.JobLines.Select(x => x.Voucher.Id));
            Assert.Equal(new[] { JobLineStatus.Valid, JobLineStatus.OutOfDate }, loaded.JobLines.Select(x => x.Status).ToArray());
            Assert.All(loaded.JobLines, x => Assert.Equal("anna", x.User.UserName));
        }

        [Fact]
        public void ErasingTheLastVoucherDropsItAndLetsItBeScannedAgain()
        {
            var job = new Job(_user);
            job.AddVoucher(new Voucher(Valid(1)));
            job.AddVoucher(new Voucher(Valid(2)));

            // Only serial 2 is erased; the returned line is flagged and the read count drops from
            // 2 to 1.
            var erased = job.DeleteLastVoucher();

            Assert.Equal(Valid(2), erased.Voucher.Id);
            Assert.True(erased.IsErased);
            Assert.Equal(1, job.VoucherRead);
            job.Save();
            Assert.Equal(new[] { Valid(1) }, LoadCurrentJob().JobLines.Select(x => x.Voucher.Id));

            // The erased line no longer counts as a duplicate, so serial 2 is valid again.
            Assert.Equal(JobLineStatus.Valid, job.AddVoucher(new Voucher(Valid(2))).Status);
        }

        [Fact]
        public void ScannedSeparatorsAreIgnoredWhenLookingForDuplicates()
        {
            var job = new Job(_user);
            // The space goes in at 12 before the dash goes in at 2, so both positions refer to the
            // plain digits: two digits, "-", ten digits, " ", then the last twelve.
            var spaced = job.AddVoucher(new Voucher(Valid(1).Insert(12, " ").Insert(2, "-")));

            Assert.Equal(Valid(1), spaced.Voucher.Id);
            Assert.Equal(JobLineStatus.Redundant, job.AddVoucher(new Voucher(Valid(1))).Status);
        }

        [Fact]
        public void VouchersAreImportedFromFullAndOneFieldLinesButNotFromOtherShapes()
        {
            // Ten o'clock yesterday, so the date parsed from a full line is told apart from the
            // time of the import.
            var yesterday = Today.AddDays(-1).AddHours(10);
            var file = Path.Combine(ProfilePath, "import.txt");
            // A full line is id;date;user, and a one-field line holds just the id.
            File.WriteAllLines(file, new[]
                {
                    Valid(1) + ";" + yesterday.ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture) + ";bob",
                    Valid(2)
                });
            var job = new Job(_user);

            var lines = job.AddVouchersFromFile(file);

            // The one-field line takes the job's user, and its date falls on the day of the
            // import.
            Assert.Equal(new[] { "bob", "anna" }, lines.Select(x => x.User.UserName));
            Assert.Equal(yesterday, lines[0].Date);
            Assert.Equal(Today, lines[1].Date.Date);
            Assert.All(lines, x => Assert.Equal(JobLineStatus.Valid, x.Status));

            // Two fields (id;user) are neither shape, so the import throws, and the read count
            // stays at 2.
            File.WriteAllText(file, Valid(3) + ";anna\n");
            Assert.Throws<EasyScanException>(() => job.AddVouchersFromFile(file));
            Assert.Equal(2, job.VoucherRead);
        }

        [Fact]
        public void ClosingWritesTheAcceptedLinesToTheDayFileOnceAndEmptiesTheJob()
        {
            var job = new Job(_user);
            job.AddVoucher(new Voucher(Valid(1)));
            job.AddVoucher(new Voucher(Ocr(2, 500, Today.AddMonths(6), 2)));
            job.Save();

            // The day file is named ddMMyyyy plus the extension number, so ExtensionNumber 7 gives
            // ".007".
            job.Close();

            var closedName = Today.ToString("ddMMyyyy", CultureInfo.InvariantCulture) + ".007";
            var closed = File.ReadAllLines(Path.Combine(ProfilePath, closedName));
            // The type 02 voucher is left out, so the day file holds exactly one line.
            Assert.Equal(Valid(1), closed.Single().Split(';')[0]);
            // The current job file stays in place but is empty.
            Assert.Equal(string.Empty, File.ReadAllText(CurJob));
            Assert.Empty(job.JobLines);

            var next = new Job(_user);
            next.AddVoucher(new Voucher(Valid(3)));
            // Today's day file already exists, so a second close is refused as a warning that
            // names that file, and the job keeps its voucher.
            var refused = Assert.Throws<EasyScanException>(() => next.Close());
            Assert.Equal(EasyScanExceptionType.Warning, refused.Type);
            Assert.Contains(closedName, refused.Message);
            Assert.Equal(1, next.VoucherRead);
        }

        [Fact]
        public void ARefusedCloseLeavesTheRepositoryOnTheCurrentJobFile()
        {
            // Closing an empty job already uses today's close, so the repository's close below is
            // refused.
            new Job(_user).Close();
            var repository = new JobRepository(null);
            var job = new Job(_user);
            job.AddVoucher(new Voucher(Valid(1)));
            Assert.Throws<EasyScanException>(() => repository.Close(job));

            var moved = Path.Combine(ProfilePath, "moved");
            // Config is moved only after the refused close, so the save shows where the repository
            // writes at that point.
            Config.Default.ProfilePath = moved;
            repository.Save(job);

            Assert.True(File.Exists(Path.Combine(moved, "CurJob.dat")));
        }

        [Fact]
        public void AJobLineWithoutVoucherOrUserReportsBoth()
        {
            // Both errors come back together, the voucher's first.
            Assert.Equal(new[] { string.Format(Errors.EntityCantBeNull, "Voucher"), Errors.JobUserIsNullOrInvalid },
                         new JobLine().Validate());
        }

        [Fact]
        public void AnOldJobIsReadWithTheDateOfItsFileName()
        {
            // Four months back, so the voucher below has long expired by today.
            var day = Today.AddMonths(-4);
            var file = Path.Combine(ProfilePath, day.ToString("ddMMyyyy", CultureInfo.InvariantCulture) + ".001");
            // Expired long before today, but still valid on the day of the job.
            File.WriteAllText(file, Ocr(1, 1050, day.AddDays(10), 1) + "\n");

            // The job's date comes from the ddMMyyyy part of the file name, and the voucher is
            // checked against that date.
            var job = new Job(_user, file);
            job.Load();

            var line = job.JobLines.Single();
            // The line carries the file's day at midnight, not the time it was loaded.
            Assert.Equal(day, line.Date);
            Assert.Equal(JobLineStatus.Valid, line.Status);
        }

        [Fact]
        public void ClearingDeletesOnlyClosedJobsOlderThanTheLimit()
        {
            // Writes a file named like a closed job for the given day and returns its path.
            Func<DateTime, string> closedJob = date =>
            {
                var path = Path.Combine(ProfilePath, date.ToString("ddMMyyyy", CultureInfo.InvariantCulture) + ".001");
                File.WriteAllText(path, Valid(1) + "\n");
                return path;
            };
            // MonthBeforeDelete is 3, so the limit is three months ago, and the two files sit one
            // day on either side of it.
            var limit = Today.AddMonths(-MonthBeforeDelete);
            var tooOld = closedJob(limit.AddDays(-1));
            var kept = closedJob(limit.AddDays(1));
            // Not named like a day file, so clearing must leave it.
            var other = Path.Combine(ProfilePath, "notes.txt");
            File.WriteAllText(other, "");

            new Job(_user).ClearOldJobs();

            Assert.False(File.Exists(tooOld));
            Assert.True(File.Exists(kept));
            Assert.True(File.Exists(other));
        }

        [Fact]
        public void AJobLineFollowsTheAffiliatesLimitNotTheBeneficiarys()
        {
            var job = new Job(_user);

            // An expiry one month back is still accepted, but two months and a day back is not.
            Assert.Equal(JobLineStatus.Valid, job.AddVoucher(new Voucher(Ocr(1, 1050, Today.AddMonths(-1), 1))).Status);
            Assert.Equal(JobLineStatus.OutOfDate, job.AddVoucher(new Voucher(Ocr(1, 1050, Today.AddMonths(-2).AddDays(-1), 2))).Status);
        }
    }
}
