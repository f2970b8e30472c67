/*
 * Reads the master voucher list from vouchers.dat under the configured application path into a
 * MasterVouchersCollection. Each line of the file becomes one MasterVoucher, whose display name
 * comes from the MasterVoucherLabels resources. The store is read-only: Save throws, and Validate
 * and Notify do nothing.
 */
namespace Mivetia.EasyScan.Data.Repository
{
    using Resources;
    using log4net;
    using System;
    using System.Linq;
    using Mivetia.EasyScan.Data.Serialize;
    using Mivetia.EasyScan.Exceptions;
    using System.Collections.Generic;

    public sealed class MasterVoucherRepository : Repository<MasterVouchersCollection>
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(MasterVoucherRepository));

        private const string DEFAULT_FILE_NAME = "vouchers.dat";

        public MasterVoucherRepository()
        {
            Path = Config.Default.AppPath;

            FileName = DEFAULT_FILE_NAME;

            // CsvHelper's constructor creates the target directory if it is absent, so building
            // this repository can touch the file system.
            CsvHelper = new CsvHelper(FilePath);
        }

        public override void Save(MasterVouchersCollection entity)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Read the saved MasterVoucherCollection
        /// </summary>
        /// <param name="entity">The entity which will be loaded with the data from the file.</param>
        /// <exception cref="EasyScanException">Thrown when the master voucher list cannot be loaded</exception>
        public override void Get(MasterVouchersCollection entity)
        {
            try
            {
                // Read with no header row, so the first line is data too. A missing file yields no
                // rows and leaves an empty MasterVouchers list.
                List<string[]> csvResult = CsvHelper.ReadCsv(false).ToList();

                entity.MasterVouchers = new List<MasterVoucher>();
                for (int i = 0; i < csvResult.Count; i++)
                {
                    string masterVoucherType = csvResult[i][0];
                    // The label key is "Type" plus the first column. A row "X;P;Q" looks up
                    // "TypeX" and keeps ["P","Q"] as the other accepted products; a missing
                    // resource gives a null name.
                    string masterVoucherName = MasterVoucherLabels.ResourceManager.GetString(string.Format("Type{0}", masterVoucherType));
                 
                    entity.MasterVouchers.Add(new MasterVoucher(masterVoucherType, masterVoucherName, csvResult[i].Skip(1).ToList()));
                }
            }
            catch (Exception ex)
            {
                log.Error("Error when trying to get the master vouchers from file. See inner exception for more details.", ex);
                // Any failure is logged and rethrown as an EasyScanException wrapping the
                // original. Entries added before the failure stay in entity.MasterVouchers.
                throw new EasyScanException(Errors.LoadMasterVouchersError, ex, EasyScanExceptionType.Error);
            }
        }

        public override IList<string> Validate(MasterVouchersCollection entity)
        {
            return new List<string>();
        }

        public override void Notify()
        {
        }

    }
}
