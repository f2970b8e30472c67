/*
 * Holds the configuration data (selected language, company name and a collection of contract
 * models) and reports changes through INotifyPropertyChanged so bound views refresh. Each setter
 * stores a new value and raises PropertyChanged only when the value differs from the current one.
 * SetProperty lets callers assign these properties through a lambda in a chained style, and it
 * goes through the same setters.
 */
using Mivetia.EasyScan.UI.Resources.Error;
using System;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Reflection;

namespace Mivetia.EasyScan.UI.Models.Config
{
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq.Expressions;
    using System.Reflection;

    public class ConfigModel : INotifyPropertyChanged, IFluentInterface<ConfigModel>
    {
        private string _selectedLanguage;

        private ObservableCollection<ContractModel> _contracts;

        private string _companyName;

        public ConfigModel()
        {
            // Starts with an empty collection, so Contracts is not null until a setter replaces
            // it.
            _contracts = new ObservableCollection<ContractModel>();
        }

        public string SelectedLanguage
        {
            get { return _selectedLanguage; }
            set
            {
                // String != compares by value, so assigning an equal string stores nothing and
                // raises no event.
                if (value != _selectedLanguage)
                {
                    _selectedLanguage = value;
                    this.RaisePropertyChanged("SelectedLanguage");
                }
            }
        }

        public ObservableCollection<ContractModel> Contracts
        {
            get { return _contracts; }
            set
            {
                // For the collection this compares references, so only a different instance raises
                // the event. Items added to the same collection are reported by the collection's
                // own change notifications instead.
                if (value != _contracts)
                {
                    _contracts = value;
                    this.RaisePropertyChanged("Contracts");
                }
            }
        }

        public string CompanyName
        {
            get { return _companyName; }
            set
            {
                if (value != _companyName)
                {
                    _companyName = value;
                    this.RaisePropertyChanged("CompanyName");
                }
            }
        }

        /// <summary>
        /// Raises the property changed.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        public virtual void RaisePropertyChanged(string propertyName)
        {
            // A null or empty name is rejected with an ArgumentException before any handler runs.
            if (string.IsNullOrEmpty(propertyName))
            {
                throw new ArgumentException(Errors.PropertyNameCantBeNullorEmpty);
            }

            // The event field is null while there are no subscribers, so the event is invoked only
            // when a handler is attached.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Sets a property.
        /// </summary>
        /// <param name="property">The property.</param>
        /// <param name="value">The property value.</param>
        /// <returns></returns>
        public ConfigModel SetProperty(Expression<Func<ConfigModel, object>> property, object value)
        {
            // For a reference-type property the lambda body is a plain member access. A value-type
            // property is wrapped in a conversion to object, which is a UnaryExpression whose
            // operand is the member access.
            PropertyInfo propertyInfo = null;
            if (property.Body is MemberExpression)
            {
                propertyInfo = ((MemberExpression)property.Body).Member as PropertyInfo;
            }
            else
            {
                propertyInfo = ((property.Body as UnaryExpression).Operand as MemberExpression).Member as PropertyInfo;
            }

            // Assigning through PropertyInfo calls the property's setter, so the equality check
            // and PropertyChanged still apply. Returning this allows chaining, for example
            // config.SetProperty(c => c.CompanyName, "A").SetProperty(c => c.SelectedLanguage,
            // "de").
            propertyInfo.SetValue(this, value, null);

            return this;
        }
    }
}
