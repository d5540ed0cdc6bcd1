using System;

/// <summary>
/// `dotnet run --project host [SCENE]`: starts the game at the title (or SCENE) and reads one command a
/// line from standard input, echoing each with what it did.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Console.OutputEncoding = System.Text.Encoding.UTF8;
        var host = new GameHost(args.Length > 0 ? args[0] : "Scenes/Title");
        Console.WriteLine(host.Show());
        string line;
        while (!host.Ended && (line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            string said = host.Execute(line);
            if (said != "") Console.WriteLine(said);
        }
    }
}
