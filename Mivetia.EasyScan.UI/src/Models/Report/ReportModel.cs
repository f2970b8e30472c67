/*
 * Keeps the report screen's filter texts and result rows bindable. Each setter stores the value
 * and raises PropertyChanged only on a real change, and SetProperty chains assignments through
 * those same setters by reflection.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using Mivetia.EasyScan.UI.Resources.Error;

namespace Mivetia.EasyScan.UI.Models.Report
{
    /// <summary>
    /// The report screen's filters, as the texts chosen in its lists, and the rows of the last search.
    /// </summary>
    public class ReportModel : INotifyPropertyChanged, IFluentInterface<ReportModel>
    {
        /// <summary>
        /// Filter values are kept as display text and stay null until set.
        /// </summary>
        private string _contractType;
        private string _fromDate;
        private string _toDate;
        private string _user;
        private ObservableCollection<ResultModel> _results;

        public ReportModel()
        {
            // Created here so Results is never null before the first search.
            Results = new ObservableCollection<ResultModel>();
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

        public string User
        {
            get { return _user; }
            set
            {
                if (value != _user)
                {
                    _user = value;
                    RaisePropertyChanged("User");
                }
            }
        }

        public ObservableCollection<ResultModel> Results
        {
            get { return _results; }
            set
            {
                // Compared by reference; clearing the same collection notifies through the
                // collection, not through this setter.
                if (value != _results)
                {
                    _results = value;
                    RaisePropertyChanged("Results");
                }
            }
        }

        /// <summary>
        /// Public and virtual, so outside code and subclasses can raise it; a null or empty name
        /// throws.
        /// </summary>
        public virtual void RaisePropertyChanged(string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName))
                throw new ArgumentException(Errors.PropertyNameCantBeNullorEmpty);

            // Copied to a local so the null test and the call use the same delegate, even if a
            // handler is removed in between.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Works like the main model's SetProperty: x =&gt; x.User is a MemberExpression, while
        /// value-type properties arrive wrapped in a Convert UnaryExpression.
        /// </summary>
        public ReportModel SetProperty(Expression<Func<ReportModel, object>> property, object value)
        {
            PropertyInfo propertyInfo = null;
            if (property.Body is MemberExpression) propertyInfo = (((MemberExpression)property.Body).Member as PropertyInfo);
            else propertyInfo = (((UnaryExpression)property.Body).Operand as MemberExpression).Member as PropertyInfo;
            // SetValue runs the real setter, so change events fire just as they do for a direct
            // assignment.
            propertyInfo.SetValue(this, value, null);
            return this;
        }
    }
}
