// Stands in for the UniPasteBoard plug-in: the device's clipboard. It keeps the last text set (in memory, "" at first);
// the host (the start, tests) shows and sets it through the same two calls.
public static class UniPasteBoard
{
    private static string _text = "";

    public static void SetClipBoardString(string text)
    {
        _text = text ?? "";
    }

    public static string GetClipBoardString()
    {
        return _text;
    }
}
