/*
 * Plays one-shot sounds and looping music, each on its own child GameObject with an AudioSource
 * under a sounds or music parent. A sound takes the profile sound volume, is destroyed by a
 * coroutine after its clip length, and its clip name is tracked for IsPlaying. A music track
 * starts silent and fades to the profile music volume while playing tracks fade out and are
 * destroyed. All fade coroutines share one list so a new track can cancel them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.System.Application {
    public class AudioController : MonoBehaviour {
        [Header("Audio Clips")]
        [SerializeField]
        private AudioClip m_onClick;

        [SerializeField]
        private AudioClip m_onEnter;

        [Header("Parent Objects")]
        [SerializeField]
        private GameObject m_soundsParent;

        [SerializeField]
        private GameObject m_musicParent;

        private bool m_isMusicPaused = false;

        /// <summary>
        /// Holds clip names, so the same sound playing twice adds two entries. Each unload removes
        /// one.
        /// </summary>
        private List<string> m_playingSoundsList = new List<string>();

        private List<Coroutine> m_musicFadeCoroutines = new List<Coroutine>();

        public void Initialize() {
        
        }

        public void OnButtonClickSound() {
            PlaySound(m_onClick); 
        }

        public void OnButtonEnterSound() {
            PlaySound(m_onEnter);
        }

        public void PlayMusic(string musicName) {
            PlayMusic(Resources.Load<AudioClip>("music/" + musicName));
        }

        public void PlayMusic(AudioClip clip) {
            // Stopping the fade coroutines also ends fades in progress, including fade-outs of older
            // tracks, which are then never destroyed by them.
            foreach (var fade in m_musicFadeCoroutines) {
                if (fade != null) {
                    StopCoroutine(fade);
                }
            }
            m_musicFadeCoroutines.Clear();
            // StopMusic runs before the new object exists, so the new track is not among the
            // children it fades out.
            StopMusic();
            GameObject sampleGameObject = new GameObject();
            sampleGameObject.transform.parent = m_musicParent.transform;
            sampleGameObject.name = clip.name;

            var audioSource = sampleGameObject.AddComponent<AudioSource>();
            audioSource.clip = clip;
            // Silent at start, so the fade-in coroutine raises the volume from zero.
            audioSource.volume = 0f;
            audioSource.loop = true;
            FadeIn(audioSource);
            audioSource.Play();
        }
        
        public void PlayRandomMusic() {
            var targetMusicList = Resources.LoadAll<AudioClip>("music/");
            // The int overload of Random.Range excludes its upper bound, giving indices 0 to
            // Length-1.
            PlayMusic(targetMusicList[Random.Range(0, targetMusicList.Length)]);
        }

        public void StopMusic() {
            var audioSourceList = m_musicParent.GetComponentsInChildren<AudioSource>();
            foreach(var i in audioSourceList) {
                // Only sources that report isPlaying are faded out, which leaves paused sources in
                // place.
                if (i.isPlaying) {
                    FadeOutAndDestroy(i);
                }
            }
        }

        public void PlaySound(string soundName) {
            PlaySound(Resources.Load<AudioClip>("sounds/" + soundName));
        }

        public void PlaySound(AudioClip clip) {
         
            if (clip != null) {
             
                GameObject sampleGameObject = new GameObject();
                sampleGameObject.transform.parent = m_soundsParent.transform;
                sampleGameObject.name = clip.name;

                var audioSource = sampleGameObject.AddComponent<AudioSource>();
                audioSource.clip = clip;
                audioSource.volume = ApplicationContainer.Instance.DataBaseHolder.Profiles.CurrentProfile.SoundVolume;
                audioSource.Play();
                
                // The wait equals the clip length, so the object is destroyed once the clip has
                // played through.
                StartCoroutine(UnloadSoundSource(audioSource, audioSource.clip.length)); 
                
                m_playingSoundsList.Add(sampleGameObject.name);
            } else {
                Debug.Log("sound not found");
            }
        }

        private IEnumerator UnloadSoundSource(AudioSource audioSource, float sourceDuration) {
            yield return new WaitForSeconds(sourceDuration);
            // Unity's null comparison also catches a source whose object was already destroyed.
            if (audioSource != null) {
                m_playingSoundsList.Remove(audioSource.clip.name);
                Destroy(audioSource.gameObject);
            }
        }

        private void FadeOut(AudioSource audioSource) {
            m_musicFadeCoroutines.Add(StartCoroutine(ChangeVolume(audioSource, 0f)));
        }

        private void FadeOutAndDestroy(AudioSource audioSource) {
            m_musicFadeCoroutines.Add(StartCoroutine(ChangeVolume(audioSource, 0f, true)));
        }
        
        private void FadeIn(AudioSource audioSource) {
            m_musicFadeCoroutines.Add(StartCoroutine(ChangeVolume(audioSource, ApplicationContainer.Instance.DataBaseHolder.Profiles.CurrentProfile.MusicVolume)));
        }

        /// <summary>
        /// Moves the volume 0.05 every 0.1 seconds and clamps any overshoot so the loop can hit the
        /// target exactly. For example, 0 to 0.8 takes 16 steps, about 1.6 seconds.
        /// </summary>
        private IEnumerator ChangeVolume(AudioSource audioSource, float destinationValue, bool destroyObjectAfter = false) {
            while (audioSource.volume != destinationValue) {
                if (audioSource == null) {
                    yield break;
                }

                if (audioSource.volume > destinationValue) {
                    audioSource.volume -= 0.05f;
                    if (audioSource.volume < destinationValue) {
                        audioSource.volume = destinationValue;
                    }
                } else if (audioSource.volume < destinationValue) {
                    audioSource.volume += 0.05f;
                    if (audioSource.volume > destinationValue) {
                        audioSource.volume = destinationValue;
                    }
                }

                yield return new WaitForSeconds(0.1f);
            }

            // Destruction waits until the target volume is reached.
            if (destroyObjectAfter) {
                Destroy(audioSource.gameObject);
            }
        }

        /// <summary>
        /// Sets every music source at once with no fade. Running fade coroutines keep heading to
        /// their own targets.
        /// </summary>
        public void SetMusicVolume(float value) {
            var __musicSources = m_musicParent.GetComponentsInChildren<AudioSource>();
            foreach (AudioSource __source in __musicSources) {
                __source.volume = value;
            }
        }

        /// <summary>
        /// Already-finished sounds are destroyed, so this reaches only sounds still playing.
        /// </summary>
        public void SetSoundVolume(float value) {
            var __soundsSources = m_soundsParent.GetComponentsInChildren<AudioSource>();
            foreach (AudioSource __source in __soundsSources) {
                __source.volume = value;
            }
        }

        public bool IsPlaying(string soundName) {
            return m_playingSoundsList.Contains(soundName);
        }

        /// <summary>
        /// Acts on every music child, including tracks that are still fading out.
        /// </summary>
        private void OnApplicationFocus(bool focus) {
            if (!focus) {
                AudioSource[] __musicSources = m_musicParent.GetComponentsInChildren<AudioSource>();
                foreach (AudioSource __source in __musicSources) {
                    __source.Pause();
                }
            } else {
                AudioSource[] __musicSources = m_musicParent.GetComponentsInChildren<AudioSource>();
                foreach (AudioSource __source in __musicSources) {
                    __source.Play();
                }
            }
        }
    }
}
