/*
 * Holds the main screen's bindable state and reports each change through PropertyChanged. Every
 * setter stores the value and raises the event only when the new value differs, so assigning the
 * same value is silent. Strings are compared by content and JobLines by reference. SetProperty
 * lets callers chain assignments that still go through these setters.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using Mivetia.EasyScan.UI.Resources.Error;

namespace Mivetia.EasyScan.UI.Models.Main
{
    /// <summary>
    /// What the main screen shows: the user, the job's counts and amounts as text, and its lines.
    /// </summary>
    public class MainModel : INotifyPropertyChanged, IFluentInterface<MainModel>
    {
        #region Private Fields
        /// <summary>
        /// Counts and amounts are kept as already formatted text, not numbers, so the formatting is
        /// done by whoever fills them.
        /// </summary>
        private string _user;
        private string _voucherRead;
        private string _voucherAccepted;
        private string _voucherRejected;
        private string _voucherOutOfDate;
        private string _amountAccepted;
        private string _amountOutOfDate;
        /// <summary>
        /// Replacing the whole collection notifies through the setter; adding rows notifies only
        /// through the collection's own events.
        /// </summary>
        private ObservableCollection<JobLineModel> _jobLines;
        /// <summary>
        /// Starts at 0 even while JobLines is empty.
        /// </summary>
        private int _selectedJobLineIndex;

        #endregion

        #region Constructors

        public MainModel()
        {
            // Set through the property so JobLines is never null after construction; no handler is
            // attached yet, so the event goes nowhere.
            JobLines = new ObservableCollection<JobLineModel>();
        }

        #endregion

        #region Native Properties

        public string User
        {
            get { return _user; }
            set
            {
                // Equal values return without an event, so assigning the same text raises nothing.
                if (value != _user)
                {
                    _user = value;
                    RaisePropertyChanged("User");
                }
            }
        }

        public string VoucherRead
        {
            get { return _voucherRead; }
            set
            {
                if (value != _voucherRead)
                {
                    _voucherRead = value;
                    RaisePropertyChanged("VoucherRead");
                }
            }
        }

        public string VoucherAccepted
        {
            get { return _voucherAccepted; }
            set
            {
                if (value != _voucherAccepted)
                {
                    _voucherAccepted = value;
                    RaisePropertyChanged("VoucherAccepted");
                }
            }
        }

        public string VoucherRejected
        {
            get { return _voucherRejected; }
            set
            {
                if (value != _voucherRejected)
                {
                    _voucherRejected = value;
                    RaisePropertyChanged("VoucherRejected");
                }
            }
        }

        public string VoucherOutOfDate
        {
            get { return _voucherOutOfDate; }
            set
            {
                if (value != _voucherOutOfDate)
                {
                    _voucherOutOfDate = value;
                    RaisePropertyChanged("VoucherOutOfDate");
                }
            }
        }

        public string AmountAccepted
        {
            get { return _amountAccepted; }
            set
            {
                if (value != _amountAccepted)
                {
                    _amountAccepted = value;
                    RaisePropertyChanged("AmountAccepted");
                }
            }
        }

        public string AmountOutOfDate
        {
            get { return _amountOutOfDate; }
            set
            {
                if (value != _amountOutOfDate)
                {
                    _amountOutOfDate = value;
                    RaisePropertyChanged("AmountOutOfDate");
                }
            }
        }

        public ObservableCollection<JobLineModel> JobLines
        {
            get { return _jobLines; }
            set
            {
                // Reference comparison: a different collection holding the same rows still raises
                // JobLines.
                if (value != _jobLines)
                {
                    _jobLines = value;
                    RaisePropertyChanged("JobLines");
                }
            }
        }

        public int SelectedJobLineIndex
        {
            get { return _selectedJobLineIndex; }
            set
            {
                if (value != _selectedJobLineIndex)
                {
                    _selectedJobLineIndex = value;
                    RaisePropertyChanged("SelectedJobLineIndex");
                }
            }
        }

        #endregion

        protected virtual void RaisePropertyChanged(string propertyName)
        {
            // A null or empty name is refused with an ArgumentException, so a single notify-all
            // event (empty name) can't be raised through here.
            if (string.IsNullOrEmpty(propertyName))
            {
                throw new ArgumentException(Errors.PropertyNameCantBeNullorEmpty);
            }

            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region IFluentInterface<MainModel> Members

        /// <summary>
        /// Finds the property named by the lambda and sets it by reflection, so the normal setter
        /// runs with its comparison and event; returns this for chaining.
        /// </summary>
        public MainModel SetProperty(Expression<Func<MainModel, object>> property, object value)
        {
            PropertyInfo propertyInfo = null;
            // A lambda such as x => x.User is a plain MemberExpression. For a value-type property
            // such as x => x.SelectedJobLineIndex, the lambda's object return type wraps the
            // access in a Convert UnaryExpression, which is unwrapped here.
            if (property.Body is MemberExpression)
            {
                propertyInfo = ((MemberExpression)property.Body).Member as PropertyInfo;
            }
            else
            {
                propertyInfo = ((property.Body as UnaryExpression).Operand as MemberExpression).Member as PropertyInfo;
            }

            // The value arrives boxed as object; a value of the wrong type, e.g. a string for
            // SelectedJobLineIndex, makes SetValue throw an ArgumentException.
            propertyInfo.SetValue(this, value, null);

            return this;
        }

        #endregion
    }
}
