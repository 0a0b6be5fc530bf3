/*
 * Holds the plain query descriptions that SqliteGateway passes to SqliteQueryConstructor to build
 * SQL text. They cover a target table, the columns to select with an optional aggregate, the
 * column-to-value data to insert or update, and where filters. Filter lists and select key lists
 * are created on first add, so they stay null on an object nothing was added to. SqliteSelect
 * checks aggregate keys as they are added and throws ArgumentException on a wrong key count.
 * SqliteMultipleSelect groups several selects with cross-table filters for one combined query.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Pairs a key or value with a table name; SqliteMultipleWhere holds arrays of these.
/// </summary>
public class KeyValue
{
    public string tableName;
    public string keyOrValue;

    private KeyValue()
    {

    }

    /// <summary>
    /// Outside this class, new KeyValue() resolves to this constructor because the parameterless
    /// one is private, leaving both fields empty strings.
    /// </summary>
    public KeyValue(string p_keyOrValue = "", string p_tableName = "")
    {
        this.tableName = p_tableName;
        this.keyOrValue = p_keyOrValue;
    }
}

public class SelectKey
{
    /// <summary>
    /// May be null; the row count query in SqliteGateway adds a COUNT key this way.
    /// </summary>
    public string[] keys;
    public SelectType selectType;

    private SelectKey()
    {

    }

    public SelectKey(string[] p_keys, SelectType p_selectType)
    {
        keys = p_keys;
        selectType = p_selectType;
    }
}

/// <summary>
/// listSqliteWhere stays null until the first AddSqliteWhere, so code reading it has to handle
/// null; filters default to EQUAL.
/// </summary>
public class SqliteFilter : ISqliteSimpleFilter
{
    public List<SqliteWhere> listSqliteWhere;

    public void AddSqliteWhere(string p_key, string p_value, WhereType p_whereType = WhereType.EQUAL)
    {
        if (listSqliteWhere == null)
        {
            listSqliteWhere = new List<SqliteWhere>();
        }
        listSqliteWhere.Add(new SqliteWhere(p_key, p_value, p_whereType));
    }
}

/// <summary>
/// Same lazy list as SqliteFilter, but each entry also names a table and carries KeyValue pairs.
/// </summary>
public class SqliteMultipleFilter
{
    public List<SqliteMultipleWhere> listSqliteWhere;

    public void AddSqliteWhere(string p_tableName, string p_key, KeyValue[] p_tableKeyValues, WhereType p_whereType = WhereType.EQUAL)
    {
        if (listSqliteWhere == null)
        {
            listSqliteWhere = new List<SqliteMultipleWhere>();
        }
        listSqliteWhere.Add(new SqliteMultipleWhere(p_tableName, p_key, p_tableKeyValues, p_whereType));
    }
}

public class SqliteSelect : SqliteFilter
{
    public string tableName;
    public List<SelectKey> listSelectKeys;
    public SelectClauseType selectClauseType = SelectClauseType.NONE;

    private SqliteSelect()
    {

    }

    public SqliteSelect(string p_tableName)
    {
        this.tableName = p_tableName;
    }

    public SqliteSelect(string p_tableName, SelectClauseType p_selectClauseType)
    {
        this.tableName = p_tableName;
        this.selectClauseType = p_selectClauseType;
    }

    public void SetSqliteSelectClause(SelectClauseType p_selectClauseType)
    {
        this.selectClauseType = p_selectClauseType;
    }

    /// <summary>
    /// Wraps the single key in a one-element array.
    /// </summary>
    public void AddSqliteKey(string p_key, SelectType p_selectType = SelectType.NONE)
    {
        AddSqliteKeyToList(new string[] { p_key }, p_selectType);
    }

    public void AddSqliteKey(SelectType p_selectType, string[] p_keys)
    {
        AddSqliteKeyToList(p_keys, p_selectType);
    }

    /// <summary>
    /// The list is created even when p_keys is null. Checks run only for a non-null array: COUNT
    /// allows at most one name, MAX and MIN need at least one, and TOTAL needs exactly one.
    /// Example: COUNT with ["id"] passes and with ["a","b"] throws; other select types are not
    /// checked.
    /// </summary>
    private void AddSqliteKeyToList(string[] p_keys, SelectType p_selectType)
    {
        if (listSelectKeys == null)
        {
            listSelectKeys = new List<SelectKey>();
        }

        if (p_keys != null)
        {
            switch (p_selectType)
            {
                case SelectType.COUNT:
                    if (p_keys.Length > 1)
                    {
                        throw new ArgumentException("Key of type COUNT cannot have more than one parameter");
                    }
                    break;
                case SelectType.MAX:
                    if (p_keys == null || p_keys.Length == 0)
                        throw new ArgumentException("Key of type MAX cannot be null or empty");
                    break;
                case SelectType.MIN:
                    if (p_keys == null || p_keys.Length == 0)
                        throw new ArgumentException("Key of type MIN cannot be null or empty");
                    break;
                case SelectType.TOTAL:
                    if (p_keys == null || p_keys.Length == 0 || p_keys.Length > 1)
                        throw new ArgumentException("Key of type TOTAL cannot be null or empty or have more than one parameter");
                    break;
            }
        }

        listSelectKeys.Add(new SelectKey(p_keys, p_selectType));
    }

    /// <summary>
    /// Sums the names across all keys, counting null arrays as 0. Example: ["id","name"] plus a
    /// COUNT key with null names gives 2. It throws if no key was ever added, because the list is
    /// still null.
    /// </summary>
    public int GetKeysCount()
    {
        int count = 0;

        foreach (SelectKey selectKeys in listSelectKeys)
        {
            count += selectKeys.keys != null ? selectKeys.keys.Length : 0;
        }
        return count;
    }
}

public class SqliteInsert
{
    public string tableName;
    /// <summary>
    /// Column name to value, all as strings.
    /// </summary>
    public Dictionary<string, string> dictData;

    private SqliteInsert()
    {

    }

    public SqliteInsert(string p_tableName, Dictionary<string, string> p_dictData)
    {
        this.tableName = p_tableName;
        this.dictData = p_dictData;
    }
}

/// <summary>
/// Carries the new column values plus the where filters it inherits from SqliteFilter.
/// </summary>
public class SqliteUpdate : SqliteFilter
{
    public string tableName;
    public Dictionary<string, string> dictData;

    private SqliteUpdate()
    {

    }

    public SqliteUpdate(string p_tableName, Dictionary<string, string> p_dictData)
    {
        this.tableName = p_tableName;
        this.dictData = p_dictData;
    }
}

/// <summary>
/// Only a table and the inherited where filters.
/// </summary>
public class SqliteDelete : SqliteFilter
{
    public string tableName;

    private SqliteDelete()
    {

    }

    public SqliteDelete(string p_tableName)
    {
        this.tableName = p_tableName;
    }
}

public class SqliteMultipleSelect : SqliteMultipleFilter
{
    public SelectClauseType selectClauseType;
    public List<SqliteSelect> listSqliteSelects;

    private SqliteMultipleSelect()
    {

    }

    /// <summary>
    /// listSqliteSelects stays null when no selects are passed; null elements in the array are
    /// added as they are.
    /// </summary>
    public SqliteMultipleSelect(params SqliteSelect[] p_sqliteSelects)
    {
        if (p_sqliteSelects != null)
        {
            foreach (SqliteSelect sqliteSelect in p_sqliteSelects)
            {
                if (listSqliteSelects == null)
                {
                    listSqliteSelects = new List<SqliteSelect>();
                }
                listSqliteSelects.Add(sqliteSelect);
            }
        }
    }

    public void SetSqliteSelectClause(SelectClauseType p_selectClauseType)
    {
        this.selectClauseType = p_selectClauseType;
    }
}

public class SqliteWhere
{
    public string key;
    public string value;
    public WhereType whereType;

    private SqliteWhere()
    {

    }

    /// <summary>
    /// Value defaults to an empty string and the comparison to EQUAL.
    /// </summary>
    public SqliteWhere(string p_key, string p_value = "", WhereType p_whereType = WhereType.EQUAL)
    {
        this.key = p_key;
        this.value = p_value;
        this.whereType = p_whereType;
    }
}

public class SqliteMultipleWhere
{
    public string tableName;
    public string key;
    public KeyValue[] tableKeyValues;
    public WhereType whereType;

    private SqliteMultipleWhere()
    {

    }

    public SqliteMultipleWhere(string p_tableName, string p_key, KeyValue[] p_tableKeyValues, WhereType p_whereType = WhereType.EQUAL)
    {
        this.tableName = p_tableName;
        this.key = p_key;
        this.tableKeyValues = p_tableKeyValues;
        this.whereType = p_whereType;
    }
}
