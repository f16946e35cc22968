/*
 * Shows the dialogue history as a scrolling panel. Open blocks dialogue advance through
 * DialogueManager, rebuilds one rich-text string from the records and scrolls to the newest entry.
 * Close, the close button, Escape or a right click hides the panel and lifts the block, so the
 * block set by Open stays until Close runs.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Galgame.Dialogue;

namespace Galgame.UI
{
    public class BacklogUI : MonoBehaviour
    {
        [Header("UI 組件")]
        [SerializeField] private GameObject panelRoot;
        [SerializeField] private TextMeshProUGUI logContentText;
        [SerializeField] private ScrollRect scrollRect;
        [SerializeField] private Button closeButton;

        private void Awake()
        {
            if (closeButton != null)
            {
                closeButton.onClick.AddListener(Close);
            }
            if (panelRoot != null)
            {
                panelRoot.SetActive(false);
            }
        }

        private void Update()
        {
            // 按 ESC 或滑鼠右鍵關閉紀錄面板
            if (panelRoot.activeSelf)
            {
                if (Input.GetKeyDown(KeyCode.Escape) || Input.GetMouseButtonDown(1))
                {
                    Close();
                }
            }
        }

        public void Open(IReadOnlyList<DialogueHistoryRecord> records)
        {
            // The block is set first so input cannot advance the dialogue while the log is up;
            // Close is what lifts it again.
            DialogueManager.Instance.SetModalBlocked(true);
            panelRoot.SetActive(true);

            // The whole log is rebuilt on each Open, and an empty list leaves the text empty.
            // AppendLine plus the trailing \n leaves a blank line after each entry.
            StringBuilder sb = new StringBuilder();
            foreach (var r in records)
            {
                // Entries with no speaker, or typed as narration even when they name one, get no
                // name line.
                if (string.IsNullOrEmpty(r.Speaker) || r.Type == Core.DialogueType.Narration)
                {
                    // 純敘述：無角色名，純灰字
                    sb.AppendLine($"<color=#B0A89C>{r.Content}</color>\n");
                }
                else
                {
                    // 有角色名：名字高亮，台詞帶縮排
                    string color = r.Speaker.Contains("林知夏") ? "#FFB6C1" : "#87CEEB";
                    // Speakers whose name contains one fixed string get a pink tag and every other
                    // speaker gets sky blue. Because the test is a substring match, longer names
                    // that contain that string match too.
                    sb.AppendLine($"<color={color}>【{r.Speaker}】</color>");
                    sb.AppendLine($"  {r.Content}\n");
                }
            }

            if (logContentText != null)
            {
                logContentText.text = sb.ToString();
            }

            // 強制重繪佈局
            Canvas.ForceUpdateCanvases();

            // 滾動條自動跳轉到底部
            if (scrollRect != null)
            {
                // The canvas layout is forced first so the ScrollRect knows the new content
                // height. A value of 0 is the bottom, where the latest record sits.
                scrollRect.verticalNormalizedPosition = 0f;
            }
        }

        public void Close()
        {
            panelRoot.SetActive(false);
            DialogueManager.Instance.SetModalBlocked(false);
        }
    }
}
