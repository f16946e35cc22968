/*
 * Binds a modal settings panel's sliders and toggle to live audio, dialogue and screen values.
 * Awake seeds each control from the current AudioManager and DialogueManager singletons, using
 * fixed fallbacks when a singleton is absent. It then subscribes handlers so that each later
 * change is applied at once. Open and Close show or hide the panel and tell DialogueManager to
 * block or unblock while it is shown, and Update lets Escape or right click call Close.
 */
using UnityEngine;
using UnityEngine.UI;
using Galgame.Audio;
using Galgame.Dialogue;

namespace Galgame.UI
{
    /// <summary>
    /// 設定 UI 面板：實作包含音量、文字速率、自動播放秒數即時預覽調校功能
    /// </summary>
    public class SettingsUI : MonoBehaviour
    {
        [Header("根物件")]
        [SerializeField] private GameObject modalRoot;
        [SerializeField] private Button closeButton;

        [Header("音量滑桿")]
        [SerializeField] private Slider masterVolumeSlider;
        [SerializeField] private Slider bgmVolumeSlider;
        [SerializeField] private Slider sfxVolumeSlider;

        [Header("文字與播放速度滑桿")]
        [SerializeField] private Slider textSpeedSlider;
        [SerializeField] private Slider autoDelaySlider;

        [Header("顯示切換")]
        [SerializeField] private Toggle fullscreenToggle;

        private void Awake()
        {
            if (closeButton != null) closeButton.onClick.AddListener(Close);

            // 初始化音量監聽
            if (masterVolumeSlider != null)
            {
                // The value is assigned before the listener is added, so seeding the slider does
                // not push the same value back into AudioManager.
                masterVolumeSlider.value = AudioManager.Instance != null ? AudioManager.Instance.masterVolume : 1f;
                masterVolumeSlider.onValueChanged.AddListener(val => { AudioManager.Instance.SetMasterVolume(val); });
            }
            if (bgmVolumeSlider != null)
            {
                bgmVolumeSlider.value = AudioManager.Instance != null ? AudioManager.Instance.bgmVolume : 0.8f;
                bgmVolumeSlider.onValueChanged.AddListener(val => { AudioManager.Instance.SetBgmVolume(val); });
            }
            if (sfxVolumeSlider != null)
            {
                sfxVolumeSlider.value = AudioManager.Instance != null ? AudioManager.Instance.sfxVolume : 0.9f;
                sfxVolumeSlider.onValueChanged.AddListener(val => { AudioManager.Instance.SetSfxVolume(val); });
            }

            // 初始化文字速度與自動秒數監聽
            if (textSpeedSlider != null)
            {
                // Falls back to 0.035 when no DialogueManager exists; the slider's own min and
                // max, set in the Inspector, clamp whatever is assigned here.
                textSpeedSlider.value = DialogueManager.Instance != null ? DialogueManager.Instance.textSpeed : 0.035f;
                textSpeedSlider.onValueChanged.AddListener(val => {
                    // Because of this null check, moving the slider while no DialogueManager
                    // exists changes only the slider.
                    if (DialogueManager.Instance != null) DialogueManager.Instance.textSpeed = val;
                });
            }
            if (autoDelaySlider != null)
            {
                autoDelaySlider.value = DialogueManager.Instance != null ? DialogueManager.Instance.autoDelay : 1.8f;
                autoDelaySlider.onValueChanged.AddListener(val => {
                    if (DialogueManager.Instance != null) DialogueManager.Instance.autoDelay = val;
                });
            }

            if (fullscreenToggle != null)
            {
                fullscreenToggle.isOn = Screen.fullScreen;
                fullscreenToggle.onValueChanged.AddListener(isFull => { Screen.fullScreen = isFull; });
            }

            // The panel is hidden only after every control is seeded, so the panel starts closed.
            if (modalRoot != null) modalRoot.SetActive(false);
        }

        private void Update()
        {
            // Escape and right click do nothing while the panel is hidden.
            if (modalRoot != null && modalRoot.activeSelf)
            {
                if (Input.GetKeyDown(KeyCode.Escape) || Input.GetMouseButtonDown(1))
                {
                    Close();
                }
            }
        }

        public void Open()
        {
            // Dialogue input is blocked before the panel appears, and Close undoes the two steps
            // in reverse order.
            DialogueManager.Instance.SetModalBlocked(true);
            modalRoot.SetActive(true);
        }

        public void Close()
        {
            // Close runs from the close button, from input in Update and from
            // UIManager.ShowMainMenu, so it can run while the panel is already hidden; it still
            // sends SetModalBlocked(false) each time.
            if (modalRoot != null) modalRoot.SetActive(false);
            DialogueManager.Instance.SetModalBlocked(false);
        }
    }
}
