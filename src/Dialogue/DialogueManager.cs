/*
 * Plays story lines one at a time. ShowLine records the line in the backlog history, applies its
 * scene effects and starts a coroutine that reveals the text. Update then reads input each frame:
 * the first press finishes the typing and the next calls Advance, or skip and auto mode advance by
 * themselves. Advance clears the current line before calling the continuation, which in
 * StoryManager shows the next line or moves on to choices or another node. Input is ignored
 * between a line and its successor and while a modal blocks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Galgame.Audio;
using Galgame.Core;
using Galgame.Story;
using Galgame.UI;

namespace Galgame.Dialogue
{
    /// <summary>
    /// 對話播放器：打字機效果、點擊推進、自動/快進/隱藏模式、回想紀錄，並套用每句的演出。
    /// StoryManager hands it one line at a time with the continuation to call when the player
    /// advances past that line.
    /// </summary>
    public class DialogueManager : MonoBehaviour
    {
        /// <summary>
        /// The first instance to wake becomes Instance; any later one destroys its own object.
        /// </summary>
        public static DialogueManager Instance { get; private set; }

        [Header("UI 引用")]
        [SerializeField] private DialogueUI dialogueUI;
        [SerializeField] private GameObject dialogueBox;
        [SerializeField] private BacklogUI backlogUI;

        [Header("演出引用")]
        [SerializeField] private Image backgroundImage;
        [SerializeField] private CharacterPresenter characterPresenter;
        [SerializeField] private TransitionFader transitionFader;
        [SerializeField] private RainEffectUI rainEffect;

        [Header("播放速度")]
        [Tooltip("每個字的顯示秒數")]
        public float textSpeed = 0.035f;
        [Tooltip("自動模式下一句打完後的等待秒數")]
        public float autoDelay = 1.8f;

        public event Action<bool> OnAutoModeChanged;
        public event Action<bool> OnSkipModeChanged;

        private readonly List<DialogueHistoryRecord> history = new List<DialogueHistoryRecord>();
        private DialogueLine currentLine;
        /// <summary>
        /// The shown line's continuation; it is null from Advance until the next ShowLine.
        /// </summary>
        private Action onLineAdvanced;
        private Coroutine typingRoutine;
        private bool isTyping;
        private bool isModalBlocked;
        private bool isAutoMode;
        private bool isSkipMode;
        private bool isUIHidden;
        /// <summary>
        /// Seconds since the current line finished typing, counted only in auto mode.
        /// </summary>
        private float autoTimer;

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                Destroy(gameObject);
            }
        }

        private void Update()
        {
            bool advancePressed = Input.GetMouseButtonDown(0) || Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.Return);

            // 隱藏 UI 時，點擊只負責叫回對話框
            if (isUIHidden)
            {
                if (advancePressed) ToggleHideUI();
                return;
            }

            // currentLine is null from Advance until the next ShowLine, for example while choices
            // are displayed, so presses in that time do nothing.
            if (isModalBlocked || currentLine == null) return;

            if (advancePressed || isSkipMode)
            {
                // A press first finishes the typing; skip mode finishes and advances in one frame.
                if (isTyping)
                {
                    CompleteTyping();
                    if (!isSkipMode) return;
                }
                Advance();
            }
            else if (isAutoMode && !isTyping)
            {
                autoTimer += Time.deltaTime;
                // With autoDelay 1.8 at 60 frames a second, this advances about 108 frames after
                // the typing ends.
                if (autoTimer >= autoDelay) Advance();
            }
        }

        /// <summary>
        /// Replaces whatever line is shown: the replaced line's continuation never fires.
        /// </summary>
        public void ShowLine(DialogueLine line, Action onAdvance)
        {
            // The old routine must stop, or it would finish later and call CompleteTyping on this
            // new line.
            if (typingRoutine != null) StopCoroutine(typingRoutine);
            currentLine = line;
            onLineAdvanced = onAdvance;
            // The history gets the line as it starts, so the backlog already lists a line that is
            // still being typed.
            history.Add(new DialogueHistoryRecord { Speaker = line.SpeakerName, Content = line.Text, Type = line.Type });
            ApplyLineEffects(line);

            dialogueUI.SetSpeakerName(line.SpeakerName, line.Type);
            dialogueUI.SetIndicatorActive(false);
            isTyping = true;
            typingRoutine = StartCoroutine(TypeRoutine(line));
            // 快進模式整句直接顯示
            if (isSkipMode) CompleteTyping();
        }

        /// <summary>
        /// A new game or a load starts the backlog afresh.
        /// </summary>
        public void ClearHistory()
        {
            history.Clear();
        }

        /// <summary>
        /// A load first sets the scene that playing these lines would have left: the last
        /// background with its weather, the last BGM and each slot's last portrait, a slot that no
        /// line sets being hidden. They are applied as one line, so no one-shot effect (SFX,
        /// flash, shake) replays.
        /// </summary>
        public void RestoreScene(IEnumerable<DialogueLine> lines)
        {
            DialogueLine scene = new DialogueLine { LeftCharacter = "none", CenterCharacter = "none", RightCharacter = "none" };
            foreach (DialogueLine line in lines)
            {
                if (!string.IsNullOrEmpty(line.BackgroundId))
                {
                    // Weather is only taken from lines that set a background, so it stays paired
                    // with that background: a rainy park followed by a room with no weather
                    // restores the room without rain.
                    scene.BackgroundId = line.BackgroundId;
                    scene.Weather = line.Weather;
                }
                if (!string.IsNullOrEmpty(line.BgmId)) scene.BgmId = line.BgmId;
                if (!string.IsNullOrEmpty(line.LeftCharacter)) scene.LeftCharacter = line.LeftCharacter;
                if (!string.IsNullOrEmpty(line.CenterCharacter)) scene.CenterCharacter = line.CenterCharacter;
                if (!string.IsNullOrEmpty(line.RightCharacter)) scene.RightCharacter = line.RightCharacter;
            }
            ApplyLineEffects(scene);
        }

        private void ApplyLineEffects(DialogueLine line)
        {
            // 有背景 ID 代表換景；天氣隨場景設定，沒有雨的新場景會停掉雨
            if (!string.IsNullOrEmpty(line.BackgroundId))
            {
                // Without a BackgroundId, background and weather stay as they are. A sprite that
                // fails to load keeps the old image, but the weather below is still set.
                Sprite background = Resources.Load<Sprite>($"Art/Backgrounds/{line.BackgroundId}");
                if (backgroundImage != null && background != null) backgroundImage.sprite = background;

                bool raining = line.Weather == WeatherEffect.Rain;
                if (rainEffect != null) rainEffect.SetRainActive(raining);
                if (AudioManager.Instance != null) AudioManager.Instance.SetAmbienceRain(raining);
            }

            if (AudioManager.Instance != null)
            {
                // Every line is passed to the audio manager, whether or not it has a BgmId or
                // SfxId.
                AudioManager.Instance.PlayBGM(line.BgmId);
                AudioManager.Instance.PlaySFX(line.SfxId);
            }

            if (characterPresenter != null) characterPresenter.ApplyLine(line);

            if (transitionFader != null)
            {
                if (line.FlashScreen) transitionFader.TriggerFlash();
                if (line.ShakeScreen) transitionFader.TriggerShake();
            }
        }

        /// <summary>
        /// textSpeed is read every frame, so the settings slider applies to a line being typed.
        /// </summary>
        private IEnumerator TypeRoutine(DialogueLine line)
        {
            // A line takes Text.Length * textSpeed seconds: 20 characters at 0.035 take 0.7
            // seconds, and at 0.35 seconds 10 of them show. The loop test and the division use the
            // same textSpeed, so the shown length stays below Text.Length. An empty text skips the
            // loop.
            for (float elapsed = 0f; elapsed < line.Text.Length * textSpeed; elapsed += Time.deltaTime)
            {
                dialogueUI.SetDialogueText(line.Text.Substring(0, (int)(elapsed / textSpeed)), line.Type);
                yield return null;
            }
            // Cleared first so CompleteTyping does not stop the routine that is calling it.
            typingRoutine = null;
            CompleteTyping();
        }

        private void CompleteTyping()
        {
            if (typingRoutine != null) StopCoroutine(typingRoutine);
            typingRoutine = null;
            isTyping = false;
            // Resetting here makes the auto delay count from the end of typing, not from the start
            // of the line.
            autoTimer = 0f;
            dialogueUI.SetDialogueText(currentLine.Text, currentLine.Type);
            dialogueUI.SetIndicatorActive(true);
        }

        private void Advance()
        {
            // Copied and cleared before the call, because the continuation usually calls ShowLine,
            // which sets new values that clearing afterwards would erase.
            Action next = onLineAdvanced;
            currentLine = null;
            onLineAdvanced = null;
            dialogueUI.SetIndicatorActive(false);
            next?.Invoke();
        }

        /// <summary>
        /// Choices and pop-ups block advancing; skip mode stops at them.
        /// </summary>
        public void SetModalBlocked(bool blocked)
        {
            isModalBlocked = blocked;
            // Going through ToggleSkipMode raises OnSkipModeChanged, so listeners see skip turn
            // off; unblocking does not turn it back on.
            if (blocked && isSkipMode) ToggleSkipMode();
        }

        public void ToggleAutoMode()
        {
            isAutoMode = !isAutoMode;
            autoTimer = 0f;
            OnAutoModeChanged?.Invoke(isAutoMode);
        }

        public void ToggleSkipMode()
        {
            isSkipMode = !isSkipMode;
            OnSkipModeChanged?.Invoke(isSkipMode);
        }

        public void ToggleHideUI()
        {
            isUIHidden = !isUIHidden;
            if (dialogueBox != null) dialogueBox.SetActive(!isUIHidden);
        }

        public void OpenBacklog()
        {
            // Passes the history list itself; no copy is made here.
            backlogUI.Open(history);
        }
    }
}
