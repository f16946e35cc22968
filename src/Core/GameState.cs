/*
 * Serializable record of the player's four 0–100 stats and their story progress. ApplyStatChanges
 * adds deltas with clamping, Reset restores the field defaults for a new game, and EvaluateEnding
 * maps the final stats to one of three endings.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Galgame.Core
{
    [System.Serializable]
    public class GameState
    {
        [Header("數值系統 (Player Metrics)")]
        [Tooltip("親密度：兩人的情感連結")]
        public int Affection = 10;
        
        [Tooltip("信任度：彼此分擔秘密與脆弱的程度")]
        public int Trust = 10;
        
        [Tooltip("學業壓力：高考備考與家庭期望帶來的心理負擔")]
        public int AcademicPressure = 20;

        [Tooltip("援助進度：男主角主動探索助學貸款、兼職與援助林知夏的進度")]
        public int SupportProgress = 0;

        [Header("劇情紀錄 (Progress Tracking)")]
        public string CurrentChapter = "第一章：《夏天的秘密》";
        public string CurrentNodeId = "ch1_start";
        public int CurrentLineIndex = 0;
        /// <summary>
        /// Reset clears these lists in place rather than replacing them, so anything holding the
        /// list objects sees the change.
        /// </summary>
        public List<string> ChosenOptions = new List<string>();
        public List<string> VisitedNodeIds = new List<string>();
        public EndingType TriggeredEnding = EndingType.None;

        /// <summary>
        /// 重置為預設狀態（開始新遊戲）
        /// </summary>
        public void Reset()
        {
            Affection = 10;
            Trust = 10;
            AcademicPressure = 20;
            SupportProgress = 0;
            CurrentChapter = "第一章：《夏天的秘密》";
            CurrentNodeId = "ch1_start";
            CurrentLineIndex = 0;
            ChosenOptions.Clear();
            VisitedNodeIds.Clear();
            TriggeredEnding = EndingType.None;
        }

        /// <summary>
        /// 應用數值變更，並限制在 0-100 之間
        /// </summary>
        public void ApplyStatChanges(int deltaAffection, int deltaTrust, int deltaAcademicPressure, int deltaSupportProgress)
        {
            // Each sum is clamped on its own, so 95 + 10 gives 100 and 5 − 10 gives 0.
            Affection = Mathf.Clamp(Affection + deltaAffection, 0, 100);
            Trust = Mathf.Clamp(Trust + deltaTrust, 0, 100);
            AcademicPressure = Mathf.Clamp(AcademicPressure + deltaAcademicPressure, 0, 100);
            SupportProgress = Mathf.Clamp(SupportProgress + deltaSupportProgress, 0, 100);
        }

        /// <summary>
        /// 判斷最終結局分支
        /// </summary>
        public EndingType EvaluateEnding()
        {
            // HE: 夏天的海
            if (Trust >= 25 && SupportProgress >= 18 && Affection >= 24)
            {
                // HE needs all three thresholds at once. Trust 25, Support 18 and Affection 24
                // qualify, but Affection 23 with the same other values falls through to the checks
                // below.
                return EndingType.HE_Sea;
            }
            // BE: 十七歲那年
            else if (Trust < 15 || SupportProgress < 8)
            {
                // Checked only after HE fails. The starting values Trust 10 and Support 0 land
                // here.
                return EndingType.BE_Seventeen;
            }
            // NE: 未寄出的信
            else
            {
                // Covers Trust of 15 or more and Support of 8 or more without meeting HE, for
                // example Trust 20, Support 10 and Affection 30.
                return EndingType.NE_Letter;
            }
        }
    }
}
