/*
 * Static audio entry points for the novel. Each volume property reads its current float from
 * NovelData.ConfigCenter on every get. Each string overload loads an AudioClip from Resources and
 * passes it to the matching AudioClip overload.
 */
using UnityEngine;




namespace LanmeTia.Novel
{
    /// <summary>
    /// Audio Engine.
    /// <example>
    /// <code>
    /// AudioEngine.PlayBGM("Music/bgm");
    /// </code>
    /// </example>
    /// </summary>
    public sealed class AudioEngine
    {
        public static float BGMVolume
        {
            get
            {
                return NovelData.ConfigCenter.Instance.GetFloatField(NovelData.ConfigCenter.BGMVolume);
            }
        }

        public static void PlayBGM(string clipPath)
        {
            // The path is relative to a Resources folder and has no extension; if no asset loads,
            // null is passed on.
            PlayBGM(Resources.Load<AudioClip>(clipPath));
        }
        public static void PlayBGM(AudioClip clip)
        {
        }



        public static float SEVolume
        {
            get
            {
                return NovelData.ConfigCenter.Instance.GetFloatField(NovelData.ConfigCenter.SEVolume);
            }
        }

        public static void PlaySE(string clipPath)
        {
            PlaySE(Resources.Load<AudioClip>(clipPath));
        }
        public static void PlaySE(AudioClip clip)
        {
        }


        public static float VoiceVolume
        {
            get
            {
                return NovelData.ConfigCenter.Instance.GetFloatField(NovelData.ConfigCenter.VoiceVolume);
            }
        }

        public static void PlayVoice(string clipPath)
        {
            PlayVoice(Resources.Load<AudioClip>(clipPath));
        }
        public static void PlayVoice(AudioClip clip)
        {
        }
    }
}
