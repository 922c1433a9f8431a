/// <summary>
/// Fixed words used in object names. Achievement rows are named "1.Earning ...", "2." + COMPLETE
/// and "3." + HIDDEN, so the grid sorts them earning first, then complete, then hidden.
/// </summary>
public static class Strings
{
    public const string HIDDEN = "Hidden";
    public const string COMPLETE = "Complete";
}
