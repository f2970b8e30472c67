using System;
using System.Collections.Generic;
using log4net;
using Mivetia.EasyScan.Exceptions;
using Mivetia.EasyScan.Resources;
using System.Text;

namespace Mivetia.EasyScan.Data.Repository
{
    /// <summary>
    /// Every repository registers with Config on construction and must be disposed to unregister,
    /// or Config keeps notifying it.
    /// </summary>
    public abstract class Repository<T> : IRepositoryObserver, IDisposable
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(Repository<T>));

        private string _fileName;

        public Repository()
        {
            Config.Default.Register(this);
        }

        #region Properties

        /// <summary>
        /// CSV Helper used to read and write files.
        /// </summary>
        protected Serialize.CsvHelper CsvHelper { get; set; }

        /// <summary>
        /// Folder path.
        /// </summary>
        protected string Path { get; set; }

        /// <summary>
        /// File Path.
        /// </summary>
        protected string FilePath { get { return System.IO.Path.Combine(Path, _fileName); } }

        /// <summary>
        /// File name.
        /// </summary>
        public string FileName 
        {   
            get{ return _fileName; }
            protected set
            {
                // Null or empty names are ignored, keeping the previous file name.
                if (!String.IsNullOrEmpty(value))
                {
                    _fileName = value;
                }
            }
        }


        #endregion


        /// <summary>
        /// Save the specific entity.
        /// </summary>
        /// <param name="entity"></param>
        public abstract void Save(T entity);

        /// <summary>
        /// Get the specific entity
        /// </summary>
        /// <param name="entity"></param>
        public abstract void Get(T entity);

        /// <summary>
        /// Validate the specific entity. 
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public abstract IList<String> Validate(T entity);



        #region IRepositoryObserver member

        /// <summary>
        /// Method called by Config when the profile path changes.
        /// </summary>
        public abstract void Notify();

        #endregion

        #region IDisposable member

        /// <summary>
        /// Dispose method for Repository.
        /// It unregister the object from the registry list.
        /// </summary>
        public void Dispose()
        {
            Config.Default.UnRegister(this);
        }

        #endregion

        /// <summary>
        /// Throw exception message if validation results are error.
        /// </summary>
        /// <param name="results"></param>
        protected void ValidationResult(IList<string> results)
        {
            // Returns quietly when there are no messages; otherwise all messages are joined under
            // one warning exception.
            if (results == null || results.Count <= 0)
            {
                return;
            }

            StringBuilder sb = new StringBuilder();
            sb.AppendLine(Errors.InvalidEntitySave);

            foreach (var result in results)
            {
                sb.AppendLine(result);
            }

            throw new EasyScanException(sb.ToString(), EasyScanExceptionType.Warning);
        }

    }
}
