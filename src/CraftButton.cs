/*
 * Holds the image, label, button, cooldown flag and resource icon and text slots for one craft
 * entry.
 */
using UnityEngine;
using UnityEngine.UI;

public class CraftButton : MonoBehaviour
{
	public Image CraftImage;
	public Text CraftName;
	public Button Self;
	public bool isCooldown = false;

	public Image[] ResImages;
	public Text[] ResTexts;
}
