/*
 * Gives data-access subclasses shared SQLite helpers built on one injected connection.
 * SetDBConnection must run first; subclasses then read rows with ReadData or change them with
 * PerformNonQueryTransaction, whose action runs statements through Execute. The command, reader
 * and transaction live in instance fields so the callbacks can reach them, which means one
 * instance can run only one of these operations at a time.
 */
using System;
using Mono.Data.Sqlite;
using System.Data;
using UnityEngine;

namespace briraTix.Dalnodex.DataAccess
{
    public class BaseDAO
    {
        /// <summary>
        /// Set only by SetDBConnection; this class never opens or closes it.
        /// </summary>
        protected IDbConnection dbConnection;
        protected IDbCommand dbCommand;
        protected IDataReader dbReader;
        protected IDbTransaction dbTransaction;

        public BaseDAO ()
        {
        }

        public void SetDBConnection (IDbConnection iDbConnection)
        {
            dbConnection = iDbConnection;
        }

        /// <summary>
        /// Runs transactionAction inside a new transaction on a fresh dbCommand, and the action
        /// issues statements through Execute. Afterward the command's current text runs once more,
        /// and the transaction commits only if that run reports affected rows; otherwise it rolls
        /// back. Only SqliteException is caught, so other exceptions propagate after the finally
        /// block.
        /// </summary>
        protected void PerformNonQueryTransaction (Action transactionAction, Action<SqliteException> exceptionAction = null)
        {
            using (dbCommand = dbConnection.CreateCommand ())
            {
                dbCommand.Connection = dbConnection;
                try
                {
                    dbTransaction = dbConnection.BeginTransaction ();
                    transactionAction ();
                    // For example, if the action's last Execute was an UPDATE that matched no
                    // rows, the count is 0 and the whole transaction is rolled back.
                    if (dbCommand.ExecuteNonQuery () > 0)
                    {
                        dbTransaction.Commit ();
                    }
                    else
                    {
                        dbTransaction.Rollback ();
                    }
                }
                catch (SqliteException ex)
                {
                    if (exceptionAction != null)
                    {
                        exceptionAction.Invoke (ex);
                    } 
                    else
                    {
                        Debug.LogError ("Sql exception " + ex);
                    }
                }
                finally
                {
                    // Disposing a transaction that was neither committed nor rolled back rolls it back.
                    if (dbTransaction != null)
                    {
                        dbTransaction.Dispose ();
                        // Cleared so that a later call whose BeginTransaction throws does not
                        // dispose this finished transaction again.
                        dbTransaction = null;
                    }
                    dbCommand.Dispose ();
                }
            }
        }

        /// <summary>
        /// Turns missing or placeholder date strings into default(DateTime) instead of throwing:
        /// null, empty, "0" and "0000-00-00" return it directly, and unparsable text such as "abc"
        /// does too through TryParse, which uses the current culture.
        /// </summary>
        protected static DateTime SafeDateTimeParse (string dateString)
        {
            if (string.IsNullOrEmpty(dateString) || dateString == "0" || dateString == "0000-00-00")
            {
                return new DateTime ();
            }
            DateTime dateTime;
            return DateTime.TryParse (dateString, out dateTime) ? dateTime : new DateTime ();
        }

        /// <summary>
        /// Binds the values to the query, opens a reader into dbReader and calls readDataAction,
        /// which must consume the rows before returning, because the reader is closed in finally.
        /// </summary>
        protected void ReadData (string query, Action readDataAction, Action<SqliteException> exceptionAction = null, params object[] values)
        {
            using (dbCommand = dbConnection.CreateCommand ())
            {
                dbCommand.Connection = dbConnection;
                dbCommand.CommandText = query;
                // Parameters are bound before the try block, so a failure here is not passed to
                // exceptionAction.
                AddParameters (values);
                try
                {
                    dbReader = dbCommand.ExecuteReader ();
                    readDataAction ();
                }
                catch (SqliteException ex)
                {
                    if (exceptionAction != null)
                    {
                        exceptionAction.Invoke (ex);
                    } 
                    else
                    {
                        Debug.LogError ("Sql exception " + ex);
                    }
                }
                finally
                {
                    if (dbReader != null)
                    {
                        dbReader.Close ();
                    }
                    dbCommand.Dispose ();
                }
            }
        }

        /// <summary>
        /// Binds the values, in order, to the ? placeholders of dbCommand's text.
        /// </summary>
        protected void AddParameters (params object[] values)
        {
            // Values are bound by position; a call with no extra arguments gets an empty array and
            // adds nothing.
            foreach (object value in values)
            {
                dbCommand.Parameters.Add (new SqliteParameter { Value = value });
            }
        }

        /// <summary>
        /// Runs one statement on dbCommand, inside whatever transaction the caller has begun.
        /// </summary>
        protected void Execute (string sql, params object[] values)
        {
            // dbCommand must already exist, as it does inside PerformNonQueryTransaction's action.
            dbCommand.CommandText = sql;
            // Clearing first keeps the previous statement's values from being bound to this
            // statement's placeholders.
            dbCommand.Parameters.Clear ();
            AddParameters (values);
            dbCommand.ExecuteNonQuery ();
        }
    }
}
