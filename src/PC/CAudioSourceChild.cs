/*
 * Holds sound settings for the inspector and, once Create has run, the child AudioSource
 * controller they were copied to; Play, Stop and IsPlaying all go through that controller.
 */
using System;
using UnityEngine;

namespace PC
{
	/// <summary>
	/// Inspector settings for a looping or one-off sound that lives on its own child AudioSource, made by Create.
	/// </summary>
	[Serializable]
	public class CAudioSourceChild
	{
		public AudioClip _Clip;
		public float _Volume = 1f;
		public float _Pitch = 1f;
		public bool _Loop = false;

		private pcAudioSourceController _AudioSourceController;

		public pcAudioSourceController AudioSourceController
		{
			get { return _AudioSourceController; }
		}

		/// <summary>
		/// The settings are copied once, so later edits to these fields don't reach the source;
		/// calling Create again makes another child and keeps only the newest one.
		/// </summary>
		public void Create(GameObject inParent, string inName)
		{
			_AudioSourceController = pcSoundManager.CreateAudioSourceChild(inParent, inName);
			_AudioSourceController.Clip = _Clip;
			_AudioSourceController.myAudioSource.pitch = _Pitch;
			_AudioSourceController.myAudioSource.loop = _Loop;
			_AudioSourceController.BaseVolume = _Volume;
		}

		public void Create(Component inParent, string inName)
		{
			Create(inParent.gameObject, inName);
		}

		public void Play()
		{
			// Before Create, or once the controller has been destroyed, Unity's object check is
			// false and nothing plays.
			if (_AudioSourceController)
				_AudioSourceController.Play();
		}

		public void Stop()
		{
			if (_AudioSourceController)
				_AudioSourceController.Stop();
		}

		public bool IsPlaying()
		{
			return _AudioSourceController && _AudioSourceController.IsPlay;
		}
	}
}
