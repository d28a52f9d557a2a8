using System;

/// <summary>
/// Starts the game: dotnet run --project example -- [save folder], then one command a line on
/// standard input (README, "Commands").
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Host.Start(args.Length > 0 ? args[0] : "save");
        string line;
        while ((line = Console.ReadLine()) != null && Host.Execute(line))
        {
        }
        UnityEngine.PlayerPrefs.Save();
    }
}
