/*
 * Browses guide entries for 60 levels, 45 standard and 15 collection, through a fixed set of Text
 * slots shown one group at a time. setCurentIndex is the single selection path: it switches group
 * if needed, moves the pointer and cyan highlight onto the slot, loads that level's screenshot and
 * localized task and strategy texts, plays the book sound and scrolls to the top. Group buttons
 * call moveGroup and slot buttons call SetActivIndexByCurentGroup. Inside a level the list is
 * hidden and the guide opens on the current level.
 */
using UnityEngine;
using UnityEngine.UI;
using game;

public class GuidePanelController : MonoBehaviour {

    public Transform Strings;
    int ColectionLevelCount = 15;
    public AudioClip BookClip;

    UnityEngine.AudioSource audioSource;

    int StandartLevelCount = 45;

    Text[] Texts;

    Text CurentLevel;
    Text GuideTasks;
    Text GuideStrings;
    
    Image ScreenImage;

    RectTransform PointerTransform;

    /// <summary>
    /// curtentIndex starts at 10000 so the first selection is never taken for a repeat; groupIndex
    /// -1 forces the first group change to relabel the slots.
    /// </summary>
    int curtentIndex = 10000, TextsLength, AllCount, groupIndex = -1;

    Button ButtoUp, ButtonDown;
    Scrollbar ScrollbarVertical;

    string Level = "Level";// Ключ для подставновки вместо слова Level слова "Уровень". Словом "Level" обычное название уровней в колодце.

    void Start () {
        audioSource = gameObject.AddComponent<UnityEngine.AudioSource>();
        AllCount = StandartLevelCount + ColectionLevelCount;
        CurentLevel = transform.Find("CurentLevel").GetComponent<Text>();
        ScreenImage = transform.Find("ScreenImage").GetComponent<Image>();
        GuideTasks = Strings.Find("task_body").GetComponent<Text>();
        GuideStrings = Strings.Find("strategy_body").GetComponent<Text>();
        Transform levels = transform.Find("Levels");
        Texts = levels.GetComponentsInChildren<Text>();
        PointerTransform = levels.Find("Pointer").GetComponent<RectTransform>();
        ButtoUp = levels.Find("ButtonUP").GetComponent<Button>();
        ButtonDown = levels.Find("ButtonDown").GetComponent<Button>();
        // The pointer's position is saved here and restored after the first selection, undoing the
        // moves that setCurentIndex makes.
        Vector2 anchorVector = PointerTransform.anchoredPosition;
        TextsLength = Texts.Length;
        ScrollbarVertical = gameObject.GetComponentInChildren<ScrollRect>().verticalScrollbar;
        Level = TextReplaceController.getTextWithParameter<string>(Level, string.Empty);
        if (CLevelController.Instance) {
            levels.gameObject.SetActive(false);
            int i = GameController.Current_level_number;
            // Level numbers above 1000 are collection levels placed after the 45 standard ones,
            // e.g. 1003 becomes index 47 and 7 becomes 6.
            i = i > 1000 ? i - 1001 + StandartLevelCount : i - 1;
            setCurentIndex(i);
        } else {
            setCurentIndex(0);
        }
        PointerTransform.anchoredPosition = anchorVector;
    }

    void setCurentIndex(int newIndex) {
        if (newIndex < 0)
            return;
        if (newIndex >= AllCount)
            return;
        if (curtentIndex == newIndex)
            return;
        // setGroupIndex parks the pointer far off-screen; the next step puts it back over the
        // chosen slot.
        setGroupIndex(newIndex / TextsLength);
        PointerTransform.anchoredPosition = Texts[newIndex % TextsLength].rectTransform.anchoredPosition;
        CurentLevel.text = Texts[newIndex % TextsLength].text;
        // The old slot is set black before the new one turns cyan, so when both share a slot
        // number the new highlight wins.
        Texts[curtentIndex % TextsLength].color = Color.black;
        Texts[newIndex % TextsLength].color = Color.cyan;
        SetLoadedSprite(newIndex);
        curtentIndex = newIndex;
        CSoundManager.StartSound(this, audioSource, BookClip, 0);
        ScrollbarVertical.value = 1;
    }

    void SetLoadedSprite(int index) {
        // Inverse of the index mapping, e.g. index 47 gives 1000 + 2 + 1 = "1003" and index 10
        // gives "11"; the same name keys the screenshot and both texts.
        string name = (((index/StandartLevelCount) > 0 ? 1000 : 0 ) + index % StandartLevelCount + 1).ToString();
        Sprite curentSprite = ScreenImage.sprite;

        ScreenImage.sprite = Resources.Load<Sprite>(name);

        // The old sprite is released only after the new one is assigned, so the image never points
        // at an unloaded asset.
        if (curentSprite)
            Resources.UnloadAsset(curentSprite);

        GuideTasks.text = TextReplaceController.getTextThroughParametr<string>("ToGuideTask",name);
        GuideStrings.text = TextReplaceController.getTextThroughParametr<string>("ToGuideString", name);
    }

    void setGroupIndex(int newGroupIndex) {
        if (newGroupIndex == groupIndex)
            return;
        PointerTransform.anchoredPosition = new Vector2(float.MaxValue, 0);
        // The highlight stays on the selected level, lit only while its group is shown.
        Texts[curtentIndex % TextsLength].color = curtentIndex / TextsLength == newGroupIndex ? Color.cyan : Color.black;
        groupIndex = newGroupIndex;
        renameAllTexts();
    }

    void renameAllTexts() {
        int levelIndex = groupIndex * TextsLength;
        for (int i = 0; i < TextsLength; i++) {
            // e.g. with 5 slots, group 9 starts at index 45 and its first label is Level + "B" +
            // "1".
            Texts[i].text = Level + ((levelIndex / StandartLevelCount)>0 ? "B" : string.Empty) + (levelIndex % StandartLevelCount + 1).ToString();
            levelIndex++;
        }
    }

    public void SetActivIndexByCurentGroup(int i) {
        // i is the slot within the visible group.
        setCurentIndex(i+groupIndex*TextsLength);
    }

    public void moveGroup(int to) {
        int i = groupIndex + to;
        if (i < 0)
            return;
        // The group count is AllCount divided by the slot count in integers, e.g. 60 / 5 gives
        // groups 0..11.
        if (i >= AllCount/TextsLength)
            return;
        // Each button stays usable only while a further step in its direction exists.
        ButtoUp.interactable = (i - 1) >= 0;
        ButtonDown.interactable = (i + 1) < AllCount / TextsLength;
        setGroupIndex(i);
    }
}
