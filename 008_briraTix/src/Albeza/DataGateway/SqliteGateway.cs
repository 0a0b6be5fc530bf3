/*
 * Reads and writes one SQLite database file whose location comes from two static setters. It
 * builds SQL text from query description objects with SqliteQueryConstructor and runs it through
 * Mono.Data.Sqlite. Most public methods are thin wrappers over private Sqlite_ helpers. Overloads
 * without a connection open their own through Sqlite_OpenDatabaseConnection and dispose it
 * afterwards, while overloads that take a connection reuse the caller's, which lets
 * InsertOrUpdateListOfDataOnTable run all its selects and writes over one connection. Writes run
 * inside a transaction and return 1 after commit or 0 after a rollback on SqliteException, and
 * selects return each row as a column-to-string dictionary.
 */
using System;
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using MonoSqlite = Mono.Data.Sqlite.SqliteConnection;

namespace Albeza.DataGateway
{
    public static class SqliteGateway
    {
        /// <summary>
        /// Folder and file name are joined with Path.Combine each time a connection opens; both
        /// start empty, so SetDatabasePath and SetDatabaseName have to be called before any query.
        /// </summary>
        private static string _databasePath = string.Empty;
        private static string _databaseName = string.Empty;
        /// <summary>
        /// ForceStopAllConnections closes this when it is set; the query methods here work on the
        /// local connections they open or are given.
        /// </summary>
        private static Mono.Data.Sqlite.SqliteConnection _currentConnection = null;

        public static void SetDatabasePath(string p_path) { _databasePath = p_path; }
        public static void SetDatabaseName(string p_name) { _databaseName = p_name; }

        /// <summary>
        /// Counts rows by adding a COUNT key whose name array is null and reading the first result
        /// column by position. It does not go through Sqlite_SelectData, which would return an
        /// empty dictionary for a key with no names. Returns 0 when the query raises a
        /// SqliteException.
        /// </summary>
        public static int SelectDataCountFromTable<T>(string p_tableName) where T : class
        {
            int count = 0;

            using (Mono.Data.Sqlite.SqliteConnection _connection = Sqlite_OpenDatabaseConnection())
            {
                using (Mono.Data.Sqlite.SqliteCommand command = _connection.CreateCommand())
                {
                    SqliteSelect sqliteSelect = new SqliteSelect(p_tableName);
                    sqliteSelect.AddSqliteKey(SelectType.COUNT, null);
                    command.Connection = _connection;
                    command.CommandText = SqliteQueryConstructor.BuildSelectQuery(sqliteSelect);

                    try
                    {
                        using (Mono.Data.Sqlite.SqliteDataReader reader = command.ExecuteReader())
                        {
                            // A count query yields one row; if more arrive, the last row's first
                            // column is the one returned.
                            while (reader.Read())
                            {
                                count = reader.GetInt32(0);
                            }
                        }
                    }
                    catch (Mono.Data.Sqlite.SqliteException ex)
                    {
                        Debug.LogError(ex.ToString());
                    }
                }
            }

            return count;
        }

        /// <summary>
        /// Runs on the caller's open connection and leaves it open, so several calls can share one
        /// connection.
        /// </summary>
        public static List<Dictionary<string, string>> SelectDataFromTable<T>(Mono.Data.Sqlite.SqliteConnection p_sqliteConnection, SqliteSelect p_sqliteSelect) where T : class
        {
            return Sqlite_SelectData(p_sqliteConnection, p_sqliteSelect);
        }

        /// <summary>
        /// Opens and disposes a connection of its own for this one query.
        /// </summary>
        public static List<Dictionary<string, string>> SelectDataFromTable<T>(SqliteSelect p_sqliteSelect) where T : class
        {
            return Sqlite_SelectData(p_sqliteSelect);
        }

        /// <summary>
        /// Runs one combined query built from several selects; see the SqliteMultipleSelect
        /// overload of Sqlite_SelectData for how result columns get their names.
        /// </summary>
        public static List<Dictionary<string, string>> SelectDataFromTables<T>(SqliteMultipleSelect p_sqliteSelects) where T : class
        {
            return Sqlite_SelectData(p_sqliteSelects);
        }

