using System;
using Galgame.Core;

namespace Galgame.Story
{
    /// <summary>
    /// The whole story as StoryDatabase builds it or reads it from StoryData.json.
    /// </summary>
    [Serializable]
    public class StoryPackage
    {
        public string Title = "";
        public string Version = "";
        public StoryNode[] Nodes = new StoryNode[0];
    }

    /// <summary>
    /// A scene of lines, then either choices, a next node, or (with neither) the ending evaluation.
    /// Strings and arrays have defaults, so a JSON node that leaves a field out reads like the
    /// built-in story.
    /// </summary>
    [Serializable]
    public class StoryNode
    {
        public string NodeId = "";
        public string ChapterTitle = "";
        public DialogueLine[] Lines = new DialogueLine[0];
        public StoryChoice[] Choices = new StoryChoice[0];
        public string NextNodeId = "";
        public bool IsEndingNode;
        public EndingType Ending = EndingType.None;
    }

    /// <summary>
    /// A class, not a struct: GameManager tells a node's first line by reference.
    /// </summary>
    [Serializable]
    public class DialogueLine
    {
        public string SpeakerName = "";
        public string Text = "";
        public DialogueType Type = DialogueType.Normal;
        public string BackgroundId = "";
        public string BgmId = "";
        public string SfxId = "";
        public string LeftCharacter = "";
        public string CenterCharacter = "";
        public string RightCharacter = "";
        public string HighlightCharacter = "";

        /// <summary>
        /// Read only on a line with a BackgroundId, since weather belongs to the scene.
        /// </summary>
        public WeatherEffect Weather = WeatherEffect.None;
        public bool FlashScreen;
        public bool ShakeScreen;
    }

    [Serializable]
    public class StoryChoice
    {
        public string ChoiceText = "";
        public string TargetNodeId = "";
        public int DeltaAffection;
        public int DeltaTrust;
        public int DeltaAcademicPressure;
        public int DeltaSupportProgress;
    }
}
