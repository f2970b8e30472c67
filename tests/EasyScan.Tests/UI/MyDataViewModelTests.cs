/*
 * Checks the settings screen and the profile choice against a saved company. Configuration codes
 * add contracts and log one line per code; closing the window writes company.dat, with semicolons
 * stripped from fields after a single warning. A new save folder takes the settings, company and
 * current job with it. Added profiles persist, and choosing Spanish switches the shown labels and
 * the stored language.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GalaSoft.MvvmLight.Messaging;
using Mivetia.EasyScan;
using Mivetia.EasyScan.Data;
using Mivetia.EasyScan.UI.Helpers;
using Mivetia.EasyScan.UI.Models.Profile;
using Mivetia.EasyScan.UI.ViewModel;
using Mivetia.EasyScan.UI.ViewModel.Main;
using Mivetia.EasyScan.UI.ViewModel.MyData;
using Xunit;
using static EasyScan.Tests.TestSupport;
using ConfigCodeMessages = Mivetia.EasyScan.UI.Resources.MyData.ConfigCode;
using MainMenuLabels = Mivetia.EasyScan.UI.Resources.Menu.MainMenuLabels;

namespace EasyScan.Tests
{
    /// <summary>
    /// The settings screen (MyDataViewModel with its configuration code window) and the profile
    /// choice, as the program opens them: the profile's company "Shop" with contract 100001 for
    /// type 01 saved in company.dat and loaded the way App loads it.
    /// </summary>
    public class MyDataViewModelTests : UiProfileTest
    {
        private readonly MainViewModel _main;

        public MyDataViewModelTests()
        {
            // Save then load, so the company is in company.dat and in memory, as App finds it.
            Company.Instance.ResetCompany();
            Company.Instance.Name = "Shop";
            Company.Instance.Save();
            Company.Instance.Load();

            ConfigurationHelper.LastUser = "anna";
            // Built after LastUser is set, so its jobs belong to "anna".
            _main = new MainViewModel();
        }

        /// <summary>
        /// The rows of company.dat after its header line, split into fields.
        /// </summary>
        private static string[][] CompanyRows(string folder)
        {
            return File.ReadAllLines(Path.Combine(folder, "company.dat")).Skip(1).Select(x => x.Split(';')).ToArray();
        }

        /// <summary>
        /// Each log line is a time, ". ", then the message, so the time is the line minus the
        /// message and those two characters: "10:00:00. CodeCorrect" leaves "10:00:00".
        /// </summary>
        private static void AssertLog(string result, params string[] messages)
        {
            var lines = result.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(messages.Length, lines.Length);
            for (var i = 0; i < lines.Length; i++)
            {
                Assert.EndsWith(". " + messages[i], lines[i]);
                DateTime time;
                Assert.True(DateTime.TryParse(lines[i].Substring(0, lines[i].Length - messages[i].Length - 2), out time), lines[i]);
            }
        }

        [Fact]
        public void AConfigurationCodeAddsTheContractAndClosingSavesIt()
        {
            var myData = new MyDataViewModel(_main);
            var codes = new ConfigCodeViewModel(myData);
            var newCode = ConfigurationCodeHelper.GetAddContractConfigurationCode("100012", "12");
            var valid13 = ConfigurationCodeHelper.GetAddContractConfigurationCode("100013", "13");
            // Keeps the first 14 characters and adds one, modulo 97, to the two digits after them,
            // so the check no longer matches.
            var invalid = valid13.Substring(0, 14) + ((int.Parse(valid13.Substring(14)) + 1) % 97).ToString("00");

            codes.AddContractCommand.Execute(newCode);
            // The same code twice: the second is logged as an affiliate that already exists.
            codes.AddContractCommand.Execute(newCode);
            codes.AddContractCommand.Execute("99700110001213");
            codes.AddContractCommand.Execute(invalid);
            // Type 13 is new, but the contract number is already known, so it is refused as an
            // existing affiliate.
            codes.AddContractCommand.Execute(ConfigurationCodeHelper.GetAddContractConfigurationCode(ContractId, "13"));
            // A new number, but type 01 is already covered, so it is refused for its type.
            codes.AddContractCommand.Execute(ConfigurationCodeHelper.GetAddContractConfigurationCode("100099", "01"));

            AssertLog(codes.Result, ConfigCodeMessages.CodeCorrect, ConfigCodeMessages.CodeAffiliateAlreadyExists,
                      ConfigCodeMessages.CodeWrong, ConfigCodeMessages.CodeInvalid,
                      ConfigCodeMessages.CodeAffiliateAlreadyExists, ConfigCodeMessages.CodeTypeAlreadyExists);
            // The input box is emptied after the codes.
            Assert.Equal(string.Empty, codes.ConfigCode);
            Assert.Equal(new[] { ContractId + "/01", "100012/12" }, myData.MyDataModel.Contracts.Select(x => x.Number + "/" + x.Type));
            Assert.All(myData.MyDataModel.Contracts, x => Assert.False(string.IsNullOrEmpty(x.Name)));

            // Closing the window is what writes the contracts to company.dat.
            myData.WindowClosingCommand.Execute(null);

            Assert.Equal(new[] { ContractId + ";Shop;01", "100012;Shop;12" },
                         CompanyRows(ProfilePath).Select(x => x[0] + ";" + x[1] + ";" + x[9]));
        }

        [Fact]
        public void ASemicolonInACompanyFieldIsWarnedAboutAndLeftOutOfTheSave()
        {
            var warnings = new List<string>();
            var recipient = new object();
            // Only show-warning notifications are collected; other messages are ignored.
            Messenger.Default.Register<NotificationMessage<string>>(recipient, x =>
            {
                if (x.Notification == LocalizedModelBase<object>.ShowWarningNotification)
                {
                    warnings.Add(x.Content);
                }
            });
            var myData = new MyDataViewModel(_main);
            myData.MyDataModel.City = "Ma;drid";
            myData.MyDataModel.Street2 = "Floor; 2";

            try
            {
                myData.WindowClosingCommand.Execute(null);
            }
            finally
            {
                Messenger.Default.Unregister(recipient);
            }

            // Both bad fields give a single warning.
            Assert.Single(warnings);
            var row = CompanyRows(ProfilePath).Single();
            // The semicolons are removed, so the row still splits into 10 fields and "Floor; 2"
            // becomes "Floor 2".
            Assert.Equal(10, row.Length);
            Assert.Equal(new[] { "Floor 2", "Madrid" }, new[] { row[3], row[5] });
        }

        [Fact]
        public void ANewSaveFolderTakesTheSettingsTheCompanyAndTheCurrentJob()
        {
            var voucher = Ocr(1, 1050, DateTime.Today.AddMonths(6), 1);
            _main.AddVoucherCommand.Execute(voucher);
            var newFolder = Path.Combine(ProfilePath, "moved");
            var myData = new MyDataViewModel(_main);
            // Inside the profile folder, so the move stays under the test's temp folder.
            myData.MyDataModel.SaveFolderPath = newFolder;
            myData.MyDataModel.MonthBeforeDelete = 6;

            // Closing applies the new folder and months setting, and moves the current job and the
            // company there.
            myData.WindowClosingCommand.Execute(null);

            Assert.Equal(newFolder, ConfigurationHelper.SaveFolderPath);
            Assert.Equal(newFolder, Config.Default.ProfilePath);
            Assert.Equal(6, Config.Default.MonthBeforeDelete);
            Assert.Equal(new[] { voucher },
                         File.ReadAllLines(Path.Combine(newFolder, "CurJob.dat")).Select(x => x.Split(';')[0]));
            Assert.Equal(ContractId, CompanyRows(newFolder).Single()[0]);
        }

        [Fact]
        public void ClosingWithAnUnreadableMonthsSettingStillSaves()
        {
            // A setting that does not parse as a number; closing must still save the company.
            SetSetting(Profile + ".MonthBeforeDelete", "six");
            var myData = new MyDataViewModel(_main);
            myData.MyDataModel.Name = "Corner shop";

            myData.WindowClosingCommand.Execute(null);

            Assert.Equal("Corner shop", CompanyRows(ProfilePath).Single()[1]);
        }

        [Fact]
        public void AnAddedProfileIsListedAndSelectingItSwitchesTheProfileFolder()
        {
            // A new profile's save folder defaults to the user's documents; it is given one in
            // the test's folder first, so selecting it creates nothing outside temp.
            var secondFolder = Path.Combine(ProfilePath, "second");
            var profiles = new ProfileModel();

            profiles.AddProfile("second");
            SetSetting("second.SaveFolderPath", secondFolder);
            profiles.SelectProfile("second");

            Assert.Equal(new[] { Profile, "second" }, profiles.Profiles);
            // A new model lists both profiles, so the added profile was stored.
            Assert.Equal(new[] { Profile, "second" }, new ProfileModel().Profiles);
            Assert.Equal("second", ConfigurationHelper.ProfileName);
            Assert.Equal(secondFolder, Config.Default.ProfilePath);

            profiles.SelectProfile(Profile);
            Assert.Equal(ProfilePath, Config.Default.ProfilePath);
        }

        [Fact]
        public void ChoosingSpanishShowsTheSpanishLabelsAndIsRemembered()
        {
            var myData = new MyDataViewModel(_main);
            var changed = new List<string>();
            myData.MyDataModel.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);
            myData.MyDataModel.SelectedLanguage = "Español";
            // Selecting a language raises only its own change notice and applies nothing yet.
            Assert.Equal(new[] { "SelectedLanguage" }, changed);

            try
            {
                myData.ChangeLanguageCommand.Execute(null);

                Assert.Equal("Mis datos", MainMenuLabels.DataMenu);
                Assert.Equal("Código de configuración", myData.Menu.TopElements.Single().Text);
                Assert.Equal("es", ConfigurationHelper.Language);
                // A new screen shows Spanish as selected, read from the stored language.
                Assert.Equal("Español", new MyDataViewModel(_main).MyDataModel.SelectedLanguage);
            }
            finally
            {
                // The labels are static resources, so English is restored for the tests that
                // follow.
                LocalizedModelBase<object>.ChangeLanguage("en");
            }
        }
    }
}