        /// <summary>
        /// Uses the caller's connection; returns 1 after commit and 0 after a rollback.
        /// </summary>
        public static int InsertDataOnTable(Mono.Data.Sqlite.SqliteConnection p_sqliteConnection, SqliteInsert p_sqliteInsert)
        {
            return Sqlite_InsertData(p_sqliteConnection, p_sqliteInsert);
        }

        public static int InsertDataOnTable(SqliteInsert p_sqliteInsert)
        {
            return Sqlite_InsertData(p_sqliteInsert);
        }

        /// <summary>
        /// All inserts share one transaction, so a SqliteException on any of them rolls back the
        /// whole list and returns 0.
        /// </summary>
        public static int InsertListOfDataOnTable(Mono.Data.Sqlite.SqliteConnection p_sqliteConnection, List<SqliteInsert> p_listInsert)
        {
            return Sqlite_InsertListOfData(p_sqliteConnection, p_listInsert);
        }

        public static int InsertListOfDataOnTable(List<SqliteInsert> p_listInsert)
        {
            return Sqlite_InsertListOfData(p_listInsert);
        }

        public static int UpdateDataOnTable(Mono.Data.Sqlite.SqliteConnection p_sqliteConnection, SqliteUpdate p_sqliteUpdate)
        {
            return Sqlite_UpdateData(p_sqliteConnection, p_sqliteUpdate);
        }

        public static int UpdateDataOnTable(SqliteUpdate p_sqliteUpdate)
        {
            return Sqlite_UpdateData(p_sqliteUpdate);
        }

        /// <summary>
        /// Opens its own connection; every update in the list commits or rolls back together.
        /// </summary>
        public static int UpdateListOfDataOnTable(List<SqliteUpdate> p_listSqliteUpdate)
        {
            return Sqlite_UpdateListOfData(p_listSqliteUpdate);
        }

        /// <summary>
        /// Returns 1 once the delete commits, even when no row matched, because the affected-row
        /// count from ExecuteNonQuery is not read.
        /// </summary>
        public static int DeleteDataFromTable(SqliteDelete p_sqliteDelete)
        {
            return Sqlite_DeleteData(p_sqliteDelete);
        }

