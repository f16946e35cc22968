/*
 * Runs the title menu: start, continue, load, settings and quit. Start wires the buttons and
 * enables Continue only when SaveManager reports a save in slots 0 to 3. Continue loads the slot
 * whose SaveTime parses to the latest time, and falls back to a new game when none does. Start and
 * continue hide the menu root and show the in-game UI through UIManager, while load and settings
 * open UIManager's modals over the menu.
 */
using UnityEngine;
using UnityEngine.UI;
using Galgame.SaveSystem;
using Galgame.Story;
using Galgame.Dialogue;

namespace Galgame.UI
{
    public class MainMenuUI : MonoBehaviour
    {
        [Header("主選單根面板")]
        [SerializeField] private GameObject menuRoot;

        [Header("主選單按鈕")]
        [SerializeField] private Button startButton;
        [SerializeField] private Button continueButton;
        [SerializeField] private Button loadButton;
        [SerializeField] private Button settingsButton;
        [SerializeField] private Button quitButton;

        private void Start()
        {
            if (startButton != null) startButton.onClick.AddListener(OnStartClicked);
            if (continueButton != null) continueButton.onClick.AddListener(OnContinueClicked);
            if (loadButton != null) loadButton.onClick.AddListener(OnLoadClicked);
            if (settingsButton != null) settingsButton.onClick.AddListener(OnSettingsClicked);
            if (quitButton != null) quitButton.onClick.AddListener(OnQuitClicked);

            RefreshMenuState();
        }

        public void RefreshMenuState()
        {
            // 若有任何成功存檔，開放「繼續故事」按鈕
            bool hasSave = false;
            // Checks the same four slots the continue search scans, with slot 0 being the autosave
            // slot in SaveLoadUI. The first hit is enough.
            for (int i = 0; i <= 3; i++)
            {
                if (SaveManager.Instance != null && SaveManager.Instance.HasSave(i))
                {
                    hasSave = true;
                    break;
                }
            }

            if (continueButton != null)
            {
                continueButton.interactable = hasSave;
            }
        }

        private void OnStartClicked()
        {
            // Both UI switches happen before StartNewGame runs.
            menuRoot.SetActive(false);
            UIManager.Instance.ShowInGameUI();
            StoryManager.Instance.StartNewGame();
        }

        private void OnContinueClicked()
        {
            // 找尋保存時間最新的存檔槽位 (含自動存檔)
            int bestSlot = -1;
            // MinValue makes any parsed time win the first comparison.
            System.DateTime latestTime = System.DateTime.MinValue;

            for (int i = 0; i <= 3; i++)
            {
                if (SaveManager.Instance.HasSave(i))
                {
                    SaveData data = SaveManager.Instance.GetSaveData(i);
                    // A slot is skipped when its data is null or its SaveTime does not parse, even
                    // though HasSave is true. The strict > keeps the lower slot on a tie; for
                    // example, slots 1 and 3 with equal times pick slot 1.
                    if (data != null && System.DateTime.TryParse(data.SaveTime, out System.DateTime t))
                    {
                        if (t > latestTime)
                        {
                            latestTime = t;
                            bestSlot = i;
                        }
                    }
                }
            }

            if (bestSlot >= 0)
            {
                menuRoot.SetActive(false);
                // Here the load runs before ShowInGameUI, the reverse of the order in
                // OnStartClicked.
                SaveManager.Instance.LoadGame(bestSlot);
                UIManager.Instance.ShowInGameUI();
            }
            else
            {
                // With no usable save, Continue acts exactly like Start.
                OnStartClicked();
            }
        }

        private void OnLoadClicked()
        {
            UIManager.Instance.OpenSaveLoadModal(false);
        }

        private void OnSettingsClicked()
        {
            UIManager.Instance.OpenSettingsModal();
        }

        private void OnQuitClicked()
        {
            Application.Quit();
        }

        public void ShowMenu()
        {
            menuRoot.SetActive(true);
            // Refreshing on each show lets Continue pick up saves made since the menu was last
            // shown.
            RefreshMenuState();
        }

        public void HideMenu()
        {
            menuRoot.SetActive(false);
        }
    }
}
