/*
 * Shared enums and string constants that keep the subsystems on the same ids, such as the audio
 * keys AudioManager caches and the character ids and names the portrait code matches.
 */
namespace Galgame.Core
{
    public enum CharacterPosition
    {
        None,
        Left,
        Center,
        Right
    }

    public enum DialogueType
    {
        Normal,
        Monologue,
        Narration
    }

    public enum WeatherEffect
    {
        None,
        Rain,
        SunsetGlow,
        MemorySepia
    }

    /// <summary>
    /// TriggeredEnding starts as None, and GameState.EvaluateEnding returns one of the other three
    /// values.
    /// </summary>
    public enum EndingType
    {
        None,
        HE_Sea,      // 夏天的海
        NE_Letter,   // 未寄出的信
        BE_Seventeen // 十七歲那年
    }

    public static class GameConstants
    {
        public const string GAME_TITLE_ZH = "晚自習結束後";
        public const string GAME_TITLE_EN = "After Evening Study";

        // 角色 ID
        public const string CHAR_CHEN = "ChenYizhou";
        /// <summary>
        /// CHAR_CHEN and this id match the sprite map keys and the highlight checks in
        /// CharacterPresenter.
        /// </summary>
        public const string CHAR_LIN = "LinZhixia";
        public const string CHAR_TEACHER = "TeacherWang";
        public const string CHAR_NARRATOR = "Narrator";

        // 角色中文名稱
        public const string NAME_CHEN = "陳亦舟";
        /// <summary>
        /// NAME_CHEN and this name are the substrings ApplyHighlight looks for in the speaker text.
        /// </summary>
        public const string NAME_LIN = "林知夏";
        public const string NAME_TEACHER = "班主任王老師";
        public const string NAME_CLASSMATE = "同學";

        // 場景 ID
        public const string BG_CLASSROOM_SUNSET = "ClassroomSunset";
        public const string BG_CORRIDOR_RAIN = "CorridorRain";
        public const string BG_ROOFTOP_DUSK = "RooftopDusk";
        public const string BG_CLASSROOM_NIGHT = "ClassroomNight";

        // 音樂 ID
        public const string BGM_WARM_PIANO = "WarmPiano";
        /// <summary>
        /// Music ids equal AudioManager's preload keys, and BGM_RAIN is the key SetAmbienceRain
        /// loads.
        /// </summary>
        public const string BGM_SAD_PIANO = "SadPiano";
        public const string BGM_RAIN = "RainAmbience";
        public const string BGM_ENDING = "EndingTheme";

        // 音效 ID
        public const string SFX_BELL = "SchoolBell";
        /// <summary>
        /// Effect ids also equal preloaded keys, and PageTurn and UIClick are built by the same
        /// generator.
        /// </summary>
        public const string SFX_PAGE = "PageTurn";
        public const string SFX_CLICK = "UIClick";
    }
}