        /// <summary>
        /// Syncs a list of rows into p_tableName over one connection. For each row it selects the
        /// stored row matching the p_arrayWhere columns, inserts when nothing matches, and updates
        /// when any shared column differs as a string. Returns true if at least one insert or
        /// update was issued. Every row must contain every column named in p_arrayWhere; otherwise
        /// the dictionary lookup throws, the outer catch logs it, and the remaining rows are
        /// skipped.
        /// </summary>
        public static bool InsertOrUpdateListOfDataOnTable<T>(List<Dictionary<string, string>> p_listDictData, string p_tableName, string[] p_arrayWhere) where T : class
        {
            bool isDataAddedOrUpdated = false;

            try
            {
                using (Mono.Data.Sqlite.SqliteConnection _connection = Sqlite_OpenDatabaseConnection())
                {
                    for (int i = 0; i < p_listDictData.Count; i++)
                    {
                        Dictionary<string, string> dictData = p_listDictData[i];
                        // Selecting exactly the row's own columns makes the stored row comparable
                        // to the source row key by key.
                        string[] dictKeys = new string[dictData.Count];

                        int index = 0;
                        foreach (string key in dictData.Keys)
                        {
                            dictKeys[index] = key;
                            index++;
                        }

                        //This section of code is to select the data in database to check if there are any changes to the data in data source
                        SqliteSelect sqliteSelect = new SqliteSelect(p_tableName);
                        sqliteSelect.AddSqliteKey(SelectType.NONE, dictKeys);

                        for (int x = 0; x < p_arrayWhere.Length; x++)
                        {
                            // Example: with where columns ["id"] and row {id:"5", name:"A"}, the
                            // select filters on id with value "5", using EQUAL by default.
                            sqliteSelect.AddSqliteWhere(p_arrayWhere[x], dictData[p_arrayWhere[x]]);
                        }

                        //Check if any of the data is different from source data and db data
                        bool isDataExistsInDatabase = false;
                        bool isDataNeedsUpdate = false;

                        List<Dictionary<string, string>> dictOfDbData = SelectDataFromTable<T>(_connection, sqliteSelect);
                        if (dictOfDbData != null && dictOfDbData.Count > 0)
                        {
                            isDataExistsInDatabase = true;
                            // Only the first matching stored row is compared; any further matches
                            // are ignored.
                            Dictionary<string, string> dataInDb = dictOfDbData[0];
                            foreach (KeyValuePair<string, string> values in dataInDb)
                            {
                                // Values are compared as strings, and Sqlite_SelectData turns
                                // booleans into "0"/"1" and dates into yyyy-MM-dd. Source rows
                                // formatted another way, such as "true" or a date with a time
                                // part, therefore count as changed on every run. Example: stored
                                // name "B" against source "A" sets the update flag.
                                if (dictData.ContainsKey(values.Key) && dictData[values.Key] != values.Value)
                                {
                                    isDataNeedsUpdate = true;
                                    break;
                                }
                            }
                        }

                        //Update the data if it exists in db and has changed, else insert it
                        if (isDataExistsInDatabase)
                        {
                            if (isDataNeedsUpdate)
                            {
                                // The flag is set before the write is issued, independent of the 0
                                // or 1 it returns.
                                isDataAddedOrUpdated = true;

                                // The update writes every column of the source row, the where
                                // columns included.
                                SqliteUpdate sqliteUpdate = new SqliteUpdate(p_tableName, dictData);

                                for (int x = 0; x < p_arrayWhere.Length; x++)
                                {
                                    sqliteUpdate.AddSqliteWhere(p_arrayWhere[x], dictData[p_arrayWhere[x]]);
                                }

                                UpdateDataOnTable(_connection, sqliteUpdate);
                            }
                        }
                        else
                        {
                            isDataAddedOrUpdated = true;

                            // No stored row matched the where columns, so the whole source row is
                            // inserted.
                            SqliteInsert sqliteInsert = new SqliteInsert(p_tableName, dictData);
                            InsertDataOnTable(_connection, sqliteInsert);
                        }

                    }
                }
            }
            catch(Exception exception)
            {
                Debug.LogError(exception.ToString());
            }

            return isDataAddedOrUpdated;
        }

        /// <summary>
        /// Closes _currentConnection if it is set; connections opened by other methods are closed
        /// by their own using blocks.
        /// </summary>
        public static void ForceStopAllConnections()
        {
            if (_currentConnection != null)
            {
                _currentConnection.Close();
            }
        }

        /// <summary>
        /// Opens a connection to the joined path and returns it open, and the caller owns it and
        /// disposes it through using. Any exception is logged and null is returned, so nothing
        /// propagates from here.
        /// </summary>
        private static Mono.Data.Sqlite.SqliteConnection Sqlite_OpenDatabaseConnection()
        {
            try
            {
                // Example: path "/data" and name "app.db" give "/data/app.db".
                string path = Path.Combine(_databasePath, _databaseName);
                Mono.Data.Sqlite.SqliteConnection sqliteConnection = new Mono.Data.Sqlite.SqliteConnection(path);
                sqliteConnection.Open();
                return sqliteConnection;
            }
            catch (Exception exception)
            {
                Debug.LogError(exception.ToString());
                return null;
            }
        }

        private static int Sqlite_InsertData(SqliteInsert p_insert)
        {
            using (Mono.Data.Sqlite.SqliteConnection sqliteConnection = Sqlite_OpenDatabaseConnection())
            {
                return Sqlite_InsertData(sqliteConnection, p_insert);
            }
        }

