/*
 * Backs a report window over one job's accepted job lines. The constructor fills the from-date,
 * to-date, contract-type and user choice lists from those lines, picks an initial filter and runs
 * a first search. SearchAction copies the chosen filter into the _last* fields, filters the lines
 * through ApplyFilterToJobLines, and fills ReportModel.Results with counts and amounts per
 * contract type, either per user or as one group row. Each job line is credited to at most one
 * master voucher: lines are split by whether their voucher type is a master type, then each master
 * in turn takes its own type and its other accepted products out of those pools. Both print
 * actions build PDF models from the last search's filter; the detailed one re-runs the same
 * filtering with an extra split by voucher value.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Mivetia.EasyScan.UI.Models.PDF;
using Mivetia.EasyScan.UI.Models.Report;
using Mivetia.EasyScan.UI.Resources.Menu;
using Mivetia.EasyScan.UI.Resources.Report;
using Mivetia.EasyScan.UI.ViewModel.Menu;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using Mivetia.EasyScan.UI.Helpers;
using System.Windows.Controls;
using Mivetia.EasyScan.UI.Properties;
using System.Windows.Documents;
using System.Reflection;

namespace Mivetia.EasyScan.UI.ViewModel.Report
{
    public class ReportViewModel : LocalizedModelBase<ReportLabels>
    {
        /// <summary>
        /// Used for every date string shown, stored or compared here. It keeps whole seconds and
        /// uses the invariant culture, so list entries and filter values match as strings and parse
        /// back with ParseExact.
        /// </summary>
        private const string DateFormat = "dd/MM/yyyy HH:mm:ss";

        private Job _job;

        private Company _company;

        private MasterVouchersCollection _masterVouchers;

        private bool _isPrinting;

        // Parameters of filter
        private string _lastFromDateFilterValue;
        /// <summary>
        /// Like the other filter fields, this is written only by SearchAction. Printing and the
        /// detailed report therefore describe the filter of the last search, not combo changes made
        /// since.
        /// </summary>
        private string _lastToDateFilterValue;
        /// <summary>
        /// Holds either the default contract-type entry or the first two characters of the chosen
        /// entry.
        /// </summary>
        private string _lastContractTypeFilterValue;
        private string _lastUserFilterValue;

        /// <summary>
        /// Masters that apply to the job's accepted lines, computed once in the constructor and
        /// shared by the contract-type list and the master filtering.
        /// </summary>
        private List<MasterVoucher> _masterVouchersAvailable;

        private MenuViewModel _menu;

        private ReportModel _reportModel;
        private ObservableCollection<string> _fromDates;
        private ObservableCollection<string> _toDates;
        private ObservableCollection<string> _contractTypes;
        private ObservableCollection<string> _identifiers;
        private RelayCommand _searchCommand;
        private RelayCommand _printSummaryReportCommand;
        private RelayCommand _printDetailedReportCommand;

        /// <summary>
        /// Loads the shared company and master-voucher collections on first use. Load failures go
        /// to HandleException and construction continues. It then builds the choice lists, the
        /// initial filter and the commands, and runs one search.
        /// </summary>
        public ReportViewModel(Job currentJob)
            : base(new ReportLabels())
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

            _menu = new MenuViewModel();

            this.RefreshMenu();

            // Dates are formatted to whole seconds before Distinct, so lines within the same
            // second share one entry. Sorting parses them back because the day-first text order is
            // not chronological.
            var fromDates = _job.GetAcceptedJobLines()
              .Select(x => x.Date.ToString(DateFormat, CultureInfo.InvariantCulture))
              .Distinct()
              .OrderBy(x => DateTime.ParseExact(x, DateFormat, CultureInfo.InvariantCulture))
              .ToList();

            FromDates = new ObservableCollection<string>(fromDates);
            // Index 0 of each date list is a default label that the filter code treats as no
            // bound. Apart from that label, both lists hold the same dates, so any listed date can
            // be either bound.
            FromDates.Insert(0, ReportLabels.FromDateDefaultValue);

            ToDates = new ObservableCollection<string>(fromDates);
            ToDates.Insert(0, ReportLabels.ToDateDefaultValue);

            _masterVouchersAvailable = _masterVouchers.GetMasterVouchersForJobLines(_job.GetAcceptedJobLines()).ToList();

            // Each entry is ContractTypeFormat applied to type and name. SearchAction later keeps
            // only the first two characters of a chosen entry as the type code.
            var contractTypes = _masterVouchersAvailable
              .Select(x => string.Format(ReportLabels.ContractTypeFormat, x.MasterVoucherType, x.MasterVoucherName))
              .Distinct()
              .OrderBy(x => x)
              .ToList();

            ContractTypes = new ObservableCollection<string>(contractTypes);
            ContractTypes.Insert(0, ReportLabels.ContractTypeDefaultValue);

            var identifiers = _job.GetAcceptedJobLines()
              .Select(x => x.User.UserName)
              .Distinct()
              .OrderBy(x => x)
              .ToList();

            Identifiers = new ObservableCollection<string>(identifiers);
            Identifiers.Insert(0, ReportLabels.IdentifierDefaultValue);
            // Index 0 and index 1 are the two choices that filter no user. Index 0 gives one
            // result row per user and index 1 one aggregated row per contract type, so real user
            // names start at index 2.
            Identifiers.Insert(1, ReportLabels.IdentifierGroupValue);

            var joblines = _job.GetAcceptedJobLines();

            // When the last accepted line is dated today or later, the initial filter starts at
            // the earliest line date not before today's midnight. It ends at the last line's date
            // and selects the last line's user. First cannot fail here because the last line
            // itself passes the Where. Otherwise all four filters start at their default entries.
            if (joblines.Count > 0 && joblines.Last().Date >= DateTime.Today)
            {
                var fromDate = joblines
                  .Select(x => x.Date)
                  .Distinct()
                  .Where(x => x >= DateTime.Today)
                  .OrderBy(x => x)
                  .First()
                  .ToString(DateFormat, CultureInfo.InvariantCulture);

                var toDate = joblines.Last().Date.ToString(DateFormat, CultureInfo.InvariantCulture);

                _reportModel = new ReportModel()
                  .SetProperty(x => x.ContractType, this.ContractTypes[0])
                  .SetProperty(x => x.FromDate, fromDate)
                  .SetProperty(x => x.User, joblines.Last().User.UserName)
                  .SetProperty(x => x.ToDate, toDate);
            }
            else
            {
                _reportModel = new ReportModel()
                  .SetProperty(x => x.ContractType, this.ContractTypes[0])
                  .SetProperty(x => x.FromDate, this.FromDates[0])
                  .SetProperty(x => x.User, this.Identifiers[0])
                  .SetProperty(x => x.ToDate, this.ToDates[0]);
            }

            _searchCommand = new RelayCommand(this.SearchAction);
            _printSummaryReportCommand = new RelayCommand(this.PrintSummaryReportAction);
            _printDetailedReportCommand = new RelayCommand(this.PrintDetailedReportAction);

            // This first search fills Results and the _last* fields, both of which the print
            // actions read.
            this.SearchCommand.Execute(null);
        }

        public MenuViewModel Menu
        {
            get
            {
                return _menu;
            }
        }

        public ReportModel ReportModel
        {
            get
            {
                return _reportModel;
            }
        }

        /// <summary>
        /// Setters raise PropertyChanged only when a different collection instance is assigned.
        /// </summary>
        public ObservableCollection<string> FromDates
        {
            get
            {
                return _fromDates;
            }

            set
            {
                if (value != _fromDates)
                {
                    _fromDates = value;
                    RaisePropertyChanged("FromDates");
                }
            }
        }

        public ObservableCollection<string> ToDates
        {
            get
            {
                return _toDates;
            }

            set
            {
                if (value != _toDates)
                {
                    _toDates = value;
                    RaisePropertyChanged("ToDates");
                }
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
          if (value != _contractTypes)
          {
            _contractTypes = value;
            RaisePropertyChanged("ContractTypes");
          }
        }
      }

        public ObservableCollection<string> Identifiers
      {
        get
        {
          return _identifiers;
        }

        set
        {
          if (value != _identifiers)
          {
            _identifiers = value;
            RaisePropertyChanged("Identifiers");
          }
        }
      }

        public RelayCommand SearchCommand
        {
            get
            {
                return _searchCommand;
            }
        }

        /// <summary>
        /// Copies the filter, rebuilds Results, and uses the same master-claiming scheme as
        /// GetListDetailedResultModel.
        /// </summary>
        private void SearchAction()
        {
            _lastFromDateFilterValue = ReportModel.FromDate;
            _lastToDateFilterValue = ReportModel.ToDate;
            // The two characters are compared with MasterVoucherType in GetMasterVouchersAvailable
            // and ApplyFilterToJobLines. A master matches only when its type is exactly those two
            // characters.
            _lastContractTypeFilterValue = ReportModel.ContractType == ContractTypes[0] ? ReportModel.ContractType : ReportModel.ContractType.Substring(0, 2);
            _lastUserFilterValue = ReportModel.User;

            ReportModel.Results.Clear();

            var masterVouchersAvailable = GetMasterVouchersAvailable();
            var filteredJobLines = ApplyFilterToJobLines();

            // Lines whose voucher type equals some available master type go to the first pool; all
            // other lines go to the second.
            var tmpJobLinesWithMaster = GetJobLinesWithOrWithoutMaster(filteredJobLines, masterVouchersAvailable, true);
            var tmpJobLinesWithoutMaster = GetJobLinesWithOrWithoutMaster(filteredJobLines, masterVouchersAvailable, false);

            // Masters are visited in the order given by GetMasterVouchersAvailable. Removing
            // claimed lines means a line matching several masters counts only for the first.
            // Example: masters of types 10 and 20 that both list product 30 among their other
            // accepted products; a type-30 line is counted under type 10 only.
            foreach (var masterVoucher in masterVouchersAvailable)
            {
                var jobLinesWithMaster = GetJobLinesWithOrWithoutMaster(tmpJobLinesWithMaster, masterVoucher, true);
                var jobLinesWithoutMaster = GetJobLinesWithOrWithoutMaster(tmpJobLinesWithoutMaster, masterVoucher, false);

                jobLinesWithMaster.ForEach(x => tmpJobLinesWithMaster.Remove(x));
                jobLinesWithoutMaster.ForEach(x => tmpJobLinesWithoutMaster.Remove(x));

                // The merged list of master-type lines and other-product lines is the basis of
                // every count and amount below.
                jobLinesWithMaster.AddRange(jobLinesWithoutMaster);

                // In per-user mode a master with no claimed lines adds no row at all.
                if (ReportModel.User != Identifiers[1])
                {
                    var groupJobLinesByUser = jobLinesWithMaster
                      .GroupBy(x => new { x.User.UserName })
                      .Select(x => new
                      {
                          x.Key.UserName,
                          TotalAccepted = GetTotalAccepted(x),
                          AmountAccepted = GetAmountAccepted(x),
                          TotalOutOfDate = GetTotalOutOfDate(x),
                          AmountOutOfDate = GetAmountOutOfDate(x)
                      })
                      .OrderBy(x => x.UserName)
                      .ToList();

                    foreach (var groupJobLineByUser in groupJobLinesByUser)
                    {
                        ReportModel.Results.Add(
                          new ResultModel()
                            .SetProperty(x => x.ContractType, string.Format(ReportLabels.ContractTypeFormat, masterVoucher.MasterVoucherType, masterVoucher.MasterVoucherName))
                            .SetProperty(x => x.FromDate, ReportModel.FromDate)
                            .SetProperty(x => x.ToDate, ReportModel.ToDate)
                            .SetProperty(x => x.Identifier, groupJobLineByUser.UserName)
                            .SetProperty(x => x.NumberAccepted, groupJobLineByUser.TotalAccepted.ToString())
                            .SetProperty(x => x.TotalAccepted, GetCurrencyValueAsString(groupJobLineByUser.AmountAccepted))
                            .SetProperty(x => x.NumberOutOfDate, groupJobLineByUser.TotalOutOfDate.ToString())
                            .SetProperty(x => x.TotalOutOfDate, GetCurrencyValueAsString(groupJobLineByUser.AmountOutOfDate)));
                    }
                }
                else
                {
                    // In group mode every master gets one row, even when all four values are zero.
                    ReportModel.Results.Add(
                      new ResultModel()
                        .SetProperty(x => x.ContractType, string.Format(ReportLabels.ContractTypeFormat, masterVoucher.MasterVoucherType, masterVoucher.MasterVoucherName))
                        .SetProperty(x => x.FromDate, ReportModel.FromDate)
                        .SetProperty(x => x.ToDate, ReportModel.ToDate)
                        .SetProperty(x => x.Identifier, ReportLabels.IdentifierGroupText)
                        .SetProperty(x => x.NumberAccepted, GetTotalAccepted(jobLinesWithMaster).ToString())
                        .SetProperty(x => x.TotalAccepted, GetCurrencyValueAsString(GetAmountAccepted(jobLinesWithMaster)))
                        .SetProperty(x => x.NumberOutOfDate, GetTotalOutOfDate(jobLinesWithMaster).ToString())
                        .SetProperty(x => x.TotalOutOfDate, GetCurrencyValueAsString(GetAmountOutOfDate(jobLinesWithMaster))));
                }
            }
        }

        public RelayCommand PrintSummaryReportCommand
        {
            get
            {
                return _printSummaryReportCommand;
            }
        }

        private void PrintSummaryReportAction()
        {
            // Guards against a second print starting while one is in progress; the flag is set once
            // the models are built and cleared even after a failure because the exception is caught.
            if (!_isPrinting)
            {
                var footer = new ReportFooterModel()
                {
                    GeneratedAt = string.Format("{0} {1}", ReportLabels.SummaryReportDateLabel, DateTime.Now.ToString(DateFormat, CultureInfo.InvariantCulture)),
                    Paging = ReportLabels.SummaryReportPageLabel
                };

                // Search values come from the last search, so the PDF header describes the filter
                // that produced Results.
                var pdfModel = new SummaryReportBodyModel()
                {
                    Title = ReportLabels.SummaryReportHeaderTitle,
                    LogoBase64Source = GetMivetiaLogoBase64(),
                    ContractTypeSearchLabel = ReportLabels.ContractTypeLabel,
                    FromDateSearchLabel = ReportLabels.FromDateLabel,
                    IdentifierSearchLabel = ReportLabels.IdentifierLabel,
                    ToDateSearchLabel = ReportLabels.ToDateLabel,
                    ContractTypeColumnHeader = ReportLabels.ContractTypeColumn,
                    FromDateColumnHeader = ReportLabels.FromDateColumn,
                    ToDateColumnHeader = ReportLabels.ToDateColumn,
                    IdentifierColumnHeader = ReportLabels.IdentifierColumn,
                    NumberAcceptedColumnHeader = ReportLabels.NumberAcceptedColumn,
                    NumberOutOfDateColumnHeader = ReportLabels.NumberOutOfDateColumn,
                    TotalAcceptedColumnHeader = ReportLabels.TotalAcceptedColumn,
                    TotalOutOfDateColumnHeader = ReportLabels.TotalOutOfDateColumn,
                    ContractTypeSearchValue = _lastContractTypeFilterValue,
                    FromDateSearchValue = _lastFromDateFilterValue,
                    IdentifierSearchValue = _lastUserFilterValue,
                    ToDateSearchValue = _lastToDateFilterValue,
                    Results = ReportModel.Results
                      .Select(y => new SummaryReportResultModel()
                      {
                          ContractType = y.ContractType,
                          FromDate = y.FromDate,
                          Identifier = y.Identifier,
                          NumberAccepted = y.NumberAccepted,
                          NumberOutOfDate = y.NumberOutOfDate,
                          ToDate = y.ToDate,
                          TotalAccepted = y.TotalAccepted,
                          TotalOutOfDate = y.TotalOutOfDate
                      })
                      .ToList()
                };

                _isPrinting = true;
                try
                {
                    var pdfHelper = new PdfHelper(PdfType.SummaryReport);
                    pdfHelper.Transform<SummaryReportBodyModel, object, ReportFooterModel>(pdfModel, null, footer);
                }
                catch (Exception e)
                {
                    this.HandleException(e);
                }

                _isPrinting = false;
            }
        }

        public RelayCommand PrintDetailedReportCommand
    {
      get
      {
        return _printDetailedReportCommand;
      }
    }

        /// <summary>
        /// Unlike the summary, its rows are not copied from Results. GetListDetailedResultModel
        /// recomputes them from the last search's filter.
        /// </summary>
        private void PrintDetailedReportAction()
        {
            if (!_isPrinting)
            {
                var footer = new ReportFooterModel()
                {
                    GeneratedAt = string.Format("{0} {1}", ReportLabels.DetailedReportFooterDateLabel, DateTime.Now.ToString(DateFormat, CultureInfo.InvariantCulture)),
                    Paging = ReportLabels.DetailedReportFooterPageLabel
                };

                var pdfModel = new DetailedReportModel()
                {
                    Title = ReportLabels.DetailedReportHeaderTitle,
                    LogoBase64Source = GetMivetiaLogoBase64(),
                    PageTitle = ReportLabels.DetailedReportPageTitle,
                    FromToDateDescription = string.Format("{0} {1}",
                      _lastFromDateFilterValue == FromDates[0] ? ReportLabels.DetailedReportFromDateToDateDescriptionStartDefault : string.Format(ReportLabels.DetailedReportFromDateToDateDescriptionStart, _lastFromDateFilterValue),
                      _lastToDateFilterValue == ToDates[0] ?  ReportLabels.DetailedReportFromDateToDateDescriptionEndDefault : string.Format(ReportLabels.DetailedReportFromDateToDateDescriptionEnd, _lastToDateFilterValue)),
                    ContractTypeColumnHeader = ReportLabels.DetailedReportContractTypeColumnHeader,
                    IdentifierColumnHeader = ReportLabels.DetailedReportIdentifierColumnHeader,
                    AcceptedVoucherColumnHeader = ReportLabels.DetailedReportAcceptedVoucherColumnHeader,
                    AcceptedAmountColumnHeader = ReportLabels.DetailedReportAcceptedAmountColumnHeader,
                    NumberAcceptedColumnHeader = ReportLabels.DetailedReportNumberAcceptedColumnHeader,
                    TotalAcceptedColumnHeader = ReportLabels.DetailedReportTotalAcceptedColumnHeader,
                    NumberOutOfDateColumnHeader = ReportLabels.DetailedReportNumberOutOfDateColumnHeader,
                    TotalOutOfDateColumnHeader = ReportLabels.DetailedReportTotalOutOfDateColumnHeader,
                    ValueColumnHeader = ReportLabels.DetailedReportValueColumnHeader,
                    Results = GetListDetailedResultModel()
                };

                _isPrinting = true;
                try
                {
                    var pdfHelper = new PdfHelper(PdfType.DetailedReport);
                    pdfHelper.Transform<DetailedReportModel, object, ReportFooterModel>(pdfModel, null, footer);
                }
                catch (Exception e)
                {
                    this.HandleException(e);
                }

                _isPrinting = false;
            }
        }

        /// <summary>
        /// Index 0 means every available master; otherwise only masters whose type equals the
        /// stored two-character code. Ordering by the type string fixes which master claims shared
        /// lines in the loops.
        /// </summary>
        private List<MasterVoucher> GetMasterVouchersAvailable()
        {
            if (_lastContractTypeFilterValue == ContractTypes[0])
            {
                return _masterVouchersAvailable.OrderBy(x => x.MasterVoucherType).ToList();
            }
            else
            {
                return _masterVouchersAvailable.Where(x => x.MasterVoucherType == _lastContractTypeFilterValue).OrderBy(x => x.MasterVoucherType).ToList();
            }
        }

        /// <summary>
        /// Partitions lines by whether their voucher type equals the integer value of any given
        /// master type. int.Parse throws FormatException on a non-numeric type. Example: masters
        /// "10" and "20" put a type-10 line in the with list and a type-15 line in the without
        /// list. OrderBy is stable, so the user-name order from ApplyFilterToJobLines survives
        /// within each voucher type.
        /// </summary>
        private List<JobLine> GetJobLinesWithOrWithoutMaster(List<JobLine> joblines, List<MasterVoucher> masterVouchers, bool withMaster)
        {
            return
              (!withMaster) ? joblines
                .Where(x => !masterVouchers.Any(y => int.Parse(y.MasterVoucherType) == x.Voucher.VoucherType))
                .OrderBy(x => x.Voucher.VoucherType)
                .ToList()
              : joblines
                .Where(x => masterVouchers.Any(y => int.Parse(y.MasterVoucherType) == x.Voucher.VoucherType))
                .OrderBy(x => x.Voucher.VoucherType)
                .ToList();
        }

        /// <summary>
        /// For a single master, withMaster selects lines of the master's own type; otherwise it
        /// selects lines whose type appears in OtherAcceptedProducts. A line that matches neither
        /// for any master is never counted.
        /// </summary>
        private List<JobLine> GetJobLinesWithOrWithoutMaster(List<JobLine> joblines, MasterVoucher masterVoucher, bool withMaster)
        {
            return
              (!withMaster) ? joblines
                .Where(x => masterVoucher.OtherAcceptedProducts.Any(y => int.Parse(y) == x.Voucher.VoucherType))
                .OrderBy(x => x.Voucher.VoucherType)
                .ToList()
              : joblines
                .Where(x => x.Voucher.VoucherType == int.Parse(masterVoucher.MasterVoucherType))
                .OrderBy(x => x.Voucher.VoucherType)
                .ToList();
        }

        /// <summary>
        /// Only Valid lines count as accepted and only OutOfDate lines as out of date. Lines in any
        /// other status add to neither total.
        /// </summary>
        private int GetTotalAccepted(IEnumerable<JobLine> jobLines)
        {
            return jobLines.Where(x => x.Status == JobLineStatus.Valid).Count();
        }

        private double GetAmountAccepted(IEnumerable<JobLine> jobLines)
        {
            // Math.Round with two digits applies the default to-even rule at midpoints.
            return Math.Round(jobLines.Where(x => x.Status == JobLineStatus.Valid).Sum(x => x.Voucher.Value), 2);
        }

        private int GetTotalOutOfDate(IEnumerable<JobLine> jobLines)
        {
            return jobLines.Where(x => x.Status == JobLineStatus.OutOfDate).Count();
        }

        private double GetAmountOutOfDate(IEnumerable<JobLine> jobLines)
        {
            return Math.Round(jobLines.Where(x => x.Status == JobLineStatus.OutOfDate).Sum(x => x.Voucher.Value), 2);
        }

        /// <summary>
        /// Clearing first means repeated calls, such as from OnChangedLanguage, rebuild the three
        /// entries with current labels instead of appending duplicates.
        /// </summary>
        private void RefreshMenu()
        {
            _menu.ClearMenuElements();

            _menu.AddMenuElement(ReportMenuLabels.PrintSummaryReport, () => { this.PrintSummaryReportCommand.Execute(null); }, false);
            _menu.AddMenuElement(ReportMenuLabels.PrintDetailedReport, () => { this.PrintDetailedReportCommand.Execute(null); }, false);
            // Publishes a NotificationMessage with the text CLOSE_WINDOW on Messenger.Default;
            // every recipient registered for that message type receives it.
            _menu.AddMenuElement(ReportMenuLabels.CloseWindowMenu, () => { Messenger.Default.Send(new GalaSoft.MvvmLight.Messaging.NotificationMessage("CLOSE_WINDOW")); }, true);
        }

        /// <summary>
        /// Applies the stored filters in turn to the accepted lines. Each filter is skipped when
        /// its value is the default entry at index 0; the user filter is also skipped for index 1.
        /// The result is ordered by user name.
        /// </summary>
        private List<JobLine> ApplyFilterToJobLines()
        {
            var joblines = _job.GetAcceptedJobLines();

            if (FromDates[0] != _lastFromDateFilterValue)
            {
                joblines = joblines
                  .Where(x =>
                  {

                      // Truncating to whole seconds matches the precision of the filter strings.
                      // Example: a line at 10:15:30.700 becomes 10:15:30, so a from date of
                      // 10:15:30 keeps it.
                      long filteredJoblineDateNoSec = x.Date.Ticks - (x.Date.Ticks % TimeSpan.TicksPerSecond);
                      long filteredFromDateNoSec = DateTime.ParseExact(_lastFromDateFilterValue, DateFormat, CultureInfo.InvariantCulture).Ticks;

                      return filteredJoblineDateNoSec.CompareTo(filteredFromDateNoSec) >= 0;
                  })
                  .ToList();
            }

            if (ToDates[0] != _lastToDateFilterValue)
            {
                joblines = joblines
                  .Where(x =>
                  {
                      // Same truncation for the upper bound. A line at 10:15:30.700 with a to date
                      // of 10:15:30 is kept; untruncated, it would compare later and be dropped.
                      long filteredJoblineDateNoSec = x.Date.Ticks - (x.Date.Ticks % TimeSpan.TicksPerSecond);
                      long filteredToDateNoSec = DateTime.ParseExact(_lastToDateFilterValue, DateFormat, CultureInfo.InvariantCulture).Ticks;

                      return filteredJoblineDateNoSec.CompareTo(filteredToDateNoSec) <= 0;
                  }
                    ).ToList();
            }

            // A contract type keeps the lines of its master and of its other accepted products.
            if (ContractTypes[0] != _lastContractTypeFilterValue)
            {
                // Single throws when no available master, or more than one, has that type.
                var masterVoucher = _masterVouchersAvailable.Single(x => x.MasterVoucherType == _lastContractTypeFilterValue);

                joblines = joblines
                  .Where(w => int.Parse(masterVoucher.MasterVoucherType) == w.Voucher.VoucherType || masterVoucher.OtherAcceptedProducts.Any(x => int.Parse(x) == w.Voucher.VoucherType))
                  .ToList();
            }
            // A real user name keeps only that user's lines; both non-filtering entries keep every
            // user.
            if (Identifiers[0] != _lastUserFilterValue
                  && Identifiers[1] != _lastUserFilterValue )
            {
                joblines = joblines
                    .Where(w => w.User.UserName == _lastUserFilterValue)
                    .ToList();
            }

            return joblines.OrderBy(x => x.User.UserName).ToList();

        }

        /// <summary>
        /// Rebuilds the detailed rows from the last search's filter. In per-user mode the claiming
        /// scheme runs separately for each user, and a row is added for every user and master pair,
        /// including pairs with no lines. Users come out in name order because GroupBy keeps the
        /// first-seen order of the name-sorted lines. In group mode there is one row per master.
        /// </summary>
        private List<DetailedResultModel> GetListDetailedResultModel()
        {
            var results = new List<DetailedResultModel>();

            var masterVouchersAvailable = GetMasterVouchersAvailable();
            var joblines = ApplyFilterToJobLines();

            if (_lastUserFilterValue != Identifiers[1])
            {
                var usernames = joblines.GroupBy(x => new { x.User.UserName }).Select(x => new { UserName = x.Key.UserName, JobLines = x.ToList() }).ToList();

                foreach (var username in usernames)
                {
                    var tmpJobLinesWithMaster = GetJobLinesWithOrWithoutMaster(username.JobLines, masterVouchersAvailable, true);
                    var tmpJobLinesWithoutMaster = GetJobLinesWithOrWithoutMaster(username.JobLines, masterVouchersAvailable, false);

                    foreach (var masterVoucher in masterVouchersAvailable)
                    {
                        var jobLinesWithMaster = GetJobLinesWithOrWithoutMaster(tmpJobLinesWithMaster, masterVoucher, true);
                        var jobLinesWithoutMaster = GetJobLinesWithOrWithoutMaster(tmpJobLinesWithoutMaster, masterVoucher, false);

                        jobLinesWithMaster.ForEach(x => tmpJobLinesWithMaster.Remove(x));
                        jobLinesWithoutMaster.ForEach(x => tmpJobLinesWithoutMaster.Remove(x));

                        jobLinesWithMaster.AddRange(jobLinesWithoutMaster);

                        // Only the master's name is passed as the contract type, not the
                        // type-and-name text used in summary rows.
                        results.Add(GetDetailedResultModel(username.UserName, masterVoucher.MasterVoucherName, jobLinesWithMaster));
                    }
                }
            }
            else
            {
                var tmpJobLinesWithMaster = GetJobLinesWithOrWithoutMaster(joblines, masterVouchersAvailable, true);
                var tmpJobLinesWithoutMaster = GetJobLinesWithOrWithoutMaster(joblines, masterVouchersAvailable, false);

                foreach (var masterVoucher in masterVouchersAvailable)
                {
                    var jobLinesWithMaster = GetJobLinesWithOrWithoutMaster(tmpJobLinesWithMaster, masterVoucher, true);
                    var jobLinesWithoutMaster = GetJobLinesWithOrWithoutMaster(tmpJobLinesWithoutMaster, masterVoucher, false);

                    jobLinesWithMaster.ForEach(x => tmpJobLinesWithMaster.Remove(x));
                    jobLinesWithoutMaster.ForEach(x => tmpJobLinesWithoutMaster.Remove(x));

                    jobLinesWithMaster.AddRange(jobLinesWithoutMaster);

                    results.Add(GetDetailedResultModel(ReportLabels.IdentifierGroupText, masterVoucher.MasterVoucherName, jobLinesWithMaster));
                }
            }

            return results;
        }

        /// <summary>
        /// Produces one item per distinct voucher value, in ascending order of value, each with the
        /// counts and amounts of that value's lines. A value whose lines are neither Valid nor
        /// OutOfDate yields an item of zeros.
        /// </summary>
        private DetailedResultModel GetDetailedResultModel(string username, string contractType, List<JobLine> jobLines)
        {
            var result = new DetailedResultModel();

            result.Identifier = username;
            result.ContractType = contractType;
            result.Items = new List<DetailedResultItemModel>();

            foreach (var jobValue in jobLines.GroupBy(x => x.Voucher.Value).OrderBy(x => x.Key).ToArray())
            {
                result.Items.Add(new DetailedResultItemModel()
                {
                    Value = jobValue.Key.ToString(),
                    NumberAccepted = GetTotalAccepted(jobValue).ToString(),
                    TotalAccepted = GetCurrencyValueAsString(GetAmountAccepted(jobValue)),
                    NumberOutOfDate = GetTotalOutOfDate(jobValue).ToString(),
                    TotalOutOfDate = GetCurrencyValueAsString(GetAmountOutOfDate(jobValue))
                });
            }

            // Totals are computed back from the item strings: counts are parsed as int and added
            // across accepted and out-of-date. Example: items with 3 and 2 accepted and 1 out of
            // date give 6.
            result.AcceptedVoucher = (result.Items.Sum(x => int.Parse(x.NumberAccepted)) + result.Items.Sum(x => int.Parse(x.NumberOutOfDate))).ToString();
            // Amounts are parsed with the same fr-FR culture they were written with, so the comma
            // decimal separator round-trips. Example: accepted 12,50 and 3,00 plus out-of-date
            // 0,00 give 15,50.
            result.AcceptedAmount = GetCurrencyValueAsString(Math.Round(result.Items.Sum(x => decimal.Parse(x.TotalAccepted, CultureInfo.GetCultureInfo("fr-FR"))) + result.Items.Sum(x =>  decimal.Parse(x.TotalOutOfDate, CultureInfo.GetCultureInfo("fr-FR"))), 2));

            return result;
        }

        /// <summary>
        /// Finds the one embedded resource whose name ends with the logo file name; Single throws
        /// when none or several match. It reads the stream into a byte array of the stream's length
        /// and returns a PNG data URI for the models' LogoBase64Source.
        /// </summary>
        internal static string GetMivetiaLogoBase64()
        {
            var logoResourceName = typeof(ReportViewModel).Assembly.GetManifestResourceNames().Where(x => x.EndsWith("mivetia_logo.png")).Single();

            using (var resourceStream = typeof(ReportViewModel).Assembly.GetManifestResourceStream(logoResourceName))
            {
                byte[] bytes = new byte[resourceStream.Length];
                resourceStream.Read(bytes, 0, Convert.ToInt32(resourceStream.Length));

                return string.Format("{0}{1}", "data:image/png;base64,", Convert.ToBase64String(bytes, Base64FormattingOptions.None));
            }
        }

        /// <summary>
        /// Formats with two fixed decimals and the fr-FR comma separator, with no grouping and no
        /// currency symbol. Example: 1234.5 gives 1234,50.
        /// </summary>
        internal static string GetCurrencyValueAsString(double value)
        {
            return string.Format(CultureInfo.GetCultureInfo("fr-FR"), "{0:0.00}", value);
        }

        /// <summary>
        /// Same format for decimal totals. It is private and reached only from
        /// GetDetailedResultModel, where the sum is a decimal.
        /// </summary>
        private static string GetCurrencyValueAsString(decimal value)
        {
            return string.Format(CultureInfo.GetCultureInfo("fr-FR"), "{0:0.00}", value);
        }

        /// <summary>
        /// Menu labels are read when the entries are added, so the menu is rebuilt after the base
        /// class handles the language change.
        /// </summary>
        protected override void OnChangedLanguage()
        {
            base.OnChangedLanguage();
            this.RefreshMenu();
        }
    }
}
