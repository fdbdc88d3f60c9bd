/*
 * Inspector data for one craftable item: its cost, title key, sprite and yield per craft.
 */
using UnityEngine;
using UnityEngine.UI;

namespace game
{
  [System.Serializable]
  public class CCraftConfig : MonoBehaviour
  {
    public ResourceList NeedObject;
    public string CraftTitle;
    public Sprite Sprite;
    public int CraftCount = 1;
    public int MaxCraftCount;
  }
}