        /// <summary>
        /// Wraps a single insert in its own transaction on the given connection. A SqliteException
        /// rolls it back and yields 0. Other exceptions, such as one from building the query text,
        /// propagate after the using blocks dispose the command and transaction.
        /// </summary>
        private static int Sqlite_InsertData(Mono.Data.Sqlite.SqliteConnection p_sqliteConnection, SqliteInsert p_insert)
        {
            using (Mono.Data.Sqlite.SqliteTransaction transaction = p_sqliteConnection.BeginTransaction())
            {
                using (Mono.Data.Sqlite.SqliteCommand command = p_sqliteConnection.CreateCommand())
                {
                    command.Connection = p_sqliteConnection;
                    // Attaching the transaction makes the statement part of it, so Commit or
                    // Rollback decides whether the row stays.
                    command.Transaction = transaction;
                    try
                    {
                        command.CommandText = SqliteQueryConstructor.BuildInsertQuery(p_insert);
                        command.ExecuteNonQuery();
                        transaction.Commit();
                        return 1;

                    }
                    catch (Mono.Data.Sqlite.SqliteException Exception)
                    {
                        transaction.Rollback();
                        Debug.LogError(Exception);
                        return 0;
                    }
                }
            }
        }

        private static int Sqlite_InsertListOfData(List<SqliteInsert> p_listInsert)
        {
            using (Mono.Data.Sqlite.SqliteConnection sqliteConnection = Sqlite_OpenDatabaseConnection())
            {
                return Sqlite_InsertListOfData(sqliteConnection, p_listInsert);
            }
        }

        /// <summary>
        /// One command object is reused, with its text replaced for each insert. All statements
        /// share one transaction, so a SqliteException on any of them rolls back those already run.
        /// An empty list commits nothing and still returns 1.
        /// </summary>
        private static int Sqlite_InsertListOfData(Mono.Data.Sqlite.SqliteConnection p_sqliteConnection, List<SqliteInsert> _listInsert)
        {
            using (Mono.Data.Sqlite.SqliteTransaction transaction = p_sqliteConnection.BeginTransaction())
            {
                using (Mono.Data.Sqlite.SqliteCommand command = p_sqliteConnection.CreateCommand())
                {
                    command.Connection = p_sqliteConnection;
                    command.Transaction = transaction;
                    try
                    {
                        for (int i = 0; i < _listInsert.Count; i++)
                        {
                            command.CommandText = SqliteQueryConstructor.BuildInsertQuery(_listInsert[i]);
                            command.ExecuteNonQuery();
                        }
                        transaction.Commit();
                        return 1;

                    }
                    catch (Mono.Data.Sqlite.SqliteException Exception)
                    {
                        transaction.Rollback();
                        Debug.LogError(Exception);
                        return 0;
                    }
                }
            }
        }

        private static int Sqlite_UpdateData(SqliteUpdate p_update)
        {
            using (Mono.Data.Sqlite.SqliteConnection _connection = Sqlite_OpenDatabaseConnection())
            {
                return Sqlite_UpdateData(_connection, p_update);
            }
        }

        /// <summary>
        /// Same transaction pattern as the single insert: 1 after commit, 0 after a rollback on
        /// SqliteException, other exceptions propagate.
        /// </summary>
        private static int Sqlite_UpdateData(Mono.Data.Sqlite.SqliteConnection p_sqliteConnection, SqliteUpdate p_update)
        {
            using (Mono.Data.Sqlite.SqliteTransaction transaction = p_sqliteConnection.BeginTransaction())
            {
                using (Mono.Data.Sqlite.SqliteCommand command = p_sqliteConnection.CreateCommand())
                {
                    command.Connection = p_sqliteConnection;
                    command.Transaction = transaction;
                    try
                    {
                        command.CommandText = SqliteQueryConstructor.BuildUpdateQuery(p_update);
                        command.ExecuteNonQuery();
                        transaction.Commit();
                        return 1;

                    }
                    catch (Mono.Data.Sqlite.SqliteException Exception)
                    {
                        transaction.Rollback();
                        Debug.LogError(Exception);
                        return 0;
                    }
                }
            }
        }

