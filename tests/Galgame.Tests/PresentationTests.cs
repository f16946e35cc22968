/*
 * Checks that music, sound effects, portraits and screen effects follow the story, reading audio
 * sources, images, canvas groups and transforms off named scene objects; each test starts on the
 * first line after the constructor's start click.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Galgame.Tests
{
    public class PresentationTests : GameScene
    {
        public PresentationTests()
        {
            Run("click MainMenuUI.startButton");
        }

        private T Get<T>(string name) => Find(name).GetComponent<T>();

        [Fact]
        public void MusicIsMadeAtStartAndLinesPlayTheirBgmSfxAndRain()
        {
            // After 2 s the generated piano plays on the second music source, and its clip holds
            // real sound: some sample is above 0.1.
            Run("wait 2");
            AudioSource bgmA = Get<AudioSource>("AudioManager.bgmSourceA");
            AudioSource bgmB = Get<AudioSource>("AudioManager.bgmSourceB");
            AudioSource ambience = Get<AudioSource>("AudioManager.ambienceSource");
            Assert.True(bgmB.isPlaying);
            Assert.Equal(("ProceduralWarmPiano", 0.8f), (bgmB.clip.name, bgmB.volume));
            float[] samples = new float[bgmB.clip.samples];
            bgmB.clip.GetData(samples, 0);
            Assert.Contains(samples, s => s > 0.1f);
            Assert.False(ambience.isPlaying);

            Next(4);
            AudioSource sfx = Get<AudioSource>("AudioManager.sfxSource");
            Assert.Equal(("ProceduralBell", 0.9f), (sfx.oneShotClip.name, sfx.oneShotVolumeScale));

            // Skip and three first options lead into chapter two, where rain plays on the first
            // music source, with the second stopped, and on the ambience source.
            SkipOn();
            Choose(0, 0, 0);
            Assert.Equal("ch2_start", State.CurrentNodeId);
            Assert.Equal(("ProceduralRainAmbience", true, false), (bgmA.clip.name, bgmA.isPlaying, bgmB.isPlaying));
            Assert.Equal(("ProceduralRainAmbience", true), (ambience.clip.name, ambience.isPlaying));
        }

        [Fact]
        public void PortraitsFollowTheLinesAndLightTheSpeaker()
        {
            Next(3);
            Run("wait 0.5");
            Assert.True(Shown("CharacterPresenter.leftSlot.Container"));
            Assert.Equal(1f, Get<CanvasGroup>("CharacterPresenter.leftSlot.Container").alpha);
            Assert.Equal("ChenYizhou", Get<Image>("CharacterPresenter.leftSlot.ImageComponent").sprite.name);
            Assert.False(Shown("CharacterPresenter.rightSlot.Container"));

            Next(5);
            Run("wait 0.5");
            Image right = Get<Image>("CharacterPresenter.rightSlot.ImageComponent");
            Assert.Equal("LinZhixia", right.sprite.name);
            Assert.InRange(right.color.r, 0.99f, 1f);
            Assert.InRange(Get<Image>("CharacterPresenter.leftSlot.ImageComponent").color.r, 0.6f, 0.61f);

            SkipOn();
            Choose(0, 0, 0);
            Assert.True(Shown("CharacterPresenter.leftSlot.Container"));
            Assert.Equal("ChenYizhou", Get<Image>("CharacterPresenter.leftSlot.ImageComponent").sprite.name);
            Assert.False(Shown("CharacterPresenter.rightSlot.Container"));
        }

        [Fact]
        public void FlashShakeAndRainFollowTheLines()
        {
            Next(4);
            Assert.InRange(Get<CanvasGroup>("TransitionFader.overlayGroup").alpha, 0.7f, 0.85f);
            Assert.Equal(Color.white, Get<Image>("TransitionFader.overlayImage").color);
            Run("wait 0.5");
            Assert.Equal(0f, Get<CanvasGroup>("TransitionFader.overlayGroup").alpha);
            Assert.False(Shown("RainEffectUI.container"));

            // Here the third choice is clicked without skip, and three lines by hand plus a 1 s
            // wait cross into chapter two, where rain shows.
            SkipOn();
            Choose(0, 0);
            Run("click ChoiceUI.choiceButtons[0]");
            Next(3);
            Run("wait 1");
            Assert.Equal("ch2_start", State.CurrentNodeId);
            Assert.True(Shown("RainEffectUI.container"));
            Next(6);
            // Six lines into chapter two the stage is shaken off its rest position, and back at it
            // 0.5 s later.
            Transform stage = Find("TransitionFader.shakeTarget").transform;
            Assert.NotEqual(default(Vector3), stage.localPosition);
            Run("wait 0.5");
            Assert.Equal(default(Vector3), stage.localPosition);

            SkipOn();
            Choose(0, 0);
            Assert.Equal("ch3_start", State.CurrentNodeId);
            Assert.False(Shown("RainEffectUI.container"));
            Assert.False(Get<AudioSource>("AudioManager.ambienceSource").isPlaying);
        }
    }
}
