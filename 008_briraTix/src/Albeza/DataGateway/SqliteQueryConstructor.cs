/*
 * Turns plain descriptor objects into SQLite statement text by string concatenation. Each public
 * Build*Query method hands its argument to a private builder for SELECT, multi-table SELECT,
 * INSERT, UPDATE or DELETE. Single-table SELECT, UPDATE and DELETE share BuildSqliteWhere for
 * their trailing clause. The multi-table SELECT first maps each table name to a one-character
 * alias, then passes that map into BuildSqliteMultipleWhere so columns can be written as
 * alias.column. Values pass through EscapeQuoted and are wrapped in double quotes. The class holds
 * no state, so each call builds a fresh string from its argument alone, and calls can be made in
 * any order.
 */
using System;
using System.Collections.Generic;

namespace   Albeza.DataGateway
{
    public static class SqliteQueryConstructor
    {
        /// <summary>
        /// Gives each table name a one-character alias based on its position in the array. For
        /// example, { "users", "orders" } maps "users" to the character with code 32 and "orders"
        /// to code 33. Throws ArgumentException when the array is null or empty.
        /// </summary>
        static Dictionary<string, string> CreateDictionaryTableNameVariables(string[] p_tableNames)
        {
            if(p_tableNames == null || p_tableNames.Length == 0)
            {
                throw new ArgumentException("p_tableNames is null or empty");
            }
            Dictionary<string, string> dict = new Dictionary<string, string>();
            for (int i = 0; i < p_tableNames.Length; i++)
            {
                // Dictionary.Add throws ArgumentException on a duplicate key, so listing the same
                // table twice in a multi-table select fails here.
                dict.Add(p_tableNames[i], GetCorrespondingASCIICharacterForIndex(i));
            }
            return dict;
        }
        
