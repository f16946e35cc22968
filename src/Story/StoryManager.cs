using System;
using System.Linq;
using UnityEngine;
using Galgame.Core;
using Galgame.Dialogue;
using Galgame.UI;

namespace Galgame.Story
{
    /// <summary>
    /// 劇情推進中樞：逐句播放節點、處理選項、章節轉場與結局判定。
    /// Each line goes to DialogueManager, and the next one plays only when the player advances.
    /// </summary>
    public class StoryManager : MonoBehaviour
    {
        public static StoryManager Instance { get; private set; }

        [Header("場景引用")]
        [SerializeField] private ChoiceUI choiceUI;
        [SerializeField] private TransitionFader transitionFader;

        [Header("章節轉場")]
        [SerializeField] private float chapterFadeDuration = 0.8f;

        public event Action<StoryNode, DialogueLine> OnLineStarted;
        public event Action<EndingType> OnEndingReached;

        /// <summary>
        /// The running game's state; SaveManager writes it out and hands a loaded one to
        /// ResumeGame.
        /// </summary>
        public GameState State { get; private set; } = new GameState();

        private StoryPackage package;
        private StoryNode currentNode;

        /// <summary>
        /// Set while a chapter fade holds the screen black, so a node passed through meanwhile
        /// (eval_ending) starts no second fade that would cancel the first one's fade-in.
        /// </summary>
        private bool isScreenBlack;

        /// <summary>
        /// The line on screen, or null when no story runs (the title, after an ending).
        /// </summary>
        public DialogueLine CurrentLine =>
            currentNode != null && State.CurrentLineIndex < currentNode.Lines.Length ? currentNode.Lines[State.CurrentLineIndex] : null;

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                Destroy(gameObject);
                return;
            }

            package = StoryDatabase.GetStoryPackage();
        }

        public void StartNewGame()
        {
            State.Reset();
            DialogueManager.Instance.ClearHistory();
            EnterNode(FindNode(State.CurrentNodeId));
        }

        /// <summary>
        /// Goes on from a saved state's node and line; false if the story has no such line.
        /// </summary>
        public bool ResumeGame(GameState saved)
        {
            StoryNode node = FindNode(saved.CurrentNodeId);
            if (node == null || saved.CurrentLineIndex < 0 || saved.CurrentLineIndex >= node.Lines.Length) return false;

            State = saved;
            currentNode = node;
            choiceUI.Hide();
            DialogueManager.Instance.ClearHistory();
            // 讀檔時還原場景：先走過的節點的台詞，再是本節點到存檔那一句
            DialogueManager.Instance.RestoreScene(saved.VisitedNodeIds.Where(id => id != node.NodeId).Select(FindNode).Where(n => n != null)
                .SelectMany(n => n.Lines).Concat(node.Lines.Take(saved.CurrentLineIndex + 1)));
            PlayCurrentLine();
            return true;
        }

        private StoryNode FindNode(string nodeId)
        {
            return Array.Find(package.Nodes, n => n.NodeId == nodeId);
        }

        /// <summary>
        /// A node of another chapter is entered under a fade to black.
        /// </summary>
        private void EnterNode(StoryNode node)
        {
            if (node == null)
            {
                Debug.LogWarning($"[StoryManager] No node to go on to after {State.CurrentNodeId}.");
                return;
            }

            if (transitionFader != null && !isScreenBlack && node.ChapterTitle != State.CurrentChapter)
            {
                transitionFader.FadeToBlack(chapterFadeDuration, () =>
                {
                    isScreenBlack = true;
                    BeginNode(node);
                    isScreenBlack = false;
                    transitionFader.FadeFromBlack(chapterFadeDuration);
                });
                return;
            }

            BeginNode(node);
        }

        private void BeginNode(StoryNode node)
        {
            currentNode = node;
            State.CurrentNodeId = node.NodeId;
            State.CurrentLineIndex = 0;
            State.CurrentChapter = node.ChapterTitle;
            State.VisitedNodeIds.Add(node.NodeId);

            if (node.Lines.Length > 0)
            {
                PlayCurrentLine();
            }
            else
            {
                FinishNode();
            }
        }

        /// <summary>
        /// Listeners hear of the line before it is shown, so the autosave of a node's first line
        /// already holds that line.
        /// </summary>
        private void PlayCurrentLine()
        {
            OnLineStarted?.Invoke(currentNode, CurrentLine);
            DialogueManager.Instance.ShowLine(CurrentLine, AdvanceLine);
        }

        private void AdvanceLine()
        {
            if (State.CurrentLineIndex + 1 < currentNode.Lines.Length)
            {
                State.CurrentLineIndex++;
                PlayCurrentLine();
            }
            else
            {
                FinishNode();
            }
        }

        /// <summary>
        /// The line index stays on the node's last line, so a save at its choices resumes there.
        /// </summary>
        private void FinishNode()
        {
            StoryNode node = currentNode;
            if (node.IsEndingNode)
            {
                currentNode = null;
                State.TriggeredEnding = node.Ending;
                OnEndingReached?.Invoke(node.Ending);
                UIManager.Instance.ReturnToTitle();
            }
            else if (node.Choices.Length > 0)
            {
                choiceUI.DisplayChoices(node.Choices, SelectChoice);
            }
            else if (!string.IsNullOrEmpty(node.NextNodeId))
            {
                EnterNode(FindNode(node.NextNodeId));
            }
            else
            {
                // 無台詞也無後續的節點 (eval_ending)：依數值判定結局
                EndingType ending = State.EvaluateEnding();
                EnterNode(Array.Find(package.Nodes, n => n.IsEndingNode && n.Ending == ending));
            }
        }

        private void SelectChoice(StoryChoice choice)
        {
            State.ApplyStatChanges(choice.DeltaAffection, choice.DeltaTrust, choice.DeltaAcademicPressure, choice.DeltaSupportProgress);
            State.ChosenOptions.Add(choice.ChoiceText);
            EnterNode(FindNode(choice.TargetNodeId));
        }
    }
}
