/*
 * Keeps one persistent sound manager that plays scene music and ambient tracks on two looping
 * sources, plays button clicks, and offers static helpers for other sources. The first instance
 * survives scene loads, and later copies destroy themselves. After each load it hooks a click
 * sound to every button; the next Update then reads volumes from the profile and picks music by
 * scene name, letting a clip that is already playing carry on. A cartoon mode plays two clips at
 * once and crossfades between them, and timed sounds loop until a per-source coroutine stops them.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace game
{
	public class CSoundManager : MonoBehaviour
	{
		/// <summary>
		/// Both volumes run 0 to 1, read from profile percentages.
		/// </summary>
		public static float soundVolume = 1f;
		public static float musicVolume = 1f;
		private static CSoundManager Instance;
		/// <summary>The pending stop of a timed looping sound, per source (StartSound).</summary>
		static Dictionary<AudioSource, Coroutine> stopTimers = new Dictionary<AudioSource, Coroutine>();
		
		[SerializeField]
		AudioClip main_menu = null;
		
		[SerializeField]
		AudioClip map = null;
		[SerializeField]
		AudioClip cartoon_soft = null;
		[SerializeField]
		AudioClip cartoon_hard = null;
		
		[SerializeField]
		public List<AudioClip> levelsSounds = null;
		
		AudioSource innerAudio = null;
		
		[SerializeField]
		AudioClip buttonClickClip = null;
		
		[SerializeField]
		AudioSource buttonSoundSource = null;
		
		AudioSource ambient = null;
		
		/// <summary>
		/// Set on each load and cleared by the next Update, which then reads volumes and picks the
		/// scene's music.
		/// </summary>
		bool isDelayedStart = false;


		void Awake()
		{
			if (Instance == null)
			{
				DontDestroyOnLoad(gameObject);
				Instance = this;
				
				innerAudio = GetComponent<AudioSource>();
				innerAudio.playOnAwake = false;
				innerAudio.loop = true;
				
				
				
				// Any source assigned in the inspector is replaced by a new one on this object.
				buttonSoundSource=gameObject.AddComponent<AudioSource>();
				buttonSoundSource.playOnAwake = false;
				buttonSoundSource.volume = 1f;
				
				ambient=gameObject.AddComponent<AudioSource>();
				ambient.playOnAwake = false;
				ambient.loop = true;
			}
			else if (Instance != this)
			{
				Destroy(gameObject);
			}
		}
		
		
		void setSoundOnAllButtons()
		{
			foreach (Canvas canvas in FindObjectsOfType<Canvas>())
			{
				// Includes inactive buttons, so hidden buttons also get the click listener.
				foreach (Button button in canvas.gameObject.GetComponentsInChildren<Button>(true))
				{				
					button.onClick.AddListener(buttonClick);
				}
			}
		}

		public static void setSoundVolume(float v)
		{
			soundVolume = v;
		}
		public static void setMusicVolume(float v)
		{		
			musicVolume = v;
			if(Instance)
			{
				Instance.innerAudio.volume = v;
				Instance.ambient.volume = v;
				// Stops fades still running so they do not overwrite the new volume.
				Instance.StopAllCoroutines();
			}
		}
		
		public static void SetAllSoundPause(bool pause)
		{
			// Sources on the manager's own object are skipped, so music, ambient and clicks are
			// untouched.
			GameObject soundManager = Instance ? Instance.gameObject : null;
			
			AudioSource[] audioObjects = FindObjectsOfType<AudioSource>();
			foreach (AudioSource audioObj in audioObjects)
			{
				if (audioObj.gameObject != soundManager)
				{
					if (pause)
						audioObj.Pause();
					else
						audioObj.UnPause();
				}
			}
		}
		
		public static void SetAllSoundVolume()
		{
			GameObject soundManager = Instance ? Instance.gameObject : null;
			
			AudioSource[] audioObjects = FindObjectsOfType<AudioSource>();
			foreach (AudioSource audioObj in audioObjects)
			{
				if (audioObj.gameObject != soundManager)
				{
					audioObj.volume = soundVolume;
				}
			}
		}
		
		void Start()
		{
			// The first scene is handled as if it had just been loaded.
			OnLevelWasLoaded(0);
		}
		
		void OnLevelWasLoaded(int level)
		{
			setSoundOnAllButtons();
			
			isDelayedStart = true;
			// Stops fades left from the previous scene.
			StopAllCoroutines();
		}
		
		void Update()
		{
			if (! isDelayedStart)
			{
				return;
			}
			
			isDelayedStart = false;
			
			if (CProfileManager.isExist())
			{
				// Profile values are percentages: 75 becomes 0.75.
				soundVolume = CProfileManager.getCommonProperty("sound_volume") / 100f;
				musicVolume = CProfileManager.getCommonProperty("music_volume") / 100f;
			}
			
			startSceneMusic();
		}
		
		public static void stopSceneMusic()
		{
			if (! Instance)
			{
				return;
			}
			if (Instance.innerAudio == null)
				return;
			
			Instance.innerAudio.Stop();
			
			if (Instance.ambient == null)
				return;

			Instance.ambient.Stop();
		}

		
		public static void startSceneMusic()
		{
			if (! Instance)
			{
				return;
			}
			if (! Instance.main_menu)
			{
				return;
			}
			
			if (Instance.innerAudio == null)
				return;
			
			AudioClip mus_audClip = null;
			AudioClip amb_audClip = null;
			
			string sceneName = SceneManager.GetActiveScene().name;

			if (sceneName == "MainMenuScene")
			{
				mus_audClip = Instance.main_menu;
			}
			else if (sceneName == "MapScene")
			{
				mus_audClip = Instance.map;
			}
			else if (sceneName == "LoadingScene")
			{
				// Keeps the current clips, so both tracks go on through the loading scene.
				mus_audClip = Instance.innerAudio.clip;
				amb_audClip = Instance.ambient.clip;
			}
			else if (sceneName.Contains ("artoon"))
			{
				mus_audClip = Instance.main_menu;
			}
			else //Level sounds
			{
				LEVEL_MUSIC_TYPE musicType = LEVEL_MUSIC_TYPE.RANDOM;
				if (CLevelConfig.Instance)
					musicType = CLevelConfig.Instance.music;
				
				if (musicType == LEVEL_MUSIC_TYPE.RANDOM)
					musicType = (LEVEL_MUSIC_TYPE)Random.Range(1, 6);
				
				// Each music type owns two clips, music then ambient: type 3 uses entries 4 and 5,
				// so types 1 to 5 need ten entries.
				int clipIndex = ((int)musicType - 1) * 2;
				mus_audClip = Instance.levelsSounds[clipIndex];
				amb_audClip = Instance.levelsSounds[clipIndex + 1];
			}
			
			setOrContinueAudioClip(Instance.innerAudio, mus_audClip, musicVolume);
			setOrContinueAudioClip(Instance.ambient, amb_audClip, musicVolume);
		}
		
		
		static void setOrContinueAudioClip(AudioSource audioSorce, AudioClip newClip, float volume)
		{
			// A clip that is already playing carries on across scenes, and a fade-in that the load
			// stopped goes on from its volume; otherwise it restarts with a four-second fade-in.
			if (audioSorce.clip != newClip || ! audioSorce.isPlaying)
			{
				audioSorce.Stop ();
				if (newClip != null)
				{
					audioSorce.clip = newClip;
					audioSorce.Play ();
					
					// Interpolates the volume from 0 up to the target over 4 seconds.
					Instance.StartCoroutine(CommonIncludes.universalTimeLerp(0f, volume, 4f, delegate(float v) {audioSorce.volume = v;}));
				}
			}
			else if (audioSorce.volume < volume)
				Instance.StartCoroutine(CommonIncludes.universalTimeLerp(audioSorce.volume, volume, 4f, delegate(float v) {audioSorce.volume = v;}));
		}
		
		
		public static void startCartuneSoftPlay(bool isSoft)
		{
			if (! Instance)
			{
				return;
			}
			
			// When the cartoon pair is already loaded, only the crossfade changes.
			if (Instance.innerAudio.clip == Instance.cartoon_soft
			    && Instance.ambient.clip == Instance.cartoon_hard)
			{
				setCartuneSoftPlay(isSoft);
				return;
			}
			
			Instance.innerAudio.Stop();
			Instance.ambient.Stop();
			
			Instance.innerAudio.clip = Instance.cartoon_soft;
			Instance.ambient.clip = Instance.cartoon_hard;
			Instance.innerAudio.Play();
			Instance.ambient.Play();
			
			Instance.StartCoroutine(cartuneStart(isSoft));
		}
		
		static IEnumerator cartuneStart(bool isSoft)
		{
			Instance.ambient.volume = 0f;
			Instance.innerAudio.volume = 0f;
			// Steps of 0.005 per frame reach full volume after 200 frames.
			for (float t = 0; t < 1f; t += 0.005f)
			{
				float v = Mathf.Lerp(0f, musicVolume, t);
				if (isSoft)
					Instance.innerAudio.volume = v;
				else
					Instance.ambient.volume = v;
				yield return null;
			}
			if (isSoft)
				Instance.innerAudio.volume = musicVolume;
			else
				Instance.ambient.volume = musicVolume;
		}
		
		public static void setCartuneSoftPlay(bool isSoft)
		{
			if (! Instance)
			{
				return;
			}
			
			Instance.StopAllCoroutines();
			
			if (isSoft)
				Instance.StartCoroutine(cartuneToSoft());
			else
				Instance.StartCoroutine(cartuneToHard());
		}
		
		static IEnumerator cartuneToSoft()
		{
			// Starts from the current music share so a crossfade resumes where it is; the ambient
			// source gets the rest, so the two always sum to musicVolume.
			for (float t = Instance.innerAudio.volume/musicVolume; t < 1f; t += 0.005f)
			{
				float v = Mathf.Lerp(0f, musicVolume, t);
				Instance.innerAudio.volume = v;
				Instance.ambient.volume = musicVolume - v;
				yield return null;
			}
			Instance.innerAudio.volume = musicVolume;
			Instance.ambient.volume = 0f;
		}
		static IEnumerator cartuneToHard()
		{
			for (float t = Instance.innerAudio.volume/musicVolume; t > 0f; t -= 0.005f)
			{
				float v = Mathf.Lerp(0f, musicVolume, t);
				Instance.innerAudio.volume = v;
				Instance.ambient.volume = musicVolume - v;
				yield return null;
			}
			Instance.innerAudio.volume = 0f;
			Instance.ambient.volume = musicVolume;
		}
		
		////////////////////////////////////////////////////////////////////////////////////
		//Play sound
		/////////////////////////////////////////////////////////////////////////////////////
		
		static void buttonClick()
		{
			if (! Instance)
			{
				return;
			}
			// A click is skipped while the last is still sounding, so fast clicks do not stack.
			if (! Instance.buttonSoundSource.isPlaying)
			{
				Instance.buttonSoundSource.PlayOneShot(Instance.buttonClickClip, soundVolume);
			}
		}
		
		public static void StartSound(MonoBehaviour sender, AudioSource audioSorce, AudioClip clip, float time = 0f)
		{
			if (! clip)
			{
				return;
			}
			
			// The pending stop of an earlier timed sound on this source would cut the new one.
			Coroutine stopTimer;
			if (sender && stopTimers.TryGetValue(audioSorce, out stopTimer) && stopTimer != null)
				sender.StopCoroutine(stopTimer);
			
			audioSorce.Stop();
			audioSorce.clip = clip;
			audioSorce.volume = soundVolume;
			
			// Whole repeats that fit in time: 5 seconds with a 2-second clip gives 2, so the clip
			// loops and stops after 4 seconds; 3 seconds gives 1 and a single play.
			int repeats = (int)(time / clip.length);
			
			if (repeats <= 1)
			{
				audioSorce.loop = false;
				audioSorce.Play();
				return;
			}
			else
			{
				audioSorce.loop = true;
				audioSorce.Play();
			}
			
			if (sender)
				stopTimers[audioSorce] = sender.StartCoroutine(stopSoundAfter(repeats * clip.length, audioSorce));
		}
		
		internal static void StartButtonSound(AudioClip clip)
		{
			// Unlike clicks, this plays even while another sound is playing on the source.
			Instance.buttonSoundSource.PlayOneShot(clip, soundVolume);
		}
		
		static IEnumerator stopSoundAfter(float second, AudioSource audioSorce)
		{
			yield return new WaitForSeconds(second);
			audioSorce.Stop();
		}
	}
}
