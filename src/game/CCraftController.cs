/*
 * Builds and runs the craft panel. LevelControlAwake makes one button per craft config taken from
 * the level's CLevelConfig, then hides the panel. While the panel is enabled the game is paused
 * through Time.timeScale, and each opening and each craft refreshes every button's have/need
 * counts and whether it can be pressed. Pressing a button spends the cost and adds CraftCount of
 * the item to the level's resources. LevelControlAwake has to run before the panel is next
 * enabled, since the refresh reads the lists it builds.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
  public class CCraftController : MonoBehaviour
  {
    public CraftButton craft_button_prefrab;
    /// <summary>
    /// Not read anywhere.
    /// </summary>
    private Vector3 offset = new Vector3(-1.7f, -0.7f);
    private List<CCraftConfig> craft_objects = null;
    private List<CraftButton> buttons = null;

    public static CCraftController Instance { get; private set; }
    /// <summary>
    /// Reads the shared Instance rather than this object.
    /// </summary>
    public bool panel_visible
    {
      get
      {
        return Instance.gameObject.activeSelf;
      }
    }

    public void LevelControlAwake()
    {
      Instance = this;
      craft_objects = FindObjectOfType<CLevelConfig>().craft_objects;
      buttons = new List<CraftButton>();
      Transform holder = gameObject.transform.Find("buttons_holder");
      for( int object_index = 0; object_index < craft_objects.Count; ++object_index )
      {
        CCraftConfig craft_object = craft_objects[object_index];
        CraftButton button = Instantiate(craft_button_prefrab);
        buttons.Add(button);
        button.GetComponentInChildren<Button>().gameObject.name = "craft_button_" + craft_object.CraftTitle;

        button.transform.SetParent( holder );
        button.transform.localScale = new Vector3( 1,1,1 );
        button.transform.localPosition = Vector3.zero;
        
        button.CraftImage.sprite = craft_object.Sprite;

        // Each new button is moved to the front, so buttons appear in reverse config order.
        button.transform.SetAsFirstSibling();
        button.CraftName.text = TextReplaceController.getTextByKey(craft_object.CraftTitle);
        Text countText = button.Self.GetComponentInChildren<Text>();
        countText.text = TextReplaceController.getText(countText.text);
        int counter = 0;
        // Cost icons fill the first slots in NeedObject order, and the remaining slots are hidden
        // below. A cost can't have more entries than the button has ResImages.
        foreach( KeyValuePair<Sprite, int> pair in craft_object.NeedObject )
        {
          button.ResImages[counter].sprite = pair.Key;
          ++counter;
        }
        while( counter < button.ResImages.Length )
        {
          button.ResImages[counter].gameObject.SetActive( false );
          button.ResTexts[counter].gameObject.SetActive( false );
          ++counter;
        }

        // A copy per iteration; without it the lambda would capture the shared loop variable and
        // see its final value.
        int craft_index = object_index;
        button.Self.onClick.AddListener( () => { pressCreateObjectButton( craft_index ); } );
      }
      calculateAllCraftObjects();
      // Hides the panel; if it was active, OnDisable also restores normal time.
      gameObject.SetActive(false);

    }
    #region Unity functions
    void OnDisable()
    {
      Time.timeScale = 1;
    }

    void OnEnable()
    {
      // The game stands still while the panel is open.
      Time.timeScale = 0;
      calculateAllCraftObjects();
    }
    #endregion

    private void calculateAllCraftObjects()
    {
      for( int index = 0; index < craft_objects.Count; ++index )
      {
        calculateCraftObject( index );
      }
    }
    
    private void calculateCraftObject( int index )
    {
        CCraftConfig craft_object = craft_objects[index];
        CraftButton button = buttons[index];

        int counter = 0;
        foreach( KeyValuePair<Sprite, int> pair in craft_object.NeedObject )
        {
          int needCount = pair.Value;
          int isCount = CLevelController.Instance.getInventoryObjectCount( pair.Key );
          // The shown count is capped at the need: 7 owned of 3 shows '3/3' in black, and 1 of 3
          // shows '1/3' in red.
          isCount = Mathf.Min( isCount, needCount );
          button.ResTexts[counter].color = isCount < needCount ? Color.red : Color.black;
          button.ResTexts[counter].text = isCount.ToString() + '/' + needCount.ToString();
          ++counter;
        }

        button.Self.interactable = CLevelController.Instance.EnoughResources( craft_object.NeedObject, false );
    }
      public void pressCreateObjectButton( int index )
      {
        // Out-of-range indices are ignored.
        if( index < 0 || index >= craft_objects.Count )
        {
          return;
        }
        CCraftConfig craft_object = craft_objects[index];

        // Only when this check reports true are award progress and the crafted item added.
        if( CLevelController.Instance.EnoughAndConsiderPrice( craft_object.NeedObject ) == false )
        {
          return;
        }
        CInGameAwards.Instance.addProgress( "craft_ready", 1 );

        ResourceList resource = new ResourceList();
        resource.Add(craft_objects[index].Sprite, craft_objects[index].CraftCount);
        CLevelController.Instance.AddResource( resource );

        calculateAllCraftObjects();
      }

    }
}
