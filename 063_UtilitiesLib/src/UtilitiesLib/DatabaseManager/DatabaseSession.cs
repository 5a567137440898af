/*
 * Wraps one NHibernate ISession, opened through DatabaseManager or supplied by the caller, and
 * adds reads, queries and a transactional write helper. PerformWrites applies an action to each
 * object inside one transaction and commits; on any exception it rolls back, discards pending
 * changes, closes the session, leaves m_Session null and rethrows. Dispose flushes and closes
 * whatever session remains.
 */
using NHibernate;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UtilitiesLib.Logs;

namespace UtilitiesLib.DatabaseManager
{
    public partial class DatabaseSession : IDisposable
    {
        protected ISession m_Session;
        protected ITransaction m_Transaction;


        /// <summary>
        /// Default constructor, utilised the Default DB path specified in the DatabaseManager class
        /// </summary>
        public DatabaseSession()
        {
            m_Session = DatabaseManager.Instance.GetDefaultDatabaseSession();
        }

        /// <summary>
        /// Used to create a session from a datapath, specified by the caller
        /// </summary>
        public DatabaseSession(string path)
        {
            m_Session = DatabaseManager.Instance.OpenSession(path, null);
        }

        /// <summary>
        /// A session passed in here is also closed and disposed by this object's Dispose.
        /// </summary>
        public DatabaseSession(ISession session)
        {
            m_Session = session;
        }

        #region Private Methods - Transactions
        private void BeginTransaction()
        {
            m_Transaction = m_Session.BeginTransaction();
        }

        private void CommitTransaction()
        {
            // Commit leaves the session open, so more reads and writes can follow on the same
            // instance.
            m_Transaction.Commit();
            CloseTransaction();
        }

        private void RollbackTransaction()
        {
            if (m_Transaction != null)
            {
                m_Transaction.Rollback();
                CloseTransaction();
            }

            if (m_Session != null)
            {
                // Pending changes are discarded so the flush in CloseSession writes nothing.
                m_Session.Clear();
            }

            CloseSession();
        }

        private void CloseTransaction()
        {
            // Nulling the field lets RollbackTransaction skip the rollback when no transaction is
            // open.
            m_Transaction.Dispose();
            m_Transaction = null;
        }

        private void CloseSession()
        {
            if (m_Session != null)
            {
                // Flush before Close writes any changes still pending in the session.
                m_Session.Flush();
                m_Session.Close();
                m_Session.Dispose();
                m_Session = null;
            }
        }
        #endregion



        #region Private Methods - Database Operations


        private void PerformWrites(Action<Object> operation, params Object[] objs)
        {
            try
            {
                BeginTransaction();

                foreach (Object obj in objs)
                {
                    operation(obj);
                }

                CommitTransaction();
            }
            catch (Exception e)
            {

                RollbackTransaction();

                ExceptionLogger.ReportAndLogException(e, false);
                // A bare throw keeps the original stack trace after logging.
                throw;
            }
        }

        #endregion



        #region Public Methods - Database Operations - Get and Query

        public T Merge<T>(T obj) where T : class
        {
            return m_Session.Merge<T>(obj);
        }

        public void Refresh(IDatabaseObject obj)
        {
            // LockMode.Upgrade reloads the object's state under an update lock, which NHibernate
            // issues as SELECT ... FOR UPDATE where the database supports it.
            m_Session.Refresh(obj, LockMode.Upgrade);
        }

        public T GetById<T>(int Id) where T : IDatabaseObject
        {
            // NHibernate's Get returns null when no row has this id.
            return m_Session.Get<T>(Id);
        }

        public IList<T> SqlQuery<T>(string sqlQuery) where T : IDatabaseObject
        {
            return m_Session.CreateSQLQuery(sqlQuery).List<T>();
        }

        public IList SqlQuery(string sqlQuery)
        {
            var query = m_Session.CreateSQLQuery(sqlQuery);

            return query.List();
        }

        public IQueryable<T> ToQuery<T>() where T : IDatabaseObject
        {
            // The returned LINQ query runs only when enumerated, and only while the session is
            // still open.
            return m_Session.Query<T>();
        }

        #endregion



        #region IDisposable - Implementation
        public void Dispose()
        {
            CloseSession();
            GC.Collect();
        }



        #endregion
    }
}
