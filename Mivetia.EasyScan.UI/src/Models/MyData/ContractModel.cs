/*
 * A bindable contract record holding a number, a type and a name. Each setter stores the value and
 * raises PropertyChanged only when the new string differs from the current one. SetProperty sets
 * whichever property a lambda selects and returns the same instance, so calls can be chained, for
 * example SetProperty(x => x.Number, "123456").SetProperty(x => x.Type, "01").
 */
using System;
using System.Linq.Expressions;
using Mivetia.EasyScan.UI.Resources.Error;
using System.ComponentModel;
using System.Reflection;

namespace Mivetia.EasyScan.UI.Models.MyData
{
    public class ContractModel : INotifyPropertyChanged, IFluentInterface<ContractModel>
    {
        private string _number;
        private string _type;
        private string _name;

        public string Number
        {
            get { return _number; }
            set
            {
                // String inequality compares values, so assigning equal text raises nothing.
                // Changing null to "" still counts as a change.
                if (value != _number)
                {
                    _number = value;
                    RaisePropertyChanged("Number");
                }
            }
        }

        public string Type
        {
            get { return _type; }
            set
            {
                if (value != _type)
                {
                    _type = value;
                    RaisePropertyChanged("Type");
                }
            }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                if (value != _name)
                {
                    _name = value;
                    RaisePropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// Throws when the name is null or empty. Copying the handler to a local means a subscriber
        /// removed between the null check and the call cannot cause a null invocation.
        /// </summary>
        protected virtual void RaisePropertyChanged(string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName))
                throw new ArgumentException(Errors.PropertyNameCantBeNullorEmpty);

            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// A lambda on a string property gives a MemberExpression body. The UnaryExpression branch
        /// covers lambdas where a value-type property is boxed to object. The lambda must select a
        /// property of this class directly, and value must fit that property's type, or the
        /// reflection call throws.
        /// </summary>
        public ContractModel SetProperty(Expression<Func<ContractModel, object>> property, object value)
        {
            PropertyInfo propertyInfo = null;
            if (property.Body is MemberExpression) propertyInfo = ((property.Body as MemberExpression).Member as PropertyInfo);
            else propertyInfo = (((UnaryExpression)property.Body).Operand as MemberExpression).Member as PropertyInfo;

            propertyInfo.SetValue(this, value, null);
            return this;
        }
    }
}
