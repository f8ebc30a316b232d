/*
 * A singleton that plays game audio through two sources. The main source plays effects keyed by
 * the Sound enum, looping clips and the auction announcer. The second source plays random laughs
 * over the announcer. Effects are looked up in the serialized sound table by Sound value, and a
 * missing entry only logs a warning. PlaySound, except for RepairEnd, and PlaySoundWLoop stop the
 * main source first, so a new effect cuts off the last one. Awake parents the object to the main
 * camera at its origin.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Managers
{
    public class SoundManager : MonoBehaviour
    {
        //Instance
        public static SoundManager Instance;

        //Inspector Vars
        [SerializeField] private SoundData[] soundDatas;

        [SerializeField] private AudioSource audioSource;
        [SerializeField] private AudioSource secondAudioSource;

        //Announcer Sounds
        [SerializeField] private AudioClip announcerClip;
        [SerializeField] private List<AudioClip> wLaughSounds;
        [SerializeField] private List<AudioClip> mLaughSounds;
        
        private void Awake()
        {
            //Instance
            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                // A second instance destroys only this component and keeps its GameObject; the
                // reparenting below still runs for it.
                Destroy(this);
            }

            // Camera.main must exist at Awake; parenting to it keeps both sources at the camera's
            // position.
            transform.parent = Camera.main.transform;
            transform.localPosition = Vector3.zero;
        }

        public void PlaySound(Sound sound)
        {
            if (sound != Sound.RepairEnd)
                StopSound();

            // BidTick gets a random pitch between 0.9 and 1.1 so repeated ticks vary. Every other
            // sound resets pitch to 1, and volume is reset too, undoing MuteAnnouncer.
            if (sound == Sound.BidTick)
            {
                audioSource.pitch = UnityEngine.Random.Range(0.9f, 1.1f);
            }
            else
            {
                audioSource.pitch = 1f;
            }


            audioSource.volume = 1f;

            var soundData = Array.Find(soundDatas, s => s.sound == sound);

            if (soundData == null)
            {
                Debug.LogWarning("Sound: " + sound + " not found!");
                return;
            }


            // PlayOneShot plays the clip without changing the source's assigned clip.
            audioSource.PlayOneShot(soundData.clip);
        }

        public void PlaySoundWLoop(Sound sound)
        {
            StopSound();

            var soundData = Array.Find(soundDatas, s => s.sound == sound);

            if (soundData == null)
            {
                Debug.LogWarning("Sound: " + sound + " not found!");
                return;
            }

            // Assigns the clip and plays it; whether it repeats depends on the source's own loop
            // setting.
            audioSource.clip = soundData.clip;
            audioSource.Play();
        }

        public void StopSound()
        {
            // The null check lets this run safely when the source is missing or destroyed.
            if (audioSource)
                audioSource.Stop();
        }

        public void StartAuctionSound()
        {
            // Replaces the main clip without stopping first; Play restarts the source from the
            // start of the announcer clip.
            audioSource.clip = announcerClip;
            audioSource.Play();
        }
        public void MuteAnnouncer()
        {
            // Lowers the announcer to 0.2 volume; ContinueAnnouncer stops the laugh and restores
            // full volume.
            audioSource.volume = 0.2f;
        }

        public void ContinueAnnouncer()
        {
            secondAudioSource.Stop();
            audioSource.volume = 1;
        }
        public void PlayAuctionSound(Sound sound)
        {
            AudioClip clip;
            // Wlaugh draws from wLaughSounds, and any other value draws from mLaughSounds; an
            // empty list makes the index throw.
            if (sound == Sound.Wlaugh)
            {
                clip = wLaughSounds[UnityEngine.Random.Range(0, wLaughSounds.Count)];
            }
            else
            {
                clip = mLaughSounds[UnityEngine.Random.Range(0, mLaughSounds.Count)];
            }

            // Only a null entry in the chosen list reaches this warning.
            if (clip == null)
            {
                Debug.LogWarning("Sound: " + sound + " not found!");
                return;
            }

            secondAudioSource.PlayOneShot(clip);
        }

        public void StopAuctionSound()
        {
            audioSource.Stop();
            secondAudioSource.Stop();
        }

        /// <summary>
        /// One table row pairing a clip with its Sound key; Array.Find takes the first row whose
        /// key matches.
        /// </summary>
        [Serializable]
        private class SoundData
        {
            public AudioClip clip;
            public Sound sound;
        }
    }
}
