using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

// The start: loads the level and plays it from typed lines, printing the state after each.
CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
Level.Start(args.Contains("easy"));
Console.WriteLine(Level.State());

string line;
while ((line = Console.ReadLine()) != null)
{
    try
    {
        Level.Play(line);
    }
    catch (Exception e)
    {
        // As Unity does, an exception is logged and the game goes on.
        Console.WriteLine($"error: {e.Message}");
    }

    Console.WriteLine(Level.State());
}

Console.WriteLine("save " + JsonUtility.ToJson(SaveLoadSystem.instance.Load(PlayerPrefs.GetInt("level"))));
