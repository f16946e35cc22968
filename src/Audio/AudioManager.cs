/*
 * Central audio hub built as a scene singleton. Two looping music sources crossfade in turn, one
 * looping source carries rain ambience and one source plays one-shot effects. Clips are found by
 * case-insensitive id, first in a cache seeded at startup with synthesized clips, then from
 * Resources, and each hit is cached. Each volume is the master value times a per-channel value.
 * The setters clamp the value and push the new product to the live music and ambience sources,
 * while effects read it at each play call. Awake must run before any play call so that the sources
 * exist.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Galgame.Audio
{
    /// <summary>
    /// 音訊中樞系統：支持 BGM 無縫淡入淡出疊加、背景環境音、單次 SE 音效
    /// </summary>
    public class AudioManager : MonoBehaviour
    {
        [Header("音訊來源 (AudioSources)")]
        [SerializeField] private AudioSource bgmSourceA;
        [SerializeField] private AudioSource bgmSourceB;
        [SerializeField] private AudioSource ambienceSource;
        [SerializeField] private AudioSource sfxSource;

        [Header("音量設定")]
        [Range(0f, 1f)] public float masterVolume = 1f;
        [Range(0f, 1f)] public float bgmVolume = 0.8f;
        [Range(0f, 1f)] public float sfxVolume = 0.9f;

        [Header("淡入淡出時長")]
        [SerializeField] private float bgmFadeDuration = 1.2f;

        /// <summary>
        /// True while bgmSourceA is the audible music source. It flips only when a crossfade
        /// finishes, and both CrossfadeBgmRoutine and ApplyVolumes read it to pick a source.
        /// </summary>
        private bool isSourceAActive = true;
        /// <summary>
        /// Handle to the running crossfade, so a new PlayBGM can stop it before starting another.
        /// </summary>
        private Coroutine bgmFadeRoutine;
        
        private Dictionary<string, AudioClip> clipCache = new Dictionary<string, AudioClip>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Empty until the first accepted PlayBGM. It is compared without case, so asking again for
        /// the current track does nothing.
        /// </summary>
        private string currentBgmId = "";

        public static AudioManager Instance { get; private set; }

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                // A second instance removes its whole GameObject and returns before it adds
                // sources or builds clips.
                Destroy(gameObject);
                return;
            }

            // Sources come first: any source not assigned in the Inspector is added as a
            // component, and then every source gets its loop and playOnAwake flags.
            EnsureSources();
            PreloadProceduralClips();
        }

        private void EnsureSources()
        {
            if (bgmSourceA == null)
            {
                bgmSourceA = gameObject.AddComponent<AudioSource>();
            }

            if (bgmSourceB == null)
            {
                bgmSourceB = gameObject.AddComponent<AudioSource>();
            }

            if (ambienceSource == null)
            {
                ambienceSource = gameObject.AddComponent<AudioSource>();
            }

            if (sfxSource == null)
            {
                sfxSource = gameObject.AddComponent<AudioSource>();
            }

            bgmSourceA.loop = true;
            bgmSourceA.playOnAwake = false;

            bgmSourceB.loop = true;
            bgmSourceB.playOnAwake = false;

            ambienceSource.loop = true;
            ambienceSource.playOnAwake = false;

            sfxSource.loop = false;
            sfxSource.playOnAwake = false;
        }

        private void PreloadProceduralClips()
        {
            // Each entry is synthesized here at 44.1 kHz mono, so 12 s is 529,200 samples. The
            // ending theme reuses the warm piano generator at 16 s, and the two click entries get
            // separate clips from the same generator.
            clipCache["WarmPiano"] = ProceduralBgmSynthesizer.GenerateWarmPianoClip(12f);
            clipCache["SadPiano"] = ProceduralBgmSynthesizer.GenerateSadPianoClip(12f);
            clipCache["EndingTheme"] = ProceduralBgmSynthesizer.GenerateWarmPianoClip(16f);
            clipCache["RainAmbience"] = ProceduralBgmSynthesizer.GenerateRainAmbienceClip(6f);
            clipCache["SchoolBell"] = ProceduralBgmSynthesizer.GenerateBellClip();
            clipCache["UIClick"] = ProceduralBgmSynthesizer.GenerateClickClip();
            clipCache["PageTurn"] = ProceduralBgmSynthesizer.GenerateClickClip();
        }

        public void PlayBGM(string bgmId)
        {
            // A null or empty id returns early, as does the already-playing id in any case, so
            // repeated calls do not restart the fade.
            if (string.IsNullOrEmpty(bgmId) || bgmId.Equals(currentBgmId, StringComparison.OrdinalIgnoreCase)) return;

            var clip = GetAudioClip(bgmId);
            // An unknown id leaves currentBgmId and the playing music unchanged.
            if (clip == null) return;

            currentBgmId = bgmId;

            // Stopping the old fade leaves both music sources at whatever volumes its last frame
            // set.
            if (bgmFadeRoutine != null) StopCoroutine(bgmFadeRoutine);
            bgmFadeRoutine = StartCoroutine(CrossfadeBgmRoutine(clip));
        }

        private IEnumerator CrossfadeBgmRoutine(AudioClip newClip)
        {
            // The inactive source takes the new clip at volume zero while the active one keeps
            // playing, so the two overlap during the fade.
            AudioSource incoming = isSourceAActive ? bgmSourceB : bgmSourceA;
            AudioSource outgoing = isSourceAActive ? bgmSourceA : bgmSourceB;

            incoming.clip = newClip;
            incoming.volume = 0f;
            incoming.Play();

            float elapsed = 0f;
            // The target is fixed when the fade starts. With master 1 and bgm 0.8 it is 0.8, and
            // at 0.6 s of a 1.2 s fade t is 0.5, which puts each source at 0.4.
            float targetVol = masterVolume * bgmVolume;

            while (elapsed < bgmFadeDuration)
            {
                elapsed += Time.deltaTime;
                float t = Mathf.Clamp01(elapsed / bgmFadeDuration);
                incoming.volume = Mathf.Lerp(0f, targetVol, t);
                outgoing.volume = Mathf.Lerp(targetVol, 0f, t);
                yield return null;
            }

            // These lines also cover a fade duration of zero or less, where the loop never runs
            // and the swap happens at once.
            incoming.volume = targetVol;
            outgoing.volume = 0f;
            outgoing.Stop();

            // The flip happens only here, after the outgoing source has stopped, so the next
            // crossfade fades in the other source.
            isSourceAActive = !isSourceAActive;
        }

        public void PlaySFX(string sfxId)
        {
            if (string.IsNullOrEmpty(sfxId)) return;

            var clip = GetAudioClip(sfxId);
            if (clip != null && sfxSource != null)
            {
                // Effect volume is computed on each call, so SetSfxVolume needs no source update.
                // With master 1 and sfx 0.9 the effect plays at 0.9.
                sfxSource.PlayOneShot(clip, masterVolume * sfxVolume);
            }
        }

        public void SetAmbienceRain(bool enable)
        {
            if (ambienceSource == null) return;

            if (enable)
            {
                // Enabling rain while it already plays does nothing, so the running loop is not
                // restarted and its volume stays as it is.
                if (!ambienceSource.isPlaying)
                {
                    ambienceSource.clip = GetAudioClip("RainAmbience");
                    // Ambience sits at 70% of the music level, which is 1 × 0.8 × 0.7 = 0.56 with
                    // the default settings.
                    ambienceSource.volume = masterVolume * bgmVolume * 0.7f;
                    ambienceSource.Play();
                }
            }
            else
            {
                if (ambienceSource.isPlaying)
                {
                    ambienceSource.Stop();
                }
            }
        }

        private AudioClip GetAudioClip(string id)
        {
            // Cache keys ignore case, so warmpiano finds the preloaded WarmPiano.
            if (clipCache.TryGetValue(id, out AudioClip clip)) return clip;

            // The music folder is tried before the effects folder. A miss in both is not cached,
            // so a later call tries both loads again.
            AudioClip loaded = Resources.Load<AudioClip>($"Audio/BGM/{id}") ?? Resources.Load<AudioClip>($"Audio/SFX/{id}");
            if (loaded != null)
            {
                clipCache[id] = loaded;
                return loaded;
            }

            return null;
        }

        public void SetMasterVolume(float val)
        {
            masterVolume = Mathf.Clamp01(val);
            ApplyVolumes();
        }

        public void SetBgmVolume(float val)
        {
            bgmVolume = Mathf.Clamp01(val);
            ApplyVolumes();
        }

        public void SetSfxVolume(float val)
        {
            sfxVolume = Mathf.Clamp01(val);
            ApplyVolumes();
        }

        private void ApplyVolumes()
        {
            AudioSource active = isSourceAActive ? bgmSourceA : bgmSourceB;
            // Only the source marked active is changed. Outside a crossfade the other source is
            // stopped.
            active.volume = masterVolume * bgmVolume;

            // Ambience is adjusted only while it plays. A stopped source gets its volume when
            // SetAmbienceRain next starts it.
            if (ambienceSource.isPlaying)
            {
                ambienceSource.volume = masterVolume * bgmVolume * 0.7f;
            }
        }
    }
}
