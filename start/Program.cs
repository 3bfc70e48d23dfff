// The start: plays the engine's part (see README). Filled by its own issue.
public static class Program
{
    public static void Main(string[] args)
    {
    }
}
