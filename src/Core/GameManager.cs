/*
 * Persistent singleton that holds references to the other subsystems and reacts to story events.
 * In Start it subscribes to the story manager's line and ending events. It autosaves when a node's
 * first line begins and logs the ending when one is reached.
 */
using UnityEngine;
using Galgame.Story;
using Galgame.Dialogue;
using Galgame.UI;
using Galgame.SaveSystem;
using Galgame.Audio;

namespace Galgame.Core
{
    /// <summary>
    /// 遊戲主控中樞：實作單例、子系統掛載與全域生命週期調度
    /// </summary>
    public class GameManager : MonoBehaviour
    {
        [Header("子系統引用")]
        [SerializeField] private StoryManager storyManager;
        [SerializeField] private DialogueManager dialogueManager;
        [SerializeField] private UIManager uiManager;
        [SerializeField] private SaveManager saveManager;
        [SerializeField] private AudioManager audioManager;

        public static GameManager Instance { get; private set; }

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
                // Only the first instance survives scene loads, and later ones destroy themselves
                // before touching screen settings.
                DontDestroyOnLoad(gameObject);
            }
            else
            {
                Destroy(gameObject);
                return;
            }

            // Sets a fixed windowed 1920×1080 resolution with a 60 fps target.
            Screen.SetResolution(1920, 1080, FullScreenMode.Windowed);
            Application.targetFrameRate = 60;
        }

        private void Start()
        {
            // Subscribing in Start runs after every Awake in the scene has finished. Without a
            // story manager nothing autosaves.
            if (storyManager != null)
            {
                storyManager.OnLineStarted += HandleLineStarted;
                storyManager.OnEndingReached += HandleEndingReached;
            }
        }

        private void HandleLineStarted(StoryNode node, DialogueLine line)
        {
            // 每當新場景/節點的第一句話開始時，自動觸發無痕自動存檔
            if (node.Lines != null && node.Lines.Length > 0 && node.Lines[0] == line)
            {
                // Reached only when the line is the first entry of a non-empty Lines array, so
                // later lines in the node do not save.
                if (saveManager != null)
                {
                    saveManager.AutoSave();
                }
            }
        }

        private void HandleEndingReached(EndingType ending)
        {
            Debug.Log($"[GameManager] Game completed with ending: {ending}");
        }
    }
}
