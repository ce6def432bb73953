using System;
using System.IO;
using UnityEngine;

// The start: loads the scene "Game" and plays it from typed commands, one a line.
public static class Program
{
    public static void Main()
    {
        Engine.PlayerPrefsFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CubeRoll", "PlayerPrefs.txt");
        GameScene.Load();

        string line;
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            GameScene.Execute(line);
        }
    }
}
