using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

// Runs the game in a terminal in real time: Space taps, Enter presses the screen's main button,
// C continues, M goes back to the menu, Q quits. Saves live in ~/.paca-game.
public static class Program
{
    public static void Main()
    {
        string saves = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".paca-game");
        GameScene scene = new GameScene(saves).Load();
        var keys = new ConcurrentQueue<char>();
        new Thread(() =>
        {
            while (true)
            {
                int c = Console.IsInputRedirected ? Console.In.Read() : Console.ReadKey(true).KeyChar;
                keys.Enqueue(c < 0 ? 'q' : char.ToLowerInvariant((char)c));
                if (c < 0) return;
            }
        }) { IsBackground = true }.Start();

        string shown = "";
        var clock = Stopwatch.StartNew();
        for (long frame = 0; ; frame++)
        {
            while (keys.TryDequeue(out char key))
            {
                if (key == 'q') return;
                if (key == ' ') UnityEngine.Input.PressKey(KeyCode.Space);
                if (key == '\r' || key == '\n') GameScene.Press(MainButton(scene));
                if (key == 'c') GameScene.Press(scene.ContinueButton);
                if (key == 'm') GameScene.Press(scene.MenuButton);
            }
            Engine.Frame(GameScene.FrameTime);
            string now = $"Screen: {scene.Screen} | Score: {scene.Game.ScoreManager.Score} | Record: {scene.Game.ScoreManager.Record} | Coins: {scene.Coins.text}";
            if (scene.Modal.Window.activeSelf) now += " | Modal: " + scene.Modal.MessageText.text + " (Enter: OK/Yes)";
            if (now != shown) Console.WriteLine(shown = now);
            int wait = (int)((frame + 1) * GameScene.FrameTime * 1000 - clock.ElapsedMilliseconds);
            if (wait > 0) Thread.Sleep(wait);
        }
    }

    static Button MainButton(GameScene scene)
    {
        if (scene.Modal.Window.activeSelf) return scene.Modal.OkButton.gameObject.activeSelf ? scene.Modal.OkButton : scene.Modal.YesButton;
        switch (scene.Screen)
        {
            case Menu.MenuState.MainMenu: return scene.PlayButton;
            case Menu.MenuState.GameoverMenu: return scene.RetryButton;
            case Menu.MenuState.SettingsMenu: return scene.ResumeButton;
            default: return scene.PauseButton;
        }
    }
}
