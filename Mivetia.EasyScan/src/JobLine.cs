using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using Mivetia.EasyScan.Resources;
using log4net;

namespace Mivetia.EasyScan
{
    /// <summary>
    /// JobLine class.
    /// It represents the voucher scanned by a user of EasyScan.
    /// It is used either in a new job or an old job.
    /// </summary>
    [Serializable]
    public class JobLine : BaseEntity<JobLine>, ISerializable
    {
        /// <summary>
        /// Logger for this type only.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(JobLine));

        /// <summary>
        /// Date of the jobline.
        /// </summary>
        public DateTime Date { get; set; }

        /// <summary>
        /// User.
        /// </summary>
        public User User { get; set; }

        /// <summary>
        /// JobLine status.
        /// </summary>
        public JobLineStatus Status { get; set; }

        /// <summary>
        /// Voucher of jobline.
        /// </summary>
        public Voucher Voucher { get; set; }

        /// <summary>
        /// Is erased.
        /// </summary>
        public bool IsErased { get; set; }

        /// <summary>
        /// Default contructor.
        /// </summary>
        public JobLine()
        {

        }

        /// <summary>
        /// Contruct a jobline with an id.
        /// </summary>
        /// <param name="id">Id of the jobline.</param>
        public JobLine(string id):base(id){}

        /// <summary>
        /// Constructor with serialization info.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected JobLine(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                const string msg = "Info cannot be null";
                log.Error(msg);
                throw new ArgumentNullException(msg);
            }

            foreach (PropertyInfo propertyInfo in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                propertyInfo.SetValue(this, info.GetValue(propertyInfo.Name, propertyInfo.PropertyType), null);
            }

        }

        #region BaseEntity

        public override void Save()
        {
            throw new NotImplementedException();
        }

        public override IList<string> Validate()
        {
            var sb = new StringBuilder();

            var results = new List<String>();

            // Check if the date is not greater than now.
            if (this.Date != default(DateTime) && this.Date > DateTime.Now)
            {
                var msg = Errors.JobLineDateGreaterThanNow;
                sb.AppendLine(msg);
                results.Add(msg);
            }

            if (sb.Length != 0)
            {
                log.Error(sb.ToString());
            }

            // A missing Voucher or User is reported as a message.
            var voucherResults = Voucher != null ? Voucher.Validate() : new List<string> { string.Format(Errors.EntityCantBeNull, typeof(Voucher).Name) };

            if (voucherResults.Count != 0)
            {
                results.AddRange(voucherResults);
            }

            // User errors are added after voucher errors, so messages keep that order.
            var userResults = User != null ? User.Validate() : new List<string> { Errors.JobUserIsNullOrInvalid };

            if (userResults.Count != 0)
            {
                results.AddRange(userResults);
            }


            return results;
        }
        #endregion
        #region ISerializable Members

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            foreach (PropertyInfo propertyInfo in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                info.AddValue(propertyInfo.Name, propertyInfo.GetValue(this, null));
            }
        }

        #endregion
    }
}
