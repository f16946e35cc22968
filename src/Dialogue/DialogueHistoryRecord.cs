using Galgame.Core;

namespace Galgame.Dialogue
{
    /// <summary>
    /// One shown line as the backlog lists it.
    /// </summary>
    public class DialogueHistoryRecord
    {
        public string Speaker;
        public string Content;
        public DialogueType Type;
    }
}
