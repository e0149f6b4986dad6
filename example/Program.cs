// The start: loads PhLanding and runs the frames in real time (30 a second), as the Unity player would; reads a line at a time
// from standard input (a button's name, `wait N`, `background`, `foreground`, `quit`) and prints the screen after each.
using System.Collections.Concurrent;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    const float FrameTime = 1f / 30f;

    public static void Main()
    {
        Scenes.Register();
        SceneManager.LoadScene("PhLanding");
        var input = new BlockingCollection<string>();
        // Runs in the background so a blocked ReadLine never keeps the process alive;
        // CompleteAdding at the end of input ends the loop below.
        new Thread(() =>
        {
            for (string line; (line = Console.ReadLine()) != null;) input.Add(line.Trim());
            input.CompleteAdding();
        }) { IsBackground = true }.Start();

        // About thirty frames let the first scene settle before the first screen is printed.
        RunFrames(1f);
        Console.WriteLine(GameScreen.Render());
        EnginePlayer.Notices.Clear();
        while (!input.IsCompleted)
        {
            // With no input within 33 ms one frame still runs, so the game keeps real time while
            // idle.
            if (!input.TryTake(out var line, (int)(FrameTime * 1000)))
            {
                EnginePlayer.Tick(FrameTime);
                continue;
            }
            if (line == "quit") break;
            Console.WriteLine("> " + line);
            if (line.StartsWith("wait ") && float.TryParse(line.Substring(5), out var seconds)) RunFrames(seconds);
            else if (line == "background" || line == "foreground") EnginePlayer.SendApplicationPause(line == "background");
            else if (line.Length > 0 && !GameScreen.Press(line)) Console.WriteLine("(no button '" + line + "' to press)");
            RunFrames(0.3f);
            Console.WriteLine(GameScreen.Render());
            EnginePlayer.Notices.Clear();
        }
    }

    static void RunFrames(float seconds)
    {
        for (float t = 0; t < seconds; t += FrameTime)
        {
            EnginePlayer.Tick(FrameTime);
            Thread.Sleep((int)(FrameTime * 1000));
        }
    }
}
