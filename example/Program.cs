// The start: does the host's part of booting the game (the body comes with the start issue).
public static class Program
{
    public static int Main(string[] args)
    {
        return 0;
    }
}
