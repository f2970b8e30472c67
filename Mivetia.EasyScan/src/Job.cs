using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using Mivetia.EasyScan.Data.Repository;
using Mivetia.EasyScan.Exceptions;
using Mivetia.EasyScan.Resources;
using log4net;

namespace Mivetia.EasyScan
{

    /// <summary>
    /// Job Entity.
    /// <remarks>Job class. 
    /// Has a user, and all the job lines.
    /// </remarks>
    /// </summary>
    [Serializable]
    public class Job : BaseEntity<Job>, ISerializable
    {

        private static readonly ILog log = LogManager.GetLogger(typeof(Job));

        private string _filepath;
        // Used to check if a voucher is already there.
        private Dictionary<String, int> _countJobLines;

        private User _user;

        /// <summary>
        /// Constructor.
        /// </summary>
        protected Job()
        {
            JobLines = new List<JobLine>();
        }

        /// <summary>
        /// Constructor with User.
        /// </summary>
        /// <param name="user"></param>
        public Job(User user)
        {
            
            // A null user is allowed here, but AddVoucher and AddVouchersFromFile then refuse to
            // work until User is set.
            if (user != null && user.Validate().Count != 0)
            {
                throw new EasyScanException(Errors.JobUserIsNullOrInvalid, EasyScanExceptionType.Error);
            }

            User = user;

            JobLines = new List<JobLine>();

        }

        /// <summary>
        /// Constructor with User.
        /// </summary>
        /// <param name="user"></param>
        /// <param name="filepath"></param>
        public Job(User user, string filepath)
        {
            
            if (user != null && user.Validate().Count != 0)
            {
                throw new EasyScanException(Errors.JobUserIsNullOrInvalid, EasyScanExceptionType.Error);
            }

            if (String.IsNullOrEmpty(filepath))
            {
                throw new ArgumentException(Errors.JobPathIsNullOrEmpty);
            }

            JobLines = new List<JobLine>();

            User = user;

            _filepath = filepath;

        }

        /// <summary>
        /// Constructor with serialization info.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected Job(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                const string msg = "Info cannot be null";
                log.Error(msg);
                throw new ArgumentNullException(msg);
            }

            // Restores every public property, skipping those without a setter; read-only ones are
            // the computed totals such as VoucherRead.
            foreach (PropertyInfo propertyInfo in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {

                try
                {

                    propertyInfo.SetValue(this, info.GetValue(propertyInfo.Name, propertyInfo.PropertyType), null);
                }
                    // That is a specific case where the setter method is null.
                catch (ArgumentException)
                {
                    if (propertyInfo.CanWrite)
                    {
                        throw;
                    }
                }
            }

        }




        #region properties
        
        /// <summary>
        /// List of all the job lines.
        /// </summary>
        public IList<JobLine> JobLines { get; set; }

        /// <summary>
        /// User.
        /// </summary>
        public User User {
            get { return _user; }
            set {
                // Null assignments are ignored, so a user can be replaced but never cleared.
                if (value != null)
                {
                    if (value.Validate().Count != 0)
                    {
                        throw new EasyScanException(Errors.JobUserIsNullOrInvalid, EasyScanExceptionType.Error);
                    }
                    _user = value;
                }
                }
        }

        /// <summary>
        /// Vouchers read.
        /// </summary>
        public int VoucherRead { get { return JobLinesTotal().Count; } }

        /// <summary>
        /// Vouchers Rejected.
        /// </summary>
        public int VoucherRejected { get { return JobLinesRejected().Count; } }

        /// <summary>
        /// Vouchers Out Of Date.
        /// </summary>
        public int VoucherOutOfDate { get { return JobLinesOutOfDate().Count; } }

        /// <summary>
        /// Vouchers Accepted.
        /// </summary>
        public int VoucherAccepted { get { return JobLinesValid().Count; } }

        /// <summary>
        /// Amount Out Of Date
        /// </summary>
        public double AmountOutOfDate {
            get
            {
                // Sums are rounded to two decimals, e.g. 3.1 + 2.2 gives 5.3 instead of
                // 5.300000000000001.
                return Math.Round(JobLinesOutOfDate().Sum(s => s.Voucher.Value), 2);
            }
        }

        /// <summary>
        /// Amount Accepted
        /// </summary>
        public double AmountAccepted
        {
            get
            {
                return Math.Round(JobLinesValid().Sum(x => x.Voucher.Value), 2);
            }
        }

