/*
 * Worker that finishes a task after a number of clicks, shown as a filling circle.
 * SetWorkAnimation arms it, each Click moves the target fill, and Update eases the circle toward
 * it. A full circle either finishes the owner's work or triggers its mouse-up and hides this
 * object a frame later.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

namespace game{
public class Clicker : MonoBehaviour, IUniversalWorker {
	private CUniversalObject self;

	public E_PEOPLE_TYPE worker_type {
		get{ return E_PEOPLE_TYPE.E_CLICK; } 
	}

	void Awake(){
		self = transform.parent.GetComponent<CUniversalObject> ();
		if (!self) {
			self = transform.parent.parent.GetComponent<CUniversalObject> ();
		}
	
		Circle = transform.Find ("Circle").GetComponent<Image> ();
		Target = transform.Find ("Target").GetComponent<Image> ();
		Mouse = transform.Find ("Mouse").GetComponent<Image> ();
		setActive (false);
	}

	public void SetWorkAnimation (float animationTime)
	{
		SetWorkAnimation (string.Empty, animationTime);
	}

	public void SetWorkAnimation( string animationName, float animationTime ){
		setActive (true);
		// The click count arrives negated, so animationTime -5 means 5 clicks, and allClick keeps
		// that total.
		needClick = -animationTime;
		allClick = needClick;
		distinationValue = 0f;
		value = 0f;
		Circle.fillAmount = 0f; 
	}

	public void StopWorking (CUniversalObject obj){
		needClick = 0f;
		setActive (false);
		// Pushes value past the target so Update stops.
		value = distinationValue + 1;
	}

	float allClick = 1f;
	float needClick;
	float distinationValue;
	float value;

	Image Circle, Target, Mouse;

	void Update () {
		if (value >= distinationValue) {
			return;
		}
		// The step grows with the remaining gap plus 0.2, so it keeps moving near the target and
		// stops once it passes it. More required clicks make each step smaller.
		value += Time.deltaTime * (distinationValue - value + 0.2f) * 5 / allClick;
		Circle.fillAmount = value;
		// Once value reaches 1 it is at or above any target, so this branch runs once per arming.
		if (value >= 1f) {
					Sprite needShow = self.config.getCurrentStage ().Need.NeedShow;
					if (needShow != null) {
						self.finishWorking(null);
					} else {
						self.OnMouseUp();
						self.GetComponent<Collider2D> ().enabled = false;
						self.StartCoroutine(off());
					}
		}
	}

	IEnumerator off(){
		yield return null;
		gameObject.SetActive (false);
	}

	private void setActive( bool on ){
		Circle.enabled = on;
		Target.enabled = on;
		Mouse.enabled = on;
		if (Mouse.transform.childCount > 0 && Mouse.rectTransform.GetChild (0).GetComponent<Image> ()) {
			Mouse.rectTransform.GetChild (0).GetComponent<Image> ().enabled = on;
		}
	}

	public void Click(){
		if (needClick > 0) {
			needClick--;
			// After 2 of 5 clicks, needClick is 3 and the target becomes 1 - 3/5 = 0.4.
			distinationValue = 1 - needClick / allClick;
			return;
		}
	}

	public void MouseAnim( bool isActiv ){
		GameController.setCursor( isActiv ? CURSOR_TYPE.E_CLICK : CURSOR_TYPE.E_NORMAL );
	}
}
}
