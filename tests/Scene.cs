/*
 * Gives each test a fresh sandbox: a unique temporary folder that the static persistent and
 * streaming-assets paths point into, and a record of root game objects. A test creates it in a
 * using block, adds objects, advances frames with Frames or Until, and Dispose destroys the roots,
 * plays one zero-length frame and deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A test's scene: its objects and a temporary folder, both gone at the end.</summary>
public class Scene : IDisposable
{
    private readonly List<GameObject> mRoots = new List<GameObject>();
    public readonly string Folder = Path.Combine(Path.GetTempPath(), "scene-" + Guid.NewGuid().ToString("N"));

    public Scene()
    {
        Directory.CreateDirectory(Folder);
        Application.persistentDataPath = Path.Combine(Folder, "persistent");
        Application.streamingAssetsPath = Path.Combine(Folder, "StreamingAssets");
        Player.Frame(0f);
    }

    public GameObject Add(string name, Transform parent = null)
    {
        var go = new GameObject(name);
        // Only roots are recorded, because in Dispose each child is destroyed along with its root.
        if (parent != null) go.transform.SetParent(parent);
        else mRoots.Add(go);
        return go;
    }

    public void Frames(int count, float deltaTime = 0.02f)
    {
        for (int i = 0; i < count; i++) Player.Frame(deltaTime);
    }

    // Plays frames until the condition holds; false after the time limit (real seconds).
    public bool Until(Func<bool> condition, float deltaTime = 0.02f, double seconds = 20)
    {
        DateTime end = DateTime.Now.AddSeconds(seconds);
        while (!condition())
        {
            if (DateTime.Now > end) return false;
            Player.Frame(deltaTime);
            System.Threading.Thread.Sleep(1);
        }
        return true;
    }

    public void Dispose()
    {
        foreach (GameObject go in mRoots) UnityEngine.Object.DestroyImmediate(go);
        Player.Frame(0f);
        // An IOException is ignored, so a file that is still open cannot fail a test that has
        // passed.
        try { Directory.Delete(Folder, true); } catch (IOException) { }
    }
}