        #endregion

        /// <summary>
        /// Add a voucher to the job. It instantiate the JobLine.
        /// </summary>
        /// <param name="voucher">Voucher instance to be added to the job.</param>
        /// <returns>JobLine added to the job.</returns>
        public JobLine AddVoucher(Voucher voucher)
        {

            if (User == null)
            {
                throw new EasyScanException(Errors.JobUnknowUser, EasyScanExceptionType.Error);
            }

            if (voucher == null)
            {
                string msg = Errors.AddVoucherNull;
                log.Error(msg);
                throw new ArgumentNullException(msg);
            }

            JobLine jobline = new JobLine();
            jobline.User = User;
            jobline.IsErased = false;
            jobline.Date = DateTime.Now;

            jobline.Voucher = voucher;

            // The line is added before validation, so it stays in the job even if the reader then
            // throws.
            JobLines.Add(jobline);

            // Details must be fetched first: it normalizes the Id used as the duplicate key and
            // sets the status checked next.
            this.VoucherValidation(voucher, jobline.Date);

            // Counting comes before the status check so a second copy already sees a count of 2
            // and is marked Redundant; the first copy stays as it was.
            AddJobLineToDictionary(voucher.Id, jobline.IsErased);

            this.JobLineValidation(jobline);

            log.Debug("Voucher was added successfully. ");

            return jobline;
        }

        /// <summary>
        /// Add vouchers from a file. It instantiate the JobLine.
        /// </summary>
        /// <remarks>Used when selecting an old job.</remarks>
        /// <param name="filePath">File path of the job file.</param>
        /// <returns>A list of JobLines that were added to the job.</returns>
        public IList<JobLine> AddVouchersFromFile(string filePath)
        {

            if (User == null)
            {
                throw new EasyScanException(Errors.JobUnknowUser, EasyScanExceptionType.Error);
            }

            if (String.IsNullOrEmpty(filePath))
            {
                string msg = Errors.AddVouchersFilePathNullOrEmpty;
                log.Error(msg);
                throw new ArgumentNullException(msg);
            }


            // Lines are read with the current date and user, then validated the same way as
            // scanned vouchers.
            JobRepository jobRepository = new JobRepository(filePath);

            IList<JobLine> jobLines = jobRepository.GetJobLines(DateTime.Now, User);

            // Validate and add
            foreach (JobLine jbLn in jobLines)
            {
                JobLines.Add(jbLn);

                this.VoucherValidation(jbLn.Voucher, jbLn.Date);

                AddJobLineToDictionary(jbLn.Voucher.Id, jbLn.IsErased);

                this.JobLineValidation(jbLn);
            }
            log.Debug("List of vouchers was added successfully. ");

            return jobLines;
        }

        /// <summary>
        /// Mark the last joblines as erased.
        /// </summary>
        /// <returns>The modified JobLine</returns>
        public JobLine DeleteLastVoucher()
        {
            // Only non-erased lines are considered, so repeated calls erase earlier lines one by
            // one; returns null when none remain.
            IList<JobLine> jobLines = JobLinesTotal();

            if (jobLines.Count > 0)
            {
                JobLine jbLn = jobLines.Last();
                jbLn.IsErased = true;

                // Lowers the duplicate count, but lines already marked Redundant keep that status.
                RemoveJobLineFromDictionary(jbLn.Voucher.Id);
                return jbLn;

            }

            return null;

        }

        /// <summary>
        /// Load job from data by filepath property.
        /// </summary>
        /// <remarks>More generic than Get, because it does not need a job reference as input. Used when reading an old job.</remarks>
        public void Load()
        {
            JobRepository jobRepository = new JobRepository(_filepath);

            // The repository fills JobLines; they are then checked in file order, so the first
            // copy of a voucher is the one not marked Redundant.
            jobRepository.Get(this);

            // Validate and add to list the necessary informations.
            foreach (JobLine jbLn in JobLines)
            {
                this.VoucherValidation(jbLn.Voucher, jbLn.Date);

                AddJobLineToDictionary(jbLn.Voucher.Id, jbLn.IsErased);

                this.JobLineValidation(jbLn);
            }

        }

        /// <summary>
        /// Get only the accepted job lines from job lines.
        /// </summary>
        /// <returns>Job lines that are not erased and with an accepted status.</returns>
        public IList<JobLine> GetAcceptedJobLines()
        {
            // List of accepted job lines.
            return (from jobLine in JobLines
                    where !jobLine.IsErased &&
                        (jobLine.Status.Equals(JobLineStatus.Valid) ||
                         jobLine.Status.Equals(JobLineStatus.OutOfDate))
                    select jobLine).ToList();
        }

