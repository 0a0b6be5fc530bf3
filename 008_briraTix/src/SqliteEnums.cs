/// <summary>
/// Query option enums, each with NONE or EQUAL as its zero value, plus an empty filter interface.
/// </summary>
public enum SelectType
{
    NONE, COUNT, MAX, MIN, TOTAL
}

public enum SelectClauseType
{
    NONE, DISTINCT
}

public enum WhereType
{
    EQUAL, GROUP_BY, BETWEEN, GREATER, GREATER_OR_EQUAL, ORDER_BY_ASC, ORDER_BY_DESC, SMALLER, SMALLER_OR_EQUAL
}

public interface ISqliteSimpleFilter
{
}
