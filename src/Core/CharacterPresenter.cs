/*
 * Shows character portraits in three screen slots for each dialogue line. Portraits fade and slide
 * in or out through one coroutine per slot, and every visible portrait except the current speaker
 * is dimmed. Sprites come from a case-insensitive map filled from Inspector fields or, failing
 * that, from Resources. ApplyLine updates the slots and records the speaker, and Update then keeps
 * easing each slot's colour toward its highlight target. Awake must run first, because it records
 * each slot's rest position and starts every slot hidden.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Galgame.Story;

namespace Galgame.Core
{
    public class CharacterPresenter : MonoBehaviour
    {
        [Header("立繪槽位 (Slots)")]
        [SerializeField] private CharacterSlot leftSlot;
        [SerializeField] private CharacterSlot centerSlot;
        [SerializeField] private CharacterSlot rightSlot;

        [Header("演出動畫設定")]
        [SerializeField] private float fadeDuration = 0.35f;
        [SerializeField] private float slideOffset = 40f;
        [SerializeField] private Color activeColor = Color.white;
        [SerializeField] private Color dimmedColor = new Color(0.6f, 0.6f, 0.65f, 1f);

        [Header("立繪資源映射 (Sprites)")]
        [SerializeField] private Sprite chenYizhouSprite;
        [SerializeField] private Sprite linZhixiaSprite;

        /// <summary>
        /// Per-position state: the UI parts set in the Inspector, plus the rest position, running
        /// animation and shown character id that this component tracks at run time.
        /// </summary>
        [Serializable]
        public class CharacterSlot
        {
            public CharacterPosition Position;
            public RectTransform Container;
            public Image ImageComponent;
            public CanvasGroup CanvasGroup;
            /// <summary>
            /// Captured from the layout in InitSlot, and every fade-in ends exactly here.
            /// </summary>
            public Vector2 BaseAnchoredPos;
            /// <summary>
            /// A slot runs at most one fade at a time, because starting a new one stops the one
            /// stored here.
            /// </summary>
            public Coroutine ActiveRoutine;
            /// <summary>
            /// Empty while hidden or fading out. It is compared case-sensitively to decide whether
            /// to replay the fade-in, and matched against two character ids to decide highlighting.
            /// </summary>
            public string CurrentCharacterId = "";
        }

        /// <summary>
        /// Keys ignore case, and several alias keys can point at the same sprite.
        /// </summary>
        private Dictionary<string, Sprite> spriteMap = new Dictionary<string, Sprite>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// The latest line's speaker, kept so Update can ease the highlight every frame.
        /// </summary>
        private string currentSpeaker;

        private void Awake()
        {
            RegisterSprites();
            InitSlot(leftSlot, CharacterPosition.Left);
            InitSlot(centerSlot, CharacterPosition.Center);
            InitSlot(rightSlot, CharacterPosition.Right);
        }

        private void RegisterSprites()
        {
            // 支援英文與中文辨識鍵
            if (chenYizhouSprite != null)
            {
                // An Inspector sprite is registered under the English id, the display name used in
                // GameConstants, and one more alias.
                spriteMap["ChenYizhou"] = chenYizhouSprite;
                spriteMap["陳亦舟"] = chenYizhouSprite;
                spriteMap["沉靜校園風男學生角色立繪"] = chenYizhouSprite;
            }

            if (linZhixiaSprite != null)
            {
                spriteMap["LinZhixia"] = linZhixiaSprite;
                spriteMap["林知夏"] = linZhixiaSprite;
                spriteMap["溫柔校園少女與素描本"] = linZhixiaSprite;
            }

            // 嘗試從 Resources 自動動態加載
            if (chenYizhouSprite == null)
            {
                // The Resources fallback registers only the English id, so the other aliases stay
                // unmapped for a loaded sprite.
                var s = Resources.Load<Sprite>("Art/Characters/ChenYizhou");
                if (s != null)
                {
                    chenYizhouSprite = s;
                    spriteMap["ChenYizhou"] = s;
                }
            }

            if (linZhixiaSprite == null)
            {
                var s = Resources.Load<Sprite>("Art/Characters/LinZhixia");
                if (s != null)
                {
                    linZhixiaSprite = s;
                    spriteMap["LinZhixia"] = s;
                }
            }
        }

        public void SetSprites(Sprite chen, Sprite lin)
        {
            chenYizhouSprite = chen;
            linZhixiaSprite = lin;
            // Re-registering only adds or overwrites keys. A null argument leaves entries from
            // earlier sprites in the map, and it triggers the Resources fallback for that
            // character.
            RegisterSprites();
        }

        private void InitSlot(CharacterSlot slot, CharacterPosition pos)
        {
            // A slot without a container is skipped and keeps its Inspector values.
            if (slot == null || slot.Container == null) return;

            slot.Position = pos;
            // The rest position is read only here, so the layout at Awake decides where portraits
            // settle.
            slot.BaseAnchoredPos = slot.Container.anchoredPosition;

            if (slot.CanvasGroup == null)
            {
                // Reuses a CanvasGroup already on the container and adds one only if none exists,
                // because the fades drive its alpha.
                slot.CanvasGroup = slot.Container.GetComponent<CanvasGroup>();
            }

            if (slot.CanvasGroup == null)
            {
                slot.CanvasGroup = slot.Container.gameObject.AddComponent<CanvasGroup>();
            }

            // 將初始狀態設為完全透明隱藏
            slot.CanvasGroup.alpha = 0f;
            slot.ImageComponent.color = activeColor;
            // Starting inactive matters, because activeSelf is the visibility test in UpdateSlot
            // and ApplyHighlight.
            slot.Container.gameObject.SetActive(false);
        }

        public void ApplyLine(DialogueLine line)
        {
            // 處理各位置立繪
            if (!string.IsNullOrEmpty(line.LeftCharacter))
            {
                // An empty field leaves its slot as it is, and only none hides it. With the
                // default slideOffset, left enters from 40 units left of rest, right from 40 units
                // right, and centre with no sideways shift.
                UpdateSlot(leftSlot, line.LeftCharacter, -slideOffset);
            }

            if (!string.IsNullOrEmpty(line.CenterCharacter))
            {
                UpdateSlot(centerSlot, line.CenterCharacter, 0f);
            }

            if (!string.IsNullOrEmpty(line.RightCharacter))
            {
                UpdateSlot(rightSlot, line.RightCharacter, slideOffset);
            }

            // 根據說話者更新明暗高亮對比
            currentSpeaker = line.SpeakerName;
            // The speaker is stored before the first highlight pass, so Update keeps the same
            // target on later frames.
            ApplyHighlight(leftSlot, currentSpeaker);
            ApplyHighlight(centerSlot, currentSpeaker);
            ApplyHighlight(rightSlot, currentSpeaker);
        }

        /// <summary>
        /// ApplyHighlight moves only a frame's share of the way, so it runs every frame to bring
        /// the colours to the current speaker's highlight.
        /// </summary>
        private void Update()
        {
            ApplyHighlight(leftSlot, currentSpeaker);
            ApplyHighlight(centerSlot, currentSpeaker);
            ApplyHighlight(rightSlot, currentSpeaker);
        }

        private void UpdateSlot(CharacterSlot slot, string charId, float xOffset)
        {
            if (slot == null) return;

            // none in any case fades the slot out if it is showing, and a hidden slot is left
            // alone.
            if (charId.Equals("none", StringComparison.OrdinalIgnoreCase) || string.IsNullOrEmpty(charId))
            {
                // 淡出隱藏
                if (slot.Container.gameObject.activeSelf)
                {
                    FadeOutSlot(slot);
                }
                return;
            }

            Sprite targetSprite = GetSprite(charId);
            // An id with no sprite changes nothing, so the slot keeps whatever it showed.
            if (targetSprite != null)
            {
                slot.ImageComponent.sprite = targetSprite;
                // 原圖優先：保留圖像完整比例與細節，不扭曲剪裁
                slot.ImageComponent.preserveAspect = true;

                // 如果該位置尚未激活，或是更換了不同的角色，則執行淡入滑動動畫
                if (!slot.Container.gameObject.activeSelf || slot.CurrentCharacterId != charId)
                {
                    // The same id on a visible slot swaps the sprite without replaying the
                    // animation. A new id or a hidden slot fades in from the offset start
                    // position.
                    slot.CurrentCharacterId = charId;
                    FadeInSlot(slot, xOffset);
                }
            }
        }

        private Sprite GetSprite(string id)
        {
            if (spriteMap.TryGetValue(id, out Sprite s))
            {
                return s;
            }
            return null;
        }

        private void FadeInSlot(CharacterSlot slot, float xOffset)
        {
            // Stopping the previous coroutine keeps a fade-out from hiding the slot after this
            // fade-in has started.
            if (slot.ActiveRoutine != null) StopCoroutine(slot.ActiveRoutine);
            slot.ActiveRoutine = StartCoroutine(FadeInRoutine(slot, xOffset));
        }

        private void FadeOutSlot(CharacterSlot slot)
        {
            if (slot.ActiveRoutine != null) StopCoroutine(slot.ActiveRoutine);
            // Clearing the id at once means that showing the same character again during the
            // fade-out counts as a change and fades back in.
            slot.CurrentCharacterId = "";
            slot.ActiveRoutine = StartCoroutine(FadeOutRoutine(slot));
        }

        private IEnumerator FadeInRoutine(CharacterSlot slot, float xOffset)
        {
            // The slot is activated first, so its changes are visible and it counts as shown.
            slot.Container.gameObject.SetActive(true);

            // 起始位置：微微橫向滑入 + 向下微錯位
            Vector2 startPos = slot.BaseAnchoredPos + new Vector2(xOffset, -10f);
            slot.Container.anchoredPosition = startPos;
            slot.CanvasGroup.alpha = 0f;

            float elapsed = 0f;
            while (elapsed < fadeDuration)
            {
                elapsed += Time.deltaTime;
                float t = Mathf.Clamp01(elapsed / fadeDuration);
                // SmoothStep eases both the start and the end. At t = 0.5 it returns 0.5, so a
                // left slot sits at rest − 20 on x and rest − 5 on y.
                float easeT = Mathf.SmoothStep(0f, 1f, t);

                slot.CanvasGroup.alpha = easeT;
                slot.Container.anchoredPosition = Vector2.Lerp(startPos, slot.BaseAnchoredPos, easeT);

                yield return null;
            }

            // These lines also cover a fadeDuration of zero or less, where the loop never runs.
            slot.CanvasGroup.alpha = 1f;
            slot.Container.anchoredPosition = slot.BaseAnchoredPos;
        }

        private IEnumerator FadeOutRoutine(CharacterSlot slot)
        {
            float elapsed = 0f;
            // Fading from the current alpha lets a fade-out that interrupts a fade-in continue
            // without a jump.
            float startAlpha = slot.CanvasGroup.alpha;

            while (elapsed < fadeDuration)
            {
                elapsed += Time.deltaTime;
                float t = Mathf.Clamp01(elapsed / fadeDuration);
                slot.CanvasGroup.alpha = Mathf.Lerp(startAlpha, 0f, t);
                yield return null;
            }

            slot.CanvasGroup.alpha = 0f;
            // Deactivating at the end is what UpdateSlot and ApplyHighlight read as hidden.
            slot.Container.gameObject.SetActive(false);
        }

        private void ApplyHighlight(CharacterSlot slot, string speaker)
        {
            // Hidden slots keep their last colour untouched.
            if (slot == null || !slot.Container.gameObject.activeSelf) return;

            bool isSpeaker = false;
            if (!string.IsNullOrEmpty(speaker))
            {
                // A slot can be highlighted only when its id equals one of these two English ids
                // in any case and the speaker text contains that character's display name. Any
                // other visible slot eases to dimmedColor.
                if (slot.CurrentCharacterId.Equals("ChenYizhou", StringComparison.OrdinalIgnoreCase) && speaker.Contains("陳亦舟"))
                {
                    isSpeaker = true;
                }
                else if (slot.CurrentCharacterId.Equals("LinZhixia", StringComparison.OrdinalIgnoreCase) && speaker.Contains("林知夏"))
                {
                    isSpeaker = true;
                }
            }

            Color targetColor = isSpeaker ? activeColor : dimmedColor;
            // This moves only a fraction of the way per call, scaled by frame time, so the colour
            // eases toward its target over the frames that follow rather than snapping.
            slot.ImageComponent.color = Color.Lerp(slot.ImageComponent.color, targetColor, Time.deltaTime * 10f);
        }

        public void HideAll()
        {
            // Fades every slot whether or not it is visible, and clears each slot's id.
            FadeOutSlot(leftSlot);
            FadeOutSlot(centerSlot);
            FadeOutSlot(rightSlot);
        }
    }
}
