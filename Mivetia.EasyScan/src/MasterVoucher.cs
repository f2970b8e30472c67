/*
 * Describes one master voucher type: its code, its display name and the codes of the other
 * products it accepts. The properties can be set only inside the class, by the constructor or by
 * deserialization. Serialization writes and reads every public instance property by name through
 * reflection.
 */
namespace Mivetia.EasyScan
{
    using log4net;
    using System;
    using System.Reflection;
    using System.Runtime.Serialization;
    using System.Collections.Generic;
    using Mivetia.EasyScan.Resources;

    [Serializable]
    public class MasterVoucher : ISerializable
    {
        private static ILog log = LogManager.GetLogger(typeof(MasterVoucher));

        public MasterVoucher(string masterVoucherType, string masterVoucherName, IList<string> otherAcceptedProducts)
        {
            MasterVoucherType = masterVoucherType;

            MasterVoucherName = masterVoucherName;

            // A null list becomes an empty one, so OtherAcceptedProducts is not null after this
            // constructor.
            OtherAcceptedProducts = otherAcceptedProducts ?? new List<string>();
        }

        protected MasterVoucher(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                string message = "Info cannot be null";
                log.Error(message);
                throw new ArgumentNullException(message);
            }

            PropertyInfo[] properties = this.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);

            // There is no CanWrite filter here: every public instance property is read back under
            // the name GetObjectData wrote it with.
            foreach (var currentProperty in properties)
            {
                currentProperty.SetValue(this, info.GetValue(currentProperty.Name, currentProperty.PropertyType), null);
            }
        }

        /// <summary>
        /// Writes each public instance property under its own name, and the constructor above reads
        /// by those same names.
        /// </summary>
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            PropertyInfo[] properties = this.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);

            foreach (var currentProperty in properties)
            {
                info.AddValue(currentProperty.Name, currentProperty.GetValue(this, null));
            }
        }

        public string MasterVoucherType
        {
            get;
            private set;
        }

        public string MasterVoucherName
        {
            get;
            private set;
        }

        public IList<string> OtherAcceptedProducts
        {
            get;
            private set;
        }
    }
}
