using System;
using Galgame.Core;

namespace Galgame.SaveSystem
{
    /// <summary>
    /// One save slot's file: the game state and what the slot shows.
    /// </summary>
    [Serializable]
    public class SaveData
    {
        public GameState State;

        /// <summary>
        /// "yyyy-MM-dd HH:mm:ss", which MainMenuUI parses to find the newest save.
        /// </summary>
        public string SaveTime = "";
        public string ChapterTitle = "";
        public string PreviewText = "";
    }
}
