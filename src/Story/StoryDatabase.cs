/*
 * Supplies the game's story as a StoryPackage of nodes that point to one another by NodeId string,
 * and keeps the result in a static cache so the work is done only once. GetStoryPackage returns
 * the cached package while it holds at least one node. Otherwise it tries a JSON text asset from
 * Unity's Resources. If that asset is absent, empty, fails to parse or yields no nodes, it builds
 * a fixed script with BuildDefaultStoryPackage and caches that instead. Each node moves on through
 * NextNodeId or branches through StoryChoice.TargetNodeId, and each choice carries signed changes
 * to four story values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Galgame.Core;

namespace Galgame.Story
{
    /// <summary>
    /// Static and without instances, so every caller in the running game shares the single cache
    /// below and gets the same package object.
    /// </summary>
    public static class StoryDatabase
    {
        /// <summary>
        /// Set on both load paths: by the JSON parse and by the default build. Until a package with
        /// nodes is stored here, each call to GetStoryPackage repeats the load attempt. A direct
        /// call to BuildDefaultStoryPackage does not touch this field.
        /// </summary>
        private static StoryPackage cachedPackage;

        /// <summary>
        /// Does not return null. The JSON path returns only a non-null package with nodes, and
        /// every other path ends in the default build. Once cached, the same instance comes back on
        /// every call, so changes a caller makes to its nodes or lines are seen by all later
        /// callers.
        /// </summary>
        public static StoryPackage GetStoryPackage()
        {
            // The checks run left to right and stop at the first false one, so Nodes is read only
            // on a non-null package and Length only on a non-null array. A cached package whose
            // node array is empty counts as not loaded, so the JSON asset is tried again.
            if (cachedPackage != null && cachedPackage.Nodes != null && cachedPackage.Nodes.Length > 0)
            {
                // Fast path: no asset lookup and no parsing after the first successful load.
                return cachedPackage;
            }

            // 1. 尝试从 Resources/Story/StoryData 中加载 JSON
            TextAsset jsonFile = Resources.Load<TextAsset>("Story/StoryData");
            // Resources.Load takes the path inside a Resources folder without the file extension
            // and returns null when no such asset exists. Both the missing case and the empty-text
            // case skip parsing and go straight to the default build, and neither logs anything.
            if (jsonFile != null && !string.IsNullOrEmpty(jsonFile.text))
            {
                // One try block covers both the parse and the node-count check, so any exception
                // from either one leads to the same warning and fallback.
                try
                {
                    // The result is written straight into the cache field. If it parses but holds
                    // no nodes, the field keeps that empty package only until the fallback below
                    // replaces it. A later call would therefore never return it.
                    cachedPackage = JsonUtility.FromJson<StoryPackage>(jsonFile.text);
                    // Only a package with at least one node is accepted from JSON. For example, a
                    // file whose Nodes array is empty passes the parse but fails here and falls
                    // through to the default build.
                    if (cachedPackage != null && cachedPackage.Nodes.Length > 0)
                    {
                        // The loaded package is returned here, so the JSON asset takes priority
                        // over the built-in script whenever it has nodes.
                        return cachedPackage;
                    }
                }
                catch (Exception e)
                {
                    // The catch does not return, so control continues to the default build below
                    // after the warning. The exception's message goes into the log, while the
                    // exception itself goes no further.
                    Debug.LogWarning($"[StoryDatabase] Failed to parse StoryData.json: {e.Message}. Generating default package.");
                }
            }

            // 2. 若加载失败，自动生成完整的剧本结构
            cachedPackage = BuildDefaultStoryPackage();
            // From here on the cache holds the built package. Because the built package always has
            // nodes, the next call takes the fast path, and a JSON asset added later is not read
            // during this run.
            return cachedPackage;
        }

        /// <summary>
        /// Public and free of side effects on the cache: each call builds new node, line and choice
        /// objects and returns a new package. The graph starts with the node ch1_start, added
        /// first. Linear nodes name their successor in NextNodeId, and branching nodes list choices
        /// whose TargetNodeId must match some NodeId in this same list, because the links are plain
        /// strings. Several branches rejoin at a shared node, such as both first-chapter choices
        /// meeting at ch1_notebook. Every chapter funnels into ch4_start and then into eval_ending.
        /// </summary>
        public static StoryPackage BuildDefaultStoryPackage()
        {
            // Nodes are appended in story order, so each node's array index matches its position
            // here. The node eval_ending has no lines and an empty NextNodeId. The three nodes
            // marked IsEndingNode, each with its own EndingType, are not named as a target by any
            // node or choice in this list. Lines that leave out BackgroundId, BgmId, the character
            // fields or Weather keep those fields at their default values. Some lines instead set
            // the character fields to the string "none" explicitly.
            List<StoryNode> nodes = new List<StoryNode>();

            // ==========================================
            // 第一章：《夏天的秘密》
            // ==========================================
            
            // ch1_start
            nodes.Add(new StoryNode
            {
                NodeId = "ch1_start",
                ChapterTitle = "第一章：《夏天的秘密》",
                Lines = new[]
                {
                    new DialogueLine { SpeakerName = "", Text = "二零一八年，五月。豫南縣城第一高級中學。", Type = DialogueType.Narration, BackgroundId = "ClassroomSunset", BgmId = "WarmPiano" },
                    new DialogueLine { SpeakerName = "", Text = "下午六點的白晝尚未褪盡，晚自習的鈴聲已經刺耳地響徹整棟教學樓。", Type = DialogueType.Narration },
                    new DialogueLine { SpeakerName = "", Text = "課桌上堆著一人高的《五年高考三年模擬》和各科黃岡密卷，將每個人逼仄地圍在自己的格子裡。", Type = DialogueType.Narration },
                    new DialogueLine { SpeakerName = "陳亦舟", Text = "（手腕酸痛得發麻。今天已經刷完了三套數學模擬卷，可圓錐曲線的大題依然卡在那裡。）", Type = DialogueType.Monologue, LeftCharacter = "ChenYizhou", HighlightCharacter = "ChenYizhou" },
                    new DialogueLine { SpeakerName = "", Text = "啪！——\n頭頂懸掛的吊扇突然發出一聲怪響，隨即所有的日光燈管同時熄滅。", Type = DialogueType.Narration, SfxId = "SchoolBell", FlashScreen = true },
                    new DialogueLine { SpeakerName = "同學", Text = "停電了！教學樓總閘又跳了！" },
                    new DialogueLine { SpeakerName = "", Text = "教室裡頓時爆發出一陣壓抑太久的喧嘩。暮色穿透窗櫺，將金紅色的斜陽鋪在滿地的試卷上。", Type = DialogueType.Narration },
                    new DialogueLine { SpeakerName = "", Text = "在前排窗邊的值日生位置，一個纖細的背影正安靜地用抹布擦著黑板，並未隨人群起鬨。", Type = DialogueType.Narration, RightCharacter = "LinZhixia" },
                    new DialogueLine { SpeakerName = "林知夏", Text = "陳亦舟……今晚是我們兩個一組值日，對吧？", Type = DialogueType.Normal, RightCharacter = "LinZhixia", HighlightCharacter = "LinZhixia" }
                },
                Choices = new[]
                {
                    new StoryChoice { ChoiceText = "「對，黑板擦得差不多了，地面的垃圾我來倒吧。」", TargetNodeId = "ch1_duty_gentle", DeltaAffection = 5, DeltaTrust = 5, DeltaAcademicPressure = -2 },
                    new StoryChoice { ChoiceText = "「先歇一會兒吧，大家都在鬧，班主任應該還在開會。」", TargetNodeId = "ch1_duty_rest", DeltaAffection = 2, DeltaTrust = 2, DeltaAcademicPressure = -5 }
                }
            });

            // ch1_duty_gentle
            nodes.Add(new StoryNode
            {
                NodeId = "ch1_duty_gentle",
                ChapterTitle = "第一章：《夏天的秘密》",
                Lines = new[]
                {
                    new DialogueLine { SpeakerName = "林知夏", Text = "謝謝你。你總是這麼替別人著想。", LeftCharacter = "ChenYizhou", RightCharacter = "LinZhixia", HighlightCharacter = "LinZhixia" },
                    new DialogueLine { SpeakerName = "林知夏", Text = "對了……下午數學老師發下來的最後那道解析幾何，你的筆記能借我對一下解題步驟嗎？", HighlightCharacter = "LinZhixia" }
                },
                NextNodeId = "ch1_notebook"
            });

            // ch1_duty_rest
            nodes.Add(new StoryNode
            {
                NodeId = "ch1_duty_rest",
                ChapterTitle = "第一章：《夏天的秘密》",
                Lines = new[]
                {
                    new DialogueLine { SpeakerName = "林知夏", Text = "噗嗤……平時看你那麼聽老師的話，原來也有想偷懶的時候啊。", LeftCharacter = "ChenYizhou", RightCharacter = "LinZhixia", HighlightCharacter = "LinZhixia" },
                    new DialogueLine { SpeakerName = "林知夏", Text = "不過我也真的有點累了。陳亦舟，你的數學筆記能借我看一眼嗎？", HighlightCharacter = "LinZhixia" }
                },
                NextNodeId = "ch1_notebook"
            });

            // ch1_notebook
            nodes.Add(new StoryNode
            {
                NodeId = "ch1_notebook",
                ChapterTitle = "第一章：《夏天的秘密》",
                Lines = new[]
                {
                    new DialogueLine { SpeakerName = "陳亦舟", Text = "當然可以。不過我的輔助線解法寫得有點密，我標註在頁腳了。", HighlightCharacter = "ChenYizhou" },
                    new DialogueLine { SpeakerName = "", Text = "接過筆記本時，陳亦舟不經意看見了林知夏抱在懷裡的牛皮紙素描本。", Type = DialogueType.Narration, SfxId = "PageTurn" },
                    new DialogueLine { SpeakerName = "", Text = "那上面不是函數曲線，而是細膩的炭筆速寫——教室的窗台、遠處斑駁的梧桐樹，還有一幅畫著海鷗的輪船港灣。", Type = DialogueType.Narration },
                    new DialogueLine { SpeakerName = "陳亦舟", Text = "妳畫得真好……那是上海嗎？", HighlightCharacter = "ChenYizhou" },
                    new DialogueLine { SpeakerName = "林知夏", Text = "（有些慌亂地抱緊素描本，隨後又輕輕舒展開眉眼）被你看見了啊……", HighlightCharacter = "LinZhixia" },
                    new DialogueLine { SpeakerName = "林知夏", Text = "嗯。那是上海大學美術學院旁邊的外灘。我想去那裡讀書。", HighlightCharacter = "LinZhixia" }
                },
                Choices = new[]
                {
                    new StoryChoice { ChoiceText = "認真注視她：「妳一定可以考上的，那裡的天地很大。」", TargetNodeId = "ch1_rooftop_promise", DeltaAffection = 6, DeltaTrust = 6, DeltaSupportProgress = 5 },
                    new StoryChoice { ChoiceText = "有些猶豫：「但是美術專業的高考文化課和學費，壓力會不會很大？」", TargetNodeId = "ch1_rooftop_realistic", DeltaAffection = 2, DeltaTrust = 4, DeltaAcademicPressure = 3 }
                }
            });

            // ch1_rooftop_realistic
            nodes.Add(new StoryNode
            {
                NodeId = "ch1_rooftop_realistic",
                ChapterTitle = "第一章：《夏天的秘密》",
                Lines = new[]
                {
                    new DialogueLine { SpeakerName = "林知夏", Text = "是啊……我也知道很難。我媽的身體一直不好，畫畫的顏料和畫紙都很貴。", HighlightCharacter = "LinZhixia" },
                    new DialogueLine { SpeakerName = "林知夏", Text = "但是只要一想到能走出這個四面被田地和煙囪包圍的小縣城，我就覺得自己還能堅持一下。", HighlightCharacter = "LinZhixia" }
                },
                NextNodeId = "ch1_rooftop_promise"
            });

            // ch1_rooftop_promise
            nodes.Add(new StoryNode
            {
                NodeId = "ch1_rooftop_promise",
                ChapterTitle = "第一章：《夏天的秘密》",
                Lines = new[]
                {
                    new DialogueLine { SpeakerName = "", Text = "幾天後的月考結束，傍晚的校舍天台。", Type = DialogueType.Narration, BackgroundId = "RooftopDusk", LeftCharacter = "ChenYizhou", RightCharacter = "LinZhixia", BgmId = "WarmPiano" },
                    new DialogueLine { SpeakerName = "", Text = "涼風吹亂了女生的長髮。鐵絲網外是整座縣城的灰磚瓦房和遠處的丘陵，夕陽將整片天空染成了壯烈的紫紅色。", Type = DialogueType.Narration },
                    new DialogueLine { SpeakerName = "林知夏", Text = "陳亦舟，你這次月考又進了全校前三十名呢。你的目標是同濟或者交大吧？", HighlightCharacter = "LinZhixia" },
                    new DialogueLine { SpeakerName = "陳亦舟", Text = "家裡希望我學計算機或者土木工程……但我也想去上海。", HighlightCharacter = "ChenYizhou" },
                    new DialogueLine { SpeakerName = "林知夏", Text = "如果我真的考上上海的學校……你會來找我嗎？", HighlightCharacter = "LinZhixia" }
                },
                Choices = new[]
                {
                    new StoryChoice { ChoiceText = "「會。不管在哪個校區，我一定會去找妳。」", TargetNodeId = "ch1_promise_firm", DeltaAffection = 8, DeltaTrust = 8, DeltaSupportProgress = 5 },
                    new StoryChoice { ChoiceText = "「只要我們都順利考出去，一定能在黃浦江邊再見。」", TargetNodeId = "ch1_promise_calm", DeltaAffection = 5, DeltaTrust = 5 }
                }
            });

            // ch1_promise_firm
            nodes.Add(new StoryNode
            {
                NodeId = "ch1_promise_firm",
                ChapterTitle = "第一章：《夏天的秘密》",
                Lines = new[]
                {
                    new DialogueLine { SpeakerName = "林知夏", Text = "不許騙人。", HighlightCharacter = "LinZhixia" },
                    new DialogueLine { SpeakerName = "林知夏", Text = "拉勾。誰要是食言了，就得在畢業那天請對方喝十瓶縣城老街的橘子汽水。", HighlightCharacter = "LinZhixia" },
                    new DialogueLine { SpeakerName = "", Text = "指尖相碰的瞬間，女孩眼底的光芒比天際最後的晚霞還要明亮。", Type = DialogueType.Narration }
                },
                NextNodeId = "ch2_start"
            });

            // ch1_promise_calm
            nodes.Add(new StoryNode
            {
                NodeId = "ch1_promise_calm",
                ChapterTitle = "第一章：《夏天的秘密》",
                Lines = new[]
                {
                    new DialogueLine { SpeakerName = "林知夏", Text = "嗯……我們都要考出去。", HighlightCharacter = "LinZhixia" },
                    new DialogueLine { SpeakerName = "", Text = "她把素描本抱在胸前，微風掠過她的校服衣角，帶著青春特有的倔強與溫柔。", Type = DialogueType.Narration }
                },
                NextNodeId = "ch2_start"
            });


            // ==========================================
            // 第二章：《被没收的青春》
            // ==========================================
            
            // ch2_start
            nodes.Add(new StoryNode
            {
                NodeId = "ch2_start",
                ChapterTitle = "第二章：《被沒收的青春》",
                Lines = new[]
                {
                    new DialogueLine { SpeakerName = "", Text = "時序入秋，步入高三後，校園裡的氣氛瞬間肅殺如戰場。", Type = DialogueType.Narration, BackgroundId = "CorridorRain", LeftCharacter = "none", RightCharacter = "none", Weather = WeatherEffect.Rain, BgmId = "RainAmbience" },
                    new DialogueLine { SpeakerName = "", Text = "走廊兩側的牆壁上貼滿了「只要學不死，就往死裡學」「提高一分，幹掉千人」的猩紅標語。", Type = DialogueType.Narration },
                    new DialogueLine { SpeakerName = "", Text = "連日的冷雨敲打著教學樓的玻璃窗，走廊地板上滿是學生進出留下的泥水腳印。", Type = DialogueType.Narration },
                    new DialogueLine { SpeakerName = "班主任王老師", Text = "陳亦舟，你出來一下。到辦公室來。", Type = DialogueType.Normal, LeftCharacter = "ChenYizhou" },
                    new DialogueLine { SpeakerName = "", Text = "年級主任兼班主任王老師面色鐵青地站在門口，手裡捏著一疊成績分析表。", Type = DialogueType.Narration },
                    new DialogueLine { SpeakerName = "班主任王老師", Text = "你這次期中考綜合排名掉了五名！你知不知道你父母省吃儉用送你來重點班是為了什麼？", Type = DialogueType.Normal },
                    new DialogueLine { SpeakerName = "班主任王老師", Text = "我最近看見你晚自習總往林知夏那邊跑，還幫她講題、傳本子？高考是千軍萬馬過獨木橋，別讓不該有的心思毀了你的前途！", Type = DialogueType.Normal, ShakeScreen = true }
                },
                Choices = new[]
                {
                    new StoryChoice { ChoiceText = "低頭認錯以避免老師找林知夏的麻煩：「老師，我明白了，我會調整狀態專注考試。」", TargetNodeId = "ch2_teacher_endure", DeltaAcademicPressure = 8, DeltaTrust = -2 },
                    new StoryChoice { ChoiceText = "平靜而堅定地解釋：「王老師，我們只是普通同學互相討論題目，沒有影響學習。」", TargetNodeId = "ch2_teacher_defend", DeltaAffection = 4, DeltaTrust = 6, DeltaAcademicPressure = 12 }
                }
            });

            // ch2_teacher_endure
            nodes.Add(new StoryNode
            {
                NodeId = "ch2_teacher_endure",
                ChapterTitle = "第二章：《被沒收的青春》",
                Lines = new[]
                {
                    new DialogueLine { SpeakerName = "班主任王老師", Text = "你知道輕重就好。收收心，再過幾個月就是誓師大會，別分心。" },
                    new DialogueLine { SpeakerName = "", Text = "走出辦公室時，陳亦舟的手指深深掐進掌心，心裡像堵著一塊浸了冰水的海綿。", Type = DialogueType.Narration }
                },
                NextNodeId = "ch2_rain_corridor"
            });

            // ch2_teacher_defend
            nodes.Add(new StoryNode
            {
                NodeId = "ch2_teacher_defend",
                ChapterTitle = "第二章：《被沒收的青春》",
                Lines = new[]
                {
                    new DialogueLine { SpeakerName = "班主任王老師", Text = "你還嘴硬！林知夏家裡出了大事，她媽媽上個月確診住院，連醫藥費都快掏不出來了！她自己都不知道能不能讀完高中，你別跟著犯糊塗！" },
                    new DialogueLine { SpeakerName = "陳亦舟", Text = "（心頭猛然一震……她媽媽住院了？她從來沒對我提過……）", Type = DialogueType.Monologue }
                },
                NextNodeId = "ch2_rain_corridor"
            });

            // ch2_rain_corridor
            nodes.Add(new StoryNode
            {
                NodeId = "ch2_rain_corridor",
                ChapterTitle = "第二章：《被沒收的青春》",
                Lines = new[]
                {
                    new DialogueLine { SpeakerName = "", Text = "放學後的雨巷走廊，光線幽暗冰冷。", Type = DialogueType.Narration, BackgroundId = "CorridorRain", LeftCharacter = "ChenYizhou", RightCharacter = "LinZhixia", Weather = WeatherEffect.Rain, BgmId = "SadPiano" },
                    new DialogueLine { SpeakerName = "", Text = "林知夏穿著被雨水淋濕的深色校服，手裡死死抱著一把黑傘，眼眶有些微紅。", Type = DialogueType.Narration },
                    new DialogueLine { SpeakerName = "林知夏", Text = "班主任剛才……找你了吧？", HighlightCharacter = "LinZhixia" },
                    new DialogueLine { SpeakerName = "林知夏", Text = "陳亦舟……我們還是暫時不要見面了。", HighlightCharacter = "LinZhixia" },
                    new DialogueLine { SpeakerName = "林知夏", Text = "你成績那麼好，不該因為我被老師盯上。而且……我家裡的事情，我也快處理不好了。", HighlightCharacter = "LinZhixia" }
                },
                Choices = new[]
                {
                    new StoryChoice { ChoiceText = "上前一步抓住傘柄：「林知夏，告訴我真相。妳媽媽住院需要錢對不對？我們一起想辦法！」", TargetNodeId = "ch2_corridor_chase", DeltaAffection = 8, DeltaTrust = 10, DeltaSupportProgress = 10 },
                    new StoryChoice { ChoiceText = "強忍心中的痛楚，輕聲問：「是家裡的醫藥費嗎？如果這是妳的決定……我尊重妳。」", TargetNodeId = "ch2_corridor_letgo", DeltaAffection = 2, DeltaTrust = 2, DeltaAcademicPressure = 5 }
                }
            });

            // ch2_corridor_chase
            nodes.Add(new StoryNode
            {
                NodeId = "ch2_corridor_chase",
                ChapterTitle = "第二章：《被沒收的青春》",
                Lines = new[]
                {
                    new DialogueLine { SpeakerName = "林知夏", Text = "（眼淚終於控制不住，順著蒼白的臉頰滑落）你……你怎麼會知道……", HighlightCharacter = "LinZhixia" },
                    new DialogueLine { SpeakerName = "林知夏", Text = "美術校考的報名費、集訓費，還有每個月幾千塊的透析和藥費……我真的不知道該怎麼辦了。", HighlightCharacter = "LinZhixia" },
                    new DialogueLine { SpeakerName = "陳亦舟", Text = "我知道縣文化館每週末有青少年美術助學兼職，還有省裡的貧困生專項助學金，我幫妳整理申請資料！", HighlightCharacter = "ChenYizhou" },
                    new DialogueLine { SpeakerName = "林知夏", Text = "陳亦舟……謝謝你……", HighlightCharacter = "LinZhixia" }
                },
                NextNodeId = "ch3_start"
            });

            // ch2_corridor_letgo
            nodes.Add(new StoryNode
            {
                NodeId = "ch2_corridor_letgo",
                ChapterTitle = "第二章：《被沒收的青春》",
                Lines = new[]
                {
                    new DialogueLine { SpeakerName = "林知夏", Text = "謝謝你理解我……對不起。", HighlightCharacter = "LinZhixia" },
                    new DialogueLine { SpeakerName = "", Text = "她轉過身，撐起黑傘走進了雨幕中。她的背影那麼單薄，彷彿隨時會被這場冰冷的秋雨吞噬。", Type = DialogueType.Narration, RightCharacter = "none" }
                },
                NextNodeId = "ch3_start"
            });

            // ==========================================
            // 第三章：《沒能參加高考的人》
            // ==========================================
            
            // ch3_start
            nodes.Add(new StoryNode
            {
                NodeId = "ch3_start",
                ChapterTitle = "第三章：《沒能參加高考的人》",
                Lines = new[]
                {
                    new DialogueLine { SpeakerName = "", Text = "二零一九年，初春。距離高考僅剩九十天。", Type = DialogueType.Narration, BackgroundId = "ClassroomSunset", LeftCharacter = "ChenYizhou", RightCharacter = "none", BgmId = "SadPiano" },
                    new DialogueLine { SpeakerName = "", Text = "黑板右側用紅粉筆寫著醒目的倒數「90」。", Type = DialogueType.Narration },
                    new DialogueLine { SpeakerName = "", Text = "然而，靠窗那個熟悉的位置已經連續空了整整一個星期。", Type = DialogueType.Narration },
                    new DialogueLine { SpeakerName = "", Text = "課桌桌面被清理得乾乾淨淨，只留下一本厚厚的牛皮紙素描本，靜靜地躺在抽屜深處。", Type = DialogueType.Narration, SfxId = "PageTurn" },
                    new DialogueLine { SpeakerName = "同學", Text = "陳亦舟，你別看了。林知夏辦理退學手續了。她媽媽病情惡化轉院，她跟著家裡去南方打工賺醫藥費了。" },
                    new DialogueLine { SpeakerName = "陳亦舟", Text = "（手腳瞬間一片冰涼。翻開那本素描本，扉頁上是她熟悉的清秀字跡……）", Type = DialogueType.Monologue },
                    new DialogueLine { SpeakerName = "", Text = "「陳亦舟，你一定要考出去。」\n「不要像我一樣，被困在這裡。」", Type = DialogueType.Narration, ShakeScreen = true },
                    new DialogueLine { SpeakerName = "", Text = "操場上的擴音喇叭突然傳來激昂的高考百日誓師口號，伴隨著軍樂聲，聲嘶力竭地迴盪在操場上。", Type = DialogueType.Narration, SfxId = "SchoolBell" }
                },
                Choices = new[]
                {
                    new StoryChoice { ChoiceText = "不顧校規衝出學校，去客運站和老街尋找林知夏的聯絡方式與住址", TargetNodeId = "ch3_search_her", DeltaAffection = 10, DeltaTrust = 10, DeltaSupportProgress = 12, DeltaAcademicPressure = 10 },
                    new StoryChoice { ChoiceText = "向教務處和班主任爭取保留學籍與貧困助學名額，並託人將存下來的積蓄帶給她", TargetNodeId = "ch3_help_scholarship", DeltaAffection = 6, DeltaTrust = 8, DeltaSupportProgress = 15, DeltaAcademicPressure = 5 },
                    new StoryChoice { ChoiceText = "咬緊牙關回到座位，含淚將素描本鎖進書包，全力投入最後的刷題備考", TargetNodeId = "ch3_focus_study", DeltaAffection = -2, DeltaTrust = -5, DeltaAcademicPressure = 15 }
                }
            });

            // ch3_search_her
            nodes.Add(new StoryNode
            {
                NodeId = "ch3_search_her",
                ChapterTitle = "第三章：《沒能參加高考的人》",
                Lines = new[]
                {
                    new DialogueLine { SpeakerName = "", Text = "在縣城長途汽車站泥濘的廣場上，陳亦舟跑得氣喘吁吁，終於在發車前的一刻找到了正在搬行李的林知夏。", Type = DialogueType.Narration, BackgroundId = "CorridorRain", LeftCharacter = "ChenYizhou", RightCharacter = "LinZhixia" },
                    new DialogueLine { SpeakerName = "林知夏", Text = "陳亦舟……你瘋了嗎？！今天下午是全校摸底考！", HighlightCharacter = "LinZhixia" },
                    new DialogueLine { SpeakerName = "陳亦舟", Text = "給，這是我的電話卡，還有我在縣圖書館找到的美術函授和助學專案！把聯絡方式留給我，我們不許斷了聯繫！", HighlightCharacter = "ChenYizhou" },
                    new DialogueLine { SpeakerName = "林知夏", Text = "（熱淚湧出，將一張寫著地址的字條塞進陳亦舟掌心）……好，我答應你。我一定不會放棄畫畫。", HighlightCharacter = "LinZhixia" }
                },
                NextNodeId = "ch4_start"
            });

            // ch3_help_scholarship
            nodes.Add(new StoryNode
            {
                NodeId = "ch3_help_scholarship",
                ChapterTitle = "第三章：《沒能參加高考的人》",
                Lines = new[]
                {
                    new DialogueLine { SpeakerName = "", Text = "陳亦舟敲開了校長辦公室的門，拿出林知夏歷年獲獎的畫作和助學申請，為她保留了遠程學籍檔案。", Type = DialogueType.Narration },
                    new DialogueLine { SpeakerName = "", Text = "兩天後，林知夏打來了一通簡短的公用電話。電話那頭的她聲音哽咽，卻重新有了力量。", Type = DialogueType.Narration }
                },
                NextNodeId = "ch4_start"
            });

            // ch3_focus_study
            nodes.Add(new StoryNode
            {
                NodeId = "ch3_focus_study",
                ChapterTitle = "第三章：《沒能參加高考的人》",
                Lines = new[]
                {
                    new DialogueLine { SpeakerName = "", Text = "現實太過沉重，沉重到一個高中生根本無力改變命運的巨輪。", Type = DialogueType.Narration },
                    new DialogueLine { SpeakerName = "", Text = "陳亦舟在桌前坐下，眼淚無聲地滴在密密麻麻的立體幾何輔助線上。從那天起，林知夏的名字成了心底不能碰觸的疤痕。", Type = DialogueType.Narration }
                },
                NextNodeId = "ch4_start"
            });

            // ==========================================
            // 第四章：《六月的最後一场雨》
            // ==========================================
            
            // ch4_start
            nodes.Add(new StoryNode
            {
                NodeId = "ch4_start",
                ChapterTitle = "第四章：《六月的最後一場雨》",
                Lines = new[]
                {
                    new DialogueLine { SpeakerName = "", Text = "二零一九年，六月八日下午五點。", Type = DialogueType.Narration, BackgroundId = "ClassroomNight", LeftCharacter = "none", RightCharacter = "none", Weather = WeatherEffect.Rain, BgmId = "RainAmbience" },
                    new DialogueLine { SpeakerName = "", Text = "最後一門英語考試結束的鈴聲響起，漫長而壓抑的三年高中生涯戛然而止。", Type = DialogueType.Narration, SfxId = "SchoolBell" },
                    new DialogueLine { SpeakerName = "", Text = "雨水洗刷著高三（3）班的空教室。黑板上凌亂地寫滿了各科老師的名字和「我們畢業了！」的告別留言。", Type = DialogueType.Narration },
                    new DialogueLine { SpeakerName = "陳亦舟", Text = "高考放榜那一天，我如願拿到了同濟大學的錄取通知書。", Type = DialogueType.Monologue, LeftCharacter = "ChenYizhou" },
                    new DialogueLine { SpeakerName = "", Text = "收拾行李離開縣城的前一夜，陳亦舟再次推開了這間瀰漫著雨水與粉筆灰氣味的空教室。", Type = DialogueType.Narration }
                },
                NextNodeId = "eval_ending"
            });

            // Evaluation Node
            nodes.Add(new StoryNode
            {
                NodeId = "eval_ending",
                ChapterTitle = "結局分支",
                Lines = new DialogueLine[0],
                NextNodeId = ""
            });

            // ==========================================
            // ENDINGS (HE / NE / BE)
            // ==========================================

            // --- ENDING HE ---
            nodes.Add(new StoryNode
            {
                NodeId = "ending_he",
                ChapterTitle = "結局：HE《海的另一邊》",
                IsEndingNode = true,
                Ending = EndingType.HE_Sea,
                Lines = new[]
                {
                    new DialogueLine { SpeakerName = "", Text = "四年後。二零二三年，上海西岸藝術中心。", Type = DialogueType.Narration, BackgroundId = "RooftopDusk", LeftCharacter = "ChenYizhou", BgmId = "EndingTheme" },
                    new DialogueLine { SpeakerName = "", Text = "展廳外的江風吹動著梧桐樹葉，遠處江面上輪船的汽笛聲低沉而悠遠。", Type = DialogueType.Narration },
                    new DialogueLine { SpeakerName = "", Text = "在一幅名為《晚自習結束後》的大型油畫前，一位身著米色風衣的女孩正微微彎腰，端詳著畫作角落的細節。", Type = DialogueType.Narration, RightCharacter = "LinZhixia" },
                    new DialogueLine { SpeakerName = "林知夏", Text = "陳亦舟。你遲到了五分鐘。", HighlightCharacter = "LinZhixia" },
                    new DialogueLine { SpeakerName = "陳亦舟", Text = "（看著她自信從容的微笑，眼眶忍不住溫熱）地鐵二號線有點擠……知夏，恭喜妳的首展。", HighlightCharacter = "ChenYizhou" },
                    new DialogueLine { SpeakerName = "林知夏", Text = "當年如果沒有你硬塞給我的那張電話卡和助學資料，我大概早就淹沒在工廠流水線的日夜裡了。", HighlightCharacter = "LinZhixia" },
                    new DialogueLine { SpeakerName = "林知夏", Text = "你看，我們終於都在海的這一邊了。誰也沒有食言。", HighlightCharacter = "LinZhixia" },
                    new DialogueLine { SpeakerName = "", Text = "夕陽灑在兩人的並肩背影上，十七歲那年在天台上的約定，終於穿越風雨，抵達了溫暖的彼岸。", Type = DialogueType.Narration }
                }
            });

            // --- ENDING NE ---
            nodes.Add(new StoryNode
            {
                NodeId = "ending_ne",
                ChapterTitle = "結局：NE《沒有寄出的信》",
                IsEndingNode = true,
                Ending = EndingType.NE_Letter,
                Lines = new[]
                {
                    new DialogueLine { SpeakerName = "", Text = "二零二四年，上海陸家嘴的一間寫字樓裡。", Type = DialogueType.Narration, BackgroundId = "ClassroomNight", LeftCharacter = "ChenYizhou", BgmId = "SadPiano" },
                    new DialogueLine { SpeakerName = "陳亦舟", Text = "大學畢業後，我留在了上海成為一名軟體工程師，日復一日地在早高峰的地鐵與代碼中奔波。", Type = DialogueType.Monologue },
                    new DialogueLine { SpeakerName = "", Text = "大二那年，我們曾通過幾封信。她說母親的病情穩定了，她在廣州一家廣告公司做設計助理，很忙，但總算能畫畫了。", Type = DialogueType.Narration },
                    new DialogueLine { SpeakerName = "", Text = "後來，工作、生活、房租、距離……現實像無聲的沙漏，慢慢耗盡了彼此聯繫的契機。", Type = DialogueType.Narration },
                    new DialogueLine { SpeakerName = "", Text = "抽屜裡有一封寫好卻始終沒有貼上郵票的信。信紙上只有簡短的一句話：\n「知夏，上海昨晚下雨了，我想起了十七歲的值日傍晚。」", Type = DialogueType.Narration },
                    new DialogueLine { SpeakerName = "", Text = "有些故事沒有波瀾壯闊的告別，只是在時光的長河中，各自安好，漸行漸遠。", Type = DialogueType.Narration }
                }
            });

            // --- ENDING BE ---
            nodes.Add(new StoryNode
            {
                NodeId = "ending_be",
                ChapterTitle = "結局：BE《永遠停在十七歲》",
                IsEndingNode = true,
                Ending = EndingType.BE_Seventeen,
                Lines = new[]
                {
                    new DialogueLine { SpeakerName = "", Text = "二零二五年，冬。青島海邊的寒風凜冽如刀。", Type = DialogueType.Narration, BackgroundId = "ClassroomNight", LeftCharacter = "ChenYizhou", BgmId = "SadPiano" },
                    new DialogueLine { SpeakerName = "", Text = "高中畢業六年後，在一場同學聚會上，我才得知林知夏的消息。", Type = DialogueType.Narration },
                    new DialogueLine { SpeakerName = "", Text = "退學後的第二年冬天，為了湊齊母親第二次手術的醫藥費，她在縣城冷庫通宵夜班時突發重症肺炎，沒能熬過那個寒冬。", Type = DialogueType.Narration, ShakeScreen = true },
                    new DialogueLine { SpeakerName = "陳亦舟", Text = "（指尖撫摸著那本陳舊的素描本，紙頁早已經泛黃變脆）", Type = DialogueType.Monologue },
                    new DialogueLine { SpeakerName = "", Text = "素描本的最後一頁，是她用炭筆細細勾勒出的陳亦舟在夕陽教室裡低頭寫卷子的側臉。", Type = DialogueType.Narration },
                    new DialogueLine { SpeakerName = "", Text = "右下角有一行細小的鉛筆字：\n「陳亦舟，謝謝你曾出現在我的青春裡。」", Type = DialogueType.Narration },
                    new DialogueLine { SpeakerName = "", Text = "滔天的白色浪花拍打著岸邊的礁石。海風帶走眼角的濕潤，而那個穿著藍白校服的少女，將永遠停留在十七歲的夏天。", Type = DialogueType.Narration }
                }
            });

            // Worked totals along the choices with the highest DeltaAffection: ch1_start gives +5,
            // ch1_notebook +6, ch1_rooftop_promise +8, ch2_start +4, ch2_rain_corridor +8 and
            // ch3_start +10. The affection deltas then sum to 41, and the trust deltas to
            // 5+6+8+6+10+10 = 45. That same path sums DeltaAcademicPressure to −2+12+10 = 20.
            // Choosing the scholarship option in the third chapter instead raises the
            // DeltaSupportProgress sum from 32 to 35. ToArray copies the list into a new array, so
            // later changes to the local list would not reach the returned package.
            return new StoryPackage
            {
                Title = "晚自習結束後",
                Version = "1.0.0",
                Nodes = nodes.ToArray()
            };
        }
    }
}
