/*
 * Holds the single in-process company record: its address fields plus lists of contracts and
 * users. Callers reach it through Instance, fill it with Load from a CompanyRepository, edit it,
 * check it with Validate and write it with Save. IsLoaded reports whether Load or deserialization
 * has filled it since creation or since the last ResetCompany. AddContract accepts a contract only
 * if its voucher type appears in MasterVouchersCollection.Instance, and loads that list first if
 * it is not yet loaded. Serialization uses reflection over the public instance properties in both
 * directions.
 */
namespace Mivetia.EasyScan
{
    using log4net;
    using System;
    using System.Linq;
    using System.Text;
    using System.Reflection;
    using System.Runtime.Serialization;
    using System.Collections.Generic;
    using Mivetia.EasyScan.Resources;
    using Mivetia.EasyScan.Exceptions;
    using Mivetia.EasyScan.Data.Repository;


    [Serializable]
    public class Company : BaseEntity<Company>, ISerializable
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(Company));

        /// <summary>
        /// Backing field for Instance. It is created on first read and then reused for every later
        /// read.
        /// </summary>
        private static Company _company;

        /// <summary>
        /// Set by Load and by the serialization constructor, and cleared by ResetCompany. The other
        /// constructors start it false.
        /// </summary>
        private bool _isLoaded;

        public static Company Instance
        {
            get
            {
                if (_company == null)
                {
                    _company = new Company();
                }

                return _company;
            }
        }

        public string Name { get; set; }
        public string Street1 { get; set; }
        public string Street2 { get; set; }
        public string PostalCode { get; set; }
        public string City { get; set; }
        public string Phone { get; set; }
        public string Fax { get; set; }
        public string ExtraInfo { get; set; }

        public IList<Contract> Contracts { get; set; }
        public IList<User> Users { get; set; }
        public bool IsLoaded { get { return _isLoaded; } }

        /// <summary>
        /// Private, so instances come only from Instance, the id constructor or deserialization.
        /// Both lists start empty, so Add calls never meet a null list.
        /// </summary>
        private Company()
        {
            _isLoaded = false;
            Users = new List<User>();
            Contracts = new List<Contract>();
        }

        /// <summary>
        /// Runs this() first, so Users is already an empty list here; Contracts is then replaced by
        /// another empty list.
        /// </summary>
        private Company(string id)
            : this()
        {
            _isLoaded = false;
            Id = id;
            Contracts = new List<Contract>();
        }

        /// <summary>
        /// Runs this() first so lists exist, then overwrites every public property that has a setter
        /// from the serialized data; the read-only IsLoaded is skipped.
        /// </summary>
        protected Company(SerializationInfo info, StreamingContext context)
            : this()
        {
            if (info == null)
            {
                string message = "Info cannot be null";
                log.Error(message);
                throw new ArgumentNullException(message);
            }

            PropertyInfo[] properties = this.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);

            // info.GetValue throws SerializationException when a name is absent from the stream,
            // so the stream must hold every writable public property.
            foreach (var currentProperty in properties.Where(x => x.CanWrite))
            {
                currentProperty.SetValue(this, info.GetValue(currentProperty.Name, currentProperty.PropertyType), null);
            }

            // The state came from serialized data, so the instance counts as loaded without a call
            // to Load.
            _isLoaded = true;
        }

        /// <summary>
        /// Checks run in a fixed order. Missing arguments (null contract, empty voucher type, empty
        /// id) throw ArgumentNullException, and the business rules after them throw
        /// EasyScanException of type Warning. The contract is added only when every check passes.
        /// </summary>
        public void AddContract(Contract contract)
        {
            if (contract == null)
            {
                var message = Errors.AddEmptyContract;
                log.Error(message);

                throw new ArgumentNullException(message);
            }

            if (string.IsNullOrEmpty(contract.AcceptedVoucherType))
            {
                var message = Errors.AddContractAcceptedVoucherNullOrEmpty;
                log.Error(message);

                throw new ArgumentNullException(message);
            }

            if (string.IsNullOrEmpty(contract.Id))
            {
                var message = Errors.AddContractIdNullOrEmpty;
                log.Error(message);

                throw new ArgumentNullException(message);
            }
            // The master list is loaded here only when it reports not loaded, before any
            // comparison against it.
            var masterList = MasterVouchersCollection.Instance;
            if (!masterList.IsLoaded)
            {
                masterList.Load();
            }

            //Adding a contract with same id as the existing in the company
            if (Contracts.Where(x => x.Id == contract.Id).Count() > 0)
            {
                log.Debug("Try to add an existing contract.");
                throw new EasyScanException(Errors.AddExistingContract, EasyScanExceptionType.Warning);
            }

            // Each voucher type can back at most one contract. If a contract of type "A" exists,
            // adding another contract of type "A" under a new id stops here with
            // AddExistingProductType.
            if (Contracts.Where(x => x.AcceptedVoucherType == contract.AcceptedVoucherType).Count() > 0)
            {
                log.Debug("Try to add an existing product.");
                throw new EasyScanException(Errors.AddExistingProductType, EasyScanExceptionType.Warning);
            }

            //Adding a contract with voucher type id which is not in the list
            var masterVoucher = masterList.MasterVouchers.FirstOrDefault(x => x.MasterVoucherType == contract.AcceptedVoucherType);

            // The lookup is an exact, case-sensitive string match on MasterVoucherType.
            if (masterVoucher == null)
            {
                log.Debug("The voucher type for the contract isn't a master voucher type.");
                throw new EasyScanException(Errors.AddWrongProductType, EasyScanExceptionType.Warning);
            }

            Contracts.Add(contract);

            log.Debug("Contract was added successfully. ");
        }

        /// <summary>
        /// No checks are made. GetUser uses this to register the users it creates.
        /// </summary>
        public void AddUser(User user)
        {
            Users.Add(user);
        }

        /// <summary>
        /// Matches user names ignoring case, by lowering both sides. When nothing matches, a new
        /// User with only this name is created, added to Users and returned, so a result is always
        /// returned. For example, with "Admin" stored, "ADMIN" returns that user, while "Scanner"
        /// adds and returns a new user.
        /// </summary>
        public User GetUser(string username)
        {
            User user;
            if (Users.FirstOrDefault(x => x.UserName.ToLower() == username.ToLower()) != null)
            {
                user = Users.Where(w => w.UserName.ToLower() == username.ToLower()).Single();
            }
            else
            {
                user = new User();
                user.UserName = username;
                AddUser(user);
            }

            return user;

        }

        /// <summary>
        /// Loads the company settings from the repository
        /// </summary>
        public void Load()
        {
            // repo.Get(this) fills this same instance in place. The flag is set only after Get
            // returns, so a Get that throws leaves IsLoaded unchanged.
            CompanyRepository repo = new CompanyRepository();
            repo.Get(this);
            _isLoaded = true;
        }

        /// <summary>
        /// Blanks the eight text fields to empty strings and clears IsLoaded, but leaves Contracts
        /// and Users as they are. A following Validate reports CompanyNameNullOrEmpty until Name is
        /// set again.
        /// </summary>
        public void ResetCompany()
        {
            this.Name = String.Empty;
            this.Street1 = String.Empty;
            this.Street2 = String.Empty;
            this.PostalCode = String.Empty;
            this.City = String.Empty;
            this.Phone = String.Empty;
            this.Fax = String.Empty;
            this.ExtraInfo = String.Empty;
            this._isLoaded = false;
        }

        #region ISerializable Members
        /// <summary>
        /// Writes every public instance property under its own name, including the read-only
        /// IsLoaded. The serialization constructor reads back only the writable ones.
        /// </summary>
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            PropertyInfo[] properties = this.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);

            foreach (var currentProperty in properties)
            {
                info.AddValue(currentProperty.Name, currentProperty.GetValue(this, null));
            }
        }
        #endregion

        #region BaseEntity Members

        /// <summary>
        /// Hands this instance to a new CompanyRepository; Validate is not called here.
        /// </summary>
        override public void Save()
        {
            CompanyRepository repo = new CompanyRepository();
            repo.Save(this);
        }

        /// <summary>
        /// Collects all error messages into one list, and an empty result means the company, its
        /// contracts and its users all passed. Only the company's own errors are also logged,
        /// joined into one log entry.
        /// </summary>
        override public IList<string> Validate()
        {
            var sb = new StringBuilder();
            var validation = new List<string>();

            if (string.IsNullOrEmpty(Name))
            {
                var error = Errors.CompanyNameNullOrEmpty;
                sb.AppendLine(error);
                validation.Add(error);
            }
            
            // ';' is the separator CsvHelper splits columns on. The else-if chain stops at the
            // first field found holding one, checking City, ExtraInfo, Fax, Name, Phone,
            // PostalCode, Street1 and Street2 in that order. So at most one SemiColonInsideText
            // entry is added, however many fields contain it.
            if (!string.IsNullOrWhiteSpace(City) && City.Contains(';'))
            {
                var error = Errors.SemiColonInsideText;
                sb.AppendLine(error);
                validation.Add(error);
            }
            else
            if (!string.IsNullOrWhiteSpace(ExtraInfo) && ExtraInfo.Contains(';'))
            {
                var error = Errors.SemiColonInsideText;
                sb.AppendLine(error);
                validation.Add(error);
            }
            else
            if (!string.IsNullOrWhiteSpace(Fax) && Fax.Contains(';'))
            {
                var error = Errors.SemiColonInsideText;
                sb.AppendLine(error);
                validation.Add(error);
            }
            else
            if (!string.IsNullOrWhiteSpace(Name) && Name.Contains(';'))
            {
                var error = Errors.SemiColonInsideText;
                sb.AppendLine(error);
                validation.Add(error);
            }
            else
            if (!string.IsNullOrWhiteSpace(Phone) && Phone.Contains(';'))
            {
                var error = Errors.SemiColonInsideText;
                sb.AppendLine(error);
                validation.Add(error);
            }
            else
            if (!string.IsNullOrWhiteSpace(PostalCode) && PostalCode.Contains(';'))
            {
                var error = Errors.SemiColonInsideText;
                sb.AppendLine(error);
                validation.Add(error);
            }
            else
            if (!string.IsNullOrWhiteSpace(Street1) && Street1.Contains(';'))
            {
                var error = Errors.SemiColonInsideText;
                sb.AppendLine(error);
                validation.Add(error);
            }
            else
            if (!string.IsNullOrWhiteSpace(Street2) && Street2.Contains(';'))
            {
                var error = Errors.SemiColonInsideText;
                sb.AppendLine(error);
                validation.Add(error);
            }


            // sb mirrors only the company-level entries. Contract and user errors added below are
            // not logged here.
            if (sb.Length > 0) log.Error(sb.ToString());

            // Child errors follow the company's own errors: contracts first, then users, each in
            // list order.
            foreach (var c in Contracts)
            {
                validation.AddRange(c.Validate());
            }

            foreach (var item in Users)
            {
                validation.AddRange(item.Validate());
            }

            return validation;
        }

        #endregion
    }
}
