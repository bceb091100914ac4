/*
 * Plays sound effects through the attached AudioSource and triggers haptic impacts, each gated by
 * an on/off setting saved in PlayerPrefs. Awake subscribes to OnTargetHit, caches the AudioSource
 * and loads both settings, so the public play and vibrate methods rely on Awake having run. Target
 * hits are turned into vibrations here, stronger for the centre part.
 */
using Jalrotra.Haptic;
using PeakyKnives.Objects;
using UnityEngine;

namespace PeakyKnives.Managers
{
	/// <summary>
	/// Manager that controls audio and vibration settings.
	/// </summary>
	public class AudioManager : MonoBehaviour
	{
		public bool IsAudioOn { get; private set; }
		public bool IsVibrationOn { get; private set; }
		
		private AudioSource audioSource = default;

		[SerializeField] private AudioClip knifeHitAudioClip = default;
		[SerializeField] private AudioClip knifeThrowAudioClip = default;
		[SerializeField] private AudioClip clickAudioClip = default;

		[Range(0,1)]
		[SerializeField] private float knifeHitVolume = 1f;
		[SerializeField, Range(0,1)] private float knifeThrowVolume = 1f;
		
		/// <summary>
		/// A missing AudioSource leaves audioSource null, and every later play call would then
		/// fail.
		/// </summary>
		private void Awake()
		{
			NotificationManager.Subscribe(this, "OnTargetHit");
			audioSource = GetComponent<AudioSource>();
			ReadSavedAudioSettings();
		}

		public void PlayKnifeHitSound()
		{
			PlayAudioClip(knifeHitAudioClip, knifeHitVolume);
		}

		public void PlayKnifeThrowSound()
		{
			PlayAudioClip(knifeThrowAudioClip, knifeThrowVolume);
		}

		public void PlayClickSound()
		{
			PlayAudioClip(clickAudioClip);
		}
		
		private void PlayAudioClip(AudioClip clip, float volume = 1f)
		{
			// Even when this check passes, the global AudioListener volume set by the toggles also
			// silences output while audio is off.
			if (IsAudioOn) 
				audioSource.PlayOneShot(clip, volume);
		}

		private void ReadSavedAudioSettings()
		{
			// Both keys default to 1, so on a first run audio and vibration start enabled.
			IsAudioOn = PlayerPrefs.GetInt("AudioOn", 1) > 0;
			IsVibrationOn = PlayerPrefs.GetInt("VibrationOn", 1) > 0;
			// Mutes every source in the scene, not only this manager's clip playback.
			AudioListener.volume = IsAudioOn ? 1 : 0;
		}

		public void ToggleAudio()
		{
			IsAudioOn = !IsAudioOn;
			PlayerPrefs.SetInt("AudioOn", IsAudioOn ? 1 : 0);
			AudioListener.volume = IsAudioOn ? 1 : 0;
		}

		public void ToggleVibration()
		{
			IsVibrationOn = !IsVibrationOn;
			PlayerPrefs.SetInt("VibrationOn", IsVibrationOn ? 1 : 0);
		}

		public void Vibrate(ImpactFeedback impactFeedback, bool forceVibrate = false)
		{
			// forceVibrate skips the saved setting, so a forced call vibrates even with vibration
			// turned off.
			if (!IsVibrationOn && !forceVibrate)
				return;

			TapticVibrate(impactFeedback, impactFeedback == ImpactFeedback.HEAVY || forceVibrate);
		}

		private void TapticVibrate(ImpactFeedback impactFeedback, bool vibrateIfNotSupported = false)
		{
			HapticManager.Impact(impactFeedback);
		}

		private void OnTargetHit(TargetPart.PartType partType)
		{
			// Centre hits give a MEDIUM impact and every other part gives LIGHT.
			if (partType.Equals(TargetPart.PartType.Center))
			{
				Vibrate(ImpactFeedback.MEDIUM);
			}
			else
			{
				Vibrate(ImpactFeedback.LIGHT);
			}
		}
	}
}
