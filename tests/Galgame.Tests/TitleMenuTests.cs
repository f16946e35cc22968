/*
 * Tests the title menu: which buttons work with and without saves, the load and settings screens
 * it opens, quitting, and which save Continue picks. SetSaveTime rewrites a slot file's save time
 * so that choice can be steered.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Galgame.SaveSystem;

namespace Galgame.Tests
{
    public class TitleMenuTests : GameScene
    {
        [Fact]
        public void TitleOffersItsMenuAndContinueOnlyWithASave()
        {
            // With no save yet, Continue cannot be pressed.
            Assert.False(Find("MainMenuUI.continueButton").GetComponent<Button>().interactable);

            Run("click MainMenuUI.loadButton");
            Assert.Equal("讀取進度 (LOAD)", Text("SaveLoadUI.modalTitleText"));
            // Escape closes the load screen; settings then opens on its own.
            Run("key Escape", "click MainMenuUI.settingsButton");
            Assert.False(Shown("SaveLoadUI.modalRoot"));
            Assert.True(Shown("SettingsUI.modalRoot"));
            Run("key Escape", "click MainMenuUI.startButton", "wait 1");

            Assert.False(Shown("MainMenuUI.menuRoot"));
            Assert.Equal("二零一八年，五月。豫南縣城第一高級中學。", Text("DialogueUI.dialogueText"));

            // The autosave of the first line is a save: a new title enables Continue.
            Player = new Example.ScenePlayer(Output);
            Assert.True(Find("MainMenuUI.continueButton").GetComponent<Button>().interactable);
            Run("click MainMenuUI.quitButton");
            // Quit is seen through FrameLoop.QuitRequested.
            Assert.True(FrameLoop.QuitRequested);
        }

        [Fact]
        public void ContinueLoadsTheNewestParsableSave()
        {
            Run("click MainMenuUI.startButton");
            Next();
            Run("click DialogueUI.saveButton", "click SaveLoadUI.slot1.SlotButton", "key Escape");
            Next(2);
            Run("click DialogueUI.saveButton", "click SaveLoadUI.slot3.SlotButton", "key Escape");
            Next();
            Run("click DialogueUI.saveButton", "click SaveLoadUI.slot2.SlotButton", "key Escape");
            SetSaveTime(0, "2001-01-01 00:00:00");
            SetSaveTime(1, "2003-01-01 00:00:00");
            SetSaveTime(2, "not a time");
            SetSaveTime(3, "2002-01-01 00:00:00");

            Player = new Example.ScenePlayer(Output);
            Run("click MainMenuUI.continueButton");

            Assert.Equal(1, State.CurrentLineIndex);
            Assert.True(Shown("UIManager.dialogueUI"));
            Assert.False(Shown("MainMenuUI.menuRoot"));
        }

        private void SetSaveTime(int slot, string time)
        {
            // Reads the slot's JSON, replaces SaveTime and writes it back.
            string path = Path.Combine(SaveFolder, $"save_slot{slot}.json");
            SaveData data = JsonUtility.FromJson<SaveData>(File.ReadAllText(path));
            data.SaveTime = time;
            File.WriteAllText(path, JsonUtility.ToJson(data));
        }
    }
}
