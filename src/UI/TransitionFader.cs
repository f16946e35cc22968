/*
 * Drives full-screen overlay effects: a white flash, a black fade in either direction, and a
 * positional shake of a target RectTransform. The flash and both fades share one coroutine slot,
 * so starting any of them stops whichever overlay animation is running, while the shake has its
 * own slot and can run alongside them. Each public method sets the overlay colour, and its
 * coroutine then animates overlayGroup.alpha frame by frame using Time.deltaTime. Awake records
 * the shake target's rest position, which every shake returns to.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Galgame.UI
{
    /// <summary>
    /// 轉場與演出過場處理器
    /// 支援畫面抖動、白色閃光與全螢幕黑畫面淡入淡出
    /// </summary>
    public class TransitionFader : MonoBehaviour
    {
        [Header("轉場遮罩")]
        [SerializeField] private Image overlayImage;
        [SerializeField] private CanvasGroup overlayGroup;
        [SerializeField] private RectTransform shakeTarget;

        private Coroutine activeFadeRoutine;
        private Coroutine activeShakeRoutine;
        /// <summary>
        /// Captured once in Awake; if shakeTarget is moved later, each shake still snaps back to
        /// this position.
        /// </summary>
        private Vector3 originalShakePos;

        private void Awake()
        {
            if (overlayGroup != null) overlayGroup.alpha = 0f;
            if (shakeTarget != null) originalShakePos = shakeTarget.localPosition;
        }

        /// <summary>
        /// 電影快閃：白色閃光特效
        /// </summary>
        public void TriggerFlash(float duration = 0.35f)
        {
            if (overlayImage != null) overlayImage.color = Color.white;
            // A stopped fade never reaches its final alpha or its onComplete callback; the new
            // routine starts from its own fixed alpha instead.
            if (activeFadeRoutine != null) StopCoroutine(activeFadeRoutine);
            activeFadeRoutine = StartCoroutine(FlashRoutine(duration));
        }

        /// <summary>
        /// 劇烈衝擊搖晃特效
        /// </summary>
        public void TriggerShake(float duration = 0.4f, float intensity = 14f)
        {
            if (shakeTarget == null) return;
            // Restarting begins again at full intensity; offsets are applied to originalShakePos,
            // so the offset left by the stopped routine does not build up.
            if (activeShakeRoutine != null) StopCoroutine(activeShakeRoutine);
            activeShakeRoutine = StartCoroutine(ShakeRoutine(duration, intensity));
        }

        /// <summary>
        /// 全螢幕逐漸淡出至黑色
        /// </summary>
        public void FadeToBlack(float duration, System.Action onComplete = null)
        {
            if (overlayImage != null) overlayImage.color = Color.black;
            if (activeFadeRoutine != null) StopCoroutine(activeFadeRoutine);
            // Animates alpha from 0 to 1; onComplete runs only once the screen is fully covered.
            activeFadeRoutine = StartCoroutine(FadeRoutine(0f, 1f, duration, onComplete));
        }

        /// <summary>
        /// 全螢幕逐漸從黑色淡入
        /// </summary>
        public void FadeFromBlack(float duration, System.Action onComplete = null)
        {
            if (overlayImage != null) overlayImage.color = Color.black;
            if (activeFadeRoutine != null) StopCoroutine(activeFadeRoutine);
            activeFadeRoutine = StartCoroutine(FadeRoutine(1f, 0f, duration, onComplete));
        }

        private IEnumerator FlashRoutine(float duration)
        {
            // The flash starts at 0.85 opacity rather than 1 and decays linearly to 0; with the
            // default 0.35 s, alpha is about 0.425 after 0.175 s.
            overlayGroup.alpha = 0.85f;
            float elapsed = 0f;
            while (elapsed < duration)
            {
                elapsed += Time.deltaTime;
                // On the last frame elapsed/duration can exceed 1, and Mathf.Lerp clamps t to
                // [0,1], so alpha does not go below 0.
                overlayGroup.alpha = Mathf.Lerp(0.85f, 0f, elapsed / duration);
                yield return null;
            }
            overlayGroup.alpha = 0f;
        }

        private IEnumerator ShakeRoutine(float duration, float intensity)
        {
            float elapsed = 0f;
            while (elapsed < duration)
            {
                elapsed += Time.deltaTime;
                // progress falls from 1 to 0, so the shake dies out; with intensity 14, halfway
                // through each axis offset lies within ±7 units.
                float progress = 1f - (elapsed / duration);
                float xOffset = Random.Range(-1f, 1f) * intensity * progress;
                float yOffset = Random.Range(-1f, 1f) * intensity * progress;
                shakeTarget.localPosition = originalShakePos + new Vector3(xOffset, yOffset, 0f);
                yield return null;
            }
            shakeTarget.localPosition = originalShakePos;
        }

        private IEnumerator FadeRoutine(float fromAlpha, float toAlpha, float duration, System.Action onComplete)
        {
            overlayGroup.alpha = fromAlpha;
            float elapsed = 0f;
            while (elapsed < duration)
            {
                elapsed += Time.deltaTime;
                overlayGroup.alpha = Mathf.Lerp(fromAlpha, toAlpha, elapsed / duration);
                yield return null;
            }
            // The final assignment sets the exact target alpha after the last frame's step and
            // also covers a duration of 0 or less, when the loop is skipped; the callback comes
            // after it.
            overlayGroup.alpha = toAlpha;
            onComplete?.Invoke();
        }
    }
}