        #region build query
        /// <summary>
        /// Builds "SELECT [DISTINCT] columns FROM table" followed by the WHERE text. A null key
        /// list selects *. Otherwise each SelectKey adds its columns, optionally wrapped in an
        /// aggregate function. For example, a MAX key over { "a", "b" } contributes " MAX( a, b)".
        /// </summary>
        static string BuildSqliteSelect(SqliteSelect p_sqliteSelect) 
        {
            string queryString = string.Empty;
            queryString = "SELECT ";
            // Only DISTINCT changes the text. Any other clause type leaves "SELECT " as it is.
            switch (p_sqliteSelect.selectClauseType) 
            {
                case SelectClauseType.DISTINCT:
                {
                    queryString = string.Format("{0} DISTINCT ", queryString);
                    break;
                }
            }
            if(p_sqliteSelect.listSelectKeys == null)
            {
                queryString = string.Format("{0} *", queryString);
            }
            else
            {
                for (int i = 0; i < p_sqliteSelect.listSelectKeys.Count; i++)
                {
                    SelectKey sqliteSelect = p_sqliteSelect.listSelectKeys[i];
                    // Aggregate types open the function call here, and the matching ")" is added
                    // after the key's last column. NONE writes no function name.
                    switch (sqliteSelect.selectType)
                    {
                        case SelectType.MAX:
                        case SelectType.MIN:
                        case SelectType.COUNT:
                        case SelectType.TOTAL:
                        {
                            // The enum value is formatted by name, so SelectType.COUNT is written
                            // as COUNT.
                            queryString = string.Format("{0} {1}(", queryString, sqliteSelect.selectType);
                            break;
                        }
                    }
                    if(sqliteSelect.keys != null)
                    {
                        for (int j = 0; j < sqliteSelect.keys.Length; j++)
                        {
                            // Every column except the last gets a trailing comma. The last column
                            // closes the function parenthesis if one was opened.
                            if(j < sqliteSelect.keys.Length - 1)
                            {
                                queryString = string.Format("{0} {1},", queryString, sqliteSelect.keys[j]);
                            }
                            else
                            {
                                switch (sqliteSelect.selectType)
                                {
                                    case SelectType.MAX:
                                    case SelectType.MIN:
                                    case SelectType.COUNT:
                                    case SelectType.TOTAL:
                                    {
                                        queryString = string.Format("{0} {1})", queryString, sqliteSelect.keys[j]);
                                        break;
                                    }
                                    case SelectType.NONE:
                                    {
                                        queryString = string.Format("{0} {1}", queryString, sqliteSelect.keys[j]);
                                        break;
                                    }
                                }
                                // A comma separating this SelectKey from the next is added only
                                // after its last column, and only when more keys follow. For
                                // example, two keys {NONE, "a"} and {NONE, "b"} give " a, b".
                                queryString = string.Format("{0}{1}", queryString, i < p_sqliteSelect.listSelectKeys.Count - 1 ? "," : string.Empty);
                            }
                        }
                    }
                    else
                    {
                        // With no column names, COUNT is closed immediately and becomes "COUNT()".
                        // MAX, MIN and TOTAL throw, because each needs an argument.
                        switch (sqliteSelect.selectType)
                        {
                            case SelectType.MAX:
                            case SelectType.MIN:
                            case SelectType.TOTAL:
                            {
                                throw new ArgumentException("wrong number of argument to function " + sqliteSelect.selectType);
                            }
                            case SelectType.COUNT:
                            {
                                queryString = string.Format("{0})", queryString);
                                break;
                            }
                        }
                        queryString = string.Format("{0}{1}", queryString, i < p_sqliteSelect.listSelectKeys.Count - 1 ? "," : string.Empty);
                    }
                }
            }
            // BuildSqliteWhere returns an empty string when there are no conditions, so the query
            // then ends with a trailing space.
            queryString = string.Format("{0} FROM {1} {2}",queryString, p_sqliteSelect.tableName, BuildSqliteWhere(p_sqliteSelect.listSqliteWhere));
            return queryString;
        }
        /// <summary>
        /// Builds a SELECT over several tables. It checks the select list, collects the table names
        /// in order and builds the alias map from them. It then writes the columns as alias.column,
        /// writes a FROM list of "table alias" pairs, and appends the conditions built with the
        /// same map.
        /// </summary>
        static string BuildSqliteMultipleSelect(SqliteMultipleSelect p_sqliteMultipleSelect)
        {
            if (p_sqliteMultipleSelect.listSqliteSelects == null || p_sqliteMultipleSelect.listSqliteSelects.Count == 0)
            {
                throw new ArgumentException("SqliteSelects is null or empty.");
            }
            // The array order matches the list order, so the first select's table gets the alias
            // with code 32, the next code 33, and so on.
            string[] arrayTableName = new string[p_sqliteMultipleSelect.listSqliteSelects.Count];
            for (int i = 0; i < p_sqliteMultipleSelect.listSqliteSelects.Count; i++)
			{
                arrayTableName[i] = p_sqliteMultipleSelect.listSqliteSelects[i].tableName;
			}
            Dictionary<string, string> dictTableNameVariables = CreateDictionaryTableNameVariables(arrayTableName);
            // Adds up the column keys over all selects. A total of zero means no select named any
            // column, so the whole query selects *.
            int count = 0;
            if(p_sqliteMultipleSelect.listSqliteSelects != null)
            {
                for (int i = 0; i < p_sqliteMultipleSelect.listSqliteSelects .Count; i++)
                {
                    count += p_sqliteMultipleSelect.listSqliteSelects[i].listSelectKeys == null ? 0 : p_sqliteMultipleSelect.listSqliteSelects[i].listSelectKeys.Count;
                }
            }
            string queryString = "SELECT";
            switch (p_sqliteMultipleSelect.selectClauseType) 
            {
                case SelectClauseType.DISTINCT:
                {
                    queryString = string.Format("{0} DISTINCT ", queryString);
                    break;
                }
            }
            if(count == 0)
            {
                queryString = string.Format("{0} *", queryString);
            }
            else
            {
                for (int i = 0; i < p_sqliteMultipleSelect.listSqliteSelects.Count; i++)
                {
                    SqliteSelect sqliteSelect = p_sqliteMultipleSelect.listSqliteSelects[i];
                    for (int j = 0; j < sqliteSelect.listSelectKeys.Count; j++)
                    {
                        SelectKey selectKey = sqliteSelect.listSelectKeys[j];
                        switch (selectKey.selectType)
                        {
                            case SelectType.MAX:
                            case SelectType.MIN:
                            case SelectType.COUNT:
                            case SelectType.TOTAL:
                            {
                                queryString = string.Format("{0} {1}(", queryString, selectKey.selectType);
                                break;
                            }
                        }
                        // Column names are prefixed with the alias of the table that owns this
                        // select. For example, a table aliased X with key "id" contributes "
                        // X.id".
                        if(selectKey.keys != null)
                        {
                            for (int k = 0; k < selectKey.keys.Length; k++)
                            {
                                if(k < selectKey.keys.Length - 1)
                                {
                                    queryString = string.Format("{0} {1}.{2},", queryString, dictTableNameVariables[sqliteSelect.tableName], selectKey.keys[k]);
                                }
                                else
                                {
                                    switch (selectKey.selectType)
                                    {
                                        case SelectType.MAX:
                                        case SelectType.MIN:
                                        case SelectType.COUNT:
                                        case SelectType.TOTAL:
                                        {
                                            queryString = string.Format("{0} {1}.{2})", queryString, dictTableNameVariables[sqliteSelect.tableName], selectKey.keys[k]);
                                            break;
                                        }
                                        case SelectType.NONE:
                                        {
                                            queryString = string.Format("{0} {1}.{2}", queryString, dictTableNameVariables[sqliteSelect.tableName], selectKey.keys[k]);
                                            break;
                                        }
                                    }
                                    queryString = string.Format("{0}{1}", queryString, i < p_sqliteMultipleSelect.listSqliteSelects.Count - 1 ? "," : string.Empty);
                                }
                            }
                        }
                        else
                        {
                            switch (selectKey.selectType)
                            {
                                case SelectType.MAX:
                                case SelectType.MIN:
                                case SelectType.TOTAL:
                                {
                                    throw new ArgumentException("wrong number of argument to function " + selectKey.selectType);
                                }
                                case SelectType.COUNT:
                                {
                                    queryString = string.Format("{0})", queryString);
                                    break;
                                }
                            }
                            queryString = string.Format("{0}{1}", queryString, i < p_sqliteMultipleSelect.listSqliteSelects.Count - 1 ? "," : string.Empty);
                        }
                    }
                }
            }
            // The FROM list pairs each table with its alias. For example, tables users and orders
            // give "FROM users <alias0>, orders <alias1>", which is what makes the alias.column
            // references resolvable.
            queryString = string.Format("{0} FROM", queryString);
            for (int i = 0; i < p_sqliteMultipleSelect.listSqliteSelects.Count; i++)
            {
                queryString = string.Format("{0} {1} {2}", queryString, p_sqliteMultipleSelect.listSqliteSelects[i].tableName, dictTableNameVariables[p_sqliteMultipleSelect.listSqliteSelects[i].tableName]);
                if (i < p_sqliteMultipleSelect.listSqliteSelects.Count - 1)
                {
                    queryString = string.Format("{0},", queryString);
                }
            }
            // The conditions use the same alias map, so their alias.column references match the
            // FROM list.
            queryString = string.Format("{0} {1}", queryString, BuildSqliteMultipleWhere(p_sqliteMultipleSelect.listSqliteWhere, dictTableNameVariables));
            return queryString;
        }
        /// <summary>
        /// Builds "INSERT INTO table ( cols) VALUES ( values)" from one dictionary. Columns come
        /// from its keys and values from its values. Dictionary enumerates Keys and Values in the
        /// same order while unmodified, so each value lines up with its column. For example, {name:
        /// Bo, age: 3} gives INSERT INTO t ( name, age) VALUES ( "Bo", "3"). Every value is written
        /// as a quoted string.
        /// </summary>
        static string BuildSqliteInsert(SqliteInsert p_sqliteInsert)
        {
            if(p_sqliteInsert.dictData == null || p_sqliteInsert.dictData.Count == 0)
            {
                throw new ArgumentException("dictData is null or empty.");
            }
            string queryString = string.Format("INSERT INTO {0} (", p_sqliteInsert.tableName);
            int count = 0;
            foreach (string key in p_sqliteInsert.dictData.Keys)
            {
                queryString = string.Format("{0} {1}", queryString, key);
                // The running count tells the last key apart from the others: earlier keys get a
                // comma, and the last one closes the column list.
                if (count < p_sqliteInsert.dictData.Count - 1)
                {
                    queryString = string.Format("{0},", queryString);
                }
                else
                {
                    queryString = string.Format("{0})", queryString);
                }
                count++;
            }
            // The counter must restart for the values pass. Left at Count, every value would fail
            // the "not last" test and each one would be followed by ")".
            count = 0;
            queryString = string.Format("{0} VALUES (", queryString);
            foreach (string value in p_sqliteInsert.dictData.Values)
            {
                if (count < p_sqliteInsert.dictData.Count - 1)
                {
                    queryString = string.Format("{0} \"{1}\",", queryString, EscapeQuoted(value));
                }
                else 
                {
                    queryString = string.Format("{0} \"{1}\")", queryString, EscapeQuoted(value));
                }
                count++;
            }
            return queryString;
        }
        /// <summary>
        /// Builds "UPDATE table SET col = "value", ..." from the dictionary pairs, with commas
        /// between them and the WHERE text after. Throws when the dictionary is null or empty,
        /// since a SET list needs at least one assignment.
        /// </summary>
        static string BuildSqliteUpdate(SqliteUpdate p_sqliteUpdate)
        {
            if (p_sqliteUpdate.dictData == null || p_sqliteUpdate.dictData.Count == 0)
            {
                throw new ArgumentException("dictData is null or empty.");
            }
            string queryString = string.Format("UPDATE {0} SET", p_sqliteUpdate.tableName);
            int count = 0;
            foreach (KeyValuePair<string, string> key in p_sqliteUpdate.dictData)
            {
                if (count < p_sqliteUpdate.dictData.Count - 1)
                {
                    queryString = string.Format("{0} {1} = \"{2}\",", queryString, key.Key, EscapeQuoted(key.Value));
                }
                else
                {
                    queryString = string.Format("{0} {1} = \"{2}\"", queryString, key.Key, EscapeQuoted(key.Value));
                }
                count++;
            }
            queryString = string.Format("{0} {1}", queryString, BuildSqliteWhere(p_sqliteUpdate.listSqliteWhere));
            return queryString;
        }
        static string BuildSqliteDelete(SqliteDelete p_sqliteDelete)
        {
            // The table name is double-quoted here. With no conditions the WHERE text is empty, so
            // the statement applies to every row of the table.
            string queryString = string.Format("DELETE FROM \"{0}\" {1}", p_sqliteDelete.tableName, BuildSqliteWhere(p_sqliteDelete.listSqliteWhere));
            return queryString;
        }
        /// <summary>
        /// Returns an empty string for a null or empty list. Otherwise it returns "WHERE" followed
        /// by each condition, joined with AND. Column names are double-quoted and values are
        /// escaped and quoted. For example, [{EQUAL, id, 5}, {GREATER, age, 3}] gives WHERE "id" =
        /// "5" AND "age" &gt; "3".
        /// </summary>
        static string BuildSqliteWhere(List<SqliteWhere> p_listSqliteWhere)
        {
           string whereString = string.Empty;
            if(p_listSqliteWhere == null || p_listSqliteWhere.Count == 0)
            {
                return whereString;
            }
            whereString = "WHERE";
            for (int i = 0; i < p_listSqliteWhere.Count; i++)
            {
                SqliteWhere sqliteWhere = p_listSqliteWhere[i];
                switch (sqliteWhere.whereType)
                {
                    case WhereType.EQUAL:
                    {
                        // EscapeQuoted doubles any double quote inside the value, so the value
                        // stays inside the surrounding quotes.
                        whereString = string.Format("{0} \"{1}\" = \"{2}\"", whereString, sqliteWhere.key, EscapeQuoted(sqliteWhere.value));
                        break;
                    }
                    case WhereType.GROUP_BY:
                    {
                        whereString = string.Format("{0} GROUP BY \"{1}\"", whereString, sqliteWhere.key);
                        break;
                    }
                    case WhereType.BETWEEN:
                    {
                        whereString = string.Format("{0} (\"{1}\" BETWEEN \"{2}\")", whereString, sqliteWhere.key, EscapeQuoted(sqliteWhere.value));
                        break;
                    }
                    case WhereType.GREATER:
                    {
                        whereString = string.Format("{0} \"{1}\" > \"{2}\"", whereString, sqliteWhere.key, EscapeQuoted(sqliteWhere.value));
                        break;
                    }
                    case WhereType.GREATER_OR_EQUAL:
                    {
                        whereString = string.Format("{0} \"{1}\" >= \"{2}\"", whereString, sqliteWhere.key, EscapeQuoted(sqliteWhere.value));   
                        break;
                    }
                    case WhereType.ORDER_BY_ASC:
                    {
                        whereString = string.Format("{0} ORDER BY \"{1}\" ASC", whereString, sqliteWhere.key);
                        break;
                    }
                    case WhereType.ORDER_BY_DESC:
                    {
                        whereString = string.Format("{0} ORDER BY \"{1}\" DESC", whereString, sqliteWhere.key);
                        break;
                    }
                    case WhereType.SMALLER:
                    {
                        whereString = string.Format("{0} \"{1}\" < \"{2}\"", whereString, sqliteWhere.key, EscapeQuoted(sqliteWhere.value));
                        break;
                    }
                    case WhereType.SMALLER_OR_EQUAL:
                    {
                        whereString = string.Format("{0} \"{1}\" <= \"{2}\"", whereString, sqliteWhere.key, EscapeQuoted(sqliteWhere.value));
                        break;
                    }
                }
                if (i < p_listSqliteWhere.Count - 1)
                {
                    whereString = string.Format("{0} AND", whereString);
                }
            }
            return whereString;
        }
        /// <summary>
        /// Multi-table counterpart of BuildSqliteWhere. The left side is always written as
        /// alias.key using the condition's own table. For comparisons, the right side comes from
        /// tableKeyValues[0]: a non-empty tableName makes it another alias.column, while an empty
        /// one makes it a quoted literal. Every table name looked up must be present in the alias
        /// map, otherwise the indexer throws KeyNotFoundException.
        /// </summary>
        static string BuildSqliteMultipleWhere(List<SqliteMultipleWhere> p_listSqliteWhere, Dictionary<string, string> p_dictTableVariable)
        {
            string whereString = string.Empty;
            if (p_listSqliteWhere == null || p_listSqliteWhere.Count == 0)
            {
                return whereString;
            }
            whereString = "WHERE";
            for (int i = 0; i < p_listSqliteWhere.Count; i++)
            {
                SqliteMultipleWhere sqliteWhere = p_listSqliteWhere[i];
                string value = string.Empty;
                switch (sqliteWhere.whereType)
                {
                    case WhereType.EQUAL:
                    {
                        // Column comparison versus literal. For example, with orders as alias B
                        // and users as alias A, {tableName orders, key userId, tableKeyValues[0]
                        // {users, id}} gives " B.userId = A.id", and an empty tableName with "7"
                        // gives " B.userId = "7"".
                        value = sqliteWhere.tableKeyValues[0].tableName != string.Empty ? 
                            string.Format("{0}.{1}", p_dictTableVariable[sqliteWhere.tableKeyValues[0].tableName], sqliteWhere.tableKeyValues[0].keyOrValue): string.Format("\"{0}\"", EscapeQuoted(sqliteWhere.tableKeyValues[0].keyOrValue));
                        whereString = string.Format("{0} {1}.{2} = {3}", whereString, p_dictTableVariable[sqliteWhere.tableName], sqliteWhere.key, value);
                        break;
                    }
                    case WhereType.BETWEEN:
                    {
                        // BETWEEN needs at least two operands. A null or shorter array throws
                        // before anything is appended.
                        if (sqliteWhere.tableKeyValues == null || sqliteWhere.tableKeyValues.Length < 2)
                        {
                            throw new ArgumentException("BETWEEN function do not contain 2 arguments or they're null");
                        }
                        whereString = string.Format("{0} ({1}.{2} BETWEEN)", whereString, p_dictTableVariable[sqliteWhere.tableName], sqliteWhere.key);
                        for (int j = 0; j < sqliteWhere.tableKeyValues.Length; j++)
                        {
                            if(sqliteWhere.tableKeyValues[0].tableName != string.Empty)
                            {
                                whereString = string.Format("{0} {1}.{2}", whereString, p_dictTableVariable[sqliteWhere.tableKeyValues[j].tableName], sqliteWhere.tableKeyValues[j].keyOrValue);
                            }
                            else
                            {
                                whereString = string.Format("{0} \"{1}\"", whereString, EscapeQuoted(sqliteWhere.tableKeyValues[j].keyOrValue));
                            }
                            if(j < sqliteWhere.tableKeyValues.Length -1)
                            {
                                whereString = string.Format("{0} AND", whereString);
                            }
                        }
                        break;
                    }
                    case WhereType.GROUP_BY:
                    {
                        // The GROUP BY key is written exactly as given, with no alias prefix and
                        // no quoting.
                        whereString = string.Format("{0} GROUP BY {1}", whereString, sqliteWhere.key);
                        break;
                    }
                    case WhereType.GREATER:
                    {
                        value = sqliteWhere.tableKeyValues[0].tableName != string.Empty ?
                            string.Format("{0}.{1}", p_dictTableVariable[sqliteWhere.tableKeyValues[0].tableName], sqliteWhere.tableKeyValues[0].keyOrValue) : string.Format("\"{0}\"", EscapeQuoted(sqliteWhere.tableKeyValues[0].keyOrValue));
                        whereString = string.Format("{0} {1}.{2} > {3}", whereString, p_dictTableVariable[sqliteWhere.tableName], sqliteWhere.key, value);
                        break;
                    }
                    case WhereType.GREATER_OR_EQUAL:
                    {
                        value = sqliteWhere.tableKeyValues[0].tableName != string.Empty ?
                            string.Format("{0}.{1}", p_dictTableVariable[sqliteWhere.tableKeyValues[0].tableName], sqliteWhere.tableKeyValues[0].keyOrValue) : string.Format("\"{0}\"", EscapeQuoted(sqliteWhere.tableKeyValues[0].keyOrValue));
                        whereString = string.Format("{0} {1}.{2} >= {3}", whereString, p_dictTableVariable[sqliteWhere.tableName], sqliteWhere.key, value);
                        break;
                    }
                    case WhereType.ORDER_BY_ASC:
                    {
                        // ORDER BY columns are prefixed with the table's alias, like comparison
                        // columns.
                        whereString = string.Format("{0} ORDER BY {1}.{2} ASC", whereString, p_dictTableVariable[sqliteWhere.tableName], sqliteWhere.key);
                        break;
                    }
                    case WhereType.ORDER_BY_DESC:
                    {
                        whereString = string.Format("{0} ORDER BY {1}.{2} DESC", whereString, p_dictTableVariable[sqliteWhere.tableName], sqliteWhere.key);
                        break;
                    }
                    case WhereType.SMALLER:
                    {
                        value = sqliteWhere.tableKeyValues[0].tableName != string.Empty ?
                           string.Format("{0}.{1}", p_dictTableVariable[sqliteWhere.tableKeyValues[0].tableName], sqliteWhere.tableKeyValues[0].keyOrValue) : string.Format("\"{0}\"", EscapeQuoted(sqliteWhere.tableKeyValues[0].keyOrValue));
                        whereString = string.Format("{0} {1}.{2} < {3}", whereString, p_dictTableVariable[sqliteWhere.tableName], sqliteWhere.key, value);
                        break;
                    }
                    case WhereType.SMALLER_OR_EQUAL:
                    {
                        value = sqliteWhere.tableKeyValues[0].tableName != string.Empty ?
                           string.Format("{0}.{1}", p_dictTableVariable[sqliteWhere.tableKeyValues[0].tableName], sqliteWhere.tableKeyValues[0].keyOrValue) : string.Format("\"{0}\"", EscapeQuoted(sqliteWhere.tableKeyValues[0].keyOrValue));
                        whereString = string.Format("{0} {1}.{2} <= {3}", whereString, p_dictTableVariable[sqliteWhere.tableName], sqliteWhere.key, value);
                        break;
                    }
                }

                if (i < p_listSqliteWhere.Count - 1)
                {
                    whereString = string.Format("{0} AND", whereString);
                }
            }
            return whereString;
        }
        #endregion

