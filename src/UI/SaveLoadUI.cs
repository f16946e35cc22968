/*
 * Runs the save/load modal with four slots: one autosave slot and three manual ones. Open blocks
 * dialogue advance, shows the modal and picks a tab. Every tab switch rewrites the title and
 * refreshes all slots from SaveManager, which also sets which slot buttons can be clicked. A slot
 * click saves or loads depending on the current tab. Close, Escape or a right click hides the
 * modal and lifts the dialogue block.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Galgame.SaveSystem;
using Galgame.Dialogue;

namespace Galgame.UI
{
    public class SaveLoadUI : MonoBehaviour
    {
        [Header("根物件")]
        [SerializeField] private GameObject modalRoot;
        [SerializeField] private TextMeshProUGUI modalTitleText;
        [SerializeField] private Button closeButton;
        [SerializeField] private Button saveTabButton;
        [SerializeField] private Button loadTabButton;

        [Header("存檔槽位組件")]
        [SerializeField] private SlotItemUI autoSaveSlot;
        [SerializeField] private SlotItemUI slot1;
        [SerializeField] private SlotItemUI slot2;
        [SerializeField] private SlotItemUI slot3;

        /// <summary>
        /// Read by both RefreshSlotItem and OnSlotClicked, so it must be set before a refresh;
        /// SwitchTab sets it before refreshing.
        /// </summary>
        private bool isSaveMode = true;

        /// <summary>
        /// Serializable so each slot's button, texts and SlotIndex are filled in the Inspector.
        /// SlotIndex 0 is treated as the autosave slot throughout this class.
        /// </summary>
        [Serializable]
        public class SlotItemUI
        {
            public int SlotIndex;
            public Button SlotButton;
            public TextMeshProUGUI SlotTitleText;
            public TextMeshProUGUI TimestampText;
            public TextMeshProUGUI PreviewText;
        }

        private void Awake()
        {
            if (closeButton != null) closeButton.onClick.AddListener(Close);
            if (saveTabButton != null) saveTabButton.onClick.AddListener(() => SwitchTab(true));
            if (loadTabButton != null) loadTabButton.onClick.AddListener(() => SwitchTab(false));

            InitSlot(autoSaveSlot);
            InitSlot(slot1);
            InitSlot(slot2);
            InitSlot(slot3);

            if (modalRoot != null) modalRoot.SetActive(false);
        }

        private void Update()
        {
            // 按 ESC 或滑鼠右鍵關閉存讀檔面板
            if (modalRoot != null && modalRoot.activeSelf)
            {
                if (Input.GetKeyDown(KeyCode.Escape) || Input.GetMouseButtonDown(1))
                {
                    Close();
                }
            }
        }

        private void InitSlot(SlotItemUI item)
        {
            if (item == null || item.SlotButton == null) return;
            // The lambda reads item.SlotIndex when clicked, not when bound.
            item.SlotButton.onClick.AddListener(() => OnSlotClicked(item.SlotIndex));
        }

        public void Open(bool saveMode)
        {
            // Opening always refreshes through SwitchTab, so the slot texts reflect saves made
            // since the last open.
            DialogueManager.Instance.SetModalBlocked(true);
            modalRoot.SetActive(true);
            SwitchTab(saveMode);
        }

        public void SwitchTab(bool saveMode)
        {
            isSaveMode = saveMode;
            if (modalTitleText != null)
            {
                modalTitleText.text = isSaveMode ? "儲存進度 (SAVE)" : "讀取進度 (LOAD)";
            }
            RefreshSlots();
        }

        public void RefreshSlots()
        {
            RefreshSlotItem(autoSaveSlot);
            RefreshSlotItem(slot1);
            RefreshSlotItem(slot2);
            RefreshSlotItem(slot3);
        }

        private void RefreshSlotItem(SlotItemUI item)
        {
            if (item == null) return;

            bool has = SaveManager.Instance.HasSave(item.SlotIndex);

            if (item.SlotTitleText != null)
            {
                // Slot 0 gets the autosave title, and any other index gets a numbered title such
                // as 【存檔欄位 2】.
                item.SlotTitleText.text = item.SlotIndex == 0 ? "【自動存檔 (AutoSave)】" : $"【存檔欄位 {item.SlotIndex}】";
            }

            if (has)
            {
                SaveData data = SaveManager.Instance.GetSaveData(item.SlotIndex);
                // If HasSave is true but GetSaveData returns null, the texts keep whatever they
                // showed before.
                if (data != null)
                {
                    if (item.TimestampText != null)
                        item.TimestampText.text = $"{data.SaveTime} | {data.ChapterTitle}";
                    if (item.PreviewText != null)
                        item.PreviewText.text = data.PreviewText;
                }
            }
            else
            {
                if (item.TimestampText != null)
                    item.TimestampText.text = "無存檔記錄";
                if (item.PreviewText != null)
                    item.PreviewText.text = "—— 空白存檔槽位 ——";
            }

            // 限制讀取模式不可選無效槽位
            if (!isSaveMode)
            {
                // Load mode enables only filled slots. Save mode enables every slot except 0,
                // filled or not, so manual slots can be overwritten.
                item.SlotButton.interactable = has;
            }
            else
            {
                // 自動存檔槽 (Index 0) 不可手動覆蓋寫入
                item.SlotButton.interactable = (item.SlotIndex != 0);
            }
        }

        private void OnSlotClicked(int slotIndex)
        {
            if (isSaveMode)
            {
                // Repeats the button rule, so slot 0 is not written even if its button gets
                // enabled some other way.
                if (slotIndex == 0) return;
                bool ok = SaveManager.Instance.SaveGame(slotIndex);
                if (ok)
                {
                    // Refreshing after a successful save shows the new time and preview at once; a
                    // failed save changes nothing on screen.
                    RefreshSlots();
                }
            }
            else
            {
                bool ok = SaveManager.Instance.LoadGame(slotIndex);
                if (ok)
                {
                    // On a successful load the modal closes first, which lifts the dialogue block,
                    // and then the in-game UI is shown. A failed load leaves the modal open.
                    Close();
                    UIManager.Instance.ShowInGameUI();
                }
            }
        }

        public void Close()
        {
            if (modalRoot != null)
            {
                modalRoot.SetActive(false);
            }
            // The block is lifted even when modalRoot is unassigned.
            DialogueManager.Instance.SetModalBlocked(false);
        }
    }
}
