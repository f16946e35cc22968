/*
 * A singleton that switches between the title menu and the in-game view, and opens modal panels,
 * through serialized references. Awake keeps the first instance, and Start shows the main menu.
 * ShowMainMenu closes the dialogue, backlog, save/load and settings panels, and ReturnToTitle also
 * hides characters through CharacterPresenter. Each panel call is skipped when its reference is
 * unassigned.
 */
using UnityEngine;
using Galgame.Core;
using Galgame.Audio;
using Galgame.Dialogue;

namespace Galgame.UI
{
    /// <summary>
    /// UI 總管理器
    /// 控制從主介面、對話框到所有系統選單(存讀檔、設置、選項)的生命週期與視圖切換。
    /// </summary>
    public class UIManager : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake by the first instance; other scripts reach the manager through this.
        /// </summary>
        public static UIManager Instance { get; private set; }

        [Header("主要 UI 面板")]
        [SerializeField] private MainMenuUI mainMenuUI;
        [SerializeField] private DialogueUI dialogueUI;
        [SerializeField] private BacklogUI backlogUI;
        [SerializeField] private SaveLoadUI saveLoadUI;
        [SerializeField] private SettingsUI settingsUI;
        [SerializeField] private ChoiceUI choiceUI;
        [SerializeField] private TransitionFader transitionFader;

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                // Destroys the whole GameObject, including any other components on it, not only
                // this script.
                Destroy(gameObject);
            }
        }

        private void Start()
        {
            // 預設一開始為主選單
            ShowMainMenu();
        }

        /// <summary>
        /// 顯示主畫面選單
        /// </summary>
        public void ShowMainMenu()
        {
            if (mainMenuUI != null) mainMenuUI.ShowMenu();
            if (dialogueUI != null) dialogueUI.gameObject.SetActive(false);
            if (backlogUI != null) backlogUI.Close();
            if (saveLoadUI != null) saveLoadUI.Close();
            // SettingsUI.Close also calls DialogueManager.SetModalBlocked(false), so returning to
            // the menu leaves dialogue unblocked.
            if (settingsUI != null) settingsUI.Close();
        }

        /// <summary>
        /// 顯示遊戲主對話內容 UI
        /// </summary>
        public void ShowInGameUI()
        {
            if (mainMenuUI != null) mainMenuUI.HideMenu();
            // Only the main menu is hidden here; any open modal stays as it is.
            if (dialogueUI != null) dialogueUI.gameObject.SetActive(true);
        }

        /// <summary>
        /// 開啟存檔/讀檔彈窗
        /// </summary>
        public void OpenSaveLoadModal(bool isSave)
        {
            if (saveLoadUI != null) saveLoadUI.Open(isSave);
        }

        /// <summary>
        /// 開啟系統設置彈窗
        /// </summary>
        public void OpenSettingsModal()
        {
            if (settingsUI != null) settingsUI.Open();
        }

        /// <summary>
        /// 返回主標題
        /// </summary>
        public void ReturnToTitle()
        {
            ShowMainMenu();
            // The scene is searched on each call and nothing is cached; when no CharacterPresenter
            // exists, the hide step is skipped.
            var presenter = FindFirstObjectByType<CharacterPresenter>();
            if (presenter != null) presenter.HideAll();
        }
    }
}
