/*
 * Holds one investigation's data: its texts, photo, required resources and reward sprite.
 * LocalizeAllText swaps each text key for its localized text in place, so after one call the
 * fields hold text rather than keys.
 */
using UnityEngine;

namespace game{
	public class CInvestigation : MonoBehaviour {
		public string Name;
		public Sprite Photo;
		public string MainText;

		public ResourceList NeedRes;
		public  string NeedNotBaseResName;

		public Sprite Incom;
		public string DarkIncomText;
		public string BrightIncomText;
		public Sprite IncomImage;

		public string FinalText;

		public bool isPhoto;

		public void LocalizeAllText(){
			Name = TextReplaceController.getTextByKey (Name);
			MainText = TextReplaceController.getTextByKey (MainText);
			NeedNotBaseResName = TextReplaceController.getTextByKey (NeedNotBaseResName);
			FinalText = TextReplaceController.getTextByKey (FinalText);
			DarkIncomText = TextReplaceController.getTextByKey (DarkIncomText);
			BrightIncomText = TextReplaceController.getTextByKey (BrightIncomText);
		}
	}
}
