/*
 * Shows inventory items in slots under a panel, each slot holding a sprite and a count.
 * ChangeInventoryObject adds to the slot already showing that sprite, or else claims the first
 * empty slot. A slot whose count falls to zero hides itself and clears its sprite, which frees it
 * for reuse. ShowBubble looks up a slot's description by its sprite's name.
 */
using UnityEngine;
using UnityEngine.UI;

namespace game
{
public class CUIinventory : MonoBehaviour
{
	private static CUIinventory Instance = null;

	public GameObject inventory_panel = null;
	CInventoryUIObject[] inventoryUI_list = null;
	
	
	void OnEnable()
	{
		// The most recently enabled instance receives all static changes.
		Instance = this;
	}
    // Use this for initialization
    void Start()
    {
        // The panel's last two children are not slots.
        inventoryUI_list = new CInventoryUIObject[inventory_panel.transform.childCount - 2];
        for (int i = 0; i < inventoryUI_list.Length; ++i)
        {
            Transform slot = inventory_panel.transform.GetChild(i);
            inventoryUI_list[i] = new CInventoryUIObject(slot.gameObject);
        }
    }
	
	 static public void ChangeInventoryObject(Sprite _sprite, int _count)
	    {
		if(!Instance)
		{
			return;
		}
		
		if(!_sprite)
		{
			return;	
		}

        for (int i = 0; i < Instance.inventoryUI_list.Length; ++i)
        {
            CInventoryUIObject curUIObject = Instance.inventoryUI_list[i];
            // An item is identified by its sprite.
            if (curUIObject.getIconSprite() == _sprite)
            {
                curUIObject.changeCount(_count);
                return;
            }
        }

        // When no slot is free, the change is dropped.
        for (int i = 0; i < Instance.inventoryUI_list.Length; ++i)
        {
            CInventoryUIObject curUIObject = Instance.inventoryUI_list[i];
            if (curUIObject.getIconSprite() == null)
            {
                curUIObject.setIconSprite(_sprite);
                curUIObject.changeCount(_count);
                return;
            }
        }
    }

    public void ShowBubble(int i)
    {
        Sprite icon = inventoryUI_list[i].getIconSprite();
        string description = TextReplaceController.getTextByKey(icon.name);
        BubbleInfo bubble = new BubbleInfo(description, inventoryUI_list[i].getPosition() - new Vector2(1.5f, 0.4f), null, null, 2);
        GetComponent<CBubble>().ShowBubble(bubble);
    }
}

class CInventoryUIObject
{
    GameObject base_image = null;
    Text count_text = null;
    ParticleSystem flash = null;
    Image icon_image = null;
    int count = 0;
    public CInventoryUIObject(GameObject _base_image)
    {
        base_image = _base_image;

        Image[] images = base_image.GetComponentsInChildren<Image>();
        // The icon is taken as the second Image in the slot's hierarchy.
        icon_image = images[1];
        count_text = base_image.GetComponentInChildren<Text>();
        flash = base_image.GetComponentInChildren<ParticleSystem>();

        count = 0;
        setIconSprite(null);
        base_image.SetActive(false);
    }

    public void changeCount(int add)
    {
        count += add;
        // A count is never negative; clearing the sprite lets the empty-slot search reuse this
        // slot.
        if (count <= 0)
        {
            count = 0;
            base_image.SetActive(false);
            setIconSprite(null);
            return;
        }
        count_text.text = count.ToString();
        // Only increases reveal the slot; the flash restarts on every change that leaves a count
        // above zero.
        if (add > 0)
            base_image.SetActive(true);

        flash.Stop();
        flash.Play();
    }

    public Sprite getIconSprite()
    {
        return icon_image.sprite;
    }

    public void setIconSprite(Sprite _sprite)
    {
        icon_image.sprite = _sprite;
    }

    public Vector2 getPosition()
    {
        return base_image.transform.position;
    }
}
}
