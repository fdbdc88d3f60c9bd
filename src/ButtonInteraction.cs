/*
 * Lets the player choose which resource a building produces from a popup of buttons. OnEnable
 * registers bubble info and turns on click redirection on the CUniversalObject. It pads the worker
 * types and gives each button and each "Res" sprite the resource keys in order. It then hides the
 * popup. A mouse-up opens the popup. Picking a button replaces the stage income with that one
 * resource, sets the first worker's type, and then runs the object's own OnMouseUp with
 * redirection briefly off before closing.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using game;

public class ButtonInteraction : MonoBehaviour
{
    [SerializeField]
    ResourceList Resourses = new ResourceList();

    [SerializeField]
    Transform ButtonsParent;

    [SerializeField]
    List<E_PEOPLE_TYPE> WorkersTypes = new List<E_PEOPLE_TYPE>();

    private CUniversalObject self;
    private Sprite startSprite;
    private int startCount;

    void Start()
    {
    }
    void OnEnable()
    {
        if (!enabled) return;
          
        self = gameObject.GetComponent<CUniversalObject>();
        self.OnBubbleInfoApdate.AddListener(AddSelfBubbleInfo);
        self.isClickRedirect = true;

        // Resources with no listed worker type default to E_WORKER, which keeps
        // WorkersTypes[index] in range in ButtonClick.
        while (WorkersTypes.Count < Resourses.Count)
        {
            WorkersTypes.Add(E_PEOPLE_TYPE.E_WORKER);
        }
        // After the loop, startSprite holds the last key that was enumerated.
        foreach (var s in self.config.getCurrentStage().Incom.Resources.Keys)
        {
            startSprite = s;
        }

        startCount = self.config.getCurrentStage().Incom.Resources[startSprite];

        var j = 0;
        foreach (var button in ButtonsParent.GetComponentsInChildren<Button>())
        {
            // The counter is copied so that each listener captures its own index instead of the
            // final value of j.
            var i = j;
            button.onClick.AddListener(() => ButtonClick(i));
            // The second Image found under the button is used as its icon, and the j-th button
            // gets the j-th resource key, so there must be no more buttons than resources.
            button.GetComponentsInChildren<Image>()[1].sprite = Enumerable.ElementAt(Resourses.Keys, j);
            j++;
        }

        j = 0;
        var mainImage = transform.Find("main_image");
        for (int i = 0; i < mainImage.childCount; i++)
        {

            // Only children whose name contains "Res" receive sprites, counted separately from the
            // buttons.
            if (!mainImage.GetChild(i).name.Contains("Res")) continue;
            mainImage.GetChild(i).GetComponent<SpriteRenderer>().sprite =  Enumerable.ElementAt(Resourses.Keys, j);
            j++;
        }

        Cancel();
    }

    void OnMouseUp()
    {
        if (!enabled) return;
        // The click is ignored while the object's V-marker state is above 0. Disabling the
        // collider stops further mouse-ups until Cancel turns it back on.
        if (self.getVMarkerState() > 0) return;
        GetComponent<Collider2D>().enabled = false;
        ButtonsParent.gameObject.SetActive(true);
    }

    public void Cancel()
    {
        if (!enabled) return;
        GetComponent<Collider2D>().enabled = true;
        ButtonsParent.gameObject.SetActive(false);
    }

    public void ButtonClick(int index)
    {
        if (!enabled) return;
        setSpriteToIncom(Resourses.ElementAt(index));
        setWorkerToState(WorkersTypes[index]);
        // Redirection is off only for this one call to the object's OnMouseUp, which then sees the
        // income and worker just set.
        self.isClickRedirect = false;
        self.OnMouseUp();
        self.isClickRedirect = true;
        Cancel();
    }

    private void setWorkerToState(E_PEOPLE_TYPE type)
    {
        var workers = self.config.getCurrentStage().Workers;
        // The first worker is read, changed and written back, so the change holds even if the
        // entries are value types.
        var worker = workers[0];
        worker.workerType = type;
        workers[0] = worker;
    }

    private void setSpriteToIncom(KeyValuePair<Sprite, int> keyValue)
    {
        var resources = self.config.getCurrentStage().Incom.Resources;
        // Clearing first leaves the chosen resource as the only income entry.
        resources.Clear();
        resources.AddResource(keyValue.Key, keyValue.Value);
    }

    void AddSelfBubbleInfo(BubbleInfo bubbleInfo)
    {
        bubbleInfo.incomRes = new ResourceList();
        bubbleInfo.incomRes.AddResourceList(Resourses);
        bubbleInfo.isChoice = true;
    }
}
