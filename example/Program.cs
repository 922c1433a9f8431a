// The start: stands in for the engine's player loop. Filled in by the issue "The start".
public static class Program
{
    public static int Main(string[] args)
    {
        return 0;
    }
}
