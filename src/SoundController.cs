/*
 * Plays each puzzle sound through one AudioSource, which Awake takes from this object or adds, so
 * the Play methods rely on Awake having run.
 */
using UnityEngine;

namespace RALNEZO.MatchPuzzle.Base
{
    // 퍼즐 효과음: 각 Play는 자기 클립을 AudioSource.PlayOneShot으로 낸다
    public class SoundController : MonoBehaviour
    {
        public AudioClip beepDown;
        public AudioClip crack;
        public AudioClip beep;
        public AudioClip dribble;
        public AudioClip startButton;

        private AudioSource mAudio;

        void Awake()
        {
            mAudio = GetComponent<AudioSource>();
            // PlayOneShot lets clips overlap on this single source without stopping those already
            // playing.
            if (mAudio == null) mAudio = gameObject.AddComponent<AudioSource>();
        }

        public void PlayBeepDown() { mAudio.PlayOneShot(beepDown); }
        public void PlayCrack() { mAudio.PlayOneShot(crack); }
        public void PlayBeep() { mAudio.PlayOneShot(beep); }
        public void PlayDribble() { mAudio.PlayOneShot(dribble); }
        public void PlayStartButton() { mAudio.PlayOneShot(startButton); }
    }
}
