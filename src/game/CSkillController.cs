/*
 * Builds a row of skill buttons along a time bar from the level's skill list, and runs each
 * skill's effect when it is used. Awake reads the skills and, on easy difficulty, swaps freeze for
 * the six-of-each grant. It sets the bar's maximum to the largest needTime plus 40, places each
 * button at its needTime share of the bar width, and pushes overlapping buttons apart. Update adds
 * frame time to a shared store, which fills the slider and is handed to every button each frame.
 * skillPress, given to each button as its callback, starts the coroutine named after the skill and
 * takes the skill's cost from the store.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using Random = UnityEngine.Random;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
	public class CSkillController : MonoBehaviour
	{
		/// <summary>
		/// Sorted left to right by x at the end of Awake; the collision pass indexes buttons in
		/// that order.
		/// </summary>
		List<CSkillButton> skillButtons = new List<CSkillButton>(5);
		public float distance = 0;
		public Vector3 startPosition = new Vector3();
		
		public CSkillButton skillButtonPrefrab = null;
		
		public List<Sprite> activeSkillSprites = null;
		public List<Sprite> inactiveSkillSprites = null;
		
		Vector3 random_res_position = new Vector3();
		
		//Resolution store
		float curentTimeStore = 0;
		/// <summary>
		/// Upper limit of the time store, and the divisor for both slider fill and button
		/// placement.
		/// </summary>
		float maxTimeStore = 0;
		/// <summary>
		/// Indexed by the integer value of E_SKILL_TYPE; gives each timed skill's duration in
		/// seconds and is also passed to every button.
		/// </summary>
		public List<float> SkillActiveTime = null;

		private Image slider;
		void Awake()
		{
			List<CLevelConfig.Skill> skills = FindObjectOfType<CLevelConfig>().skills;
			int count = skills.Count;
			// With no skills no button is made, and Start then hides the controller.
			if (count <= 0) return;
            maxTimeStore = 0;
			for (int i = 0; i < count; ++i)
			{
                // Writes into the level config's own list, so the swapped skill is what every
                // later reader of that entry sees.
                if(CProfileManager.CurrentProfileDifficulty==DIFFICULTY_NAMES.EASY && skills[i].skill== E_SKILL_TYPE.E_SKILL_FREEZE)
                {
                    skills[i].skill = E_SKILL_TYPE.E_SKILL_PLUS_RES_6;
                }
                maxTimeStore = Math.Max(maxTimeStore, skills[i].needTime);
			}
			// The 40 margin keeps the latest button short of the bar's right end: a largest
			// needTime of 60 gives a maximum of 100, so that button sits at 0.6 of the bar.
			maxTimeStore += 40f;
            Transform bar = transform.Find("Bar");
            slider = bar.Find("Slider").GetComponent<Image>();
			float barsize_x = bar.GetComponent<RectTransform>().sizeDelta.x;
			for (int i = 0; i < count; ++i)
			{
				// The enum value indexes both sprite lists and SkillActiveTime, so each list needs
				// an entry for every skill value used.
				int indexSprite = (int)skills[i].skill;
				CSkillButton skillButton = Instantiate(skillButtonPrefrab);
				skillButtons.Add(skillButton);
				skillButton.name = "BUTTON_"+getFuncName(skills[i].skill);
				skillButton.transform.SetParent(transform,true);
				skillButton.transform.localScale = new Vector3(1,1,1);
				var needTime = skills[i].needTime;
				// x is measured from the bar's centre: needTime 60, maximum 100 and bar width 400
				// give (0.6 - 0.5) * 400 = 40 right of centre; y is fixed at 42.
				skillButton.GetComponent<RectTransform>().anchoredPosition = new Vector2((needTime / maxTimeStore - 0.5f) * barsize_x, 42f);
				
				skillButton.setParametrs(activeSkillSprites[indexSprite],
				                  inactiveSkillSprites[indexSprite],
				                  skillPress,
				                  getFuncName(skills[i].skill),
				                  needTime,
				                  SkillActiveTime[indexSprite]);

				if(getFuncName(skills[i].skill) == "SKILL_RANDOM_RES")			                  
				{
					random_res_position= transform.GetComponent<RectTransform>().localPosition + skillButton.GetComponent<RectTransform>().anchoredPosition3D;
				}
			}
            // Orders by x ascending; the gap is scaled by 10000 before the int cast so that small
            // fractional gaps do not truncate to 0 and compare as equal.
            skillButtons.Sort(delegate (CSkillButton first, CSkillButton second) 
			                  {
								return (int)((first.transform.localPosition.x - second.transform.localPosition.x)*10000);
							  });

			// Only rows of two or three buttons are de-overlapped; other counts keep their
			// computed positions.
			if (skillButtons.Count == 2)
			{
				ResolvTwoButtonColision(skillButtons[0].GetComponent<RectTransform>(),
				                        skillButtons[1].GetComponent<RectTransform>(), 0);
			}
			else if (skillButtons.Count == 3)
			{
				var RTB0 = skillButtons[0].GetComponent<RectTransform>();
				var RTB1 = skillButtons[1].GetComponent<RectTransform>();
				var RTB2 = skillButtons[2].GetComponent<RectTransform>();

				// Every button is taken to be as wide as the first.
				float sizeX = RTB0.sizeDelta.x;
                
				float leftGap = RTB1.anchoredPosition.x - RTB0.anchoredPosition.x;
				float rightGap = RTB2.anchoredPosition.x - RTB1.anchoredPosition.x;
				
				// If the left gap exceeds 1.5 widths, splitting the right pair moves the middle
				// button left by at most half a width, which still leaves the left pair clear.
				if (leftGap > 1.5f*sizeX)
					ResolvTwoButtonColision(RTB1, RTB2, 0);
				else if (rightGap > 1.5f*sizeX)
					ResolvTwoButtonColision(RTB0, RTB1, 0);
				else if (leftGap > sizeX)
				{
					// Split the right pair evenly, then push only the middle button right off the
					// left one, then push only the right button away from the middle; each call
					// does nothing when its pair is already clear.
					ResolvTwoButtonColision(RTB1, RTB2, 0);
					ResolvTwoButtonColision(RTB0, RTB1, 1);
					ResolvTwoButtonColision(RTB1, RTB2, 1);
				}
				else if (rightGap > sizeX)
				{
					// Mirror of the case above: split the left pair, then move only the left-hand
					// button of each pair leftward.
					ResolvTwoButtonColision(RTB0, RTB1, 0);
					ResolvTwoButtonColision(RTB1, RTB2, -1);
					ResolvTwoButtonColision(RTB0, RTB1, -1);
				}
				else
				{
					// Both gaps under a width: the middle button stays put while the outer two are
					// pushed out.
					ResolvTwoButtonColision(RTB0, RTB1, -1);
					ResolvTwoButtonColision(RTB1, RTB2, +1);
				}
			}
		}

		void Start()
		{
			if (skillButtons.Count <= 0)
			{
				// With no buttons the controller is hidden and the magic-wand achievement progress
				// is reduced by one.
				gameObject.SetActive(false);
				if (CInGameAwards.Instance)
					CInGameAwards.Instance.addProgress("ach_magicWand", -1);
			}
		}


		// distance on 2
		//			  0 1
		void ResolvTwoButtonColision(RectTransform RTB0, RectTransform RTB1, float coef)
		{
			// The total shift equals the overlap, split by coef: 0 moves each button half, 1 moves
			// only the right one and -1 only the left one. Width 100 and gap 60 give change 20:
			// coef 0 moves them -20 and +20, 1 moves the right +40, -1 moves the left -40.
			float currentDistance = RTB1.anchoredPosition.x - RTB0.anchoredPosition.x;
			if (currentDistance >= RTB0.sizeDelta.x) return;

			Vector2 change = new Vector2((RTB0.sizeDelta.x - currentDistance) / 2, 0);
			RTB0.anchoredPosition += change * (coef - 1);
			RTB1.anchoredPosition += change * (coef + 1);
		}

		void Update()
		{
			ChangeTime(Time.deltaTime);
			foreach (CSkillButton button in skillButtons)
			{
				button.ControllerUpdate(curentTimeStore);
			}
		}

		/// <summary>
		/// Each name must match a coroutine method below exactly, since skillPress starts it by
		/// string; types with no case fall back to speed-up.
		/// </summary>
		string getFuncName(E_SKILL_TYPE skillType)
		{
			switch(skillType)
			{
			case E_SKILL_TYPE.E_SKILL_FAST_SPEED:  			return "SKILL_SPEED_UP";
			case E_SKILL_TYPE.E_SKILL_FREEZE: 				return "SKILL_FREEZE";
			case E_SKILL_TYPE.E_SKILL_FAST_RES_GENERATE:	return "SKILL_FAST_RES_GENERATE";
			case E_SKILL_TYPE.E_SKILL_PLUS_RES_3:			return "SKILL_PLUS_RES";
			case E_SKILL_TYPE.E_SKILL_MORE_RES:				return "SKILL_MORE_RES";
			case E_SKILL_TYPE.E_SKILL_PLUS_WORKER:			return "SKILL_ADD_WORKER";
			case E_SKILL_TYPE.E_SKILL_PLUS_RES_6:			return "SKILL_PLUS_MANY_RES";
			case E_SKILL_TYPE.E_SKILL_PLUS_FOOD_1:			return "SKILL_PLUS_FOOD_ONE";
			case E_SKILL_TYPE.E_SKILL_PLUS_WOOD_1:			return "SKILL_PLUS_WOOD_ONE";
			case E_SKILL_TYPE.E_SKILL_PLUS_IRON_1:			return "SKILL_PLUS_IRON_ONE";
			case E_SKILL_TYPE.E_SKILL_PLUS_GOLD_1:			return "SKILL_PLUS_GOLD_ONE";
			case E_SKILL_TYPE.E_SKILL_PLUS_GEMS_1:			return "SKILL_PLUS_GEMS_ONE";
			default: 							return "SKILL_SPEED_UP";
			}
		}

		void skillPress(string f_name,float timeCost)
		{
			if (CInGameAwards.Instance)
				CInGameAwards.Instance.addProgress("ach_magicWand", 1);
			// StartCoroutine with a string finds the method of that name on this component.
			StartCoroutine(f_name);
			ChangeTime(-timeCost);
		}

		public void ChangeTime(float addTime)
		{
			// Keeps the store within 0 to maxTimeStore before setting the slider fill to its share
			// of the maximum.
			curentTimeStore += addTime;
			if (curentTimeStore < 0) curentTimeStore = 0;
			if (curentTimeStore > maxTimeStore) curentTimeStore = maxTimeStore;
			slider.fillAmount = (curentTimeStore / maxTimeStore);
		}
		
		float activeTimeWithBonus(float _time)
		{
			if (!CInGameHeroSkills.Instance)
				return _time;
			// Extends the duration by the hero's percent bonus: 5 seconds with 20 percent gives 6.
			return _time + _time*(CInGameHeroSkills.Instance.skill_bonus_time_percent/100f);
		}

		IEnumerator SKILL_SPEED_UP()
		{
			// Adds 1.2 speed for the bonus-adjusted duration and then takes it back, so presses
			// that overlap stack and unwind one by one.
			CUnitController.Instance.speedUp(1.2f, false);
			yield return new WaitForSeconds(activeTimeWithBonus(SkillActiveTime[(int)E_SKILL_TYPE.E_SKILL_FAST_SPEED]));
			CUnitController.Instance.speedUp(-1.2f, false);
			yield break;
		}

		IEnumerator SKILL_FREEZE()
		{
			float delta = 5f;
			// Moves the level timer by minus 5 seconds.
			CLevelTiming.Instance.ChangeCurentTimer(-delta);
			yield break;
		}

		IEnumerator SKILL_RANDOM_RES()
		{
			CLevelController.Instance.AddRandomRes(random_res_position);
			yield break;
		}

		IEnumerator SKILL_ADD_WORKER()
		{
           
			CUnitController.Instance.MagickWorkerSetActiv(true);
			yield return new WaitForSeconds(activeTimeWithBonus(SkillActiveTime[(int)E_SKILL_TYPE.E_SKILL_PLUS_WORKER]));
			CUnitController.Instance.MagickWorkerSetActiv(false);
		}

		
		IEnumerator SKILL_MORE_RES()
		{
			int addCount = 1;
			// The first five base resources each get +1 income for the skill's duration, which,
			// unlike speed-up and worker, is not extended by the hero bonus.
			int[] resourcesSet = new int[]{0,1,2,3,4};
			
			foreach (int resId in resourcesSet)
			{
				CLevelController.Instance.addBonusIncomeResource(ResourceList.BaseResources[resId],addCount);
			}
			yield return new WaitForSeconds(SkillActiveTime[(int)E_SKILL_TYPE.E_SKILL_MORE_RES]);
			
			foreach (int resId in resourcesSet)
			{
				CLevelController.Instance.addBonusIncomeResource(ResourceList.BaseResources[resId],-addCount);
			}
		}
		
		IEnumerator SKILL_PLUS_RES()
		{
			ResourceList newResource = new ResourceList(new int[] { 3, 3, 3, 3, 3 });
			CLevelController.Instance.AddResource(newResource);
			yield break;
		}
		
		IEnumerator SKILL_PLUS_MANY_RES()
		{
			ResourceList newResource = new ResourceList(new int[] { 6, 6, 6, 6, 6 });
			CLevelController.Instance.AddResource(newResource);
			yield break;
		}
		
		IEnumerator SKILL_FAST_RES_GENERATE()
		{
			int addCount = -2;
			// The affected buildings are gathered once, so the same set gets its change undone
			// after the wait.
			List<BuildingResource> buildingsRes = new List<BuildingResource>(5);
			foreach (CUniversalObject obj in CLevelController.Instance.objects_list)
			{
				BuildingResource res = obj.GetComponent<BuildingResource>();
				if (res) buildingsRes.Add(res);
			}
			foreach(BuildingResource bres in buildingsRes)
			{
				// Changes each building's generation time by -2, and by +2 after the wait.
				bres.ChangeGenerateTime(addCount);
			}
			yield return new WaitForSeconds(SkillActiveTime[(int)E_SKILL_TYPE.E_SKILL_FAST_RES_GENERATE]);
			foreach(BuildingResource bres in buildingsRes)
			{
				bres.ChangeGenerateTime(-addCount);
			}
		}
		
		IEnumerator SKILL_PLUS_FOOD_ONE()
		{
			CLevelController.Instance.AddResource(new ResourceList(new[] {5, 0, 0, 0, 0}));		
			yield break;
		}
		
		IEnumerator SKILL_PLUS_WOOD_ONE()
		{
			CLevelController.Instance.AddResource(new ResourceList(new[] {0, 5, 0, 0, 0}));
			yield break;
		}
		
		IEnumerator SKILL_PLUS_IRON_ONE()
		{
			CLevelController.Instance.AddResource(new ResourceList(new[] {0, 0, 5, 0, 0}));		
			yield break;
		}
		
		IEnumerator SKILL_PLUS_GOLD_ONE()
		{
			CLevelController.Instance.AddResource(new ResourceList(new[] {0, 0, 0, 5, 0}));			
			yield break;
		}
		
		IEnumerator SKILL_PLUS_GEMS_ONE()
		{
			CLevelController.Instance.AddResource(new ResourceList(new[] {0, 0, 0, 0, 5}));			
			yield break;
		}

	}
}
