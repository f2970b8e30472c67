using System;
using System.Collections.Generic;
using log4net;
using Mivetia.EasyScan.Resources;

namespace Mivetia.EasyScan
{
    /// <summary>
    /// Base entity for all objects.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    [Serializable]
    public abstract class BaseEntity<T> where T : BaseEntity<T>
    {
        /// <summary>
        /// Each closed generic type gets its own static logger, so Voucher and Job entities log
        /// under separate names.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(BaseEntity<T>));
        /// <summary>
        /// Cached hash; zero means not yet computed, so an Id whose hash is zero is recomputed on
        /// every call.
        /// </summary>
        private int _hashcode;

        /// <summary>
        /// Default Constructor.
        /// </summary>
        protected BaseEntity()
        {
            this.CreateDate = DateTime.Now;
            this.ModifyDate = DateTime.Now;
        }

        /// <summary>
        /// Constructor method
        /// </summary>
        /// <param name="id"></param>
        protected BaseEntity(string id)
            : this()
        {
            // An entity built with an id must have a non-empty one; transient entities use the
            // parameterless constructor instead.
            if (string.IsNullOrEmpty(id))
            {
                var msg = Errors.EntityIdCantBeNullOrEmpty;
                log.Error(msg);
                throw new ArgumentException(msg);
            }

            Id = id;
        }

        #region properties

        /// <summary>
        /// Identifier of the entity.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Creation date of the entity.
        /// </summary>
        public DateTime CreateDate { get; set; }

        /// <summary>
        /// Modification of the entity.
        /// </summary>
        public DateTime ModifyDate { get; set; }

        /// <summary>
        /// Create user of the entity.
        /// </summary>
        public User CreateUser { get; set; }

        /// <summary>
        /// Modify user of the entity.
        /// </summary>
        public User ModifyUser { get; set; }


        #endregion

        /// <summary>
        /// Save abstract method.
        /// </summary>
        public abstract void Save();

        /// <summary>
        /// Validate abstract method.
        /// </summary>
        /// <returns></returns>
        public abstract IList<string> Validate(); 

        /// <summary>
        /// Equals method.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // Only objects of the same type can be equal.
            if (obj == null || obj.GetType() != typeof(T))
            {
                return false;
            }

            return Equals(obj as T);
        }

        /// <summary>
        /// Equals method.
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public bool Equals(T entity)
        {
            if (ReferenceEquals(entity, null)) return false;


            // Two persisted entities compare by Id; if either still has no Id, only the same
            // instance is equal.
            if (!entity.IsTransient() && !IsTransient())
            {
                return entity.Id.Equals(Id);
            }

            return ReferenceEquals(entity, this);
        }

        /// <summary>
        /// Return hashcode for specific object.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // The hash is fixed on first use, so an entity whose Id is set after it goes into a
            // dictionary or set keeps its old object hash.
            if (_hashcode == default(int))
            {

                if (!string.IsNullOrEmpty(Id))
                {
                    _hashcode = Id.GetHashCode();
                }
                else
                {
                    _hashcode = base.GetHashCode();
                }
            }

            return _hashcode;
        }

        /// <summary>
        /// Check if transient.
        /// </summary>
        /// <returns></returns>
        private bool IsTransient()
        {
            // An entity counts as transient until it has a non-empty Id.
            return string.IsNullOrEmpty(Id);
        }

    }
}
