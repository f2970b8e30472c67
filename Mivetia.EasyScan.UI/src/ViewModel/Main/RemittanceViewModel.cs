/*
 * Builds and prints the remittance slip for one contract type of the current job. The constructor
 * makes sure the shared company and master voucher data are loaded. It keeps the master vouchers
 * that match the job's accepted lines and offers one contract type text per master voucher,
 * selecting the first. PrintCommand, also reached through the menu, looks up the master voucher
 * for the selected text and keeps the job lines of its voucher types. It then draws the next
 * sequence number for the contract's affiliate number and hands the body, footer and last-page
 * models to PdfHelper. Load and print failures are reported through HandleException and are not
 * rethrown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Mivetia.EasyScan.Data;
using Mivetia.EasyScan.UI.Helpers;
using Mivetia.EasyScan.UI.Models.PDF;
using Mivetia.EasyScan.UI.Resources.Remittance;
using Mivetia.EasyScan.UI.ViewModel.Menu;
using Mivetia.EasyScan.UI.ViewModel.Report;
using ZXing;
using ZXing.Common;

namespace Mivetia.EasyScan.UI.ViewModel.Main
{
    /// <summary>
    /// Prints the remittance slip of one contract of the job: its accepted and out-of-date
    /// vouchers, numbered per affiliate number.
    /// </summary>
    public class RemittanceViewModel : LocalizedModelBase<RemittanceLabels>
    {
        #region Attributes

        /// <summary>
        /// Dates on the slip use a fixed day-first pattern with the invariant culture, so they do
        /// not follow the chosen UI language.
        /// </summary>
        private const string DateFormat = "dd/MM/yyyy";
        private const string DateTimeFormat = "dd/MM/yyyy HH:mm:ss";
        /// <summary>
        /// Put in front of the PNG bytes so the barcode images can be used as data URIs in the PDF
        /// models.
        /// </summary>
        private const string Base64PngPrefix = "data:image/png;base64,";

        /// <summary>
        /// The job's accepted lines feed both the contract type list at construction and the
        /// printed slip, which reads them again on each print.
        /// </summary>
        private Job _job;

        /// <summary>
        /// Shared company instance. Its contracts give the affiliate number, and its address fields
        /// give the company details block.
        /// </summary>
        private Company _company;

        /// <summary>
        /// Shared master voucher catalogue, loaded here on first use if no one has loaded it yet.
        /// </summary>
        private MasterVouchersCollection _masterVouchers;

        /// <summary>
        /// Master vouchers matching the job's accepted lines, fixed at construction. PrintAction
        /// looks the selected contract type up here.
        /// </summary>
        private List<MasterVoucher> _masterVouchersAvailable;

        /// <summary>
        /// Set while PrintAction runs, so a second print request arriving meanwhile returns at
        /// once. It is cleared after the try/catch, whether or not printing succeeded.
        /// </summary>
        private bool _isPrinting;

        private MenuViewModel _menu;

        /// <summary>
        /// Distinct, sorted texts from GetContractTypeText. The view's choice is matched back to a
        /// master voucher by comparing these texts.
        /// </summary>
        private ObservableCollection<string> _contractTypes;
        private string _selectedContractType;
        private RelayCommand _printCommand;

        #endregion

        #region Constructor

        /// <summary>
        /// Load failures are reported and construction goes on with whatever the shared collections
        /// hold, so the window can still open.
        /// </summary>
        public RemittanceViewModel(Job currentJob)
            : base(new RemittanceLabels())
        {
            _company = Company.Instance;

            if (!_company.IsLoaded)
            {
                try
                {
                    _company.Load();
                }
                catch (Exception e)
                {
                    this.HandleException(e);
                }
            }

            _job = currentJob;
            _masterVouchers = MasterVouchersCollection.Instance;

            if (!_masterVouchers.IsLoaded)
            {
                try
                {
                    _masterVouchers.Load();
                }
                catch (Exception e)
                {
                    this.HandleException(e);
                }
            }

            _printCommand = new RelayCommand(this.PrintAction);

            _menu = new MenuViewModel();

            // Builds the menu entries from the current language's labels; OnChangedLanguage calls
            // this again.
            this.RefreshMenu();

            // Only master vouchers relevant to the job's accepted lines are offered as contract
            // types.
            _masterVouchersAvailable = _masterVouchers.GetMasterVouchersForJobLines(_job.GetAcceptedJobLines()).ToList();

            // Distinct merges master vouchers that produce the same text. OrderBy sorts the texts
            // with the current culture's string comparison.
            var contractTypes = _masterVouchersAvailable
              .Select(x => GetContractTypeText(x))
              .Distinct()
              .OrderBy(x => x)
              .ToList();

            ContractTypes = new ObservableCollection<string>(contractTypes);
            // Null when no master voucher matched; PrintAction then does nothing.
            SelectedContractType = ContractTypes.FirstOrDefault();
        }

        #endregion

        #region Properties

        public MenuViewModel Menu
        {
            get
            {
                return _menu;
            }
        }

        public ObservableCollection<string> ContractTypes
        {
            get
            {
                return _contractTypes;
            }

            set
            {
                // Compares references, so assigning the same collection again raises no
                // notification.
                if (value != _contractTypes)
                {
                    _contractTypes = value;
                    RaisePropertyChanged("ContractTypes");
                }
            }
        }

        public string SelectedContractType
        {
            get
            {
                return _selectedContractType;
            }

            set
            {
                // String inequality compares values, so setting an equal text raises no
                // notification.
                if (value != _selectedContractType)
                {
                    _selectedContractType = value;
                    RaisePropertyChanged("SelectedContractType");
                }
            }
        }

        #endregion

        #region Print

        public RelayCommand PrintCommand
        {
            get
            {
                return _printCommand;
            }
        }

        private void PrintAction()
        {
            // Matched by text. When two master vouchers give the same text, the first one in the
            // list wins.
            var masterVoucher = _masterVouchersAvailable.FirstOrDefault(x => GetContractTypeText(x) == SelectedContractType);

            // Returns silently when a print is already under way, or when nothing is selected or
            // matched.
            if (_isPrinting || masterVoucher == null)
            {
                return;
            }

            _isPrinting = true;

            try
            {
                // A line belongs to the slip when its voucher type equals the master voucher type
                // or any of its other accepted products. Both codes are parsed with int.Parse, so
                // a non-numeric code throws and the catch below reports it.
                var jobLines = _job.GetAcceptedJobLines()
                  .Where(x => int.Parse(masterVoucher.MasterVoucherType) == x.Voucher.VoucherType || masterVoucher.OtherAcceptedProducts.Any(y => int.Parse(y) == x.Voucher.VoucherType))
                  .ToList();
                // The lines are split by status into the two tables of the slip.
                var acceptedJobLines = jobLines.Where(x => x.Status == JobLineStatus.Valid).ToList();
                var outOfDateJobLines = jobLines.Where(x => x.Status == JobLineStatus.OutOfDate).ToList();

                // First throws when no company contract accepts this master voucher type; the
                // exception is reported and nothing is printed. The contract Id serves as the
                // affiliate number.
                var affiliateNumber = _company.Contracts.First(x => x.AcceptedVoucherType == masterVoucher.MasterVoucherType).Id;
                // Each print uses up one value of the affiliate number's sequence, which is saved
                // in the configuration file even if building the PDF fails later.
                var sequenceId = new SequenceManager(ConfigurationHelper.ConfigurationFile).GetNextValue(affiliateNumber).ToString(CultureInfo.InvariantCulture);

                var pdfModel = new RemittanceReportModel()
                {
                    HeaderTitle = RemittanceLabels.HeaderTitle,
                    HeaderContractType = GetContractTypeText(masterVoucher),
                    LogoBase64Source = ReportViewModel.GetMivetiaLogoBase64(),
                    AffiliateNumberCellHeader = RemittanceLabels.AffiliateNumberCellHeader,
                    RemittanceNumberColumnHeader = RemittanceLabels.RemittanceNumberColumnHeader,
                    SequenceIdColumnHeader = RemittanceLabels.SequenceIdColumnHeader,
                    DateOfDispatchColumnHeader = RemittanceLabels.DateOfDispatchColumnHeader,
                    TotalVoucherColumnHeader = RemittanceLabels.TotalVoucherColumnHeader,
                    TotalAmountColumnHeader = RemittanceLabels.TotalAmountColumnHeader,
                    RemittanceDetailsLabel = RemittanceLabels.RemittanceDetailsLabel,
                    AcceptedResultsLabel = RemittanceLabels.AcceptedResultsLabel,
                    OutOfDateResultsLabel = RemittanceLabels.OutOfDateResultsLabel,
                    NumberColumnHeader = RemittanceLabels.NumberColumnHeader,
                    ValueColumnHeader = RemittanceLabels.ValueColumnHeader,
                    AmountColumnHeader = RemittanceLabels.AmountColumnHeader,
                    AffiliateNumberText = affiliateNumber,
                    SequenceIdText = sequenceId,
                    DateOfDispatchText = DateTime.Now.ToString(DateFormat, CultureInfo.InvariantCulture),
                    // Both lists are sent with the slip, so the totals count the out-of-date vouchers
                    // too.
                    TotalVoucherText = jobLines.Count.ToString(CultureInfo.InvariantCulture),
                    TotalAmountText = ReportViewModel.GetCurrencyValueAsString(GetAmount(jobLines)),
                    CompanyDetailsText = GetCompanyDetails(),
                    AcceptedResults = GetResults(acceptedJobLines),
                    OutOfDateResults = GetResults(outOfDateJobLines)
                };

                // The BIOS number label format receives the affiliate number and the sequence id
                // as its two arguments.
                var footer = new RemittanceReportFooterModel()
                {
                    GeneratedAt = string.Format("{0} {1}", RemittanceLabels.FooterDateLabel, DateTime.Now.ToString(DateTimeFormat, CultureInfo.InvariantCulture)),
                    Paging = RemittanceLabels.FooterPageLabel,
                    FooterBIOSNumberLabel = string.Format(RemittanceLabels.FooterBIOSNumberLabel, affiliateNumber, sequenceId)
                };

                // The two barcodes encode the same affiliate number and sequence id that appear in
                // the header and footer.
                var last = new RemittanceLastModel()
                {
                    CompanyStampColumnHeader = RemittanceLabels.CompanyStampColumnHeader,
                    ReceivedWithoutControlColumnHeader = RemittanceLabels.ReceivedWithoutControlColumnHeader,
                    DateColumnHeader = RemittanceLabels.DateColumnHeader,
                    AffiliateInfoLabel = RemittanceLabels.AffiliateInfoLabel,
                    BarCode1Base64Source = GetBarCodeBase64(affiliateNumber),
                    BarCode2Base64Source = GetBarCodeBase64(sequenceId)
                };

                // The second model slot is not used for this report, so it is typed object and
                // passed as null.
                var pdfHelper = new PdfHelper(PdfType.Remittance);
                pdfHelper.Transform<RemittanceReportModel, object, RemittanceReportFooterModel, RemittanceLastModel>(pdfModel, null, footer, last);
            }
            catch (Exception e)
            {
                this.HandleException(e);
            }

            // Reached after success or after a handled failure, which releases the guard for the
            // next print.
            _isPrinting = false;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Uses the localized ContractTypeFormat, with the type code as the first argument and the
        /// name as the second.
        /// </summary>
        private string GetContractTypeText(MasterVoucher masterVoucher)
        {
            return string.Format(RemittanceLabels.ContractTypeFormat, masterVoucher.MasterVoucherType, masterVoucher.MasterVoucherName);
        }

        /// <summary>
        /// One row per face value, in ascending value order.
        /// </summary>
        private List<RemittanceResultModel> GetResults(List<JobLine> jobLines)
        {
            // Groups by exact voucher value. For example, vouchers worth 5, 5 and 10 give rows (2,
            // 5, 10) and (1, 10, 10).
            return jobLines
              .GroupBy(x => x.Voucher.Value)
              .OrderBy(x => x.Key)
              .Select(x => new RemittanceResultModel()
              {
                  Number = x.Count().ToString(CultureInfo.InvariantCulture),
                  Value = ReportViewModel.GetCurrencyValueAsString(x.Key),
                  Amount = ReportViewModel.GetCurrencyValueAsString(GetAmount(x))
              })
              .ToList();
        }

        private double GetAmount(IEnumerable<JobLine> jobLines)
        {
            // Sums as double and rounds to two decimals, so 0.1 + 0.2 gives 0.3 and not
            // 0.30000000000000004.
            return Math.Round(jobLines.Sum(x => x.Voucher.Value), 2);
        }

        private string GetCompanyDetails()
        {
            // Phone and fax become null when blank. The postal code and city line is trimmed, so
            // it becomes empty when both parts are empty.
            var details = new List<string>()
            {
                _company.Name,
                _company.Street1,
                _company.Street2,
                string.Format("{0} {1}", _company.PostalCode, _company.City).Trim(),
                string.IsNullOrWhiteSpace(_company.Phone) ? null : string.Format(RemittanceLabels.CompanyPhoneFormat, _company.Phone),
                string.IsNullOrWhiteSpace(_company.Fax) ? null : string.Format(RemittanceLabels.CompanyFaxFormat, _company.Fax),
                _company.ExtraInfo
            };

            // Blank entries are dropped, so missing address parts leave no empty lines.
            return string.Join(Environment.NewLine, details.Where(x => !string.IsNullOrWhiteSpace(x)));
        }

        private string GetBarCodeBase64(string text)
        {
            // Code 128 image of 250 by 60 pixels with a 10 pixel margin.
            var writer = new BarcodeWriter
            {
                Format = BarcodeFormat.CODE_128,
                Options = new EncodingOptions { Width = 250, Height = 60, Margin = 10 }
            };

            // The bitmap and the stream are disposed once the Base64 text is built.
            using (var bitmap = writer.Write(text))
            using (var stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Png);

                return string.Format("{0}{1}", Base64PngPrefix, Convert.ToBase64String(stream.ToArray()));
            }
        }

        private void RefreshMenu()
        {
            // Cleared first so that rebuilding after a language change does not duplicate the
            // entries.
            _menu.ClearMenuElements();

            _menu.AddMenuElement(RemittanceMenuLabels.PrintRemittance, () => { this.PrintCommand.Execute(null); }, false);
            // The last argument places Close at the bottom. RemittanceView closes its window when
            // it receives CLOSE_WINDOW.
            _menu.AddMenuElement(RemittanceMenuLabels.CloseWindowMenu, () => { Messenger.Default.Send(new NotificationMessage("CLOSE_WINDOW")); }, true);
        }

        #endregion

        #region Override methods

        /// <summary>
        /// The base raises the Labels change first, then the menu texts are rebuilt in the new
        /// language.
        /// </summary>
        protected override void OnChangedLanguage()
        {
            base.OnChangedLanguage();

            this.RefreshMenu();
        }

        #endregion
    }
}
