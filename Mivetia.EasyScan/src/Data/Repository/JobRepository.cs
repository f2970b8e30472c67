/*
 * Stores a job's accepted lines as three-column CSV rows (voucher id, date, user name) and reads
 * them back into JobLine objects. By default it works on CurJob.dat in the configured profile
 * path. Close writes the accepted lines to a separate closed-job file named from today's date and
 * the configured extension number, then points FileName back at the default. ClearOldJobs deletes
 * closed-job files older than the configured number of months. As a Config observer, Notify
 * rebuilds the CsvHelper when the profile path changes. Reading also accepts one-column rows
 * holding only a voucher id, filling date and user from defaults.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivetia.EasyScan.Data.Serialize;
using log4net;
using System.Text.RegularExpressions;
using System.IO;
using Mivetia.EasyScan.Data;
using System.Globalization;
using Mivetia.EasyScan.Exceptions;

namespace Mivetia.EasyScan.Data.Repository
{
    /// <summary>
    /// The Job file Repository.
    /// </summary>
    /// <remarks>
    /// The Repository uses intensively the CsvHelper to manipulate CSV file.
    /// </remarks>
    public sealed class JobRepository : Repository<Job>
    {
        #region Attributes

        private static readonly ILog log = LogManager.GetLogger(typeof(JobRepository));

        /// <summary>
        /// Written and parsed with the invariant culture, so saved files read back the same
        /// whatever the machine's regional settings.
        /// </summary>
        private const string DateFormat = "dd/MM/yyyy HH:mm:ss";

        private const string DefaultFileName = "CurJob.dat";

        /// <summary>
        /// Closed-job names start with these eight digits and end in a three-digit extension,
        /// giving names shaped like ddMMyyyy.007.
        /// </summary>
        private const string ClosedJobFileNameFormat = "ddMMyyyy";

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the JobRepository class.
        /// </summary>
        public JobRepository(string filePath)
        {
            // A blank path selects the default file in the profile path as it is at construction;
            // later changes arrive through Notify.
            if (string.IsNullOrWhiteSpace(filePath))
            {
                this.FileName = DefaultFileName;
                this.Path = Config.Default.ProfilePath;
            }
            else
            {
                this.FileName = System.IO.Path.GetFileName(filePath);
                this.Path = System.IO.Path.GetDirectoryName(filePath);
            }

            // Close builds its own CsvHelper for the closed-job file instead of using this one.
            this.CsvHelper = new CsvHelper(FilePath);
        }

        #endregion

        #region Methods

        /// <summary>
        /// <see cref="Mivetia.EasyScan.Data.Repository.IRepository.Save"/>
        /// </summary>
        public override void Save(Job entity)
        {
            if (string.IsNullOrEmpty(this.FileName))
            {
                string errorMsg = Mivetia.EasyScan.Resources.Errors.JobFileNameCantBeNullOrEmpty;
                log.Error(errorMsg);
                throw new InvalidOperationException(errorMsg);
            }

            if (entity == null)
            {
                string errorMsg = Mivetia.EasyScan.Resources.Errors.EntityCantBeNull;
                log.Error(errorMsg);
                throw new ArgumentNullException(errorMsg);
            }

            // Validate's error list goes to ValidationResult before any date is stamped or
            // anything is written.
            ValidationResult(this.Validate(entity));

            // Lines keep their existing create and modify dates; only unset ones, still equal to
            // default(DateTime), get the current time.
            foreach (var jobLine in entity.JobLines)
            {
                if (jobLine.CreateDate == default(DateTime))
                {
                    jobLine.CreateDate = DateTime.Now;
                }
                if (jobLine.ModifyDate == default(DateTime))
                {
                    jobLine.ModifyDate = DateTime.Now;
                }
            }

            if (entity.CreateDate == default(DateTime))
            {
                entity.CreateDate = DateTime.Now;
            }

            // Unlike the lines, the job's own modify date is refreshed on every save.
            entity.ModifyDate = DateTime.Now;

            if (entity.CreateUser == null && entity.ModifyUser != null)
            {
                entity.CreateUser = entity.ModifyUser;
            }

            //Serialize the object when save
            try
            {
                List<string[]> csvData = new List<string[]>();
                // Only accepted lines are written, each as the three fields ParseCsvToJobLines
                // expects back in its three-column case.
                foreach (var jobline in entity.GetAcceptedJobLines())
                    csvData.Add(new string[]{jobline.Voucher.Id,
                                            jobline.Date.ToString(DateFormat, CultureInfo.InvariantCulture),
                                            jobline.User.UserName});

                // The lock orders writes that go through this helper instance; Notify may swap in
                // a new helper between saves.
                lock (CsvHelper)
                {
                    CsvHelper.WriteCsv(csvData);
                }

                log.Debug("Serialization done.");
            }
            catch (Exception ex)
            {
                log.Error("Error when serialized object. ", ex);

                // Any failure while building or writing the rows surfaces as an Error-type
                // EasyScanException wrapping the original.
                throw new EasyScanException(Mivetia.EasyScan.Resources.Errors.SaveJobError, ex, EasyScanExceptionType.Error);
            }
        }

        /// <summary>
        /// Get the Job.
        /// </summary>
        /// <remarks>
        /// <see cref="Mivetia.EasyScan.Data.Repository.IRepository.Get"/>
        /// <see cref="Mivetia.EasyScan.Job"/>
        /// </remarks>
        public override void Get(Job job)
        {
            //Get the date from the filename
            DateTime dateInFile = DateTime.Now;
            // For a closed-job file the first eight characters are parsed as ddMMyyyy, and that
            // day becomes the default date of one-column rows. For the default file, a name
            // shorter than eight characters or an unparsable prefix, the current time is used
            // instead.
            if (this.FileName != DefaultFileName)
            {
                try
                {
                    string fileDate = this.FileName.Substring(0, 8);
                    dateInFile = DateTime.ParseExact(fileDate, ClosedJobFileNameFormat, CultureInfo.InvariantCulture);
                }
                catch
                {
                    log.Debug("Try to open a job with a wrong file name.");
                }
            }

            // Replaces the job's lines with those read from the file, using the job's user as the
            // default user.
            job.JobLines = this.GetJobLines(dateInFile, job.User);
        }

        public override IList<string> Validate(Job entity)
        {
            return entity.Validate();
        }

        public override void Notify()
        {
            // Only the directory follows the profile path, even for a repository built with an
            // explicit file path; FileName is kept, and the helper is rebuilt only when the path
            // actually differs.
            if (this.Path != Config.Default.ProfilePath)
            {
                this.Path = Config.Default.ProfilePath;
                this.CsvHelper = new CsvHelper(this.FilePath);
            }
        }

        #endregion

        #region JobLines

        /// <summary>
        /// Get JobLine from the CSV file.
        /// </summary>
        /// <param name="defaultDate">The default date to assign to a JobLine without one.</param>
        /// <param name="defaultUser">The default user to assign to a JobLine without one.</param>
        public IList<JobLine> GetJobLines(DateTime defaultDate, User defaultUser)
        {
            List<JobLine> jobLines = new List<JobLine>();
            try
            {
                //Get voucher list
                List<string[]> csvResult = CsvHelper.ReadCsv(false).ToList();

                // Parsing errors, including an unexpected column count or a badly formatted date,
                // are wrapped as LoadJobError here too.
                jobLines = this.ParseCsvToJobLines(csvResult, defaultDate, defaultUser);
            }
            catch (Exception ex)
            {
                log.Error("Error when trying to get joblines from file. See inner exception for more details.", ex);
                throw new EasyScanException(Mivetia.EasyScan.Resources.Errors.LoadJobError, ex, EasyScanExceptionType.Error);
            }
            return jobLines;
        }

        public void Close(Job entity)
        {
            int extensionNumber = Config.Default.ExtensionNumber;
            // Padded to at least three digits: 7 gives 007 and 42 gives 042, while 1234 stays 1234
            // and then does not match ClearOldJobs' three-digit pattern.
            var extensionString = extensionNumber.ToString("000");

            //Rename file
            var absoluteDate = DateTime.Now.ToString(ClosedJobFileNameFormat, CultureInfo.InvariantCulture);
            // FileName is switched so FilePath points at the closed-job file; every exit path
            // below sets it back to DefaultFileName.
            FileName = string.Format("{0}.{1}", absoluteDate, extensionString);

            CsvHelper csvHelper = new CsvHelper(FilePath);

            //Check if a file exists
            var exists = csvHelper.FileExists();

            // An existing file is never overwritten: a second close with the same date and
            // extension ends in a Warning and writes nothing.
            if (!exists)
            {
                //Serialize the object when save

                try
                {
                    List<string[]> csvData = new List<string[]>();
                    foreach (var jobline in entity.GetAcceptedJobLines())
                        csvData.Add(new string[]{jobline.Voucher.Id,
                                        jobline.Date.ToString(DateFormat, CultureInfo.InvariantCulture),
                                        jobline.User.UserName});

                    csvHelper.WriteCsv(csvData);

                    log.Debug("Serialization done.");
                }
                catch (Exception ex)
                {
                    FileName = DefaultFileName;

                    log.Error("Error when serialized object. ", ex);

                    throw new EasyScanException(Mivetia.EasyScan.Resources.Errors.CloseJobError, ex, EasyScanExceptionType.Error);
                }
            }
            else
            {
                // FileName is reset here too, so later saves keep going to the current batch file.
                var message = string.Format(Mivetia.EasyScan.Resources.Errors.CloseJobExists, FileName);
                FileName = DefaultFileName;
                throw new EasyScanException(message, EasyScanExceptionType.Warning);
            }

            FileName = DefaultFileName;
        }

        public void ClearOldJobs()
        {
            try
            {
                // Eight digits, a dot and three digits, the shape Close produces for extensions up
                // to 999; CurJob.dat never matches.
                string patternFilenames = @"^\d{8}\.\d{3}$";
                var fileList = from path in Directory.GetFiles(Path)
                               where Regex.Match(System.IO.Path.GetFileName(path), patternFilenames).Success
                               select path;

                foreach (string file in fileList)
                {
                    // Stripping the extension leaves the eight date digits; a non-date such as
                    // 99999999 fails TryParseExact and the file is kept.
                    string fileDate = System.IO.Path.GetFileNameWithoutExtension(file);

                    DateTime date;
                    //won't enter if the file name doesn't match the date format
                    if (DateTime.TryParseExact(fileDate, ClosedJobFileNameFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                    {                        
                        // Counts calendar months and ignores days: a file from month 11 of last
                        // year, seen in month 3, gives 3 - 11 + 12 = 4.
                        int diffMonth = DateTime.Now.Month - date.Month + 12 * (DateTime.Now.Year - date.Year);
                        int diffDay = DateTime.Now.Day - date.Day;

                        // Deleted when more than MonthBeforeDelete months apart, or exactly that
                        // many with today's day of month later. With a limit of 3 and diffMonth 3,
                        // file day 10 and today day 12 give diffDay 2, so the file goes; on day 10
                        // it stays.
                        if (diffMonth > Config.Default.MonthBeforeDelete || (diffMonth == Config.Default.MonthBeforeDelete && diffDay > 0))
                        {
                            File.Delete(file);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("Error when deleting old jobs. ", ex);

                // A failure stops the loop; files already deleted stay deleted and the error is
                // rethrown wrapped.
                throw new EasyScanException(Mivetia.EasyScan.Resources.Errors.ClearOldJobsError, ex, EasyScanExceptionType.Error);
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Each row must have three fields or one. Three fields make a full line, and one non-blank
        /// field makes a line with the given default date and user. A blank single field is
        /// skipped, and any other count throws IncorrectJobLineFormat and stops the whole read.
        /// Every line is created with IsErased false.
        /// </summary>
        private List<JobLine> ParseCsvToJobLines(IList<string[]> csvResult, DateTime defaultDate, User defaultUser)
        {
            List<JobLine> jobLines = new List<JobLine>();
            for (int i = 0; i < csvResult.Count; i++)
            {
                if (csvResult[i].Length == 3)
                {
                    jobLines.Add(
                        new JobLine()
                        {
                            Voucher = new Voucher(csvResult[i][0]),
                            Date = DateTime.ParseExact(csvResult[i][1], DateFormat, CultureInfo.InvariantCulture),
                            User = new User() { UserName = csvResult[i][2] },
                            IsErased = false
                        });
                }
                else if (csvResult[i].Length == 1)
                {
                    //Maybe the info is with the older version, without date and username
                    if (!string.IsNullOrWhiteSpace(csvResult[i][0]))
                    {
                        jobLines.Add(
                            new JobLine()
                            {
                                Voucher = new Voucher(csvResult[i][0]),
                                Date = defaultDate,
                                User = defaultUser,
                                IsErased = false
                            });
                    }
                }
                else //incorrect job line
                {
                    string message = Mivetia.EasyScan.Resources.Errors.IncorrectJobLineFormat;

                    log.Error(message);
                    throw new EasyScanException(message, EasyScanExceptionType.Error);
                }
            }
            return jobLines;
        }
        #endregion
    }
}
