namespace rage.Generator
{
    /// <summary>
    /// None marks an unrecognised input type.
    /// </summary>
    public enum InputType
    {
        None,
        Objects,
        Waves
    }

    public enum FilterCondition
    {
        Equals,
        StartsWith,
        Contains,
        EndsWith,
        NotEqual,
        DoesNotContain,
        Regex
    }
}
