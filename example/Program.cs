using System;
using System.IO;

/// <summary>
/// The start: does Unity's part (GameScene) and reads commands (Commands) from standard input or
/// from the file named as the first argument.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        GameScene.Start();
        if (args.Length > 0)
        {
            using (var file = File.OpenText(args[0]))
            {
                Commands.RunAll(file, true);
            }
        }
        else
        {
            Commands.RunAll(Console.In, Console.IsInputRedirected);
        }
        return 0;
    }
}
