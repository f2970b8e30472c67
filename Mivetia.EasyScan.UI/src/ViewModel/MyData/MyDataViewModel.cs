/*
 * Backs the screen where the user edits company details and local settings. On construction it
 * loads the shared company if needed and copies its fields into a MyDataModel, together with the
 * configured save folder, profile, language and months-before-delete, adding one ContractModel per
 * company contract. The view binds to that model and to three commands: one switches the language,
 * one picks the save folder, and one runs on window closing to write the model back to the company
 * and the configuration. Menu entries only send messenger notifications, and the menu is rebuilt
 * whenever the language changes.
 */
namespace Mivetia.EasyScan.UI.ViewModel.MyData
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using GalaSoft.MvvmLight.Command;
    using GalaSoft.MvvmLight.Messaging;
    using Models.MyData;
    using Resources.Menu;
    using Resources.MyData;
    using ViewModel.Main;
    using ViewModel.Menu;

    public class MyDataViewModel : LocalizedModelBase<MyDataLabels>
    {
        /// <summary>
        /// Inclusive bounds of the month choices built by Months.
        /// </summary>
        private const int MinMonth = 3;

        private const int MaxMonth = 12;

        private readonly Company _company;

        private readonly MainViewModel _mainViewModel;

        /// <summary>
        /// Only used to look up the display name of a contract's voucher type.
        /// </summary>
        private readonly MasterVouchersCollection _masterVoucherCollection;

        private MyDataModel _myDataModel;

        /// <summary>
        /// Cache for Months, filled on first read.
        /// </summary>
        private int[] _months;

        private MenuViewModel _menu;

        public MyDataViewModel(MainViewModel mainViewModel)
            : base(new MyDataLabels())
        {
            this._company = Company.Instance;
            this._mainViewModel = mainViewModel;
            this._masterVoucherCollection = MasterVouchersCollection.Instance;

            // A failed load is reported through HandleException and construction goes on, so the
            // model is filled from whatever the company holds at that point.
            if (!this._company.IsLoaded)
            {
                try
                {
                    this._company.Load();
                }
                catch (Exception ex)
                {
                    this.HandleException(ex);
                }
            }

            // The configured language code is lower-cased before the lookup, so its case in the
            // configuration does not matter; the model stores the display value, not the code.
            var selectedLanguage = Constants.Languages[Helpers.ConfigurationHelper.Language.ToLower()];

            var monthBeforeDelete = 0;

            try
            {
                // A configuration that can't be read is ignored and leaves the value at 0, which
                // lies outside the 3 to 12 range offered by Months.
                monthBeforeDelete = Helpers.ConfigurationHelper.MonthBeforeDelete;
            }
            catch
            {
            }

            this._myDataModel = new MyDataModel()
                .SetProperty(x => x.City, this._company.City)
                .SetProperty(x => x.ExtraInfo, this._company.ExtraInfo)
                .SetProperty(x => x.Fax, this._company.Fax)
                .SetProperty(x => x.SaveFolderPath, Helpers.ConfigurationHelper.SaveFolderPath)
                .SetProperty(x => x.ProfileName, Helpers.ConfigurationHelper.ProfileName)
                .SetProperty(x => x.SelectedLanguage, selectedLanguage)
                .SetProperty(x => x.MonthBeforeDelete, monthBeforeDelete)
                .SetProperty(x => x.Name, this._company.Name)
                .SetProperty(x => x.Phone, this._company.Phone)
                .SetProperty(x => x.PostalCode, this._company.PostalCode)
                .SetProperty(x => x.Street1, this._company.Street1)
                .SetProperty(x => x.Street2, this._company.Street2);

            // Each contract goes through AddContract, so a contract whose voucher type has no
            // single matching master voucher makes Single throw out of the constructor, since this
            // loop has no try block.
            foreach (var contract in this._company.Contracts)
            {
                this.AddContract(contract.Id, contract.AcceptedVoucherType);
            }

            this._menu = new MenuViewModel();

            this.RefreshMenu();

            // Maps the selected display value back to its language key; Single throws if no entry,
            // or more than one, has that display value.
            this._changeLanguageCommand = new RelayCommand(
                () =>
                    {
                        Helpers.ConfigurationHelper.Language =
                            Constants.Languages.Single(x => x.Value == this._myDataModel.SelectedLanguage).Key;
                        ChangeLanguage(Helpers.ConfigurationHelper.Language);
                    });

            // The dialog opens at the configured folder, and only OK updates the model; the
            // configuration itself changes only when SaveModel runs on window closing.
            this._chooseJobDirectoryCommand = new RelayCommand(
                () =>
                    {
                        using (var dialog = new System.Windows.Forms.FolderBrowserDialog())
                        {
                            dialog.SelectedPath = Helpers.ConfigurationHelper.SaveFolderPath;
                            var result = dialog.ShowDialog();
                            if (result == System.Windows.Forms.DialogResult.OK)
                            {
                                this._myDataModel.SaveFolderPath = dialog.SelectedPath;
                            }
                        }
                    });

            this._windowClosingCommand = new RelayCommand(
                 () =>
                 {
                     this.SaveModel();
                 });
        }

        public MyDataModel MyDataModel
        {
            get
            {
                return this._myDataModel;
            }

            set
            {
                // Reference comparison: PropertyChanged is raised only when a different instance
                // is assigned.
                if (value != this._myDataModel)
                {
                    this._myDataModel = value;
                    this.RaisePropertyChanged("MyDataModel");
                }
            }
        }

        public int[] Months
        {
            get
            {
                if (this._months == null)
                {
                    // Holds MaxMonth - MinMonth + 1 = 10 entries; i = 0 gives 3 and i = 9 gives
                    // 12, so the array is 3, 4, … 12.
                    this._months = new int[MaxMonth - MinMonth + 1];

                    for (var i = 0; i <= MaxMonth - MinMonth; i++)
                    {
                        this._months[i] = MinMonth + i;
                    }
                }

                return this._months;
            }
        }

        public MenuViewModel Menu
        {
            get
            {
                return this._menu;
            }
        }

        public IList<string> ListLanguages
        {
            get
            {
                // Display values sorted alphabetically, built as a new list on every read.
                return Constants.Languages.Select(x => x.Value).OrderBy(x => x).ToList();
            }
        }

        private RelayCommand _changeLanguageCommand;

        public RelayCommand ChangeLanguageCommand
        {
            get
            {
                return this._changeLanguageCommand;
            }
        }

        private RelayCommand _chooseJobDirectoryCommand;

        public RelayCommand ChooseJobDirectoryCommand
        {
            get
            {
                return this._chooseJobDirectoryCommand;
            }
        }

        private RelayCommand _windowClosingCommand;

        public RelayCommand WindowClosingCommand
        {
            get
            {
                return this._windowClosingCommand;
            }
        }

        /// <summary>
        /// Creates the Contracts collection on first use, then appends a contract whose name comes
        /// from the one master voucher of that type; Single throws if there is none or more than
        /// one.
        /// </summary>
        public void AddContract(string number, string type)
        {
            var contractMasterVoucher =
                        this._masterVoucherCollection.MasterVouchers.Single(x =>
                            x.MasterVoucherType == type);

            if (this._myDataModel.Contracts == null)
            {
                this._myDataModel.SetProperty(
                    x => x.Contracts,
                    new ObservableCollection<ContractModel>());
            }

            this._myDataModel.Contracts.Add(new ContractModel()
                .SetProperty(x => x.Number, number)
                .SetProperty(x => x.Type, type)
                .SetProperty(x => x.Name, contractMasterVoucher.MasterVoucherName));
        }

        private void RefreshMenu()
        {
            // Clearing first lets this be called again on a language change without duplicating
            // the two entries.
            this._menu.ClearMenuElements();

            this._menu.AddMenuElement(
                MyDataMenuLabels.ConfigurationCodeMenu,
                MyDataMenuLabels.ConfigurationCodeMenuTooltip,
                () => Messenger.Default.Send(new NotificationMessage("OPEN_CONFIG_CODE_DIALOG")),
                false);

            this._menu.AddMenuElement(
                MyDataMenuLabels.CloseWindowMenu,
                MyDataMenuLabels.CloseWindowMenuTooltip,
                () => Messenger.Default.Send(new NotificationMessage("CLOSE_WINDOW")),
                true);
        }

        private void SaveModel()
        {
            // Only a changed save folder sets this flag, so only that change causes the current
            // job to be saved again after the company.
            var hasChanges = false;

            if (Helpers.ConfigurationHelper.SaveFolderPath != this._myDataModel.SaveFolderPath)
            {
                Helpers.ConfigurationHelper.SaveFolderPath = this._myDataModel.SaveFolderPath;
                hasChanges = true;
            }

            if (Helpers.ConfigurationHelper.MonthBeforeDelete != this._myDataModel.MonthBeforeDelete)
            {
                Helpers.ConfigurationHelper.MonthBeforeDelete = this._myDataModel.MonthBeforeDelete;
            }

            // Contracts are rebuilt from number and type alone, replacing the company's list; the
            // names shown in the model are not carried back.
            IList<Contract> contracts = new List<Contract>();

            foreach (var contractModelItem in this._myDataModel.Contracts)
            {
                Contract contractItem = new Contract(contractModelItem.Number);
                contractItem.AcceptedVoucherType = contractModelItem.Type;
                contracts.Add(contractItem);
            }

            this._company.City = this._myDataModel.City;
            this._company.Contracts = contracts;
            this._company.ExtraInfo = this._myDataModel.ExtraInfo;
            this._company.Fax = this._myDataModel.Fax;
            this._company.Name = this._myDataModel.Name;
            this._company.Phone = this._myDataModel.Phone;
            this._company.PostalCode = this._myDataModel.PostalCode;
            this._company.Street1 = this._myDataModel.Street1;
            this._company.Street2 = this._myDataModel.Street2;

            var errors = this._company.Validate();

            // When validation reports errors, the user is warned, each text field is reassigned
            // with its semicolons removed, and saving goes ahead without validating again.
            if (errors.Count > 0)
            {
                this.AlertWarning(errors);
                this._company.City = this.RemoveInvalidChar(this._myDataModel.City);
                this._company.ExtraInfo = this.RemoveInvalidChar(this._myDataModel.ExtraInfo);
                this._company.Fax = this.RemoveInvalidChar(this._myDataModel.Fax);
                this._company.Name = this.RemoveInvalidChar(this._myDataModel.Name);
                this._company.Phone = this.RemoveInvalidChar(this._myDataModel.Phone);
                this._company.PostalCode = this.RemoveInvalidChar(this._myDataModel.PostalCode);
                this._company.Street1 = this.RemoveInvalidChar(this._myDataModel.Street1);
                this._company.Street2 = this.RemoveInvalidChar(this._myDataModel.Street2);
            }

            // A failure in either the company save or the job save is passed to HandleException
            // instead of escaping the closing command.
            try
            {
                this._company.Save();
                if (hasChanges)
                {
                    this._mainViewModel.SaveCurrentJobCommand.Execute(null);
                }
            }
            catch (Exception ex)
            {
                this.HandleException(ex);
            }
        }

        /// <summary>
        /// Removes every semicolon, for example "Main St; 5;" becomes "Main St 5".
        /// </summary>
        private string RemoveInvalidChar(string text)
        {
            return text.Replace(";", string.Empty);
        }

        protected override void OnChangedLanguage()
        {
            // The base handling runs first, then the menu is rebuilt so its entries read the
            // labels again after the switch.
            base.OnChangedLanguage();
            this.RefreshMenu();
        }
    }
}
