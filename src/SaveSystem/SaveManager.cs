using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using Galgame.Story;

namespace Galgame.SaveSystem
{
    /// <summary>
    /// 存檔系統：每個槽位一個 JSON 檔。Slot 0 is the autosave, 1 to 3 are saved by hand.
    /// </summary>
    public class SaveManager : MonoBehaviour
    {
        public static SaveManager Instance { get; private set; }

        private const int AutoSaveSlot = 0;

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

        private static string GetSlotPath(int slot)
        {
            return Path.Combine(Application.persistentDataPath, $"save_slot{slot}.json");
        }

        public bool HasSave(int slot)
        {
            return File.Exists(GetSlotPath(slot));
        }

        /// <summary>
        /// Null for an empty slot or a file that cannot be read as save data.
        /// </summary>
        public SaveData GetSaveData(int slot)
        {
            if (!HasSave(slot)) return null;
            try
            {
                return JsonUtility.FromJson<SaveData>(File.ReadAllText(GetSlotPath(slot)));
            }
            catch (Exception e)
            {
                Debug.LogWarning($"[SaveManager] Slot {slot} is unreadable: {e.Message}");
                return null;
            }
        }

        public void AutoSave()
        {
            SaveGame(AutoSaveSlot);
        }

        /// <summary>
        /// False when no story is running or the file cannot be written.
        /// </summary>
        public bool SaveGame(int slot)
        {
            StoryManager story = StoryManager.Instance;
            if (story == null || story.CurrentLine == null) return false;

            SaveData data = new SaveData
            {
                State = story.State,
                SaveTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
                ChapterTitle = story.State.CurrentChapter,
                PreviewText = story.CurrentLine.Text
            };

            try
            {
                Directory.CreateDirectory(Application.persistentDataPath);
                File.WriteAllText(GetSlotPath(slot), JsonUtility.ToJson(data));
                return true;
            }
            catch (Exception e)
            {
                Debug.LogWarning($"[SaveManager] Saving slot {slot} failed: {e.Message}");
                return false;
            }
        }

        /// <summary>
        /// False for an empty or unreadable slot; else the story goes on from the saved line.
        /// </summary>
        public bool LoadGame(int slot)
        {
            SaveData data = GetSaveData(slot);
            if (data == null || data.State == null) return false;
            return StoryManager.Instance.ResumeGame(data.State);
        }
    }
}
