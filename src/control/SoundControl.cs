using UnityEngine;
using meldenex.data;

namespace meldenex.control
{
    public class SoundControl : MonoBehaviour
    {
        const string MutedSoundKey = "mutedSound";
        const string MutedMusicKey = "mutedMusic";

        public AudioSource music;
        public AudioSource sfx;
        public AudioSource loop;

        // One clip for each Sounds value, in the order of the enum.
        public AudioClip[] clips = new AudioClip[System.Enum.GetValues(typeof(Sounds)).Length];

        private bool _mutedSound;
        private bool _mutedMusic;

        public bool mutedSound { get { return _mutedSound; } }
        public bool mutedMusic { get { return _mutedMusic; } }

        void Awake()
        {
            _mutedSound = PlayerPrefs.GetInt(MutedSoundKey, 0) == 1;
            _mutedMusic = PlayerPrefs.GetInt(MutedMusicKey, 0) == 1;

            sfx.mute  = _mutedSound;
            loop.mute = _mutedSound;
            music.mute = _mutedMusic;
        }

        public void Play(Sounds sound)
        {
            if (sound == Sounds.TimeLoop)
            {
                loop.clip = clips[(int)sound];
                loop.loop = true;
                loop.Play();
            }
            else
            {
                sfx.PlayOneShot(clips[(int)sound]);
            }
        }

        public void Stop(Sounds sound)
        {
            if (loop.clip == clips[(int)sound])
            {
                loop.Stop();
            }
        }

        public void PlayMusic()
        {
            if (!music.isPlaying)
            {
                music.loop = true;
                music.Play();
            }
        }

        public void ToggleMuteSFX(bool mute)
        {
            _mutedSound = mute;
            sfx.mute  = mute;
            loop.mute = mute;

            PlayerPrefs.SetInt(MutedSoundKey, mute ? 1 : 0);
        }

        public void ToggleMuteMusic(bool mute)
        {
            _mutedMusic = mute;
            music.mute = mute;

            PlayerPrefs.SetInt(MutedMusicKey, mute ? 1 : 0);
        }
    }
}
