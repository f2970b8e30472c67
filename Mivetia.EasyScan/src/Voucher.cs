/*
 * Describes a scanned voucher identified by its Id text. SetVoucherDetails passes that Id and a
 * date to the EasyScan wrapper, which fills value, currency, validity flags and type through ref
 * parameters and returns a status code; a Normal status also reduces the Id to its digits.
 * IsVoucherNumber runs the same lookup to test arbitrary text, and serialization copies every
 * public instance property by name through reflection.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Text.RegularExpressions;
using log4net;
using Mivetia.EasyScan.Exceptions;
using Mivetia.EasyScan.Wrapper;
using Mivetia.EasyScan.Resources;

namespace Mivetia.EasyScan
{
    

    /// <summary>
    /// Voucher class
    /// It represents a voucher of EasyScan.
    /// </summary>
    [Serializable]
    public class Voucher : BaseEntity<Voucher>, ISerializable
    {
        
        private static readonly ILog log = LogManager.GetLogger(typeof(Voucher));

        /// <summary>
        /// Default constructor.
        /// </summary>
        protected Voucher() { }

        /// <summary>
        /// Construct a voucher with an id.
        /// </summary>
        /// <param name="id">Id of the voucher.</param>
        public Voucher(string id) : base(id)  { }

        /// <summary>
        /// Constructor with serialization info.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected Voucher(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                const string msg = "Info cannot be null";
                log.Error(msg);
                throw new ArgumentNullException(msg);
            }

            // The base parameterless constructor has already set both dates to now; stored values
            // replace them, and a property missing from info makes GetValue throw.
            foreach (PropertyInfo propertyInfo in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                propertyInfo.SetValue(this, info.GetValue(propertyInfo.Name, propertyInfo.PropertyType), null);
            }

        }

        #region properties

        /// <summary>
        /// Value of the voucher.
        /// </summary>
        public double Value { get; set; }

        /// <summary>
        /// Currency id.
        /// </summary>
        public int Currency { get; set; }

        /// <summary>
        /// Is the voucher valid for beneficiary.
        /// </summary>
        public bool IsValidForBeneficiary { get; set; }

        /// <summary>
        /// Is the voucher valid for affiliate.
        /// </summary>
        public bool IsValidForAffiliate { get; set; }

        /// <summary>
        /// Voucher Type
        /// </summary>
        public int VoucherType { get; set; }

        /// <summary>
        /// Voucher Status.
        /// </summary>
        public VoucherStatus Status { get; set; }


        #endregion

        /// <summary>
        /// Get more details about the voucher from EasyScan Library.
        /// </summary>
        public void SetVoucherDetails(DateTime date)
        {
            // All outputs start at zero and are passed by ref, so the wrapper overwrites whichever
            // of them it fills.
            double value = 0;
            int currency = 0;
            int validForBeneficiary = 0;
            int validForAffiliate = 0;
            int voucherType = 0;

            try
            {
                // The date goes as year, month and day digits formatted with the invariant
                // culture, so the text does not vary with the machine's regional settings.
                var result = EasyScanWrapper.GetOcrInfo(Id, date.ToString("yyyyMMdd", CultureInfo.InvariantCulture),
                                                         ref value, ref currency, ref validForBeneficiary,
                                                         ref validForAffiliate, ref voucherType);
                Value = value;
                Currency = currency;
                // Only the exact integer 1 becomes true; zero or any other code becomes false.
                IsValidForBeneficiary = validForBeneficiary == 1;
                IsValidForAffiliate = validForAffiliate == 1;
                VoucherType = voucherType;
                // The return code is cast directly, so a number with no named VoucherStatus member
                // is kept as it is rather than rejected.
                Status = (VoucherStatus)result;

             
                if(Status == VoucherStatus.Normal)
                {

                    // Separators are stripped only for a recognized voucher, for example 12-34 56
                    // becomes 123456; other statuses keep the scanned text.
                    Id = Regex.Replace(Id, "[^0-9]+", string.Empty);
                }
                
            }
            catch (Exception ex)
            {
                // Any failure inside the try, from the wrapper or the assignments, ends here; the
                // thrown exception carries only the resource message, with the original text in
                // the debug log.
                log.DebugFormat("Error when validating a voucher with the dll. {0}", ex.Message);
                throw new EasyScanException(Errors.AddVoucherDllError, EasyScanExceptionType.Error);
            }
        }


        public static bool IsVoucherNumber(string text)
        {
            // Blank text returns false without calling the wrapper; otherwise a wrapper failure
            // surfaces as EasyScanException rather than false.
            if (String.IsNullOrWhiteSpace(text))
                return false;

            Voucher numero = new Voucher(text);
            numero.SetVoucherDetails(DateTime.Now);

            return numero.Status == VoucherStatus.Normal;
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

        public override void Save()
        {
            throw new NotImplementedException();
        }

        public override IList<string> Validate()
        {
            IList<string> results = new List<string>();

            var sb = new StringBuilder();

            
            // Only the Id is checked; the message is logged at error level and also returned.
            if (String.IsNullOrWhiteSpace(Id))
            {
                var msg = Errors.VoucherIdCantBeNullOrEmpty;
                sb.AppendLine(msg);
                results.Add(msg);
            }

            if (sb.Length != 0)
            {
                log.Error(sb.ToString());
            }

            return results;
        }

    }
}
