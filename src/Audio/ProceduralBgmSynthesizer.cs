/*
 * Builds mono 44.1 kHz AudioClips in code by filling a float array one sample at a time and
 * passing it to AudioClip.Create and SetData. Both piano generators step through four chords of
 * equal length. Each chord tone starts after a staggered delay, has its own decaying envelope, and
 * adds up sine partials. The rain generator filters seeded random noise and adds sparse bursts,
 * while the click and bell generators are short decaying sines. The methods share no state, so
 * each call returns a new clip.
 */
using System;
using UnityEngine;

namespace Galgame.Audio
{
    /// <summary>
    /// 程序化音樂合成器：在缺少實體音樂檔案時，利用數學公式於執行時動態合成 AudioClip。
    /// </summary>
    public static class ProceduralBgmSynthesizer
    {
        public static AudioClip GenerateWarmPianoClip(float lengthSeconds = 12f)
        {
            int sampleRate = 44100;
            // The sample count is the truncated product, for example 44100 × 12 = 529,200. The
            // clip length in seconds is this count divided by the rate.
            int samples = (int)(sampleRate * lengthSeconds);
            float[] data = new float[samples];

            // Cadd9 - G Major - Am - Fmaj7
            float[][] chords = new float[][]
            {
                new float[] { 261.63f, 329.63f, 392.00f, 587.33f }, // Cadd9
                new float[] { 196.00f, 246.94f, 293.66f, 392.00f }, // G Major
                new float[] { 220.00f, 261.63f, 329.63f, 440.00f }, // Am
                new float[] { 174.61f, 220.00f, 261.63f, 329.63f }  // Fmaj7
            };

            // With four chords, a 12 s clip gives 3 s per chord and a 16 s clip gives 4 s.
            float chordDuration = lengthSeconds / chords.Length;

            for (int i = 0; i < samples; i++)
            {
                float t = (float)i / sampleRate;
                // The clamp keeps the index in the range 0 to 3 if float rounding of t /
                // chordDuration reaches 4 at the last samples.
                int chordIndex = Mathf.Clamp((int)(t / chordDuration), 0, chords.Length - 1);
                float[] notes = chords[chordIndex];
                // Time is measured from the chord start, so each chord's arpeggio and envelopes
                // begin at zero.
                float localT = t - (chordIndex * chordDuration);

                float val = 0f;
                for (int n = 0; n < notes.Length; n++)
                {
                    // 錯開分解和弦 (Arpeggio)
                    float noteStartOffset = n * 0.75f;
                    // Tones enter at 0, 0.75, 1.5 and 2.25 s into the chord. A tone adds nothing
                    // before its offset and cuts off at the chord boundary.
                    if (localT >= noteStartOffset)
                    {
                        // Phase and envelope both count from the tone's own start, so each tone
                        // begins at zero phase and full envelope. One second in, exp(-2.2) ≈ 0.11.
                        float noteLocalT = localT - noteStartOffset;
                        float freq = notes[n];

                        // 鋼琴感包絡：指數快速攻擊 + 緩慢衰減
                        float envelope = Mathf.Exp(-noteLocalT * 2.2f);

                        // 疊加基頻與泛音
                        float sample = Mathf.Sin(2f * Mathf.PI * freq * noteLocalT) * 0.7f +
                                       Mathf.Sin(2f * Mathf.PI * freq * 2f * noteLocalT) * 0.2f +
                                       Mathf.Sin(2f * Mathf.PI * freq * 3f * noteLocalT) * 0.1f;

                        val += sample * envelope;
                    }
                }

                // Each tone peaks at 0.7 + 0.2 + 0.1 = 1, so four tones scaled by 0.22 stay within
                // ±0.88 before the clamp.
                data[i] = Mathf.Clamp(val * 0.22f, -1f, 1f);
            }

            // The arguments are clip name, sample count, one channel, sample rate and
            // non-streamed, and the samples are then written with SetData from offset 0.
            AudioClip clip = AudioClip.Create("ProceduralWarmPiano", samples, 1, sampleRate, false);
            clip.SetData(data, 0);
            return clip;
        }

