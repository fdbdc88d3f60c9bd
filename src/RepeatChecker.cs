/*
 * Counts down repeats of a stage on the object's CUniversalObject. Each CheckNextRepeat call uses
 * one repeat and shows what remains as a sprite and as text. While repeats remain, it sends
 * NextStage back to the given stage.
 */
using UnityEngine;
using UnityEngine.UI;

public class RepeatChecker : MonoBehaviour {
	public int RepeatCount;

	public game.CImageHolder TargetImage;

	public Text TargetText;

	private game.CUniversalObject self;

	// Use this for initialization
	void Start () {
		self = gameObject.GetComponent<game.CUniversalObject>();
		self.OnBubbleInfoApdate.AddListener(AddBubbleInfo);
		// Raised here because CheckNextRepeat lowers it again, so Start only refreshes the display
		// and leaves NextStage unchanged.
		RepeatCount++;
		CheckNextRepeat(self.NextStage);
	}
	
	public void SetRepeatCount(int count){
		RepeatCount = count;
	}

	private void AddBubbleInfo(game.BubbleInfo bubbleInfo) {
		if (RepeatCount > 0) {
			bubbleInfo.timesLeft = RepeatCount;
		}

	}

	public void CheckNextRepeat(int repeatStage){
		RepeatCount--;

		if (TargetImage) {
			int countMinusOne = TargetImage.getCount () - 1;
			// The sprite index is capped at the last sprite: 3 sprites and 5 repeats show index 2.
			TargetImage.SetSpriteByIndex (countMinusOne < RepeatCount ? countMinusOne : RepeatCount);
		}

		if (TargetText)
			TargetText.text = RepeatCount.ToString ();

		if (RepeatCount > 0) {
			self.NextStage = repeatStage;
		}
	}


}
