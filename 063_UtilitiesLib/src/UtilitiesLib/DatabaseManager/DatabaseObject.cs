/*
 * Base class for persisted entities, where T is the concrete entity type used for typed lookups
 * and queries. Every operation creates its own DatabaseSession, either with no argument or for a
 * given file path, and disposes it before returning, so no two calls share a session. Query
 * results are copied into lists while the session is still open. Equality and hashing follow the
 * database Id once the object has one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace UtilitiesLib.DatabaseManager
{
    /// <summary>
    /// T is expected to be the deriving type itself; GetById, Load and Equals all cast to it.
    /// </summary>
    public abstract class DatabaseObject<T> : IDatabaseObject
        where T : IDatabaseObject
    {
        /// <summary>
        /// Marked so that AutomappingConfiguration maps it; PrimaryKeyConvention names its column
        /// after the entity type, e.g. Customer_id.
        /// </summary>
        [DatabaseField]
        public virtual int Id { get; protected set; }

        /// <summary>
        /// Returns the assembly that declares T, the kind of argument
        /// DatabaseManager.SetupDefaultDatabase and RegisterDatabase take.
        /// </summary>
        protected static Assembly GetParentAssembly()
        {
            return typeof(T).Assembly;
        }

        public virtual void Save()
        {
            using (DatabaseSession session = new DatabaseSession())
            {
                session.Save(this);
            }
        }

        public virtual void Save(string dbPath)
        {
            using (DatabaseSession session = new DatabaseSession(dbPath))
            {
                session.Save(this);
            }
        }

        /// <summary>
        /// Lets a subclass delete an owned object in a session of its own, separate from this
        /// object's sessions.
        /// </summary>
        protected virtual void DeleteChild(IDatabaseObject childObject)
        {
            using (DatabaseSession session = new DatabaseSession())
            {
                session.Delete(childObject);
            }
        }

        protected virtual void DeleteChild(string dbPath, IDatabaseObject childObject)
        {
            using (DatabaseSession session = new DatabaseSession(dbPath))
            {
                session.Delete(childObject);
            }
        }

        public virtual void Delete()
        {
            using (DatabaseSession session = new DatabaseSession())
            {
                session.Delete(this);
            }
        }

        public virtual void Delete(string dbPath)
        {
            using (DatabaseSession session = new DatabaseSession(dbPath))
            {
                session.Delete(this);
            }
        }

        public static T GetById(int id)
        {
            using (DatabaseSession session = new DatabaseSession())
            {
                return session.GetById<T>(id);
            }
        }

        public static T GetById(string dbPath, int id)
        {
            using (DatabaseSession session = new DatabaseSession(dbPath))
            {
                return session.GetById<T>(id);
            }
        }

        #region Load
        public static List<T> LoadAll()
        {
	        using (DatabaseSession session = new DatabaseSession())
	        {
		        // ToList runs the query before the session is disposed, so the list is filled
		        // while the connection is still available.
		        return session.ToQuery<T>().ToList();
	        }
        }

        public static List<T> LoadAll(string dbPath)
        {
            using (DatabaseSession session = new DatabaseSession(dbPath))
            {
                return session.ToQuery<T>().ToList();
            }
        }

        public static List<T> Load(Expression<Func<T, bool>> condition)
        {
	        // Passing null as the order resolves to the single-condition overload below, and from
	        // there to the session created with no argument.
	        return Load(condition, null);
        }

        /// <summary>
        /// Unlike the other single-condition overloads, this one applies the condition directly,
        /// with no ordering or limit.
        /// </summary>
        public static List<T> Load(string dbPath, Expression<Func<T, bool>> condition)
        {
            using (DatabaseSession session = new DatabaseSession(dbPath))
            {
                return session.ToQuery<T>().Where(condition).ToList();
            }
        }

        /// <summary>
        /// Load database entries which satisfy the condition.
        /// </summary>
		public static List<T> Load(Expression<Func<T, bool>> condition, Expression<Func<T, object>> order, bool isDescending = false, int? maxCount = null)
		{
			// Wraps the one condition in a list, so every overload ends in the private Load.
			return Load(new List<Expression<Func<T, bool>>> { condition }, order, isDescending, maxCount);
        }

        /// <summary>
        /// Load database entries which satisfy the condition.
        /// </summary>
        public static List<T> Load(string dbPath, Expression<Func<T, bool>> condition, Expression<Func<T, object>> order, bool isDescending = false, int? maxCount = null)
        {
			return Load(dbPath, new List<Expression<Func<T, bool>>> { condition }, order, isDescending, maxCount);
        }
        
        /// <summary>
        /// Load database entries which satisfy ALL of the conditions, list in order with optional ordering parameterr.
        /// </summary>
		public static List<T> Load(List<Expression<Func<T, bool>>> conditions, Expression<Func<T, object>> order = null, bool isDescending = false, int? maxCount = null)
		{
			using (DatabaseSession session = new DatabaseSession())
			{
				return Load(session, conditions, order, isDescending, maxCount);
			}
		}

        /// <summary>
        /// Load database entries which satisfy ALL of the conditions, list in order with optional ordering parameterr.
        /// </summary>
        public static List<T> Load(string dbPath, List<Expression<Func<T, bool>>> conditions, Expression<Func<T, object>> order = null, bool isDescending = false, int? maxCount = null)
        {
            using (DatabaseSession session = new DatabaseSession(dbPath))
            {
                return Load(session, conditions, order, isDescending, maxCount);
            }
        }

        /// <summary>
        /// Load entries
        /// </summary>
        private static List<T> Load(DatabaseSession session, List<Expression<Func<T, bool>>> conditions, Expression<Func<T, object>> order = null, bool isDescending = false, int? maxCount = null)
        {
            // Conditions are chained with Where, so a row must meet every one of them; an empty
            // list returns all rows.
            var query = session.ToQuery<T>();

            foreach (Expression<Func<T, bool>> condition in conditions)
            {
                query = query.Where(condition);
            }

            // Ordering is applied before Take, so maxCount keeps the first rows in that order. For
            // example, order x => x.Id with isDescending true and maxCount 3 returns the three
            // highest ids. Without an order, this code does not decide which rows Take keeps.
            if (order != null)
            {
                if (isDescending)
                {
                    query = query.OrderByDescending(order);
                }
                else
                {
                    query = query.OrderBy(order);
                }
            }

            if (maxCount != null)
            {
                query = query.Take((int)maxCount);
            }

            return query.ToList();
        }
        #endregion Load

        /// <summary>
        /// Null until GetHashCode first runs; after that it stays fixed for the object's lifetime.
        /// </summary>
        private int? cachedHashCode;

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The runtime type of obj must be exactly T, so an obj that is a subclass of T
            // compares as unequal.
            if (obj.GetType() != typeof(T)) return false;
            // Unsaved objects, with Id 0, are equal only by reference. Two separately loaded T
            // instances with Id 7 are equal.
            if (Id == 0 || ((T)obj).Id == 0) return false;
            return ((T)obj).Id == Id;
        }

        public override int GetHashCode()
        {
            // Unsaved objects hash by reference; the hash is kept once computed so it stays stable after saving.
            if (cachedHashCode == null)
            {
                cachedHashCode = Id == 0 ? base.GetHashCode() : Id.GetHashCode();
            }
            return cachedHashCode.Value;
        }
    }
}
