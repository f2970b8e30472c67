/*
 * Holds a user's own data profile (address, contact details, contracts, save folder, language and
 * deletion delay) as bindable properties that announce changes through PropertyChanged. It also
 * offers a fluent SetProperty that picks a property through a lambda and assigns it by reflection,
 * so the same change notification runs. Most setters skip both storing and notifying when the new
 * value equals the old one. Contracts always notifies, and ProfileName never does.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Reflection;
using System.Linq.Expressions;
using Mivetia.EasyScan.UI.Resources.Error;

namespace Mivetia.EasyScan.UI.Models.MyData {
    public class MyDataModel : INotifyPropertyChanged, IFluentInterface<MyDataModel> {

        #region Private Fields

        private string _name;
        private string _street1;
        private string _street2;
        private string _postalCode;
        private string _city;
        private string _phone;
        private string _fax;
        private string _extraInfo;
        private ObservableCollection<ContractModel> _contracts;
        private string _saveFolderPath;
        private string _selectedLanguage;
        private int _monthBeforeDelete;
        private string _profileName;

        #endregion

        #region Constructors

        /// <summary>
        /// Contracts starts as an empty collection so callers can add to it at once without
        /// checking for null.
        /// </summary>
        public MyDataModel() {
            Contracts = new ObservableCollection<ContractModel>();
        }

        #endregion

        #region Native Properties

        public string Name {
            get { return _name; }
            set {
                // The string comparison is by value, so assigning an equal string causes no store
                // and no event, and bindings are not refreshed needlessly.
                if (value != _name) {
                    _name = value;
                    RaisePropertyChanged("Name");
                }
            }
        }

        public string Street1 {
            get { return _street1; }
            set {
                if (value != _street1) {
                    _street1 = value;
                    RaisePropertyChanged("Street1");
                }
            }
        }

        public string Street2 {
            get { return _street2; }
            set {
                if (value != _street2) {
                    _street2 = value;
                    RaisePropertyChanged("Street2");
                }
            }
        }

        public string PostalCode {
            get { return _postalCode; }
            set {
                if (value != _postalCode) {
                    _postalCode = value;
                    RaisePropertyChanged("PostalCode");
                }
            }
        }

        public string City {
            get { return _city; }
            set {
                if (value != _city) {
                    _city = value;
                    RaisePropertyChanged("City");
                }
            }
        }

        public string Phone {
            get { return _phone; }
            set {
                if (value != _phone) {
                    _phone = value;
                    RaisePropertyChanged("Phone");
                }
            }
        }

        public string Fax {
            get { return _fax; }
            set {
                if (value != _fax) {
                    _fax = value;
                    RaisePropertyChanged("Fax");
                }
            }
        }

        public string ExtraInfo {
            get { return _extraInfo; }
            set {
                if (value != _extraInfo) {
                    _extraInfo = value;
                    RaisePropertyChanged("ExtraInfo");
                }
            }
        }

        /// <summary>
        /// This setter has no equality check, so assigning the same collection again still raises
        /// PropertyChanged. Items added to or removed from the collection are announced by the
        /// collection itself, not by this event.
        /// </summary>
        public ObservableCollection<ContractModel> Contracts {
            get { return _contracts; }
            set {
                _contracts = value;
                RaisePropertyChanged("Contracts");
            }
        }

        public string SaveFolderPath {
            get { return _saveFolderPath; }
            set {
                if (value != _saveFolderPath) {
                    _saveFolderPath = value;
                    RaisePropertyChanged("SaveFolderPath");
                }
            }
        }

        public string SelectedLanguage {
            get { return _selectedLanguage; }
            set {
                if (value != _selectedLanguage) {
                    _selectedLanguage = value;
                    RaisePropertyChanged("SelectedLanguage");
                }
            }
        }
        /// <summary>
        /// This is compared as an int, so setting 3 when it is already 3 raises nothing.
        /// </summary>
        public int MonthBeforeDelete {
            get { return _monthBeforeDelete; }
            set {
                if (value != _monthBeforeDelete) {
                    _monthBeforeDelete = value;
                    RaisePropertyChanged("MonthBeforeDelete");
                }
            }
        }

        /// <summary>
        /// Setting this raises no PropertyChanged, so a bound view only shows a new value when it
        /// reads the property again.
        /// </summary>
        public string ProfileName {
            get { return _profileName; }
            set {
                _profileName = value;
            }
        }

        #endregion

        /// <summary>
        /// Guards against a null or empty name before raising the event. Callers pass literal
        /// property names, and these must match the property names for WPF bindings to refresh.
        /// </summary>
        protected virtual void RaisePropertyChanged(string propertyName) {
            if (string.IsNullOrEmpty(propertyName)) {
                throw new ArgumentException(Errors.PropertyNameCantBeNullorEmpty);
            }

            // With no subscribers the event is null, and the check keeps a change with no
            // listeners from throwing.
            if (PropertyChanged != null) {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region IFluentInterface<MyDataModel> Members

        /// <summary>
        /// Returns this so calls can be chained, for example model.SetProperty(m =&gt; m.Name,
        /// "x").SetProperty(m =&gt; m.City, "y"). The value goes through the property's real
        /// setter, so equality checks and notifications still apply. A value whose type does not
        /// match the property makes SetValue throw.
        /// </summary>
        public MyDataModel SetProperty(Expression<Func<MyDataModel, object>> property, object value) {
            PropertyInfo info = null;
            // A reference-type property such as Name arrives as a plain member access, because
            // string already converts to object.
            if (property.Body is MemberExpression) {
                info = (property.Body as MemberExpression).Member as PropertyInfo;
                info.SetValue(this, value, null);
            } else {
                // A value-type property such as MonthBeforeDelete is wrapped in a conversion to
                // object, so the member access sits inside the UnaryExpression operand. Any other
                // lambda shape yields a null and fails here.
                info = (((UnaryExpression)property.Body).Operand as MemberExpression).Member as PropertyInfo;
                info.SetValue(this, value, null);
            }

            return this;

        }

        #endregion
    }

}
