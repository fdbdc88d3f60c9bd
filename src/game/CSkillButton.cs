/*
 * Drives one skill button. setParametrs wires a click to hide the tooltip, call the delegate with
 * the skill name and needTime, start the work countdown and play the press sound.
 * ControllerUpdate, given the current time, enables the button once that time reaches needTime and
 * no skill is running. The countdown coroutine drains the overlay image's fill from 1 toward 0
 * over workTime while a child effect is shown. Hovering brightens the image and shows a tip. Awake
 * must run before setParametrs, because that method uses the cached button and images.
 */
using UnityEngine;
using UnityEngine.UI;

namespace game
{

	public class CSkillButton : MonoBehaviour
	{

		private Image skillImage;  // разделение на обычный скилл и на тот в котором растёт линия 

		private Image active;

		private Button button;

		Color dimColor;
		Color brightColor;
		ParticleSystem particle;

		public float workTime = 0.0f;


		bool isWork = false;

		public AudioClip skill_press_clip;
		public AudioClip skill_stop_clip;
		public AudioClip skill_ready_clip;

		private AudioSource audioSource;

		int needTime;
		Sprite activeSkill;
		private void Awake()
		{
			audioSource = gameObject.AddComponent<AudioSource>();
			button = GetComponent<Button>();
			skillImage = GetComponent<Image>();
			// The first child holds the fill overlay, and that child's own first child is the
			// effect toggled by StartSkill.
			active = transform.GetChild(0).GetComponent<Image>();
			particle = gameObject.GetComponentInChildren<ParticleSystem>();
			dimColor = skillImage.color;
			brightColor = new Color(0.5f, 0.5f, 0.5f, 0.25f);
		}

		public void setParametrs(Sprite _activeSkill, Sprite _inactiveSkill, SkillDelegate _delegate, string f_name, int _needTime, float _workTime)
		{
			workTime = _workTime;
			needTime = _needTime;
			activeSkill = _activeSkill;
			// Listeners accumulate, so each further call to setParametrs adds another full set of
			// click actions.
			button.onClick.AddListener(OnMouseExit);
			button.onClick.AddListener(delegate
			{
				_delegate(f_name, _needTime);
			});
			button.onClick.AddListener(delegate
			{
				// Reads the field at click time, so a later change to workTime affects the next
				// activation.
				StartCoroutine(StartSkill(this.workTime));
			});
			button.onClick.AddListener(delegate
			{
				CSoundManager.StartSound(this, audioSource, skill_press_clip, 0f);
			});
			// The button starts disabled until ControllerUpdate reports enough time.
			button.interactable = false;
			setSkillBritenes(false);

			skillImage.sprite = activeSkill;
			active.sprite = activeSkill;
			skillImage.SetNativeSize();
		}

		private System.Collections.IEnumerator   StartSkill(float workTime)
		{
			// With no work time, isWork never becomes true, so ControllerUpdate may re-enable the
			// button right away.
			if (workTime <= 0)
			{
				yield break;
			}
			button.interactable = false;
			isWork = true;
			GameObject fx = active.transform.GetChild(0).gameObject;
			fx.SetActive(true);

			float curentTime = workTime;
			while (curentTime > 0)
			{
				// With workTime 10, the fill is 0.6 after 4 seconds; the fill is reset to 1 once
				// the loop ends.
				active.fillAmount = (curentTime / workTime);
				yield return null;
			

				curentTime -= Time.deltaTime;

			}
			isWork = false;
			fx.SetActive(false);
			active.fillAmount = 1f;

		}

		public void ControllerUpdate(float curentTime)
		{
			
			// With needTime 40, a time of 39.5 keeps the button disabled, and 40 enables it unless
			// a skill is still running.
			button.interactable = (curentTime >= needTime && isWork == false);
			// The overlay stays visible both while the skill is ready and while it runs.
			active.gameObject.SetActive(button.interactable || isWork);

        }

		void OnMouseEnter()
		{
			setSkillBritenes(true);
			string tip_key = TextReplaceController.getTextByKey(skillImage.sprite.name);
			BubbleInfo info = new BubbleInfo(tip_key, transform.position + new Vector3(0, 0.5f, 0), null, null, 2, null);
			info.deltaTime = 0.01f;
			CLevelController.Instance.Bubble.ShowBubble(info);
		}

		void OnMouseExit()
		{
			CLevelController.Instance.Bubble.hideBubble();
			setSkillBritenes(false);
		}

		void setSkillBritenes(bool isBright)
		{
			skillImage.color = isBright ? brightColor : dimColor;
		}
	}
}
