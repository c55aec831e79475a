// Starts Ball Merge in the stand-in engine: one command a line from standard input, the screen after each.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        Game game = new Game(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "BallMerge"));
        game.realTime = true;
        game.Frame();
        Console.WriteLine(Engine.quitting ? "the application quit" : game.Screen());
        string line;
        while (!Engine.quitting && (line = Console.ReadLine()) != null && line.Trim() != "quit")
            Console.WriteLine(game.Do(line));
    }
}
