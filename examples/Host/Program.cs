// The start: does the engine's part for the boot scene and runs frames.
using System;

public static class Program
{
    public static void Main()
    {
        Console.WriteLine("boot");
    }
}
