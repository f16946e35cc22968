/*
 * Draws a falling-rain overlay from UI Images. Awake builds one small gradient sprite in code,
 * spawns dropCount drop objects under the container with random length, position, tilt, opacity
 * and speed, then turns the rain off. SetRainActive sets both the flag Update checks and the
 * container's visibility. While the rain is on, Update moves each drop down by its speed times the
 * frame time and recycles it at the top with a new x once it passes the bottom.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Galgame.UI
{
    public class RainEffectUI : MonoBehaviour
    {
        [Header("雨滴設定")]
        [SerializeField] private int dropCount = 45;
        [SerializeField] private float fallSpeedMin = 500f;
        [SerializeField] private float fallSpeedMax = 900f;
        [SerializeField] private RectTransform container;

        private bool isRaining;
        private List<Drop> drops = new List<Drop>();
        private Texture2D rainDropTexture;
        private Sprite rainDropSprite;

        /// <summary>
        /// Each drop holds its RectTransform reference, so Update can move the object through a
        /// copy of the struct without writing the struct back.
        /// </summary>
        private struct Drop
        {
            public RectTransform Rect;
            public float Speed;
            public float Length;
        }

        private void Awake()
        {
            if (container == null)
            {
                container = GetComponent<RectTransform>();
            }

            CreateRainTexture();
            SpawnDrops();
            // If container fell back to this object's own RectTransform, this call deactivates
            // this GameObject too. Calling SetRainActive(true) from elsewhere reactivates it.
            SetRainActive(false);
        }

        private void CreateRainTexture()
        {
            rainDropTexture = new Texture2D(2, 32);
            for (int i = 0; i < 32; i++)
            {
                // Alpha grows with the row index: row 0 is 0, row 16 is 0.225 and row 31 is about
                // 0.436, so one end of each streak fades out.
                float alpha = (i / 32f) * 0.45f;
                rainDropTexture.SetPixel(0, i, new Color(0.85f, 0.92f, 1f, alpha));
                rainDropTexture.SetPixel(1, i, new Color(0.85f, 0.92f, 1f, alpha));
            }
            rainDropTexture.Apply();
            rainDropSprite = Sprite.Create(rainDropTexture, new Rect(0, 0, 2, 32), new Vector2(0.5f, 0.5f));
        }

        private void SpawnDrops()
        {
            // Drops are created only here, so changing dropCount later does not change the
            // existing list.
            for (int i = 0; i < dropCount; i++)
            {
                GameObject dropObj = new GameObject($"RainDrop_{i}");
                dropObj.transform.SetParent(container, false);
                RectTransform rt = dropObj.AddComponent<RectTransform>();
                rt.anchorMin = new Vector2(0.5f, 0.5f);
                rt.anchorMax = new Vector2(0.5f, 0.5f);

                float length = Random.Range(25f, 65f);
                rt.sizeDelta = new Vector2(2f, length);
                // Positions are in container-local units around its centre, with x within ±960 and
                // y within ±540.
                rt.anchoredPosition = new Vector2(Random.Range(-960f, 960f), Random.Range(-540f, 540f));
                rt.localRotation = Quaternion.Euler(0, 0, Random.Range(-4f, 4f));

                Image img = dropObj.AddComponent<Image>();
                img.sprite = rainDropSprite;
                img.color = new Color(1f, 1f, 1f, Random.Range(0.2f, 0.6f));
                // Turning raycastTarget off keeps the drops from catching clicks meant for UI
                // beneath them.
                img.raycastTarget = false;

                drops.Add(new Drop
                {
                    Rect = rt,
                    Speed = Random.Range(fallSpeedMin, fallSpeedMax),
                    Length = length
                });
            }
        }

        private void Update()
        {
            if (!isRaining) return;

            float dt = Time.deltaTime;
            for (int i = 0; i < drops.Count; i++)
            {
                Drop d = drops[i];
                Vector2 pos = d.Rect.anchoredPosition;
                // Speed is in units per second. For example, at a speed of 700 and a 0.016 s
                // frame, a drop moves 11.2 units.
                pos.y -= d.Speed * dt;

                // 到底端時從頂端隨機復生
                if (pos.y < -560f)
                {
                    // Drops fall past -560 before wrapping to +560, just beyond the ±540 spawn
                    // band, so the jump happens outside that band. A recycled drop keeps its
                    // speed, length and tilt.
                    pos.y = 560f;
                    pos.x = Random.Range(-960f, 960f);
                }
                d.Rect.anchoredPosition = pos;
            }
        }

        public void SetRainActive(bool active)
        {
            isRaining = active;
            if (container != null)
            {
                container.gameObject.SetActive(active);
            }
        }
    }
}
