/*
 * Stores a company and its contracts in a CSV file in the configured profile folder and reads them
 * back. Save repeats the company fields on one row per contract, with the contract id in the first
 * column and the accepted voucher type in the last. Get takes the company fields from the first
 * row and builds a contract from each row whose two contract columns are both filled. Notify, the
 * config observer callback, rebuilds the helper when the profile path changes. Failures while
 * writing or reading are logged and rethrown wrapped in EasyScanException.
 */
using System;
using log4net;
using System.Collections.Generic;
using System.Linq;
using Mivetia.EasyScan.Data.Serialize;
using Mivetia.EasyScan.Resources;
using Mivetia.EasyScan.Exceptions;

namespace Mivetia.EasyScan.Data.Repository
{
    /// <summary>
    /// Repository for the company data.
    /// </summary>
    public sealed class CompanyRepository : Repository<Company>
    {
        /// <summary>
        /// Define the file name of the company file.
        /// </summary>
        private const string DEFAULT_FILE_NAME = "company.dat";

        /// <summary>
        /// Logger 
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(CompanyRepository));

        /// <summary>
        /// Default header for the csv file.
        /// </summary>
        private static readonly String[] DEFAULT_FILE_HEADER = new[]
        {
            "contract", "company_name", "street_1", "street_2", "postal_code", "city", "phone", "fax","Extra info", "voucher_type"
        };


        #region Constructors

        /// <summary>
        /// Default constructir.
        /// </summary>
        public CompanyRepository() {
            // Order matters here: FilePath combines Path with the file name, so both must be set
            // before the helper is built from it.
            Path = Config.Default.ProfilePath;
            FileName = DEFAULT_FILE_NAME;
            CsvHelper = new CsvHelper(FilePath, DEFAULT_FILE_HEADER);
        }

        #endregion   
        
        /// <summary>
        /// Save the company name.
        /// </summary>
        /// <param name="entity">Company instance.</param>
        public override void Save(Company entity)
        {
            if (entity == null)
            {
                string msg = Errors.EntityCantBeNull;
                log.Error(msg);
                throw new ArgumentNullException(msg);
            }

            // Any validation message makes this throw a warning EasyScanException, so nothing is
            // stamped or written for an invalid company; because it sits before the try, that
            // exception reaches the caller unwrapped.
            ValidationResult(this.Validate(entity));

            if (entity.CreateDate == default(DateTime))
            {
                entity.CreateDate = DateTime.Now;
            }

            entity.ModifyDate = DateTime.Now;

            // When only the modifying user is set, it is also recorded as the creator; an existing
            // creator is kept.
            if (entity.CreateUser == null && entity.ModifyUser != null)
            {
                entity.CreateUser = entity.ModifyUser;
            }

            try
            {

                // Each row must follow the column order of DEFAULT_FILE_HEADER, since Get reads
                // the fields back by position: a company with two contracts gives two rows that
                // differ only in columns 0 and 9.
                var arrangedContracts = new List<string[]>();

                // Arrange an empty contract
                if (entity.Contracts.Count == 0)
                {
                    // This row keeps the company's address stored when it has no contracts; its
                    // blank id and voucher type make Get skip it as a contract.
                    arrangedContracts.Add(
                        new[]

                    {
                        String.Empty, entity.Name, entity.Street1, entity.Street2, entity.PostalCode, entity.City,
                        entity.Phone, entity.Fax, entity.ExtraInfo, String.Empty
                    }
                        );
                }
                // Arrange each contract
                foreach (var contract in entity.Contracts)
                {
                    arrangedContracts.Add(
                        new[]

                    {
                        contract.Id, entity.Name, entity.Street1, entity.Street2, entity.PostalCode, entity.City,
                        entity.Phone, entity.Fax, entity.ExtraInfo, contract.AcceptedVoucherType
                    }
                        );
                }

                // Writes made through the same helper instance are serialized by this lock.
                lock (CsvHelper)
                {
                    // Write csv file using helper.
                    CsvHelper.WriteCsv(arrangedContracts);
                }
                log.Debug("Serialization done.");

            }
            catch (Exception ex)
            {
                log.Error("Error when serialized object. ", ex);
                throw new EasyScanException(Errors.SaveCompanyError, ex, EasyScanExceptionType.Error);
            }

        }


        /// <summary>
        /// Get the company name from file.
        /// </summary>
        /// <param name="company">Company instance.</param>
        public override void Get(Company company)
        {
            try
            {
                List<string[]> contracts = CsvHelper.ReadCsv(true).ToList();


                // The contract list is replaced before reading, so contracts already on the
                // instance are dropped rather than duplicated.
                company.Contracts = new List<Contract>();
                for (int i = 0; i < contracts.Count; i++)
                {
                    // Company fields come from the first row only, which Save repeats on every
                    // row; an empty file leaves them unchanged and the contract list empty.
                    if (i == 0)
                    {
                        company.Name = contracts[i][1];
                        company.Street1 = contracts[i][2];
                        company.Street2 = contracts[i][3];
                        company.PostalCode = contracts[i][4];
                        company.City = contracts[i][5];
                        company.Phone = contracts[i][6];
                        company.Fax = contracts[i][7];
                        company.ExtraInfo = contracts[i][8];
                    }

                    // A row with fewer than ten columns throws here or above, and that error is
                    // wrapped below as a load error.
                    if (!String.IsNullOrWhiteSpace(contracts[i][0]) && !String.IsNullOrWhiteSpace(contracts[i][9]))
                    {
                        company.AddContract(
                            new Contract
                                {
                                    Id = contracts[i][0],
                                    AcceptedVoucherType = contracts[i][9]
                                });
                    }
                }

            }
            catch (Exception ex)
            {
                log.Error(
                    "Error when trying to get account from file. See inner exception for more details.",
                    ex);
                throw new EasyScanException(Errors.LoadCompanyError, ex, EasyScanExceptionType.Error);
            }
        }

        /// <summary>
        /// Validate the company instance.
        /// </summary>
        /// <param name="entity">Company instance.</param>
        /// <returns>A list of exceptions even if there is none.</returns>
        public override IList<String> Validate(Company entity)
        {
            return entity.Validate();
        }

        /// <summary>
        /// Refresh and reload resources.
        /// </summary>
        public override void Notify()
        {
            // The helper is rebuilt only when the path has changed; the file name stays the same.
            if (Path != Config.Default.ProfilePath)
            {
                Path = Config.Default.ProfilePath;
                CsvHelper = new CsvHelper(FilePath, DEFAULT_FILE_HEADER);
            }
        }
    }
}
