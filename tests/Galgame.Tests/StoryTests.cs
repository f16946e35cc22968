/*
 * Plays the story through the scene's commands and checks typing, choices, chapter fades, the
 * endings and loading the story from a JSON file. Each test clicks start itself; the last one
 * builds a new ScenePlayer after swapping the story file.
 */
using System;
using System.IO;
using System.Reflection;
using TMPro;
using UnityEngine;
using Xunit;
using Galgame.Core;
using Galgame.Story;

namespace Galgame.Tests
{
    public class StoryTests : GameScene
    {
        [Fact]
        public void LinesTypeOutAndAClickCompletesBeforeItAdvances()
        {
            Run("click MainMenuUI.startButton", "wait 0.2");
            TextMeshProUGUI text = Find("DialogueUI.dialogueText").GetComponent<TextMeshProUGUI>();
            // 0.2 s in only the start of the line is typed, the speaker box is hidden and the next
            // indicator waits for the typing to end.
            Assert.Equal("二零一八年，", text.text);
            Assert.False(Shown("DialogueUI.speakerBox"));
            Assert.Equal(new Color(0.9f, 0.85f, 0.78f, 1f), text.color);
            Assert.False(Shown("DialogueUI.nextIndicator"));

            Run("key Space");
            Assert.Equal("二零一八年，五月。豫南縣城第一高級中學。", text.text);
            Assert.True(Shown("DialogueUI.nextIndicator"));
            Assert.Equal(0, State.CurrentLineIndex);

            Run("key Return", "mouse 0");
            Assert.Equal(1, State.CurrentLineIndex);
            Next(2);
            Assert.True(Shown("DialogueUI.speakerBox"));
            Assert.Equal("陳亦舟", Text("DialogueUI.speakerNameText"));
            Assert.Equal(FontStyles.Italic, text.fontStyle);
            Next();
            Assert.Equal(FontStyles.Normal, text.fontStyle);
        }

        [Fact]
        public void AChoiceAppliesItsDeltasRecordsItAndJumps()
        {
            Run("click MainMenuUI.startButton");
            SkipOn();
            // The first choice shows two options, the third button hidden; a click on the screen
            // leaves it standing.
            Assert.Equal("「先歇一會兒吧，大家都在鬧，班主任應該還在開會。」", Text("ChoiceUI.choiceTexts[1]"));
            Assert.False(Shown("ChoiceUI.choiceButtons[2]"));
            Run("mouse 0");
            Assert.Equal("ch1_start", State.CurrentNodeId);

            Run("click ChoiceUI.choiceButtons[1]");

            // The second option moves the stats to 12, 12, 15 and 0, records its text and jumps to
            // its node.
            Assert.Equal((12, 12, 15, 0), (State.Affection, State.Trust, State.AcademicPressure, State.SupportProgress));
            Assert.Equal(new[] { "「先歇一會兒吧，大家都在鬧，班主任應該還在開會。」" }, State.ChosenOptions);
            Assert.Equal("ch1_duty_rest", State.CurrentNodeId);
            Assert.False(Shown("ChoiceUI.choiceContainer"));
        }

        [Fact]
        public void ANewChapterIsEnteredUnderAFadeToBlack()
        {
            Run("click MainMenuUI.startButton");
            SkipOn();
            Choose(0, 0);
            Run("click ChoiceUI.choiceButtons[0]");
            Next(2);
            // Two more clicks start a fade; 0.5 s in, the overlay is between 0.5 and 0.9 alpha
            // while ch1_promise_firm is still current.
            Run("mouse 0", "mouse 0", "wait 0.5");
            Assert.Equal("ch1_promise_firm", State.CurrentNodeId);
            Assert.InRange(Find("TransitionFader.overlayGroup").GetComponent<CanvasGroup>().alpha, 0.5f, 0.9f);

            // 0.4 s later the story is in chapter two with its title, and a second after that the
            // overlay is clear.
            Run("wait 0.4");
            Assert.Equal("ch2_start", State.CurrentNodeId);
            Assert.Equal("第二章：《被沒收的青春》", State.CurrentChapter);
            Run("wait 1");
            Assert.Equal(0f, Find("TransitionFader.overlayGroup").GetComponent<CanvasGroup>().alpha);
        }

        [Theory]
        [InlineData(new[] { 0, 0, 0, 0, 0, 0 }, EndingType.HE_Sea, "ending_he")]
        [InlineData(new[] { 0, 0, 0, 0, 1, 2 }, EndingType.NE_Letter, "ending_ne")]
        [InlineData(new[] { 0, 0, 1, 0, 1, 2 }, EndingType.BE_Seventeen, "ending_be")]
        public void EachChoicePathEndsInItsEndingAndReturnsToTheTitle(int[] picks, EndingType ending, string endingNode)
        {
            Run("click MainMenuUI.startButton");
            SkipOn();
            Choose(picks);

            Assert.Equal(ending, State.TriggeredEnding);
            Assert.Equal(endingNode, State.CurrentNodeId);
            Assert.Contains("eval_ending", State.VisitedNodeIds);
            Assert.Contains($"[GameManager] Game completed with ending: {ending}", Output.ToString());
            Assert.True(Shown("MainMenuUI.menuRoot"));
            Assert.False(Shown("UIManager.dialogueUI"));
            Assert.False(Shown("CharacterPresenter.leftSlot.Container"));
            Assert.Equal(0f, Find("TransitionFader.overlayGroup").GetComponent<CanvasGroup>().alpha);
        }

        [Theory]
        [InlineData("{\"Nodes\":[{\"NodeId\":\"ch1_start\",\"Lines\":[{\"Text\":\"JSON 的第一句\",\"Type\":2}],\"NextNodeId\":\"eval_ending\"}]}", "JSON 的第一句")]
        [InlineData("{\"Title\":\"no nodes\"}", "二零一八年，五月。豫南縣城第一高級中學。")]
        public void StoryDataJsonWithNodesReplacesTheBuiltInStory(string json, string firstLine)
        {
            // The file goes under the test output's Resources/Story, and StoryDatabase's private
            // static cache is cleared by reflection so the next scene reads it.
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", "Story", "StoryData.json");
            FieldInfo cache = typeof(StoryDatabase).GetField("cachedPackage", BindingFlags.NonPublic | BindingFlags.Static);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, json);
            cache.SetValue(null, null);
            try
            {
                // JSON with Nodes replaces the story; JSON without them leaves the built-in first
                // line.
                Player = new Example.ScenePlayer(Output);
                Run("click MainMenuUI.startButton", "wait 2");
                Assert.Equal(firstLine, Text("DialogueUI.dialogueText"));
                Assert.Equal("ch1_start", State.CurrentNodeId);
            }
            finally
            {
                // Deleting the file and clearing the cache again gives later tests the built-in
                // story.
                File.Delete(file);
                cache.SetValue(null, null);
            }
        }
    }
}
