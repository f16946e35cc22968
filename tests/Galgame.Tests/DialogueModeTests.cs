/*
 * Drives the auto, skip, hide and backlog modes with command strings and checks the story's line
 * index and UI state after each step. The constructor clicks start, so every test begins on the
 * first line of the first node while it types.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Galgame.Tests
{
    public class DialogueModeTests : GameScene
    {
        public DialogueModeTests()
        {
            Run("click MainMenuUI.startButton");
        }

        /// <summary>
        /// A mode button's highlight image is white while its mode is off and tinted while it is
        /// on.
        /// </summary>
        private Color Highlight(string name) => Find(name).GetComponent<Image>().color;

        [Fact]
        public void AutoModeAdvancesTheDelayAfterALineIsTyped()
        {
            Run("click DialogueUI.autoButton", "wait 0.7");
            Assert.Equal(new Color(0.3f, 0.8f, 1f, 1f), Highlight("DialogueUI.autoButtonHighlight"));

            // The first line takes 0.7 s to type; auto waits 1.8 s more.
            Run("wait 1.7");
            // 0.7 + 1.7 = 2.4 s, short of the 0.7 + 1.8 = 2.5 s at which auto advances; the
            // further 0.2 s reaches 2.6 s.
            Assert.Equal(0, State.CurrentLineIndex);
            Run("wait 0.2");
            Assert.Equal(1, State.CurrentLineIndex);

            // A second click turns auto off: five idle seconds leave the index at 1.
            Run("click DialogueUI.autoButton", "wait 5");
            Assert.Equal(1, State.CurrentLineIndex);
            Assert.Equal(Color.white, Highlight("DialogueUI.autoButtonHighlight"));
        }

        [Fact]
        public void SkipModeShowsALineAFrameAndStopsAtAChoice()
        {
            Run("click DialogueUI.skipButton");
            Assert.Equal(new Color(1f, 0.7f, 0.2f, 1f), Highlight("DialogueUI.skipButtonHighlight"));
            Assert.Equal(1, State.CurrentLineIndex);
            Assert.Equal("下午六點的白晝尚未褪盡，晚自習的鈴聲已經刺耳地響徹整棟教學樓。", Text("DialogueUI.dialogueText"));

            Run("wait 1");
            Assert.Equal(8, State.CurrentLineIndex);
            Assert.True(Shown("ChoiceUI.choiceContainer"));
            Assert.Equal(Color.white, Highlight("DialogueUI.skipButtonHighlight"));
        }

        [Fact]
        public void HiddenBoxComesBackOnTheNextClickWithoutAdvancing()
        {
            Run("key Space", "click DialogueUI.hideButton");
            Assert.False(Shown("DialogueManager.dialogueBox"));

            Run("mouse 0");
            Assert.True(Shown("DialogueManager.dialogueBox"));
            Assert.Equal(0, State.CurrentLineIndex);
            Run("key Return");
            Assert.Equal(1, State.CurrentLineIndex);
        }

        [Fact]
        public void BacklogListsShownLinesAndHoldsTheDialogueWhileOpen()
        {
            Next(3);
            Run("click DialogueUI.logButton");

            string log = Text("BacklogUI.logContentText");
            int first = log.IndexOf("二零一八年");
            int third = log.IndexOf("課桌上堆著");
            int fourth = log.IndexOf("【陳亦舟】");
            Assert.True(first >= 0 && first < log.IndexOf("下午六點") && third < fourth, log);

            Run("mouse 0", "mouse 0", "key Space");
            Assert.Equal(3, State.CurrentLineIndex);
            Run("key Escape");
            Assert.False(Shown("BacklogUI.panelRoot"));
            Run("mouse 0", "mouse 0");
            Assert.Equal(4, State.CurrentLineIndex);

            // The right mouse button and the close button each close the backlog as well.
            Run("click DialogueUI.logButton", "mouse 1");
            Assert.False(Shown("BacklogUI.panelRoot"));
            Run("click DialogueUI.logButton", "click BacklogUI.closeButton");
            Assert.False(Shown("BacklogUI.panelRoot"));
        }
    }
}
