/*
 * Wraps a bindable collection of strings named Contracts for the configuration models. Its setter
 * raises PropertyChanged only when a different collection instance is assigned. SetProperty
 * assigns a property chosen by a lambda and returns the same model, so several assignments can be
 * chained.
 */
using Mivetia.EasyScan.UI.Resources.Error;
using System;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Reflection;

namespace Mivetia.EasyScan.UI.Models.Config
{
    using System;
    using System.ComponentModel;
    using System.Linq.Expressions;
    using System.Reflection;

    public class ContractModel : INotifyPropertyChanged, IFluentInterface<ContractModel>
    {
        /// <summary>
        /// Not initialized in this class, so Contracts stays null until something assigns it.
        /// </summary>
        private ObservableCollection<string> _contracts;

        public ObservableCollection<string> Contracts
        {
            get { return _contracts; }
            set
            {
                // Compares references, so assigning the same collection again raises no event.
                if (value != _contracts)
                {
                    _contracts = value;
                    this.RaisePropertyChanged("Contracts");
                }
            }
        }

        /// <summary>
        /// Raises the property changed.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        protected virtual void RaisePropertyChanged(string propertyName)
        {
            // Names come from string literals in the setters, and an empty name throws an
            // ArgumentException.
            if (string.IsNullOrEmpty(propertyName))
            {
                throw new ArgumentException(Errors.PropertyNameCantBeNullorEmpty);
            }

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
        public ContractModel SetProperty(Expression<Func<ContractModel, object>> property, object value)
        {
            PropertyInfo propertyInfo = null;
            // A plain member access is read directly; a body converted to object is unwrapped
            // through its UnaryExpression operand.
            if (property.Body is MemberExpression)
            {
                propertyInfo = ((MemberExpression)property.Body).Member as PropertyInfo;
            }
            else
            {
                propertyInfo = ((property.Body as UnaryExpression).Operand as MemberExpression).Member as PropertyInfo;
            }

            // The value goes through the real setter, so change notification still fires; the
            // model is then returned for chaining.
            propertyInfo.SetValue(this, value, null);

            return this;
        }
    }
}