        /// <summary>
        /// Create a closed job from old job.
        /// </summary>
        public void Close()
        {
            JobRepository jobRepository = new JobRepository(_filepath);

            // The repository closes the current lines first; the job is then emptied and saved
            // empty under the same path.
            jobRepository.Close(this);

            JobLines = new List<JobLine>();
            _countJobLines = new Dictionary<string, int>();

            jobRepository.Save(this);
        }

        /// <summary>
        /// Clear old jobs.
        /// </summary>
        public void ClearOldJobs()
        {
            JobRepository jobRepository = new JobRepository(_filepath);

            jobRepository.ClearOldJobs();
        }

        #region ISerializable Members

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            foreach (PropertyInfo propertyInfo in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                info.AddValue(propertyInfo.Name, propertyInfo.GetValue(this, null));
            }
        }

        #endregion

        #region BaseEntity<Job> members

        public override void  Save()
        {
            JobRepository jobRepository = new JobRepository(_filepath);

            jobRepository.Save(this);
        }

        public override IList<String> Validate()
        {
           var sb = new StringBuilder();

           var results = new List<String>();
           
           if (sb.Length != 0)
            {
                log.Error(sb.ToString());
            }

           // Validate all the job lines
           foreach (JobLine jbLn in GetAcceptedJobLines())
            {
                results.AddRange(jbLn.Validate());
            }

            return results;

        }


        #endregion

        #region Helper Methods

        /// <summary>
        /// Get joblines that are out of date.
        /// </summary>
        /// <returns></returns>
        private IList<JobLine> JobLinesOutOfDate()
        {
            try
            {
                return (from w in this.JobLines where w.Status.Equals(JobLineStatus.OutOfDate) && !w.IsErased select w).ToList();
            }

            catch (Exception ex)
            {
                log.Error("Get out-of-date joblines error. ", ex);
                return new List<JobLine>();
            }

        }

        /// <summary>
        /// Get joblines that are valid.
        /// </summary>
        /// <returns></returns>
        private IList<JobLine> JobLinesValid()
        {
            try
            {
                return (from w in this.JobLines where w.Status.Equals(JobLineStatus.Valid) && !w.IsErased select w).ToList();
            }

            catch (Exception ex)
            {
                log.Error("Get valid joblines error. ", ex);
                return new List<JobLine>();
            }

        }

        /// <summary>
        /// Get joblines that are rejected.
        /// </summary>
        /// <returns></returns>
        private IList<JobLine> JobLinesRejected()
        {
            try
            {
                // Rejected means any status other than Valid or OutOfDate: Invalid, NonManaged and
                // Redundant.
                return
                    (from w in JobLines
                     where
                         !w.Status.Equals(JobLineStatus.Valid) && !w.Status.Equals(JobLineStatus.OutOfDate) && !w.IsErased
                         select w).ToList();
            }
            catch (Exception ex)
            {
                log.Error("Get rejected joblines error. ", ex);
                return new List<JobLine>();
            }
        }

        /// <summary>
        /// Get joblines that are not erased.
        /// </summary>
        /// <returns></returns>
        private IList<JobLine> JobLinesTotal()
        {
            try
            {
                return (from w in this.JobLines where !w.IsErased select w).ToList();
            }
            catch (Exception ex)
            {
                log.Error("Get not erased joblines error. ", ex);
                return new List<JobLine>();
            }
        }

        /// <summary>
        //  Validate a voucher. All alerts and errors, later the jobline of it should have
        // a status Valid or Invalid even.
        /// </summary>
        /// <param name="voucher">Voucher to be validated.</param>
        /// <param name="jobLineDate">Jobline Date.</param>
        private void VoucherValidation(Voucher voucher, DateTime jobLineDate)
        {
            if (voucher == null)
            {
                string msg = Errors.AddVoucherNull;
                log.Error(msg);
                throw new ArgumentNullException(msg);
            }

            // Check if voucher is not empty. Please note that it also needed to check again on the details,
            // because it is a public method. (The dll would have trow an exception in this code.)
            if (String.IsNullOrWhiteSpace(voucher.Id))
            {
                string msg = Errors.VoucherIdCantBeNullOrEmpty;
                log.Error(msg);
                // A blank Id is stopped here because the reader would fail on it.
                throw new NullReferenceException(msg);
            }

            voucher.SetVoucherDetails(jobLineDate);

            // More validations, hardly to happen. (Dll error on validation will be catch.)
            if (voucher.Validate().Count != 0)
            {
                const string msg = "Try to add invalid voucher to job. ";
                log.Debug(msg);
                return;
            }
            log.DebugFormat("Set status of the voucher to {0}", voucher.Status);
        }

        /// <summary>
        /// Validate a JobLine.
        /// </summary>
        /// <param name="jobLine"></param>
        private void JobLineValidation(JobLine jobLine)
        {
            if (jobLine == null)
            {
                string msg = Errors.JobLineIsNull;
                log.Error(msg);
                throw new ArgumentNullException(msg);
            }

            int count;

            // Checks run in priority order: unreadable, unmanaged, duplicate, then expired; a line
            // gets only the first that applies.
            if (jobLine.Voucher.Status != VoucherStatus.Normal)
            {
                jobLine.Status = JobLineStatus.Invalid;
            }

            else if (!IsVoucherManaged(jobLine.Voucher.VoucherType))
            {
                jobLine.Status = JobLineStatus.NonManaged;
            }

            else if (_countJobLines.TryGetValue(jobLine.Voucher.Id, out count) && count > 1)
            {
                jobLine.Status = JobLineStatus.Redundant;
            }
            else if (!jobLine.Voucher.IsValidForAffiliate)
            {
                jobLine.Status = JobLineStatus.OutOfDate;
            }
            else
            {
                jobLine.Status = JobLineStatus.Valid;
            }

            log.DebugFormat("Set status of the jobline to {0}", jobLine.Status);
        }

        private bool IsVoucherManaged(int voucherType)
        {
            // The master list and company profile are loaded on first use and reused by later
            // checks.
            var masterCollection = MasterVouchersCollection.Instance;

            if (!masterCollection.IsLoaded)
            {
                masterCollection.Load();
            }


            var comp = Company.Instance;

            if (!comp.IsLoaded)
            {
                comp.Load();
            }

                bool isManaged = false;

                // Check if the contracts, are directed accepting the voucher type speccified.
                // If not check if any master voucher exists that it accept the voucher type specified (not the master itself).
                // And check if this contracts accept the mastervouchers found.
                if (comp.Contracts.Any(x => int.Parse(x.AcceptedVoucherType) == voucherType))
                {
                    isManaged = true;
                }
                else
                {

                    // Masters are matched to contracts by comparing the type as text, not as a
                    // number.
                    var masters =
                        masterCollection.MasterVouchers.Where(
                            x => comp.Contracts.Any(y => y.AcceptedVoucherType == x.MasterVoucherType))
                            .ToArray();

                    // A type is also managed when a master accepted by a contract lists it among
                    // its other products; the master type alone does not qualify here.
                    var acceptedVouchers = masters.SelectMany(x => x.OtherAcceptedProducts).Distinct();

                    isManaged = acceptedVouchers.Any(x => int.Parse(x) == voucherType);

                }

                return isManaged;
        }

        /// <summary>
        /// Add a vouchers to dictionary.
        /// </summary>
        /// <param name="voucherId">VoucherId.</param>
        /// <param name="isErased">Is erased?</param>
        private void AddJobLineToDictionary(String voucherId, bool isErased)
        {
            if (_countJobLines == null)
            {
                _countJobLines = new Dictionary<string, int>();
            }

            // Erased lines are not counted, so they never make another line a duplicate.
            if (!isErased)
            {
                if (!_countJobLines.ContainsKey(voucherId))
                {
                    _countJobLines[voucherId] = 1;
                }
                else
                {
                    _countJobLines[voucherId] += 1;
                }
            }
        }

        /// <summary>
        /// Remove a voucher from dictionary.
        /// </summary>
        /// <param name="voucherId"></param>
        private void RemoveJobLineFromDictionary(string voucherId)
        {
            if (_countJobLines == null)
            {
                _countJobLines = new Dictionary<string, int>();
            }

            // An Id never counted is recorded as zero rather than going negative.
            if (!_countJobLines.ContainsKey(voucherId))
            {
                _countJobLines[voucherId] = 0;
            }
            else
            {
                _countJobLines[voucherId] -= 1;
            }

        }


        #endregion


    }
}
