/*
 * The tests check start-up in two ways. The first runs the built example program as a child
 * process against a server folder that holds only copies of the shipped version.json and
 * reslist.txt, and reads its console output. The second checks in process that AutoAddComponent
 * gives GameInit a single Client even when two objects ask for one.
 */
using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using Xunit;

public class GameInitTests
{
    // The README's start command, on its built program, with stdin closed.
    public static string Start(string args)
    {
        var info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Example.dll") + " " + args)
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
        };
        using (Process p = Process.Start(info))
        {
            p.StandardInput.Close();
            // Output is read asynchronously before the wait, so a child that fills the pipe cannot
            // block while the test waits for it to exit.
            var output = p.StandardOutput.ReadToEndAsync();
            // After 60 s the child and its descendants are killed, and Result then returns
            // whatever the child wrote.
            if (!p.WaitForExit(60000)) p.Kill(true);
            return output.Result;
        }
    }

    [Fact]
    public void TheStartReachesLoadCfgStateWhenTheServerHasNothingNew()
    {
        using (var scene = new Scene())
        {
            string shipped = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
            string server = Path.Combine(scene.Folder, "server");
            Directory.CreateDirectory(Path.Combine(server, "pc"));
            foreach (string name in new[] { "version.json", "reslist.txt" })
            {
                File.Copy(Path.Combine(shipped, name), Path.Combine(server, "pc", name));
            }
            // The arguments are the server folder and then a client folder that does not exist
            // yet.
            string output = Start(server + " " + Path.Combine(scene.Folder, "client"));
            Assert.Contains("[txtLoadingStatus] Cập nhật hoàn thành", output);
            Assert.Contains("GameInit -> LoadCfgState", output);
        }
    }

    [Fact]
    public void AutoAddComponentAddsTheNamedComponentToGameInitOnce()
    {
        using (var scene = new Scene())
        {
            GameObject root = scene.Add("GameInit");
            root.AddComponent<GameInit>();
            var info = new[] { new GameInit.GameInitAddComponentInfo { mComponentName = "Client" } };
            for (int i = 0; i < 2; i++)
            {
                GameObject other = scene.Add("auto" + i);
                // Added while inactive, so Awake does not run until ComponentInfo is set;
                // activating the object runs it.
                other.SetActive(false);
                other.AddComponent<AutoAddComponent>().ComponentInfo = info;
                other.SetActive(true);
            }
            Assert.Single(root.GetComponentsInChildren<Client>());
        }
    }
}
