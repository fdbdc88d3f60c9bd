/*
 * Passes a flat or percentage income bonus to the level controller's shared instance, for the
 * resource identified by the Resourse sprite.
 */
using UnityEngine;

public class ResourseProfitChanger : MonoBehaviour {

	public Sprite Resourse;


	public void AddBonusIncomeResource(int count){
		game.CLevelController.Instance.addBonusIncomeResource(Resourse, count);
	}

	public void AddBonusIncomePercent(int persent){
		game.CLevelController.Instance.addBonusIncomeResourcePercent(Resourse, persent);
	}



}
