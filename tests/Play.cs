using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The scripts keep their state in statics: one test at a time, each from a fresh engine.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A game started by the host on an empty save folder, played through its commands.</summary>
public abstract class Play : IDisposable
{
    protected readonly string folder = Directory.CreateTempSubdirectory().FullName;

    protected Play() => Start();

    protected void Start()
    {
        MenuManager.currentMesh = new Mesh[4];
        Host.Start(folder);
    }

    /// <summary>Writes a save.dat and starts the game on it.</summary>
    protected void StartWith(string save)
    {
        File.WriteAllText(SavePath, save);
        Start();
    }

    protected string SavePath => Path.Combine(folder, "save.dat");

    protected static string Run(params string[] commands) => string.Concat(commands.Select(Host.Run));

    protected static GameObject Find(string name) => GameObject.Find(name);

    protected static string Text(string name) => Find(name).GetComponent<Text>().text;

    protected static T Get<T>(string name) => Find(name).GetComponent<T>();

    public void Dispose()
    {
        Directory.Delete(folder, true);
        Assert.Empty(Engine.errors);
    }
}
