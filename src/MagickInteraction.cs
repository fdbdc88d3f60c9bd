/*
 * Radial button menu for an object carrying a CUniversalObject, which lets the player pick each of
 * several stages at most once. On the first enable it reuses or instantiates buttons, lays them on
 * a circle, wires click and hover events, dims entries already false in ButtonEnable and puts
 * sprites on the "Res" children of main_image. Clicking the object opens the menu. Hovering a
 * button shows that stage's needed and incoming resources. Clicking a button sets the owner's
 * current stage and runs the owner's OnMouseUp, then either restores the old stage or marks the
 * button as used. When every flag is false the component disables itself and sets NextStage to -1.
 * The public methods at the end act on global controllers.
 */
using UnityEngine;
using System.Collections.Generic;
using game;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class MagickInteraction : MonoBehaviour
{
    [SerializeField]
    private Sprite[] sprites;
    [SerializeField]
    private GameObject ButtonsParent;
    [SerializeField]
    private Button ButtonPrefab;
    private CUniversalObject self;

    public AudioClip EnableCurseClip;

    #region Button_object_data
    [SerializeField]
    private float buttonDistance = 42;
    [SerializeField]
    private List<bool> ButtonEnable = new List<bool>();
    private List<Button> Buttons = new List<Button>(4);
    /// <summary>
    /// Holds the first grandchild of each button. Update shows it only while the button is enabled
    /// and the level can afford that stage.
    /// </summary>
    private List<GameObject> ButtonsActivFX = new List<GameObject>( 4 );
    #endregion

    #region ButtonDeclaretion

    private Color defaultColor = Color.white;
    private Color brightColor = Color.red;

    #endregion

    void Start()
    {

    }

    private void OnEnable()
    {
        if (!enabled)
        {
            return;
        }

        // Buttons, listeners and effects are set up on the first enable; a later one only closes the
        // menu.
        if (Buttons.Count > 0)
        {
            Cancel();
            return;
        }

        // The owner is looked up on this object first, then on the parent.
        self = gameObject.GetComponent<CUniversalObject>();
        if (self == null)
        {
            self = transform.parent.GetComponent<CUniversalObject>();
        }
        self.OnBubbleInfoApdate.AddListener(AddSelfBubbleInfo);
        self.isClickRedirect = true;

        // A negative world x scale means the menu would show mirrored, so its local x scale is
        // flipped back.
        if(ButtonsParent.transform.lossyScale.x < 0)
        {
            Vector3 scale = ButtonsParent.transform.localScale;

            scale.x *= -1;
            ButtonsParent.transform.localScale = scale;
        }




        // Existing child buttons are reused in order and keep their own images. Only sprites
        // beyond their count get a new ButtonPrefab instance, whose second Image takes the sprite.
        Buttons.AddRange(ButtonsParent.GetComponentsInChildren<Button>());
        for (int i = 0; i < sprites.Length; i++)
        {
            Button button;

            if (i < Buttons.Count)
            {
                button = Buttons[i];
            }
            else
            {
                button = Instantiate(ButtonPrefab, ButtonsParent.transform);
                Buttons.Add(button);
                button.GetComponentsInChildren<Image>()[1].sprite = sprites[i];
            }

            // Buttons are spread evenly, offset by half a step; e.g. with 4 sprites the angles are
            // 45°, 135°, 225° and 315°, and since x = -sin and y = cos, the first sits upper-left
            // and the rest follow counterclockwise.
            float Angle = (2 * Mathf.PI) / sprites.Length * (i + 0.5f);

            // Buttons whose name contains "Off" keep their placed position.
            if (!button.name.Contains("Off"))
            {
                button.transform.localPosition = (new Vector3(-Mathf.Sin(Angle), Mathf.Cos(Angle))) * buttonDistance;
            }
            // Each closure captures its own copy of the index, not the loop variable that ends at
            // sprites.Length.
            int index = i;
            
            button.onClick.AddListener(delegate { ButtonClick(index); });

            EventTrigger trigger = button.gameObject.AddComponent<EventTrigger>();
            
            EventTrigger.Entry entryEnter = new EventTrigger.Entry();
            entryEnter.eventID = EventTriggerType.PointerEnter;
            entryEnter.callback.AddListener(delegate (BaseEventData data) { OnMouseInButton(index); });
            trigger.triggers.Add(entryEnter);

            EventTrigger.Entry entryExit = new EventTrigger.Entry();
            entryExit.eventID = EventTriggerType.PointerExit;
            entryExit.callback.AddListener(delegate (BaseEventData data) { OnMouseOutButton(); });
            trigger.triggers.Add(entryExit);
        }

        for(int i = 0; i < Buttons.Count; i++)
        {
            // Expects every button to have a child with a child.
            ButtonsActivFX.Add(Buttons[i].transform.GetChild(0).GetChild(0).gameObject);
        }

        for(int i = 0; i < ButtonEnable.Count; i++)
        {
            if (getButtonEnable(i))
            {
                continue;
            }

            // Only the first digit of i replaces X; e.g. i = 12 looks for "enable (1)".
            Transform enableMark = transform.Find("enable (X)".Replace('X', i.ToString()[0]));
            if (enableMark)
            {
                enableMark.gameObject.SetActive(false);
            }

            ColorBlock cb = Buttons[i].colors;
            cb.disabledColor = new Color(0.5f, 0.5f, 0.5f, 0.01f);
            Buttons[i].colors = cb;
        }

        // FinishWorkBy is one-based. This also makes the buttons non-interactable, and it disables
        // the component when no flag is left true.
        for (int i = 0; i < ButtonEnable.Count; i++)
        {
            if (!getButtonEnable(i))
            {
                FinishWorkBy(i + 1);
            }
        }

        // The k-th child of main_image whose name contains "Res" gets sprites[k], in child order.
        int counter = 0;
        Transform mainImage = transform.Find( "main_image" );
        for (int i = 0; i < mainImage.childCount; i++)
        {
            if (!mainImage.GetChild(i).name.Contains("Res"))
            {
                continue;
            }

            mainImage.GetChild(i).GetComponent<SpriteRenderer>().sprite = sprites[counter];
            counter++;
        }

        // The menu starts closed with the resource panel hidden.
        Cancel();
        OnMouseOutButton();
    }

    private void Update()
    {
        for (int i = 0; i < ButtonsActivFX.Count; i++)
        {
            // Stage i of arr_stage belongs to button i, for the FX here and for the hover panel.
            ButtonsActivFX[i].SetActive( getButtonEnable( i ) && CLevelController.Instance.EnoughResources( self.config.arr_stage[i].Need.Resources, false ) );
        }
    }

    private void OnMouseInButton(int index)
    {
        // Hover is ignored on used or non-interactable buttons.
        if (!Buttons[index].interactable)
        {
            return;
        }

        setRes(self.config.arr_stage[index]);
    }

    private void OnMouseOutButton()
    {
        setRes(null);
    }

    /// <summary>
    /// A null stage hides the whole panel. Otherwise it lists the needed resources, and the
    /// incoming resources or, when those are empty, the stage name.
    /// </summary>
    private void setRes(Stage stage)
    {
        Transform resPanel = ButtonsParent.transform.Find("res");
        resPanel.gameObject.SetActive(stage != null);

        if (stage == null)
        {
            return;
        }
        setNeed(stage.Need.Resources);
        if (stage.Incom.Resources.isEmpy())
        {
            setIncom(stage.StageName);
        }
        else
        {
            setIncom(stage.Incom.Resources);
        }
    } 

    /// <summary>
    /// Clears every slot and hides its icon, then puts the localized text in the first slot.
    /// </summary>
    private void setIncom(string text)
    {
        Transform incomPanel = ButtonsParent.transform.Find("res").Find("incom");
        incomPanel.gameObject.SetActive(text != null);
        if (text == null)
        {
            return;
        }

        Text[] texts = incomPanel.GetComponentsInChildren<Text>(true);
        Image[] images = incomPanel.GetComponentsInChildren<Image>(true);

        for (int i = 0; i < texts.Length; i++)
        {
            images[i].gameObject.SetActive(false);
            texts[i].text = string.Empty;
        }

        texts[0].text = TextReplaceController.getTextByKey(text);
    }

    private void setIncom(ResourceList res)
    {
        Transform incomPanel = ButtonsParent.transform.Find("res").Find("incom");
        incomPanel.gameObject.SetActive(res != null);
        if (res == null)
        {
            return;
        }

        Text[] texts = incomPanel.GetComponentsInChildren<Text>(true);
        Image[] images = incomPanel.GetComponentsInChildren<Image>(true);

        // Texts and images are paired by index. The bonus is the converted amount minus the base;
        // e.g. a base of 3 converted to 5 shows "3+2".
        int i = 0;
        ResourceList convertedList = CLevelController.Instance.UseAllIncomeResourcesBonus(res);
        foreach (KeyValuePair<Sprite, int> resource in res)
        {
            images[i].gameObject.SetActive(true);
            images[i].sprite = resource.Key;

            int Bonus = convertedList[resource.Key] - resource.Value;
            if (Bonus > 0)
            {
                texts[i].text = resource.Value.ToString() + "+" + Bonus;
            }
            else
            {
                texts[i].text = resource.Value.ToString();
            }
            i++;
        }

        for (; i < texts.Length; i++)
        {
            images[i].gameObject.SetActive(false);
            texts[i].text = string.Empty;
        }
    }

    private void setNeed(ResourceList res)
    {
        Transform needPanel = ButtonsParent.transform.Find("res").Find("need");

        needPanel.gameObject.SetActive(res != null);
        if (res == null)
        {
            return;
        }


        Text[] texts = needPanel.GetComponentsInChildren<Text>(true);
        Image[] images = needPanel.GetComponentsInChildren<Image>(true);

        int i = 0;
        foreach (KeyValuePair<Sprite, int> resource in res)
        {
            images[i].gameObject.SetActive(true);
            images[i].sprite = resource.Key;
            texts[i].text = resource.Value.ToString();

            bool EnoughRes = CLevelController.Instance.EnoughResource(resource.Key, resource.Value);
            // Amounts the level cannot cover are shown in red.
            texts[i].color = EnoughRes ? defaultColor : brightColor;
            i++;
        }

        for (; i < texts.Length; i++)
        {
            images[i].gameObject.SetActive(false);
            texts[i].text = string.Empty;
        }
    }

    private void OnMouseUp()
    {
        if (!enabled)
        {
            return;
        }

        // Does nothing while the owner's marker state is above 0. A negative current stage
        // disables this component.
        if (self.getVMarkerState() > 0)
        {
            return;
        }

        if (self.config.current_stage < 0)
        {
            enabled = false;
            return;
        }

        // The collider stays off while the menu is open; Cancel turns it back on.
        GetComponent<Collider2D>().enabled = false;
        ButtonsParent.SetActive(true);
    }

    public void Cancel()
    {
        if (!enabled)
        {
            return;
        }

        // Hides the hover panel, re-enables the collider and closes the menu. Does nothing while
        // the component is disabled.
        OnMouseOutButton();
        GetComponent<Collider2D>().enabled = true;
        ButtonsParent.SetActive(false);
    }

    public void ButtonClick(int index)
    {
        if (!enabled)
        {
            return;
        }

        int BufCurentStage = self.config.current_stage;
        // Stage numbers are one-based: button 0 selects stage 1. isClickRedirect is off only for
        // the owner's OnMouseUp call.
        self.config.current_stage = index + 1;
        self.isClickRedirect = false;
        self.OnMouseUp();
        self.isClickRedirect = true;
        Cancel();

        // If the owner's marker state is not above 0 after the click, the previous stage is
        // restored. Otherwise the button is used up.
        if (self.getVMarkerState() <= 0)
        {
            self.config.current_stage = BufCurentStage;
        }
        else
        {
            FinishWorkBy(index + 1);
        }
    }

    /// <summary>
    /// ReplaceCurrentWorkerTypeTo
    /// </summary>
    private void setWorkerToState(E_PEOPLE_TYPE type)
    {
        // The first worker entry is read into a local, changed and stored back, so the change
        // reaches the array even if StageNeedWorker is a value type.
        StageNeedWorker[] workers = self.config.getCurrentStage().Workers;
        StageNeedWorker stageNeedWorker = workers[0];
        stageNeedWorker.workerType = type;
        workers[0] = stageNeedWorker;
    }

    private void setSpriteToIncom(KeyValuePair<Sprite, int> keyValue)
    {
        // Replaces the current stage's incoming resources with that single entry.
        ResourceList resourceList = self.config.getCurrentStage().Incom.Resources;
        resourceList.Clear();
        resourceList.AddResource( keyValue.Key, keyValue.Value);
    }

    private void AddSelfBubbleInfo(BubbleInfo bubbleInfo)
    {
        // The owner's bubble info always gets an empty incoming list.
        bubbleInfo.incomRes = new ResourceList();
    }

    #region ButtonsFuntions

    private bool getButtonEnable(int i)
    {
        if (i >= ButtonEnable.Count)
        {
            return true;
        }

        return ButtonEnable[i];
    }

    public void FinishWorkBy(int index)
    {
        // index is one-based: 1 marks button 0. Indexes past the list are ignored. Once no flag is
        // true, the component disables itself and sets NextStage to -1.
        if (index > ButtonEnable.Count)
        {
            return;
        }

        ButtonEnable[index - 1] = false;
        Buttons[index - 1].interactable = false;

        foreach (bool isEnabled in ButtonEnable)
        {
            if (isEnabled)
            {
                return;
            }
        }

        enabled = false;
        self.NextStage = -1;
    }

    public void AddMagicWorker()
    {
        CUnitController.Instance.AddArtefactWorker();
    }
    
    public void WorkersSpeedUp()
    {
        CUnitController.Instance.speedUp( 0.8f, false );
    }

    public void freezTime(float time)
    {
        // The time is passed negated to the current timer.
        CLevelTiming.Instance.ChangeCurentTimer(-time );
    }

    public void addOneToAllBaseRes()
    {
        foreach(Sprite res in ResourceList.BaseResources)
        {
            CLevelController.Instance.addBonusIncomeResource(res, 1);
        }
    }

    public void UpgradeHero(int type)
    {
        CHero gameHero = CUnitController.Instance.GetHero((E_PEOPLE_TYPE)type);

        // The upgrade count is how many of buttons 0 and 2 are still enabled, so 0 to 2.
        int count = 0;
        if (getButtonEnable(0))
        {
            count++;
        }

        if (getButtonEnable(2))
        {
            count++;
        }

        gameHero.UpgradeHero(count);
    }

    public void EnableCurse()
    {
        // Each call adds a new AudioSource for the clip, then enables every Curse in the scene.
        CSoundManager.StartSound( this, gameObject.AddComponent<AudioSource>(), EnableCurseClip, 0 );
        Curse[] cures = FindObjectsOfType<Curse>();
        foreach(Curse cure in cures)
        {
            cure.SetEnable( true );
        }
    }

    public void DisableCurse()
    {
        Curse[] cures = FindObjectsOfType<Curse>();
        foreach(Curse cure in cures)
        {
            cure.SetEnable( false );
        }
    }

    #endregion
}
