/*
 * A bindable report row in which every value is a string, including dates, counts and totals, so
 * formatting must happen before assignment. Each setter stores the value and raises
 * PropertyChanged only when the text actually changes. SetProperty selects a property through a
 * lambda and sets it by reflection, returning this so that several assignments can be chained
 * while building a row.
 */
using System;
using System.Linq.Expressions;
using Mivetia.EasyScan.UI.Resources.Error;
using System.ComponentModel;
using System.Reflection;

namespace Mivetia.EasyScan.UI.Models.Report
{
    public class ResultModel : INotifyPropertyChanged, IFluentInterface<ResultModel>
    {
        private string _identifier;
        private string _contractType;
        /// <summary>
        /// The dates are kept as text. Nothing parses them or checks that FromDate comes before
        /// ToDate.
        /// </summary>
        private string _fromDate;
        private string _toDate;
        /// <summary>
        /// Counts and amounts are strings with no numeric check, so any text shown in the report is
        /// stored exactly as given.
        /// </summary>
        private string _numberAccepted;
        private string _totalAccepted;
        private string _numberOutOfDate;
        private string _totalOutOfDate;

        public string Identifier
        {
            get { return _identifier; }
            set
            {
                // Inequality between strings compares their contents, so repeating the same text
                // sends no notification. Replacing null with an empty string does send one.
                if (value != _identifier)
                {
                    _identifier = value;
                    RaisePropertyChanged("Identifier");
                }
            }
        }

        public string ContractType
        {
            get { return _contractType; }
            set
            {
                if (value != _contractType)
                {
                    _contractType = value;
                    RaisePropertyChanged("ContractType");
                }
            }
        }

        public string FromDate
        {
            get { return _fromDate; }
            set
            {
                if (value != _fromDate)
                {
                    _fromDate = value;
                    RaisePropertyChanged("FromDate");
                }
            }
        }

        public string ToDate
        {
            get { return _toDate; }
            set
            {
                if (value != _toDate)
                {
                    _toDate = value;
                    RaisePropertyChanged("ToDate");
                }
            }
        }

        public string NumberAccepted
        {
            get { return _numberAccepted; }
            set
            {
                if (value != _numberAccepted)
                {
                    _numberAccepted = value;
                    RaisePropertyChanged("NumberAccepted");
                }
            }
        }

        public string TotalAccepted
        {
            get { return _totalAccepted; }
            set
            {
                if (value != _totalAccepted)
                {
                    _totalAccepted = value;
                    RaisePropertyChanged("TotalAccepted");
                }
            }
        }

        public string NumberOutOfDate
        {
            get { return _numberOutOfDate; }
            set
            {
                if (value != _numberOutOfDate)
                {
                    _numberOutOfDate = value;
                    RaisePropertyChanged("NumberOutOfDate");
                }
            }
        }

        public string TotalOutOfDate
        {
            get { return _totalOutOfDate; }
            set
            {
                if (value != _totalOutOfDate)
                {
                    _totalOutOfDate = value;
                    RaisePropertyChanged("TotalOutOfDate");
                }
            }
        }
        
        /// <summary>
        /// Unlike ContractModel's protected version, this one is public, so other code can raise
        /// notifications for this row. It throws on a null or empty name but does not check that
        /// the name matches a real property.
        /// </summary>
        public virtual void RaisePropertyChanged(string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName))
                throw new ArgumentException(Errors.PropertyNameCantBeNullorEmpty);

            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;


        /// <summary>
        /// The lambda must name a property of ResultModel directly. Otherwise propertyInfo ends up
        /// null and the call fails. The value must match the property's type or SetValue throws.
        /// All the properties here are strings, so plain member lambdas take the first branch.
        /// </summary>
        public ResultModel SetProperty(Expression<Func<ResultModel, object>> property, object value)
        {
            PropertyInfo propertyInfo = null;
            if (property.Body is MemberExpression) propertyInfo = (((MemberExpression)property.Body).Member as PropertyInfo);
            else propertyInfo = (((UnaryExpression)property.Body).Operand as MemberExpression).Member as PropertyInfo;
            propertyInfo.SetValue(this, value, null);
            return this;
        }
    }
}
