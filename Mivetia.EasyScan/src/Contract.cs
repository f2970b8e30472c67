/*
 * Holds a contract's id and the voucher type it accepts as text, on top of the identity and audit
 * fields inherited from the base entity. Serialization writes and reads every public instance
 * property under its own name through reflection, so the two loops must keep visiting the same
 * properties; Validate reports no messages for any contract.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using log4net;

namespace Mivetia.EasyScan
{
    /// <summary>
    /// Defines the class contract.
    /// </summary>
    [Serializable]
    public class Contract : BaseEntity<Contract>, ISerializable
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(Contract));

        /// <summary>
        /// Accepted Voucher type.
        /// </summary>
        public String AcceptedVoucherType { get; set; }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public Contract()
        {
        }

        /// <summary>
        /// Construct a contract with an id.
        /// </summary>
        /// <param name="id">Id of the contract.</param>
        public Contract(string id)
            : base(id)
        {            
        }

        /// <summary>
        /// Constructor with serialization info.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected Contract(SerializationInfo info, StreamingContext context)
            : this()
        {
            if (info == null)
            {
                const string msg = "Info cannot be null";
                log.Error(msg);
                throw new ArgumentNullException(msg);
            }

            // The this() call runs first and stamps both dates with now, then stored values
            // replace them. GetType() yields the runtime type, so a derived class's properties are
            // restored too, and a name absent from info makes GetValue throw.
            foreach (PropertyInfo propertyInfo in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                propertyInfo.SetValue(this, info.GetValue(propertyInfo.Name, propertyInfo.PropertyType), null);
            }

        }

        #region ISerializable Members

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            foreach (PropertyInfo propertyInfo in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                // Each value is stored under its property name, which is the key the deserializing
                // constructor looks up.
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
            return new List<string>();
        }
    }
}
