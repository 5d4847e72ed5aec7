// The host's part, and no more: loads the scene named on the command line (default MainMenu)
// through the engine stand-in, runs the number of frames given (default 300) and quits.
// The engine's log goes to the console.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static void Main(string[] args)
    {
        string scene = args.Length > 0 ? args[0] : "MainMenu";
        int frames = args.Length > 1 ? int.Parse(args[1]) : 300;

        Assembly.Load("Assembly-CSharp"); // the game's scripts, as the player loads them
        SceneManager.LoadScene(scene);
        Engine.RunFrames(frames);
        Application.Quit();
        Console.WriteLine("Host: ran " + Time.frameCount + " frames of scene " + scene);
    }
}
