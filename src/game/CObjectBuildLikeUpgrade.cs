/*
 * Lets the building on this GameObject be upgraded by a button a limited number of times. The cap
 * comes from CLevelConfig for upgradeType. Every frame the button becomes interactable only when
 * the current stage's Need is affordable. It stays visible only while the stage index is positive,
 * the stage has no workers and upgrades remain. Uprgade pays the cost, plays a sound, counts the
 * upgrade and adds the stage income with bonuses, then calls finishWorking. At the cap it sets
 * NextStage to -1.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace game
{
	public class CObjectBuildLikeUpgrade : MonoBehaviour
	{
		public Button UpgradeButton;
		public E_UPGRADE_TYPE upgradeType;
		private CUniversalObject self;
		private int curentUpgrade = 0;
		private int maxUpgradeLevel;
		private AudioClip upgrade;

		private void Start()
		{
			self = gameObject.GetComponent<CUniversalObject>();
			// The cap is read once here, so CLevelConfig's Awake must already have set Instance;
			// later changes to the level config are not picked up.
			maxUpgradeLevel = CLevelConfig.Instance.GetUprgadeCountByType(upgradeType);
			reSetButton();
			upgrade = Resources.Load<AudioClip>("Restore_building");
		}

		private void Update()
		{
			if (UpgradeButton != null && UpgradeButton.gameObject.activeSelf)
			{
				ResourceList toPay = self.config.getCurrentStage().Need.Resources;
				UpgradeButton.interactable = CLevelController.Instance.EnoughResources(toPay, false);
			}

			reSetButton();
		}


		public void Uprgade()
		{
			if (curentUpgrade >= maxUpgradeLevel)
			{
				return;
			}

			ResourceList toPay = self.config.getCurrentStage().Need.Resources;
			// When this check fails the method returns before the counter, the sound or the
			// income.
			if (!CLevelController.Instance.EnoughAndConsiderPrice(toPay))
			{
				return;
			}

			self.StartSound(upgrade, 0);

			curentUpgrade++;
			reSetButton();
			// With a cap of 2, the second successful upgrade sets NextStage to -1.
			if (curentUpgrade >= maxUpgradeLevel)
			{
				self.NextStage = -1;
			}

			ResourceList incom = self.config.getCurrentStage().Incom.Resources;

			ResourceList forAdd = CLevelController.Instance.UseAllIncomeResourcesBonus(incom);
			CLevelController.Instance.AddResource(forAdd);
			self.finishWorking(null);
			mouseExitButton();
		}

		private void reSetButton()
		{
			// At stage 0 or below the button's active state is left as it was.
			if (self.config.current_stage <= 0)
			{
				return;
			}

			// The button is offered only for stages with no workers, and is hidden once
			// curentUpgrade reaches the cap.
			if (self.config.getCurrentStage().Workers.Length == 0)
			{
				UpgradeButton.gameObject.SetActive(curentUpgrade < maxUpgradeLevel);
			}
			else
			{
				UpgradeButton.gameObject.SetActive(false);
			}
		}

		public void mouseEnterUpgradeButton()
		{
			Vector3 position = transform.Find("Canvas").position;
			// The bubble is anchored slightly right of and above the child named Canvas.
			position += new Vector3(0.05f, 0.2f);
			Stage toShow = self.config.getCurrentStage();
			CLevelController.Instance.Bubble.ShowBubble(new BubbleInfo("Upgrade_building", position, toShow.Need.Resources, toShow.Incom.Resources, 2, null));
		}

		public void mouseExitButton()
		{
			CLevelController.Instance.gameObject.GetComponent<CBubble>().hideBubble();
		}
	}
}
