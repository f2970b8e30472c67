/*
 * Login user entity that can be serialized and validated but not saved. Serialization reflects
 * over all public instance properties, inherited ones included, writing each by name in
 * GetObjectData and setting each back in the protected constructor. Validate gathers every failed
 * rule into one list and logs them together.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection;
using log4net;
using System.Runtime.Serialization;

namespace Mivetia.EasyScan
{
    [Serializable]
    public class User : BaseEntity<User>, ISerializable
    {
        #region Attributes

        private static ILog log = LogManager.GetLogger(typeof(User));

        #endregion

        #region Properties
        /// <summary>
        /// Username (Login)
        /// </summary>
        public string UserName
        {
            get;
            set;
        }

        #endregion

        #region Constructor

        public User()
        { }

        public User(string id)
            : base(id)
        { }

        /// <summary>
        /// Runs the base parameterless constructor, then sets every public instance property with
        /// no setter filter, so each one must be settable and present in the serialized data or the
        /// restore throws.
        /// </summary>
        protected User(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                string errorMsg = "Info cannot be null";
                log.Error(errorMsg);
                throw new ArgumentNullException(errorMsg);
            }

            PropertyInfo[] properties = this.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);

            foreach (PropertyInfo property in properties)
            {
                property.SetValue(this, info.GetValue(property.Name, property.PropertyType), null);
            }
        }

        #endregion

        #region Methods

        public override void Save()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The checks run independently, so one name can yield several messages; the StringBuilder
        /// only feeds the single log entry.
        /// </summary>
        public override IList<string> Validate()
        {
            //Common validations
            StringBuilder sb = new StringBuilder();
            List<string> errors = new List<string>();

            //UserName
            if (String.IsNullOrEmpty(this.UserName))
            {
                string errorMsg = Mivetia.EasyScan.Resources.Errors.UserNameNullOrEmpty;
                sb.AppendLine(errorMsg);
                errors.Add(errorMsg);
            }
            //UserName as Barcode
            if (Voucher.IsVoucherNumber(this.UserName))
            {
                // Added when Voucher.IsVoucherNumber accepts the name as a voucher number.
                string errorMsg = Mivetia.EasyScan.Resources.Errors.UserNameAsBarcode;
                sb.AppendLine(errorMsg);
                errors.Add(errorMsg);
            }
            //UserName with ';'
            if (!String.IsNullOrEmpty(this.UserName) && UserName.Contains(';'))
            {
                // Guarded by the emptiness test so a null name does not reach Contains.
                string errorMsg = Mivetia.EasyScan.Resources.Errors.UserNameWithSemiColon;
                sb.AppendLine(errorMsg);
                errors.Add(errorMsg);
            }

            if (sb.Length > 0)
            {
                log.Error(sb.ToString());
            }

            // An empty list means the user passed every check.
            return errors;
        }

        #endregion

        #region Deserialization

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            PropertyInfo[] properties = this.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);

            foreach (PropertyInfo property in properties)
            {
                info.AddValue(property.Name, property.GetValue(this, null));
            }
        }
        #endregion
    }
}
