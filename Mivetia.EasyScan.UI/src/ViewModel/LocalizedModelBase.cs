using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Threading;
using GalaSoft.MvvmLight.Messaging;
using log4net;
using Mivetia.EasyScan.Exceptions;
using Mivetia.EasyScan.UI.Resources.Error;

namespace Mivetia.EasyScan.UI.ViewModel
{
    /// <summary>
    /// Base of every view model: the labels its view binds (Labels), change notification, and
    /// the language switch. Errors and warnings are handed to the views through the Messenger as
    /// NotificationMessage&lt;string&gt; (SHOW_ERROR, SHOW_WARNING), so no dialog is shown from here.
    /// </summary>
    public abstract class LocalizedModelBase<T> : INotifyPropertyChanged
    {
        public const string ShowErrorNotification = "SHOW_ERROR";
        public const string ShowWarningNotification = "SHOW_WARNING";
        private const string ChangedLanguageNotification = "CHANGED_LANGUAGE";

        private static readonly ILog log = LogManager.GetLogger(typeof(LocalizedModelBase<T>));

        #region Constructors

        protected LocalizedModelBase()
        {
            Messenger.Default.Register<NotificationMessage>(this, NotificationMessageReceived);
        }

        protected LocalizedModelBase(T labels)
            : this()
        {
            Labels = labels;
        }

        #endregion

        #region Properties

        public T Labels { get; private set; }

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Methods

        /// <summary>
        /// Switches every resource class to the language (code as in Constants.Languages) and tells
        /// every live view model, which runs its OnChangedLanguage.
        /// </summary>
        public static void ChangeLanguage(string code)
        {
            var culture = CultureInfo.GetCultureInfo(code);
            Thread.CurrentThread.CurrentUICulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = culture;
            Messenger.Default.Send(new NotificationMessage(ChangedLanguageNotification));
        }

        public void RaisePropertyChanged(string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName))
            {
                throw new ArgumentException(Errors.PropertyNameCantBeNullorEmpty);
            }

            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// An EasyScanException warning goes to the view as a warning, anything else as an error.
        /// </summary>
        protected void HandleException(Exception ex)
        {
            var easyScanException = ex as EasyScanException;
            if (easyScanException != null && easyScanException.Type == EasyScanExceptionType.Warning)
            {
                log.Warn(ex.Message, ex);
                Messenger.Default.Send(new NotificationMessage<string>(ex.Message, ShowWarningNotification));
            }
            else
            {
                log.Error(ex.Message, ex);
                Messenger.Default.Send(new NotificationMessage<string>(ex.Message, ShowErrorNotification));
            }
        }

        protected void AlertWarning(IList<string> messages)
        {
            var message = string.Join(Environment.NewLine, messages);
            log.Warn(message);
            Messenger.Default.Send(new NotificationMessage<string>(message, ShowWarningNotification));
        }

        /// <summary>
        /// The labels are read again by the views; derived view models rebuild their menus here.
        /// </summary>
        protected virtual void OnChangedLanguage()
        {
            RaisePropertyChanged("Labels");
        }

        private void NotificationMessageReceived(NotificationMessage message)
        {
            if (message.Notification == ChangedLanguageNotification)
            {
                OnChangedLanguage();
            }
        }

        #endregion
    }
}
