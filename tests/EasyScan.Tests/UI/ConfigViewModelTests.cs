/*
 * Walks the first-run wizard from the language step through the company name to the contracts. A
 * company name containing a semicolon keeps the wizard on its step, and finishing with no contract
 * writes nothing. Once a contract code has been added, finishing writes company.dat, stores the
 * language and sends CLOSE_WINDOW over the messenger.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GalaSoft.MvvmLight.Messaging;
using Mivetia.EasyScan;
using Mivetia.EasyScan.UI.Helpers;
using Mivetia.EasyScan.UI.ViewModel.Config;
using Mivetia.EasyScan.UI.ViewModel.Config.Steps;
using Xunit;

namespace EasyScan.Tests
{
    /// <summary>
    /// The first-run wizard, on a profile with no company yet, loaded as App loads it before
    /// opening the wizard.
    /// </summary>
    public class ConfigViewModelTests : UiProfileTest
    {
        [Fact]
        public void WalkingTheWizardToTheEndSavesTheCompanyNameAndItsContract()
        {
            // Reset then load, so the company is empty but loaded, as App has it before opening
            // the wizard.
            Company.Instance.ResetCompany();
            Company.Instance.Load();
            var closed = new List<string>();
            var recipient = new object();
            Messenger.Default.Register<NotificationMessage>(recipient, x => closed.Add(x.Notification));
            var wizard = new ConfigViewModel();
            var companyFile = Path.Combine(ProfilePath, "company.dat");

            try
            {
                wizard.NextCommand.Execute(null);
                Assert.IsType<ChooseLanguageStepViewModel>(wizard.CurrentStep);
                wizard.NextCommand.Execute(null);

                // The first Next leaves the opening step for the language step, and the second
                // reaches the company name.
                var name = Assert.IsType<CompanyNameStepViewModel>(wizard.CurrentStep);
                name.CompanyName = "Shop;Co";
                wizard.NextCommand.Execute(null);
                // A semicolon in the name keeps the wizard on the same step.
                Assert.Same(name, wizard.CurrentStep);
                name.CompanyName = " Shop & Co ";
                wizard.NextCommand.Execute(null);

                var contracts = Assert.IsType<ConfigureContractsStepViewModel>(wizard.CurrentStep);
                Assert.True(wizard.FinishCommand.CanExecute(null));
                // Finishing is allowed with no contract, but nothing is written.
                wizard.FinishCommand.Execute(null);
                Assert.False(File.Exists(companyFile));

                contracts.AddContractCommand.Execute(ConfigurationCodeHelper.GetAddContractConfigurationCode("200002", "12"));
                wizard.FinishCommand.Execute(null);
            }
            finally
            {
                Messenger.Default.Unregister(recipient);
            }

            // After the header line, columns 0, 1 and 9 hold the contract id, the trimmed company
            // name and the voucher type.
            Assert.Equal(new[] { "200002;Shop & Co;12" },
                         File.ReadAllLines(companyFile).Skip(1).Select(x => x.Split(';')).Select(x => x[0] + ";" + x[1] + ";" + x[9]));
            Assert.Equal("en", ConfigurationHelper.Language);
            Assert.Contains("CLOSE_WINDOW", closed);
        }
    }
}
