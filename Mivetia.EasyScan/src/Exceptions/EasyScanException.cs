/*
 * Application exception that carries a severity, Error or Warning, beside the usual message and
 * inner exception. JobRepository raises Warning when a closed-job file already exists and Error
 * when saving, loading, closing or clearing jobs fails.
 */
using System;

namespace Mivetia.EasyScan.Exceptions
{
    #region Interfaces
    public enum EasyScanExceptionType
    {
        Error,
        Warning
    }
    #endregion

    public class EasyScanException : Exception
    {
        #region Construct

        public EasyScanException(EasyScanExceptionType type)
        {
            Type = type;
        }

        public EasyScanException(string message, EasyScanExceptionType type)
            : base(message)
        {
            Type = type;
        }

        public EasyScanException(string message, Exception innerException, EasyScanExceptionType type)
            : base(message, innerException)
        {
            Type = type;
        }

        #endregion

        #region Properties
        /// <summary>
        /// Set only by the constructors.
        /// </summary>
        public EasyScanExceptionType Type
        {
            get;
            private set;
        }
        #endregion
    }
}
