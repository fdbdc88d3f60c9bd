/*
 * Soundtrack panel that plays clips through the first AudioSource found, with scene music stopped
 * while the panel is enabled. Awake prepares a "<product name>_OST" folder under Documents. Only
 * the last pressed button is tracked, so starting another track resets the previous button to the
 * play sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Diagnostics;
using System.IO;
using System;

namespace game{
	public class CMusicPanelController : MonoBehaviour {
		public Sprite playSprite;
		public Sprite stopSprite;
		public string resource_path = "assets/music";
		public AudioClip[] AudioClips;
		string document_path;
		public GameObject SaveText;

		AudioSource audioSource;

		void Awake(){
			document_path = Environment.GetFolderPath (Environment.SpecialFolder.MyDocuments);
			SaveText.GetComponent <Text> ().text = TextReplaceController.getTextWithParameter<string> ("saveTo", Application.productName + "_OST");
			document_path = Path.Combine( document_path, Application.productName + "_OST" );
			Directory.CreateDirectory (document_path);

			audioSource = FindObjectOfType<AudioSource> ();
		}

		void OnEnable(){
			lastImage = null;
			CSoundManager.stopSceneMusic ();
			audioSource.volume = CSoundManager.musicVolume;
			SaveText.SetActive(false);
		}

		private Image lastImage;

		void OnDisable(){
			stopMusic ();
			CSoundManager.startSceneMusic ();
		}

		public void playBottonClick( Image img ){
			bool isNeedPlayMusic = img.sprite == playSprite;
			// The track index is the image name's seventh character read as one digit, so '3'
			// plays AudioClips[3]. Any other character makes int.Parse throw.
			int index = int.Parse (img.name[6].ToString ());
			if (isNeedPlayMusic) {
				playMusic( index );
			} else {
				stopMusic();
			}

			if (isNeedPlayMusic) {
				img.sprite = stopSprite;
			} else {
				img.sprite = playSprite;
			}

			lastImage = img;
		}

		void stopMusic(){
			audioSource.Stop ();
			if (lastImage != null) {
				 lastImage.sprite = playSprite;
			}
			lastImage = null;
		}

		void playMusic( int index ){
			stopMusic ();
			audioSource.clip = AudioClips[index];
			audioSource.Play ();
		}

		public void goToFolder(){
			if (!Directory.Exists (document_path)) {
				Directory.CreateDirectory (document_path);
			}
			// Opens the folder with the system shell.
			Process.Start( document_path );
		}

		public void copyFile( Button button ){
			SaveText.SetActive (true);
			
			if (!Directory.Exists (document_path)) {
				Directory.CreateDirectory (document_path);
			}
			
			// The file is named after the button. An existing copy is never overwritten, and a
			// missing source is skipped. resource_path is relative, so it resolves against the
			// working directory.
			string 	midle_path = '/' + button.name + ".mp3";
			if (!File.Exists (document_path + midle_path) && File.Exists (resource_path + midle_path)) {
				File.Copy (resource_path + midle_path, document_path + midle_path);
			}
		}
	}
}
