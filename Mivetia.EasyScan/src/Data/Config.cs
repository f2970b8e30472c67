/*
 * Keeps the shared settings (profile path, months kept before deletion, extension number) in one
 * lazily created instance and pushes each change to registered observers. Every setter stores its
 * value and then calls NotifyObserver, which calls Notify on each registered IRepositoryObserver
 * in registration order; JobRepository uses that call to re-read ProfilePath. Repositories join
 * with Register and leave with UnRegister.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivetia.EasyScan.Data.Repository;
using Mivetia.EasyScan.Resources;
using log4net;

namespace Mivetia.EasyScan.Data
{
    public class Config
    {
        #region Attributes
        private static readonly ILog log = LogManager.GetLogger(typeof(Config));

        /// <summary>
        /// Observers notified on every setting change; Register keeps this list free of duplicate
        /// references.
        /// </summary>
        private IList<IRepositoryObserver> _repositories;

        private static Config _default;

        private string _profilePath;

        private int _monthBeforeDelete;
        private int _extensionNumber;

        private static object sync = new object(); 
        #endregion

        #region Constructor
        private Config()
        {
            _repositories = new List<IRepositoryObserver>();
        }
        #endregion

        #region Properties
        //Singleton
        public static Config Default
        {
            get {
                // Checked once without the lock and again inside it, so concurrent first reads
                // create only one instance.
                if (_default == null)
                {
                    lock (sync)
                    {
                        if (_default == null)
                        {
                            _default = new Config();
                        }
                    }
                }
                return _default;
            }
        }

        public string ProfilePath
        {
            get { return this._profilePath; }
            set
            {
                this._profilePath = value;
                // Observers are notified even when the new value equals the old one.
                this.NotifyObserver();
            }
        }

        public int MonthBeforeDelete
        {
            get { return this._monthBeforeDelete; }
            set
            {
                this._monthBeforeDelete = value;
                this.NotifyObserver();
            }
        }

        public int ExtensionNumber
        {
            get { return this._extensionNumber; }
            set
            {
                this._extensionNumber = value;
                this.NotifyObserver();
            }
        }

        public string AppPath
        {
            // Not stored or observed: it is the application's base directory at each read.
            get { return AppDomain.CurrentDomain.BaseDirectory; }
        }

        #endregion

        #region Methods

        public void Register(IRepositoryObserver repository)
        {
            if (repository == null) {
                throw new ArgumentNullException(Errors.RepositoryCantBeNull);
            }
            // Registering the same observer twice keeps a single entry, so it is notified once per
            // change.
            if (!_repositories.Contains(repository))
            {
                _repositories.Add(repository);
            }
        }

        public void UnRegister(IRepositoryObserver repository)
        {
            if (repository == null)
            {
                throw new ArgumentNullException(Errors.RepositoryCantBeNull);
            }
            // Removing an observer that was never registered does nothing.
            _repositories.Remove(repository);
        }

        public void NotifyObserver()
        {
            foreach (var r in _repositories)
            {
                r.Notify();
            }
        }

        #endregion
    }
}
