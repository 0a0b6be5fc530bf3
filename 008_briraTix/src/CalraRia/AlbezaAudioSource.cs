/*
 * Unity component holding one AudioSource, a state value and an optional target to follow. Update
 * moves the object onto the target's position every frame while a target is set. Clear marks the
 * component FREE, stops playback and drops the target. CopyAudioProperties takes spatial, mixing
 * and playback settings from another AudioSource.
 */
using UnityEngine;

namespace CalraRia
{
    public class AlbezaAudioSource : MonoBehaviour
    {
        #region fields

        private AudioSource _audioSource;
        /// <summary>
        /// Must be assigned before Clear or CopyAudioProperties is called, because both dereference
        /// it.
        /// </summary>
        public AudioSource audioSource { get { return _audioSource; } set { _audioSource = value; } }

        public AudioSourceState state;
        public Transform targetTransform;

        #endregion


        #region mono

        public void Update()
        {
            // With no target the object stays where it is. A set target drags the object's world
            // position along with it.
            if (targetTransform != null)
            {
                this.transform.position = targetTransform.position;
            }
        }

        #endregion

        #region bl

        public void Clear()
        {
            this.state = AudioSourceState.FREE;
            this.audioSource.Stop();
             
            // Resets the local position as well as the target, so a later reuse starts from the
            // parent's origin.
            this.transform.localPosition = new Vector3(0f, 0f, 0f);
            this.targetTransform = null;
        }

        public void CopyAudioProperties(AudioSource p_source)
        {
           
            // Copies settings only, not the clip or the playing state. Call Play separately
            // afterwards.
            this.audioSource.rolloffMode = p_source.rolloffMode;
            this.audioSource.minDistance = p_source.minDistance;
            this.audioSource.maxDistance = p_source.maxDistance;
            this.audioSource.spread = p_source.spread;
            this.audioSource.spatialBlend = p_source.spatialBlend;
            this.audioSource.dopplerLevel = p_source.dopplerLevel;
            this.audioSource.outputAudioMixerGroup = p_source.outputAudioMixerGroup;
            this.audioSource.priority = p_source.priority;
            this.audioSource.spatialize = p_source.spatialize;

            this.audioSource.volume = p_source.volume;
            this.audioSource.pitch = p_source.pitch;
            this.audioSource.playOnAwake = p_source.playOnAwake;
            this.audioSource.spatializePostEffects = p_source.spatializePostEffects;
            this.audioSource.spatialize = p_source.spatialize;
            this.audioSource.reverbZoneMix = p_source.reverbZoneMix;
        }

        #endregion
    }
}