        /// <summary>
        /// Opens its own connection and runs every update in one reused command and transaction; an
        /// empty list still returns 1.
        /// </summary>
        private static int Sqlite_UpdateListOfData(List<SqliteUpdate> p_listSqliteUpdate)
        {
            using (Mono.Data.Sqlite.SqliteConnection sqliteConnection = Sqlite_OpenDatabaseConnection())
            {
                using (Mono.Data.Sqlite.SqliteTransaction transaction = sqliteConnection.BeginTransaction())
                {
                    using (Mono.Data.Sqlite.SqliteCommand command = sqliteConnection.CreateCommand())
                    {
                        command.Connection = sqliteConnection;
                        command.Transaction = transaction;
                        try
                        {
                            for (int i = 0; i < p_listSqliteUpdate.Count; i++)
                            {
                                command.CommandText = SqliteQueryConstructor.BuildUpdateQuery(p_listSqliteUpdate[i]);
                                command.ExecuteNonQuery();
                            }
                            transaction.Commit();
                            return 1;

                        }
                        catch (Mono.Data.Sqlite.SqliteException Exception)
                        {
                            transaction.Rollback();
                            Debug.LogError(Exception);
                            return 0;
                        }
                    }
                }
            }
        }

        private static int Sqlite_DeleteData(SqliteDelete p_sqliteDelete)
        {
            using (Mono.Data.Sqlite.SqliteConnection sqliteConnection = Sqlite_OpenDatabaseConnection())
            {
                using (Mono.Data.Sqlite.SqliteTransaction transaction = sqliteConnection.BeginTransaction())
                {
                    using (Mono.Data.Sqlite.SqliteCommand command = sqliteConnection.CreateCommand())
                    {
                        command.Connection = sqliteConnection;
                        command.Transaction = transaction;
                        try
                        {
                            command.CommandText = SqliteQueryConstructor.BuildDeleteQuery(p_sqliteDelete);
                            command.ExecuteNonQuery();
                            transaction.Commit();
                            return 1;
                        }
                        catch (Mono.Data.Sqlite.SqliteException Exception)
                        {
                            transaction.Rollback();
                            Debug.LogError(Exception);
                            return 0;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The rows are copied into dictionaries before the connection is disposed, so the returned
        /// list does not depend on it.
        /// </summary>
        private static List<Dictionary<string, string>> Sqlite_SelectData(SqliteSelect p_sqliteSelect)
        {
            using (Mono.Data.Sqlite.SqliteConnection sqliteConnection = Sqlite_OpenDatabaseConnection())
            {
                return Sqlite_SelectData(sqliteConnection, p_sqliteSelect);
            }
        }

        /// <summary>
        /// Runs the select on the given connection and turns each row into a dictionary of string
        /// values. Any exception is logged and the rows read so far are returned, including one
        /// from Dictionary.Add on a repeated column name. An empty list can therefore mean either
        /// no rows or an early failure.
        /// </summary>
        private static List<Dictionary<string, string>> Sqlite_SelectData(Mono.Data.Sqlite.SqliteConnection p_connection, SqliteSelect p_sqliteSelect)
        {
            List<Dictionary<string, string>> list = new List<Dictionary<string, string>>();

            try
            {
                using (Mono.Data.Sqlite.SqliteCommand command = p_connection.CreateCommand())
                {
                    command.Connection = p_connection;
                    command.CommandText = SqliteQueryConstructor.BuildSelectQuery(p_sqliteSelect);

                    using (Mono.Data.Sqlite.SqliteDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            Dictionary<string, string> dict = new Dictionary<string, string>();

                            // With explicit keys, columns are read by position: the n-th name
                            // across all SelectKey arrays, taken in list order, labels column n.
                            // Example: keys ["id","name"] then ["score"] label columns 0, 1 and 2.
                            // SelectKey entries with null names add nothing, so a lone COUNT key
                            // gives an empty dictionary.
                            if (p_sqliteSelect.listSelectKeys != null && p_sqliteSelect.listSelectKeys.Count > 0)
                            {
                                int keyCount = 0;
                                for (int i = 0; i < p_sqliteSelect.listSelectKeys.Count; i++)
                                {
                                    if (p_sqliteSelect.listSelectKeys[i].keys != null)
                                    {
                                        for (int j = 0; j < p_sqliteSelect.listSelectKeys[i].keys.Length; j++)
                                        {
                                            string data = string.Empty;
                                            // Booleans become "0" or "1"; any text other than the
                                            // three false spellings maps to "1".
                                            if (reader.GetFieldType(keyCount) == typeof(bool))
                                            {
                                                data = reader.GetValue(keyCount).ToString();
                                                if (data == "FALSE" || data == "False" || data == "false")
                                                {
                                                    data = "0";
                                                }
                                                else
                                                {
                                                    data = "1";
                                                }
                                            }
                                            else if (reader.GetFieldType(keyCount) == typeof(DateTime))
                                            {
                                                // Dates keep only year-month-day; the time of day is
                                                // dropped.
                                                data = reader.GetDateTime(keyCount).ToString("yyyy-MM-dd");
                                            }
                                            else
                                            {
                                                data = reader.GetValue(keyCount).ToString();
                                            }
                                            dict.Add(p_sqliteSelect.listSelectKeys[i].keys[j], data);
                                            keyCount++;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Without explicit keys each column is named by the reader's own
                                // column name, with the same boolean and date conversions.
                                for (int i = 0; i < reader.FieldCount; i++)
                                {
                                    string data = string.Empty;
                                    if (reader.GetFieldType(i) == typeof(bool))
                                    {
                                        data = reader.GetValue(i).ToString();
                                        if (data == "FALSE" || data == "False" || data == "false")
                                        {
                                            data = "0";
                                        }
                                        else
                                        {
                                            data = "1";
                                        }
                                    }
                                    else if (reader.GetFieldType(i) == typeof(DateTime))
                                    {
                                        data = reader.GetDateTime(i).ToString("yyyy-MM-dd");
                                    }
                                    else
                                    {
                                        data = reader.GetValue(i).ToString();
                                    }
                                    dict.Add(reader.GetName(i), data);
                                }
                            }

                            list.Add(dict);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Debug.LogError(exception);
                return list;
            }
            return list;
        }

        /// <summary>
        /// Runs one query built from several selects over its own connection. Unlike the
        /// single-select reader it applies no boolean or date conversion, and each select needs a
        /// non-null listSelectKeys. Columns are read by position across all selects in list order.
        /// A column name used in two selects makes Dictionary.Add throw; the outer catch logs that
        /// ArgumentException and returns the rows read so far.
        /// </summary>
        private static List<Dictionary<string, string>> Sqlite_SelectData(SqliteMultipleSelect p_sqliteSelects)
        {
            List<Dictionary<string, string>> list = new List<Dictionary<string, string>>();
            try
            {
                using (Mono.Data.Sqlite.SqliteConnection sqliteConnection = Sqlite_OpenDatabaseConnection())
                {
                    using (Mono.Data.Sqlite.SqliteCommand command = sqliteConnection.CreateCommand())
                    {
                        command.Connection = sqliteConnection;
                        command.CommandText = SqliteQueryConstructor.BuildMultipleSelectQuery(p_sqliteSelects);

                        try
                        {
                            using (Mono.Data.Sqlite.SqliteDataReader reader = command.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    Dictionary<string, string> dict = new Dictionary<string, string>();

                                    // For each reader row, every select's keys go into one
                                    // dictionary, and that dictionary is added once per row.
                                    int keyCount = 0;
                                    for (int i = 0; i < p_sqliteSelects.listSqliteSelects.Count; i++)
                                    {
                                        SqliteSelect sqliteSelect = p_sqliteSelects.listSqliteSelects[i];

                                        for (int j = 0; j < sqliteSelect.listSelectKeys.Count; j++)
                                        {
                                            if (sqliteSelect.listSelectKeys[j].keys == null)
                                            {
                                                continue;
                                            }
                                            for (int k = 0; k < sqliteSelect.listSelectKeys[j].keys.Length; k++)
                                            {
                                                string data = reader.GetValue(keyCount).ToString();
                                                dict.Add(sqliteSelect.listSelectKeys[j].keys[k], data);
                                                keyCount++;
                                            }
                                        }
                                    }

                                    list.Add(dict);
                                }
                            }
                        }
                        catch (Mono.Data.Sqlite.SqliteException ex)
                        {
                            // SqliteExceptions from running or reading the query are logged here;
                            // other exceptions fall to the outer catch, and both paths return the
                            // partial list.
                            Debug.LogError(ex.ToString());
                            return list;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Debug.LogError(exception);
                return list;
            }
            return list;
        }
    }
}
