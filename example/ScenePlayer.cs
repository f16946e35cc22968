/*
 * Drives the scene that SceneBuilder builds from text commands. Each Execute call parses a command
 * word and its argument, then acts on the scene through Input, a button's onClick, or a slider or
 * toggle. After that it runs at least one frame of 1/60 second through FrameLoop. Objects are
 * looked up by the names SceneBuilder gives them, and the show command prints the whole active
 * tree, one line per component, to the writer passed in.
 */
using System;
using System.Globalization;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Galgame.Example
{
    /// <summary>
    /// Does the Unity player's part: runs the scene's frames at 60 a second, feeds input and
    /// prints the screen as text, one command at a time.
    /// </summary>
    public sealed class ScenePlayer
    {
        private const float FrameTime = 1f / 60f;

        private readonly TextWriter output;

        public GameObject Root { get; }

        /// <summary>
        /// Builds the scene and runs its first frame, in which every Start runs.
        /// </summary>
        public ScenePlayer(TextWriter output)
        {
            this.output = output;
            Root = SceneBuilder.Build();
            FrameLoop.RunFrame(FrameTime);
        }

        public GameObject Find(string name) => SceneBuilder.Find(Root, name);

        /// <summary>
        /// Runs one command, and at least one frame; a bad command or name prints one line.
        /// </summary>
        public void Execute(string line)
        {
            // Splits off only the first word: "set SettingsUI.bgmVolumeSlider 0.5" gives the
            // command set and the argument "SettingsUI.bgmVolumeSlider 0.5". A blank line gives an
            // empty command and so the unknown-command line.
            string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            string command = words.Length > 0 ? words[0] : "";
            string argument = words.Length > 1 ? words[1].Trim() : "";

            switch (command)
            {
                case "click":
                    Click(argument);
                    break;
                // When a guarded case fails, such as key with an unknown key name or mouse with a
                // non-number, it falls to default and prints the unknown command.
                case "key" when Enum.TryParse(argument, true, out KeyCode key):
                    Input.FeedKey(key);
                    break;
                case "mouse" when int.TryParse(argument, out int button):
                    Input.FeedMouseButton(button);
                    break;
                case "set":
                    SetValue(argument);
                    break;
                case "wait" when float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds):
                    // Starts at 1 because the frame run after the switch is the last one: wait 1
                    // rounds to 60 frames, 59 here and one below, while wait 0 runs only that one.
                    for (int i = 1; i < Math.Round(seconds / FrameTime); i++) FrameLoop.RunFrame(FrameTime);
                    break;
                case "show":
                    // The frame runs before printing and none runs after, so the output shows the
                    // state after this command's own frame.
                    FrameLoop.RunFrame(FrameTime);
                    Show(Root);
                    output.WriteLine($"Screen.fullScreen: {Screen.fullScreen}");
                    return;
                default:
                    output.WriteLine($"unknown command: {line}");
                    break;
            }
            FrameLoop.RunFrame(FrameTime);
        }

        private void Click(string name)
        {
            Button button = Find(name)?.GetComponent<Button>();
            if (button == null)
            {
                output.WriteLine($"no button named {name}");
            }
            else if (!button.gameObject.activeInHierarchy || !button.interactable)
            {
                output.WriteLine($"{name} is not active or not interactable");
            }
            else
            {
                // Reached only for an active, interactable button, since onClick.Invoke by itself
                // would run the listeners either way.
                button.onClick.Invoke();
            }
        }

        private void SetValue(string argument)
        {
            string[] parts = argument.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Needs exactly two words, a name and a value; anything else leaves target null and
            // ends in the message. A slider is tried before a toggle, and parts[1] is only read
            // once target was found, which means there were two words.
            GameObject target = parts.Length == 2 ? Find(parts[0]) : null;
            Slider slider = target?.GetComponent<Slider>();
            Toggle toggle = target?.GetComponent<Toggle>();
            if (slider != null && float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float value))
            {
                slider.value = value;
            }
            else if (toggle != null && bool.TryParse(parts[1], out bool isOn))
            {
                toggle.isOn = isOn;
            }
            else
            {
                output.WriteLine($"no slider or toggle to set with: {argument}");
            }
        }

        /// <summary>
        /// Every text, button, image, slider, toggle and canvas group active in the hierarchy, and
        /// every audio source that is playing.
        /// </summary>
        private void Show(GameObject go)
        {
            // Returning here prunes the whole subtree, since nothing under an inactive object is
            // active in the hierarchy.
            if (!go.activeInHierarchy) return;
            string name = go.name;
            if (go.GetComponent<TextMeshProUGUI>() is TextMeshProUGUI text)
                output.WriteLine($"{name}: text \"{text.text.Replace("\n", "\\n")}\" {text.fontStyle} {Format(text.color)}");
            if (go.GetComponent<Button>() is Button button)
                output.WriteLine($"{name}: button {(button.interactable ? "interactable" : "not interactable")}");
            if (go.GetComponent<Image>() is Image image)
                output.WriteLine($"{name}: image {(image.sprite != null ? $"sprite {image.sprite.name}" : "no sprite")} {Format(image.color)}");
            if (go.GetComponent<Slider>() is Slider slider)
                output.WriteLine($"{name}: slider {slider.value.ToString("0.###", CultureInfo.InvariantCulture)}");
            if (go.GetComponent<Toggle>() is Toggle toggle)
                output.WriteLine($"{name}: toggle {(toggle.isOn ? "on" : "off")}");
            if (go.GetComponent<CanvasGroup>() is CanvasGroup group)
                output.WriteLine($"{name}: canvas group alpha {group.alpha.ToString("0.00", CultureInfo.InvariantCulture)}");
            if (go.GetComponent<AudioSource>() is AudioSource source)
            {
                // The looping clip prints only while it plays; a one-shot clip prints on its own
                // line whether or not the looping one is playing.
                if (source.isPlaying && source.clip != null)
                    output.WriteLine($"{name}: playing {source.clip.name} volume {source.volume.ToString("0.00", CultureInfo.InvariantCulture)}");
                if (source.oneShotClip != null)
                    output.WriteLine($"{name}: playing once {source.oneShotClip.name} volume {source.oneShotVolumeScale.ToString("0.00", CultureInfo.InvariantCulture)}");
            }
            for (int i = 0; i < go.transform.childCount; i++) Show(go.transform.GetChild(i).gameObject);
        }

        private static string Format(Color c)
        {
            // Invariant culture keeps the decimal point a dot whatever the machine's locale, so
            // the output reads the same everywhere.
            return string.Format(CultureInfo.InvariantCulture, "colour ({0:0.00}, {1:0.00}, {2:0.00}, {3:0.00})", c.r, c.g, c.b, c.a);
        }
    }
}