        public static AudioClip GenerateSadPianoClip(float lengthSeconds = 12f)
        {
            int sampleRate = 44100;
            int samples = (int)(sampleRate * lengthSeconds);
            float[] data = new float[samples];

            // A Minor - F Major - D Minor 7 - E Minor
            float[][] chords = new float[][]
            {
                new float[] { 220.00f, 261.63f, 329.63f },       // Am
                new float[] { 174.61f, 220.00f, 261.63f, 349.23f }, // F Major
                new float[] { 146.83f, 220.00f, 261.63f, 293.66f }, // Dm7
                new float[] { 164.81f, 246.94f, 329.63f, 392.00f }  // Em
            };

            float chordDuration = lengthSeconds / chords.Length;

            for (int i = 0; i < samples; i++)
            {
                float t = (float)i / sampleRate;
                int chordIndex = Mathf.Clamp((int)(t / chordDuration), 0, chords.Length - 1);
                float[] notes = chords[chordIndex];
                float localT = t - (chordIndex * chordDuration);

                float val = 0f;
                for (int n = 0; n < notes.Length; n++)
                {
                    // The arpeggio is slower here, with tones at 0, 0.9, 1.8 and 2.7 s, so the
                    // three-note first chord adds its last tone at 1.8 s. The envelope also decays
                    // more slowly, exp(-1.8) ≈ 0.17 after one second.
                    float noteStartOffset = n * 0.9f;
                    if (localT >= noteStartOffset)
                    {
                        float noteLocalT = localT - noteStartOffset;
                        float freq = notes[n];
                        float envelope = Mathf.Exp(-noteLocalT * 1.8f);

                        float sample = Mathf.Sin(2f * Mathf.PI * freq * noteLocalT) * 0.75f +
                                       Mathf.Sin(2f * Mathf.PI * freq * 2f * noteLocalT) * 0.18f;

                        val += sample * envelope;
                    }
                }

                // Each tone peaks at 0.75 + 0.18 = 0.93, so four tones give at most 3.72 × 0.2 =
                // 0.744 before the clamp.
                data[i] = Mathf.Clamp(val * 0.2f, -1f, 1f);
            }

            AudioClip clip = AudioClip.Create("ProceduralSadPiano", samples, 1, sampleRate, false);
            clip.SetData(data, 0);
            return clip;
        }

        public static AudioClip GenerateRainAmbienceClip(float lengthSeconds = 6f)
        {
            int sampleRate = 44100;
            int samples = (int)(sampleRate * lengthSeconds);
            float[] data = new float[samples];

            // The fixed seed makes the rain identical on every call and every run.
            System.Random rand = new System.Random(42);
            float b0 = 0f, b1 = 0f, b2 = 0f;

            for (int i = 0; i < samples; i++)
            {
                float white = (float)(rand.NextDouble() * 2 - 1);

                // Pink Noise Filter
                b0 = 0.99765f * b0 + white * 0.0990460f;
                b1 = 0.96300f * b1 + white * 0.2965164f;
                b2 = 0.57000f * b2 + white * 1.0526913f;
                // Three filter states decay at different rates from the same white input and are
                // summed with a direct white term. They carry over from one sample to the next, so
                // samples must be produced in order.
                float pink = b0 + b1 + b2 + white * 0.1848f;

                // 添加雨滴顆粒感
                float drop = pink * 0.05f;
                // A burst fires with probability 0.0008 per sample, about 35 per second at 44.1
                // kHz. Each burst draws one extra random number, which shifts the rest of the
                // seeded sequence.
                if (rand.NextDouble() < 0.0008)
                {
                    drop += (float)(rand.NextDouble() * 0.25 - 0.125);
                }

                // The filtered noise ends up scaled by 0.05 × 0.35 = 0.0175 overall, and bursts
                // add up to ±0.125 × 0.35 ≈ ±0.044.
                data[i] = Mathf.Clamp(drop * 0.35f, -1f, 1f);
            }

            AudioClip clip = AudioClip.Create("ProceduralRainAmbience", samples, 1, sampleRate, false);
            clip.SetData(data, 0);
            return clip;
        }

        public static AudioClip GenerateClickClip()
        {
            int sampleRate = 44100;
            // 0.04 s gives 1,764 samples.
            int samples = (int)(sampleRate * 0.04f); // 40ms 清脆按鈕點擊
            float[] data = new float[samples];

            for (int i = 0; i < samples; i++)
            {
                float t = (float)i / sampleRate;
                // At the last sample the envelope is exp(-90 × 0.04) ≈ 0.027, so the 1.8 kHz tone
                // has almost died out by the end of the clip.
                float envelope = Mathf.Exp(-t * 90f);
                data[i] = Mathf.Sin(2f * Mathf.PI * 1800f * t) * envelope * 0.25f;
            }

            AudioClip clip = AudioClip.Create("ProceduralClick", samples, 1, sampleRate, false);
            clip.SetData(data, 0);
            return clip;
        }

        public static AudioClip GenerateBellClip()
        {
            int sampleRate = 44100;
            // 1.5 s gives 66,150 samples.
            int samples = (int)(sampleRate * 1.5f);
            float[] data = new float[samples];

            for (int i = 0; i < samples; i++)
            {
                float t = (float)i / sampleRate;
                float freq1 = 880f;
                float freq2 = 1760f;

                float sample = Mathf.Sin(2f * Mathf.PI * freq1 * t) * 0.6f +
                               Mathf.Sin(2f * Mathf.PI * freq2 * t) * 0.3f;

                // The envelope falls to exp(-3.5 × 1.5) ≈ 0.005 by the end, and the peak output is
                // (0.6 + 0.3) × 0.3 = 0.27.
                float envelope = Mathf.Exp(-t * 3.5f);
                data[i] = sample * envelope * 0.3f;
            }

            AudioClip clip = AudioClip.Create("ProceduralBell", samples, 1, sampleRate, false);
            clip.SetData(data, 0);
            return clip;
        }
    }
}
