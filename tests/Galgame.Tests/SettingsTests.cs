/*
 * Sets every settings control through set commands, checks the values reach audio, dialogue and
 * screen, then times the new text speed and auto delay.
 */
using UnityEngine;
using Xunit;
using Galgame.Audio;
using Galgame.Dialogue;

namespace Galgame.Tests
{
    public class SettingsTests : GameScene
    {
        [Fact]
        public void SlidersAndToggleReachAudioDialogueAndScreen()
        {
            Run("click MainMenuUI.startButton", "wait 2", "click DialogueUI.settingsButton");
            Run("set SettingsUI.masterVolumeSlider 0.5", "set SettingsUI.bgmVolumeSlider 0.5", "set SettingsUI.sfxVolumeSlider 0.4");
            Run("set SettingsUI.textSpeedSlider 0.1", "set SettingsUI.autoDelaySlider 3", "set SettingsUI.fullscreenToggle true");

            // 0.25 matches master 0.5 times music 0.5.
            Assert.Equal(0.25f, Find("AudioManager.bgmSourceB").GetComponent<AudioSource>().volume);
            Assert.Equal(0.4f, AudioManager.Instance.sfxVolume);
            Assert.Equal((0.1f, 3f), (DialogueManager.Instance.textSpeed, DialogueManager.Instance.autoDelay));
            Assert.True(Screen.fullScreen);

            // A click while settings is open does not advance.
            Run("mouse 0");
            Assert.Equal(0, State.CurrentLineIndex);
            Run("key Escape");
            Assert.False(Shown("SettingsUI.modalRoot"));

            // The next line types a character every 0.1 s, then auto waits 3 s.
            Run("mouse 0", "click DialogueUI.autoButton", "wait 1");
            Assert.Equal("下午六點的白晝尚未褪", Text("DialogueUI.dialogueText"));
            // The line has 31 characters, so about 3.1 s of typing plus the 3 s delay: auto goes
            // on between 5.9 and 6.2 s.
            Run("wait 4.9");
            Assert.Equal(1, State.CurrentLineIndex);
            Run("wait 0.3");
            Assert.Equal(2, State.CurrentLineIndex);
        }
    }
}
