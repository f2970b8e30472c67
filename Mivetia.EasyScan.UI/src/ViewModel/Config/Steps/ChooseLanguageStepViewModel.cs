/*
 * Language step of the configuration flow. It shows the sorted display names from
 * Constants.Languages and preselects the one matching the ConfigModel's current key. On IsValid it
 * maps the chosen name back to its key, stores the key in the model and switches the UI language.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivetia.EasyScan.UI.Models.Config;
using Mivetia.EasyScan.UI.Resources.Config;

namespace Mivetia.EasyScan.UI.ViewModel.Config.Steps
{
    public class ChooseLanguageStepViewModel : BaseStepViewModel
    {
        private string _selectedLanguage;
        private ConfigModel _configModel;

        public string SelectedLanguage
        {
            get { return _selectedLanguage; }
            set { _selectedLanguage = value; RaisePropertyChanged("SelectedLanguage"); }
        }

        public IList<string> ListLanguages
        {
            get
            {
                // Builds a new sorted list on every read, and the view only ever gets names, never
                // keys.
                return Constants.Languages.Select(x => x.Value).OrderBy(x => x).ToList();
            }
        }

        public ConfigModel ConfigModel
        {
            get { return _configModel; }
        }

        public ChooseLanguageStepViewModel(string displayName, ConfigModel configModel)
            : base(new Resources.Config.ChooseLanguageLabels(), displayName)
        {
            _configModel = configModel;
            SelectedLanguage = Constants.Languages[configModel.SelectedLanguage];
        }

        public override bool IsValid()
        {
            if (string.IsNullOrWhiteSpace(SelectedLanguage))
            {
                return false;
            }
            // Single throws if no entry, or more than one entry, has this display name, so display
            // names must be unique.
            _configModel.SelectedLanguage = Constants.Languages.Single(x => x.Value == SelectedLanguage).Key;
            ChangeLanguage(_configModel.SelectedLanguage);
            return true;
        }
    }
}
