/*
 * Drives the in-game dialogue box: the speaker name, the line text styled by dialogue type, a
 * blinking next-line indicator and the quick buttons. Start wires each assigned button to a
 * DialogueManager or UIManager call. It also subscribes to the auto and skip mode events so their
 * highlight images follow the current mode. The display methods only change the view and hold no
 * state apart from the blink coroutine. Unassigned components are skipped by null checks.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Galgame.Story;
using Galgame.Dialogue;
using Galgame.Core;

namespace Galgame.UI
{
    public class DialogueUI : MonoBehaviour
    {
        [Header("文本組件 (TextMeshPro)")]
        [SerializeField] private TextMeshProUGUI speakerNameText;
        [SerializeField] private TextMeshProUGUI dialogueText;
        [SerializeField] private GameObject speakerBox;
        [SerializeField] private GameObject nextIndicator;

        [Header("快捷功能按鈕 (Quick Buttons)")]
        [SerializeField] private Button autoButton;
        [SerializeField] private Button skipButton;
        [SerializeField] private Button logButton;
        [SerializeField] private Button saveButton;
        [SerializeField] private Button loadButton;
        [SerializeField] private Button settingsButton;
        [SerializeField] private Button hideButton;

        [Header("高亮顏色狀態")]
        [SerializeField] private Color normalTextColor = new Color(0.95f, 0.95f, 0.96f, 1f);
        [SerializeField] private Color monologueTextColor = new Color(0.8f, 0.88f, 0.95f, 1f);
        [SerializeField] private Color narrationTextColor = new Color(0.9f, 0.85f, 0.78f, 1f);

        [SerializeField] private Image autoButtonHighlight;
        [SerializeField] private Image skipButtonHighlight;

        /// <summary>
        /// Handle of the running blink, kept so SetIndicatorActive can stop it before starting
        /// another.
        /// </summary>
        private Coroutine indicatorBlinkRoutine;

        private void Start()
        {
            BindButtons();
            SubscribeEvents();
        }

        private void BindButtons()
        {
            if (autoButton != null)
            {
                // These lambdas look up Instance on each click, so they use whichever manager
                // instance exists at that moment.
                autoButton.onClick.AddListener(() => DialogueManager.Instance.ToggleAutoMode());
            }

            if (skipButton != null)
            {
                skipButton.onClick.AddListener(() => DialogueManager.Instance.ToggleSkipMode());
            }

            if (logButton != null)
            {
                logButton.onClick.AddListener(() => DialogueManager.Instance.OpenBacklog());
            }

            if (saveButton != null)
            {
                // An argument of true opens the save/load modal in save mode; the load button
                // below passes false for load mode.
                saveButton.onClick.AddListener(() => UIManager.Instance.OpenSaveLoadModal(true));
            }

            if (loadButton != null)
            {
                loadButton.onClick.AddListener(() => UIManager.Instance.OpenSaveLoadModal(false));
            }

            if (settingsButton != null)
            {
                settingsButton.onClick.AddListener(() => UIManager.Instance.OpenSettingsModal());
            }

            if (hideButton != null)
            {
                hideButton.onClick.AddListener(() => DialogueManager.Instance.ToggleHideUI());
            }
        }

        private void SubscribeEvents()
        {
            var dm = DialogueManager.Instance;
            // If no DialogueManager exists at Start, the highlights are never subscribed and keep
            // their scene colours.
            if (dm != null)
            {
                // An active mode tints its highlight, cyan for auto and orange for skip; an
                // inactive mode resets it to white.
                dm.OnAutoModeChanged += (active) =>
                {
                    if (autoButtonHighlight != null)
                        autoButtonHighlight.color = active ? new Color(0.3f, 0.8f, 1f, 1f) : Color.white;
                };
                dm.OnSkipModeChanged += (active) =>
                {
                    if (skipButtonHighlight != null)
                        skipButtonHighlight.color = active ? new Color(1f, 0.7f, 0.2f, 1f) : Color.white;
                };
            }
        }

        public void SetSpeakerName(string speaker, DialogueType type)
        {
            // A narration line hides the box even if a speaker is given. While the box is hidden,
            // the name text keeps its previous value.
            if (string.IsNullOrEmpty(speaker) || type == DialogueType.Narration)
            {
                if (speakerBox != null) speakerBox.SetActive(false);
            }
            else
            {
                if (speakerBox != null) speakerBox.SetActive(true);
                if (speakerNameText != null) speakerNameText.text = speaker;
            }
        }

        public void SetDialogueText(string text, DialogueType type)
        {
            if (dialogueText == null) return;

            // Each branch sets both colour and font style, so italics from a monologue line are
            // cleared by the next narration or normal line.
            switch (type)
            {
                case DialogueType.Monologue:
                    dialogueText.color = monologueTextColor;
                    dialogueText.fontStyle = FontStyles.Italic;
                    break;
                case DialogueType.Narration:
                    dialogueText.color = narrationTextColor;
                    dialogueText.fontStyle = FontStyles.Normal;
                    break;
                default:
                    dialogueText.color = normalTextColor;
                    dialogueText.fontStyle = FontStyles.Normal;
                    break;
            }

            dialogueText.text = text;
        }

        public void SetIndicatorActive(bool active)
        {
            if (nextIndicator == null) return;

            // Any running blink is stopped first, so repeated SetIndicatorActive(true) calls never
            // stack coroutines.
            if (indicatorBlinkRoutine != null)
            {
                StopCoroutine(indicatorBlinkRoutine);
                indicatorBlinkRoutine = null;
            }

            if (active)
            {
                nextIndicator.SetActive(true);
                indicatorBlinkRoutine = StartCoroutine(BlinkRoutine());
            }
            else
            {
                // When the indicator is hidden, the CanvasGroup alpha stays at its last blinked
                // value until a new blink overwrites it.
                nextIndicator.SetActive(false);
            }
        }

        private IEnumerator BlinkRoutine()
        {
            // A CanvasGroup is added once if missing, so the indicator and all its children fade
            // together.
            CanvasGroup group = nextIndicator.GetComponent<CanvasGroup>();
            if (group == null)
            {
                group = nextIndicator.AddComponent<CanvasGroup>();
            }

            while (true)
            {
                // sin(6t) is mapped into 0..1 and then into an alpha of 0.2..1, so one cycle lasts
                // 2π/6 ≈ 1.05 s. For example, sin = 0 gives 0.5 and an alpha of 0.6, while sin = 1
                // gives an alpha of 1.
                float alpha = (Mathf.Sin(Time.time * 6f) + 1f) * 0.5f;
                group.alpha = Mathf.Lerp(0.2f, 1f, alpha);
                // Yielding null resumes once per frame. The loop ends only through StopCoroutine
                // or when this behaviour's GameObject is disabled or destroyed.
                yield return null;
            }
        }
    }
}
