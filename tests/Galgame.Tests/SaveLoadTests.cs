/*
 * Saves and loads through the save and load screens and SaveManager, and checks what a load
 * restores (node, line, stats, chapter, backlog, background, music, portraits) and which slots can
 * be picked. Saves go to save_slot files in the per-test folder that GameScene sets as the
 * persistent data path.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Galgame.SaveSystem;
using Galgame.Story;

namespace Galgame.Tests
{
    public class SaveLoadTests : GameScene
    {
        private bool Interactable(string name) => Find(name).GetComponent<Button>().interactable;

        [Fact]
        public void ASavedLineLoadsBackWithItsStatsAndGoesOnFromThere()
        {
            Run("click MainMenuUI.startButton");
            SkipOn();
            Run("click ChoiceUI.choiceButtons[0]");
            SkipOn();
            Assert.Equal("ch1_notebook", State.CurrentNodeId);
            Run("click ChoiceUI.choiceButtons[1]", "mouse 0", "mouse 0");
            Assert.Equal(("ch1_rooftop_realistic", 1), (State.CurrentNodeId, State.CurrentLineIndex));
            Run("click DialogueUI.saveButton");
            // In the save tab the autosave slot cannot be picked.
            Assert.False(Interactable("SaveLoadUI.autoSaveSlot.SlotButton"));
            Run("click SaveLoadUI.slot2.SlotButton");

            string saveTime = SaveManager.Instance.GetSaveData(2).SaveTime;
            // A filled slot shows its save time and chapter joined by a bar, and the text of the
            // saved line as its preview.
            Assert.Equal($"{saveTime} | 第一章：《夏天的秘密》", Text("SaveLoadUI.slot2.TimestampText"));
            Assert.Equal("但是只要一想到能走出這個四面被田地和煙囪包圍的小縣城，我就覺得自己還能堅持一下。", Text("SaveLoadUI.slot2.PreviewText"));
            Assert.Equal("是啊……我也知道很難。我媽的身體一直不好，畫畫的顏料和畫紙都很貴。", Text("SaveLoadUI.autoSaveSlot.PreviewText"));
            Run("click SaveLoadUI.loadTabButton");
            // In the load tab it is the other way round: the empty slot 1 is off and the autosave
            // slot is on.
            Assert.False(Interactable("SaveLoadUI.slot1.SlotButton"));
            Assert.True(Interactable("SaveLoadUI.autoSaveSlot.SlotButton"));
            Run("key Escape");

            Run("mouse 0", "mouse 0");
            SkipOn();
            Run("click ChoiceUI.choiceButtons[1]", "mouse 0");
            Assert.Equal("ch1_promise_calm", State.CurrentNodeId);

            // The load comes after the story has moved on to another node, so every restored value
            // must come from the file.
            Run("click DialogueUI.loadButton", "click SaveLoadUI.slot2.SlotButton");

            Assert.False(Shown("SaveLoadUI.modalRoot"));
            Assert.Equal(("ch1_rooftop_realistic", 1), (State.CurrentNodeId, State.CurrentLineIndex));
            Assert.Equal((17, 19, 21, 0), (State.Affection, State.Trust, State.AcademicPressure, State.SupportProgress));
            Assert.Equal("第一章：《夏天的秘密》", State.CurrentChapter);
            // A line shown only after the save is absent from the backlog after the load.
            Run("click DialogueUI.logButton");
            Assert.DoesNotContain("我們都要考出去", Text("BacklogUI.logContentText"));
            Run("key Escape", "mouse 0", "mouse 0");
            Assert.Equal(("ch1_rooftop_promise", 0), (State.CurrentNodeId, State.CurrentLineIndex));
        }

        [Fact]
        public void ALoadFromTheTitleSetsTheSceneThatTheStoryHadAtItsLine()
        {
            Run("click MainMenuUI.startButton");
            SkipOn();
            Choose(0);
            Run("click ChoiceUI.choiceButtons[0]");
            Next(2);
            Assert.Equal(("ch1_rooftop_promise", 2), (State.CurrentNodeId, State.CurrentLineIndex));
            Run("click DialogueUI.saveButton", "click SaveLoadUI.slot1.SlotButton");

            // A new ScenePlayer builds a fresh title scene, so the load below must set background,
            // music and both portraits from the save alone.
            Player = new Example.ScenePlayer(Output);
            Run("click MainMenuUI.loadButton", "click SaveLoadUI.slot1.SlotButton", "wait 1");

            Assert.Equal("RooftopDusk", Find("DialogueManager.backgroundImage").GetComponent<Image>().sprite.name);
            AudioSource bgm = Find("AudioManager.bgmSourceB").GetComponent<AudioSource>();
            Assert.Equal(("ProceduralWarmPiano", true), (bgm.clip.name, bgm.isPlaying));
            Assert.True(Shown("CharacterPresenter.leftSlot.Container") && Shown("CharacterPresenter.rightSlot.Container"));
            Assert.Equal("ChenYizhou", Find("CharacterPresenter.leftSlot.ImageComponent").GetComponent<Image>().sprite.name);
            Assert.Equal("LinZhixia", Find("CharacterPresenter.rightSlot.ImageComponent").GetComponent<Image>().sprite.name);
        }

        [Fact]
        public void ALoadHidesTheChoicesOnScreen()
        {
            Run("click MainMenuUI.startButton");
            SkipOn();
            Run("click DialogueUI.saveButton", "click SaveLoadUI.slot1.SlotButton", "key Escape");
            Choose(0);
            Assert.True(Shown("ChoiceUI.choiceContainer"));

            // Slot 1 was saved at the first choice; loading it after a later choice hides the
            // choices on screen and goes back to ch1_start, whose choice comes again after one
            // Next.
            Run("click DialogueUI.loadButton", "click SaveLoadUI.slot1.SlotButton");

            Assert.False(Shown("ChoiceUI.choiceContainer"));
            Assert.Equal("ch1_start", State.CurrentNodeId);
            Next();
            Assert.Equal("「先歇一會兒吧，大家都在鬧，班主任應該還在開會。」", Text("ChoiceUI.choiceTexts[1]"));
        }

        [Fact]
        public void EmptyUnreadableOrStorylessSlotsDoNotLoadOrSave()
        {
            // With no story running, SaveGame returns false and no slot holds a save.
            Assert.False(SaveManager.Instance.SaveGame(1));
            Assert.False(SaveManager.Instance.HasSave(1));

            Directory.CreateDirectory(SaveFolder);
            File.WriteAllText(Path.Combine(SaveFolder, "save_slot1.json"), "not json");
            File.WriteAllText(Path.Combine(SaveFolder, "save_slot2.json"), "{\"State\":{\"CurrentNodeId\":\"gone\"}}");
            // Slot 1 holds text that is not JSON and slot 2 a node that does not exist; neither
            // load closes the screen or sets a current line, and slot 3, with no file, cannot be
            // clicked.
            Run("click MainMenuUI.loadButton", "click SaveLoadUI.slot1.SlotButton", "click SaveLoadUI.slot2.SlotButton");

            Assert.True(Shown("SaveLoadUI.modalRoot"));
            Assert.False(Interactable("SaveLoadUI.slot3.SlotButton"));
            Assert.Null(StoryManager.Instance.CurrentLine);
            Run("key Escape", "click MainMenuUI.startButton");
            Assert.Equal("ch1_start", State.CurrentNodeId);
        }
    }
}
