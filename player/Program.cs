// The start: does Unity's part for this game. It builds the scenes, runs the frames (50 a second) and takes one typed command a frame.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

static class Program
{
    static void Main()
    {
        // The game was made on German machines: "0,5" is a half
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = new CultureInfo("de-DE");

        BlockingCollection<string> lines = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
                lines.Add(line);
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();
        // The file dialog takes the next line
        AnotherFileBrowser.Windows.FileBrowser.readLine = () => lines.TryTake(out string line, Timeout.Infinite) ? line : null;

        Engine.buildScene = Scenes.Build;
        SceneManager.LoadScene(0);
        Stopwatch clock = Stopwatch.StartNew();
        double waitUntil = 0;
        while (true)
        {
            double frameStart = clock.Elapsed.TotalSeconds;
            if (frameStart >= waitUntil && Engine.activeScene >= 0 && Engine.framesSinceLoad > 0)
            {
                if (lines.TryTake(out string line))
                {
                    double wait = Commands.Run(line);
                    if (wait < 0)
                        break;
                    waitUntil = frameStart + wait;
                }
                else if (lines.IsCompleted)
                    break;
            }
            Engine.RunFrame();
            Steamworks.SteamAPI.RunCallbacks();
            int rest = (int)((frameStart + Time.fixedDeltaTime - clock.Elapsed.TotalSeconds) * 1000);
            if (rest > 0)
                Thread.Sleep(rest);
        }
        Console.Out.Flush();
        Environment.Exit(0);
    }
}
