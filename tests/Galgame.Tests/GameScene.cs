using System;
using System.IO;
using TMPro;
using UnityEngine;
using Xunit;
using Galgame.Core;
using Galgame.Example;
using Galgame.Story;

// The engine stand-in is one static world, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Galgame.Tests
{
    /// <summary>
    /// Each test plays the scene that the start builds, with saves in a folder of its own and the
    /// game's log read from Output.
    /// </summary>
    public abstract class GameScene : IDisposable
    {
        private readonly TextWriter console = Console.Out;
        protected readonly string SaveFolder = Path.Combine(Path.GetTempPath(), "galgame-tests-" + Guid.NewGuid().ToString("N"));
        protected readonly StringWriter Output = new StringWriter();
        protected ScenePlayer Player;

        protected GameScene()
        {
            Application.persistentDataPath = SaveFolder;
            Console.SetOut(Output);
            Player = new ScenePlayer(Output);
        }

        protected static GameState State => StoryManager.Instance.State;

        protected void Run(params string[] commands)
        {
            foreach (string command in commands) Player.Execute(command);
        }

        protected GameObject Find(string name) => Player.Find(name);

        protected string Text(string name) => Find(name).GetComponent<TextMeshProUGUI>().text;

        protected bool Shown(string name) => Find(name).activeInHierarchy;

        /// <summary>
        /// One click finishes the typing of a line just shown, the next goes on.
        /// </summary>
        protected void Next(int lines = 1)
        {
            for (int i = 0; i < lines; i++) Run("mouse 0", "mouse 0");
        }

        /// <summary>
        /// Skip mode runs to the next choice (or through an ending) and turns itself off there.
        /// </summary>
        protected void SkipOn()
        {
            Run("click DialogueUI.skipButton", "wait 3");
        }

        protected void Choose(params int[] picks)
        {
            foreach (int pick in picks)
            {
                Run($"click ChoiceUI.choiceButtons[{pick}]");
                SkipOn();
            }
        }

        public void Dispose()
        {
            Console.SetOut(console);
            if (Directory.Exists(SaveFolder)) Directory.Delete(SaveFolder, true);
        }
    }
}
