/*
 * Plays the scene in a terminal. A background thread reads keys into a concurrent queue. The main
 * loop advances one engine frame per 1/60 s, applies the queued keys, then prints five status
 * lines. Digits build a control number that Enter consumes, and Enter with no number presses
 * whatever MainButton picks for the current screen. Each line is printed only when its text
 * changes, so an idle game prints nothing.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// Runs the game in a terminal in real time: Space taps, Enter presses the screen's main button,
// a listed control's number and Enter taps it, C continues, M goes back to the menu, Q quits.
// Saves live in ~/.paca-game.
public static class Program
{
    public static void Main()
    {
        string saves = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".paca-game");
        GameScene scene = new GameScene(saves).Load();
        var keys = new ConcurrentQueue<char>();
        new Thread(() =>
        {
            int previous = 0;
            while (true)
            {
                int c = Console.IsInputRedirected ? Console.In.Read() : Console.ReadKey(true).KeyChar;
                if (c != '\n' || previous != '\r') keys.Enqueue(c < 0 ? 'q' : char.ToLowerInvariant((char)c)); // a CR LF line end is one Enter
                previous = c;
                // End of input gives -1, which was queued as q so Main returns; the reader stops
                // here.
                if (c < 0) return;
            }
        }) { IsBackground = true }.Start();

        var shown = new string[5];
        // The control list from the last frame. A typed number picks from it, and it is rebuilt
        // after the keys are handled.
        Selectable[] controls = new Selectable[0];
        string number = "";
        var clock = Stopwatch.StartNew();
        for (long frame = 0; ; frame++)
        {
            Engine.Frame(GameScene.FrameTime); // the first frame starts the scene before any key reaches it
            while (keys.TryDequeue(out char key))
            {
                if (key == 'q') return;
                if (char.IsDigit(key)) number += key;
                if (key == ' ') UnityEngine.Input.PressKey(KeyCode.Space);
                if (key == '\r' || key == '\n')
                {
                    if (number == "") GameScene.Press(MainButton(scene));
                    else if (int.TryParse(number, out int n) && n >= 1 && n <= controls.Length) Use(controls[n - 1]);
                    number = "";
                }
                if (key == 'c') GameScene.Press(scene.ContinueButton);
                if (key == 'm') GameScene.Press(scene.MenuButton);
            }
            // GetComponentsInChildren without true finds only active objects, so the list holds
            // active, interactable controls.
            controls = scene.Root.GetComponentsInChildren<Selectable>().Where(c => c.interactable).ToArray();
            string status = $"Screen: {scene.Screen} | Score: {scene.Game.ScoreManager.Score} | Record: {scene.Game.ScoreManager.Record} | Coins: {scene.Coins.text}";
            if (scene.Modal.Window.activeSelf) status += " | Modal: " + scene.Modal.MessageText.text + " (Enter: OK/Yes)";
            if (scene.Privacy.GetComponent<Animator>().GetBool("activeWindow")) status += " | Privacy window: accept the terms?";
            if (scene.Rewards.GetComponent<Animator>().GetBool("isOpen")) status += $" | Daily reward day {scene.Rewards._currentRewardDay}: {Labels(scene.Rewards)}";
            Show(shown, 0, status);
            Show(shown, 1, "Controls: " + string.Join(", ", controls.Select((c, i) => $"{i + 1} {c.name}{(Labels(c) == "" ? "" : " (" + Labels(c) + ")")}{(c is Toggle t && t.isOn ? " on" : "")}")));
            Show(shown, 2, "Skins: " + string.Join(", ", scene.Game.SkinController.Skins.Select(s => s.displayName + (s == scene.Game.SkinController.CurrentSkin ? " (equipped)" : s.isLocked ? $" (locked, {s.price} coins)" : ""))));
            Show(shown, 3, "Debug save panel: " + Labels(scene.DebugPanel));
            Show(shown, 4, $"Sound: music {Volume(scene, "MusicVolume")} dB (slider {scene.Sound.MusicSlider.value}), sfx {Volume(scene, "SfxVolume")} dB (slider {scene.Sound.SfxSlider.value})");
            // Sleeps until this frame's scheduled end, (frame + 1) × 16.67 ms after start. For
            // frame 0 with 5 ms elapsed, that is 11 ms. A loop running late gets no sleep and
            // catches up.
            int wait = (int)((frame + 1) * GameScene.FrameTime * 1000 - clock.ElapsedMilliseconds);
            if (wait > 0) Thread.Sleep(wait);
        }
    }

    // A tap on a listed control: a button is pressed, a toggle turns on, a slider steps down a quarter, from 0 back to 1.
    static void Use(Selectable control)
    {
        if (control is Button button) GameScene.Press(button);
        if (control is Toggle toggle) toggle.isOn = true;
        // Steps of 0.25: 1, 0.75, 0.5, 0.25, 0, then back to 1.
        if (control is Slider slider) slider.value = slider.value <= 0 ? 1 : Math.Max(0, slider.value - 0.25f);
    }

    static void Show(string[] shown, int line, string text)
    {
        if (text != shown[line]) Console.WriteLine(shown[line] = text);
    }

    static string Labels(Component owner)
    {
        return string.Join(", ", owner.GetComponentsInChildren<TextMeshProUGUI>().Select(l => l.name + " " + l.text));
    }

    static string Volume(GameScene scene, string exposed)
    {
        scene.Mixer.GetFloat(exposed, out float dB);
        return dB.ToString("0.#");
    }

    static Button MainButton(GameScene scene)
    {
        // An open modal takes precedence over the screen: OK for a message, Yes for a question.
        if (scene.Modal.Window.activeSelf) return scene.Modal.OkButton.gameObject.activeSelf ? scene.Modal.OkButton : scene.Modal.YesButton;
        switch (scene.Screen)
        {
            case Menu.MenuState.MainMenu: return scene.PlayButton;
            case Menu.MenuState.GameoverMenu: return scene.RetryButton;
            case Menu.MenuState.SettingsMenu: return scene.ResumeButton;
            // PlayingMenu and SkinMenu fall through to Pause. On the skin menu the HUD panel is
            // hidden, so Press turns the press down.
            default: return scene.PauseButton;
        }
    }
}
