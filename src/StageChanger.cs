/*
 * Adds a cycling resource bundle to one stage of its object and fills the parent's bubble preview
 * with the resulting change. ChangeStage applies the current bundle and advances the index, and
 * AddBubbleInfo previews the bundle that is due next.
 */
using UnityEngine;
using game;
using UnityEngine.Events;

public class StageChanger : MonoBehaviour
{
    public int StageIndex;
    public ResourceList[] AddResource;

    private int curentResourcesIndex;

    private CUniversalObject self;

    void Awake()
    {
        self = gameObject.GetComponent<CUniversalObject>();

        var parent = transform.parent.GetComponent<CUniversalObject>();
        // The parent must carry a CUniversalObject, whose bubble updates call AddBubbleInfo.
        parent.OnBubbleInfoApdate.AddListener(AddBubbleInfo);
    }

    public void ChangeStage()
    {
        if (AddResource == null)
            return;

        if (AddResource.Length <= 0)
            return;

        var allResources = AddResource[curentResourcesIndex];
        // StageIndex is one-based: StageIndex 1 uses arr_stage[0].
        Stage stage = self.config.arr_stage[StageIndex - 1];

        // Positive amounts go to the stage's income and negative amounts go to its needs.
        stage.Incom.Resources.AddResourceList(allResources.getPositiveValues());
        stage.Need.Resources.AddResourceList(allResources.getNegativeValues());

        // The index wraps, so 3 bundles are applied in the order 0, 1, 2, 0.
        curentResourcesIndex++;
        if (curentResourcesIndex >= AddResource.Length)
            curentResourcesIndex -= AddResource.Length;
    }

    internal void AddBubbleInfo(BubbleInfo bubbleInfo)
    {
        if (AddResource == null || AddResource.Length <= 0)
            return;

        Sprite sprite = null;
        // The loop leaves the bundle's last key as the previewed sprite.
        foreach (var resource in AddResource[curentResourcesIndex])
            sprite = resource.Key;

        bubbleInfo.buildingIncom = sprite;

        int nowCount = self.config.arr_stage[StageIndex - 1].Incom.Resources[sprite];
        int afterCount = nowCount + AddResource[curentResourcesIndex][sprite];

        // Before the stage is reached, the preview runs from 0 up to the current income.
        if (self.config.current_stage < StageIndex)
        {
            afterCount = nowCount;
            nowCount = 0;
        }

        bubbleInfo.afterCount = afterCount;
        bubbleInfo.nowCount = nowCount;
    }
}
