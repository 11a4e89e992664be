namespace MelbeTro.Helpers.FilterHelper.Enums
{
    /// <summary>Comparison of one filter statement. Equal/Contain are other spellings of Equals/Contains.</summary>
    public enum Operation
    {
        Equals,
        Equal = Equals,
        NotEqual,
        Contains,
        Contain = Contains,
        StartsWith,
        EndsWith,
        GreaterThan,
        GreaterThanOrEqual,
        LessThan,
        LessThanOrEqual
    }

    /// <summary>How a statement is joined to the one that follows it.</summary>
    public enum FilterStatementConnector
    {
        And,
        Or
    }
}
