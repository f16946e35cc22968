/*
 * Shows story choices on a fixed set of buttons and reports the picked one through a callback.
 * DisplayChoices stores the callback, blocks dialogue advance and rebinds each button. A click
 * hides the panel, lifts the block and only then invokes the callback, so the callback runs with
 * dialogue already unblocked.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Galgame.Story;
using Galgame.Dialogue;

namespace Galgame.UI
{
    public class ChoiceUI : MonoBehaviour
    {
        [Header("選項按鈕容器")]
        [SerializeField] private GameObject choiceContainer;
        [SerializeField] private Button[] choiceButtons;
        [SerializeField] private TextMeshProUGUI[] choiceTexts;

        private Action<StoryChoice> onChoiceSelected;

        private void Awake()
        {
            if (choiceContainer != null)
            {
                choiceContainer.SetActive(false);
            }
        }

        public void DisplayChoices(StoryChoice[] choices, Action<StoryChoice> callback)
        {
            // Null or empty choices leave the panel, the block and the previous callback
            // untouched.
            if (choices == null || choices.Length == 0) return;

            onChoiceSelected = callback;

            // 阻擋對話推進
            DialogueManager.Instance.SetModalBlocked(true);

            // 顯示面板
            choiceContainer.SetActive(true);

            // 同步按鈕文本及綁定
            for (int i = 0; i < choiceButtons.Length; i++)
            {
                // Buttons decide how many choices can show. For example, 5 choices on 3 buttons
                // show only the first 3, and 2 choices on 3 buttons hide the third button.
                if (i < choices.Length)
                {
                    choiceButtons[i].gameObject.SetActive(true);
                    choiceTexts[i].text = choices[i].ChoiceText;

                    // Copying i gives each lambda its own index. RemoveAllListeners drops the
                    // bindings from the previous set, so one click cannot also fire an old choice.
                    int index = i;
                    choiceButtons[i].onClick.RemoveAllListeners();
                    choiceButtons[i].onClick.AddListener(() =>
                    {
                        SelectChoice(choices[index]);
                    });
                }
                else
                {
                    choiceButtons[i].gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// A load hides choices left from before it, so none of them can still be picked.
        /// </summary>
        public void Hide()
        {
            choiceContainer.SetActive(false);
        }

        private void SelectChoice(StoryChoice choice)
        {
            choiceContainer.SetActive(false);
            DialogueManager.Instance.SetModalBlocked(false);
            // The null-conditional skips the call when no callback was given.
            onChoiceSelected?.Invoke(choice);
        }
    }
}
