/*
 * Holds the master voucher list in one shared instance, fills it through MasterVoucherRepository,
 * and picks which master vouchers cover a set of job lines. Serialization writes every public
 * instance property by name, and the protected constructor sets back the writable ones. IsLoaded
 * turns true only after Load or deserialization.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using log4net;
using Mivetia.EasyScan.Data.Repository;

namespace Mivetia.EasyScan
{
    [Serializable]
    public class MasterVouchersCollection
        : ISerializable
    {
        #region Attributes

        private static readonly ILog log = LogManager.GetLogger(typeof(MasterVouchersCollection));

        private bool _isLoaded;

        #endregion

        #region Construct & Initialize

        /// <summary>
        /// Created when the type is initialized, so Instance normally returns it directly; the null
        /// check there takes no lock.
        /// </summary>
        private static MasterVouchersCollection _masterVouchersCollection = new MasterVouchersCollection();

        public static MasterVouchersCollection Instance
        {
            get
            {
                if (_masterVouchersCollection == null)
                {
                    _masterVouchersCollection = new MasterVouchersCollection();
                }
                return _masterVouchersCollection;
            }
        }

        #endregion

        #region Properties

        public IList<MasterVoucher> MasterVouchers
        {
            get;
            set;
        }

        #endregion

        #region Accessors & Mutators

        public bool IsLoaded
        {
            get { return this._isLoaded; }
        }

        #endregion

        #region Constructor

        private MasterVouchersCollection()
        {
            MasterVouchers = new List<MasterVoucher>();

            _isLoaded = false;
        }

        /// <summary>
        /// Restores every public instance property that has a setter by name, so each one written
        /// by GetObjectData must be readable here with the same type.
        /// </summary>
        protected MasterVouchersCollection(SerializationInfo info, StreamingContext context)
            : this()
        {
            if (info == null)
            {
                string errorMsg = "Info cannot be null";
                log.Error(errorMsg);
                throw new ArgumentNullException(errorMsg);
            }

            PropertyInfo[] properties = this.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);

            // IsLoaded is written by GetObjectData but skipped here as it has no setter; _isLoaded
            // is set directly below.
            foreach (PropertyInfo property in properties.Where(x => x.CanWrite))
            {
                property.SetValue(this, info.GetValue(property.Name, property.PropertyType), null);
            }

            _isLoaded = true;
        }

        #endregion

        #region Methods

        public void Load()
        {
            var repository = new MasterVoucherRepository();

            repository.Get(this);

            // Set only after Get returns, so a Get that throws leaves IsLoaded false.
            _isLoaded = true;
        }

        /// <summary>
        /// Get the master vouchers inside the known JobLines
        /// </summary>
        public IList<MasterVoucher> GetMasterVouchersForJobLines(IList<JobLine> joblines)
        {
            List<MasterVoucher> masterVouchers = null;

            Company company = Company.Instance;

            // Starts with master vouchers that some contract accepts, compared as strings, and
            // whose type, parsed as an int, equals some line's voucher type. For example, a master
            // voucher of type "12" is taken when a contract accepts "12" and a line has voucher
            // type 12. int.Parse throws on a non-numeric type.
            masterVouchers = (from x in MasterVouchers
                              where company.Contracts.Any(y =>
                                                    y.AcceptedVoucherType == x.MasterVoucherType &&
                                                        joblines.Any(z => z.Voucher.VoucherType == int.Parse(x.MasterVoucherType)))
                              select x).Distinct().ToList();

            bool loop = true;
            while (loop)
            {
                // A line counts as covered when a selected master voucher has the line's voucher
                // type either as its own type or among its other accepted products.
                var notMasterVoucherJobLine = (from x in joblines
                                               where !masterVouchers.Any(y =>
                                                                         (int.Parse(y.MasterVoucherType) == x.Voucher.VoucherType) ||
                                                                         y.OtherAcceptedProducts.Any(z => int.Parse(z) == x.Voucher.VoucherType)
                                                                        )
                                               select x).ToList();

                if (notMasterVoucherJobLine.Count > 0)
                {
                    // Each pass adds one unselected, contract-accepted master voucher whose other
                    // accepted products include an uncovered line's type, so the uncovered set
                    // shrinks and the loop ends. If none qualifies, First throws
                    // InvalidOperationException.
                    masterVouchers.Add(MasterVouchers.First(x => company.Contracts.Any(y =>
                                                                        y.AcceptedVoucherType == x.MasterVoucherType &&
                                        !masterVouchers.Any(z => z.MasterVoucherType == x.MasterVoucherType) &&
                                        notMasterVoucherJobLine.Any(v => x.OtherAcceptedProducts.Any(w => int.Parse(w) == v.Voucher.VoucherType)))));
                }
                else
                {
                    loop = false;
                }
            }

            // With no job lines nothing is selected and the list comes back empty.
            return masterVouchers;
        }

        #endregion

        #region Deserialization

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Writes each public instance property under its own name, read-only ones included;
            // the deserializing constructor reads them back by the same names.
            PropertyInfo[] properties = this.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);

            foreach (PropertyInfo property in properties)
            {
                info.AddValue(property.Name, property.GetValue(this, null));
            }
        }
        #endregion
    }
}
