using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// A fresh save folder and engine state, with the example's scenes, driven by the example's
/// commands; what the game prints is kept in Lines.
/// </summary>
public sealed class Game : IDisposable
{
    public readonly List<string> Lines = new List<string>();
    public readonly string Folder = Path.Combine(Path.GetTempPath(), "ego-" + Guid.NewGuid().ToString("N"));

    public Game()
    {
        Engine.Output = Lines.Add;
        Host.Start(Folder);
    }

    public Game Do(params string[] commands)
    {
        foreach (var command in commands)
        {
            Host.Execute(command);
        }
        return this;
    }

    public bool Saw(string line)
    {
        return Lines.Contains(line);
    }

    public List<string> Show()
    {
        var from = Lines.Count;
        Host.Execute("show");
        return Lines.Skip(from).ToList();
    }

    public static T Get<T>() where T : UnityEngine.Object
    {
        return UnityEngine.Object.FindObjectOfType<T>();
    }

    /// <summary>Loads a stage as its stage button does, then confirms the story and plays the intro.</summary>
    public Game Stage(string index)
    {
        Do("wait 1.6");
        PlayerPrefs.SetString("CurrentIndex", index);
        Application.LoadLevel(index);
        return Do("wait 0.1", "press StorySplash.Confirm", "press IntroSplash.Play", "wait 0.5");
    }

    public static void Place(Component component, float x, float y)
    {
        component.transform.position = new Vector3(x, y, component.transform.position.z);
    }

    public void Dispose()
    {
        Engine.Output = Console.WriteLine;
        if (Directory.Exists(Folder))
        {
            Directory.Delete(Folder, true);
        }
    }
}