        /// <summary>
        /// The public entry points forward straight to the private builders and add no checks of
        /// their own. Any ArgumentException or KeyNotFoundException raised while building passes
        /// out to the caller.
        /// </summary>
        public static string BuildInsertQuery(SqliteInsert p_sqliteInsert)
        {
            return BuildSqliteInsert(p_sqliteInsert);
        }
        public static string BuildUpdateQuery(SqliteUpdate p_sqliteUpdate)
        {
            return BuildSqliteUpdate(p_sqliteUpdate);
        }
        public static string BuildDeleteQuery(SqliteDelete p_sqliteDelete)
        {
            return BuildSqliteDelete(p_sqliteDelete);
        }
        public static string BuildSelectQuery(SqliteSelect p_select)
        {
            return BuildSqliteSelect(p_select);
        }
        public static string BuildMultipleSelectQuery(SqliteMultipleSelect p_selects)
        {
            return BuildSqliteMultipleSelect(p_selects);
        }

        /// <summary>
        /// Turns a position into a single character with code index + 32. For example, index 0
        /// gives code 32, 1 gives 33 and 2 gives 34. Its only caller in this class is the alias map
        /// builder.
        /// </summary>
        static string GetCorrespondingASCIICharacterForIndex(int p_index)
        {
            int integerAsciiCode = p_index + 32;
            return (((char)integerAsciiCode).ToString());
        }

        /// <summary>
        /// Null stays null, and string.Format then writes it as empty text, giving "". Any other
        /// value is converted with ToString and each double quote is doubled. For example, say "hi"
        /// becomes say ""hi"".
        /// </summary>
        static string EscapeQuoted(object p_value)
        {
            return p_value == null ? null : p_value.ToString().Replace("\"", "\"\"");
        }
		
    }
}
