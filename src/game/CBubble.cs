/*
 * Shows a floating info bubble for a game object. ShowBubble fills the title, cost row, income
 * row, hero icons, picture and counters from a BubbleInfo, then parks the bubble at Z 100. Update
 * reveals it once the info's delay has passed, moving it to Z -25 and keeping it inside its
 * parent. hideBubble pushes it to Z -100 and cancels a pending reveal, so visibility is carried by
 * Z while the bubble object stays active. Start must run before ShowBubble, since it caches each
 * row's slots and subscribes so the cost row refreshes whenever resource counts change.
 */
using System.Collections.Generic;
using UnityEngine;

namespace game
{
  public class CBubble : MonoBehaviour
  {
    #region Unity Inspector var

    public GameObject bubble;
    RectTransform bubbleRectTransform;
    public UnityEngine.UI.Text Title;
    public GameObject NeedRow;
    public GameObject IncomeRow;
    public GameObject NowRow;
    public GameObject AfterRow;
    public GameObject LeftRow;
    public UnityEngine.UI.Image Picture;
    public UnityEngine.UI.Image ProgressBar;
    /// <summary>
    /// Indexed by the two numbers packed into BubbleInfo.hero; a null entry hides that hero icon.
    /// </summary>
    public Sprite[] PeopleTypeToSprite;
    public AudioClip BubleStartSound;
    public AudioClip BubleClickSound;
    public AudioClip BubleBadClickSound;
    public AudioClip BubleNeedResourcesSound;
    /// <summary>
    /// ShowBubble uses entries 0 and 1, so the list must hold at least two images.
    /// </summary>
    public List<UnityEngine.UI.Image> HeroImages = new List<UnityEngine.UI.Image>(2);
    AudioSource audioSource = null;

    #endregion

    UnityEngine.UI.Text nowText;
    UnityEngine.UI.Image nowImage;

    UnityEngine.UI.Text afterText;
    UnityEngine.UI.Image afterImage;

    UnityEngine.UI.Text leftText;

    /// <summary>
    /// Starts as an empty info whose needRes is null, so a refresh before the first ShowBubble just
    /// hides the cost row.
    /// </summary>
    BubbleInfo bubbleInfo = new BubbleInfo();
    /// <summary>
    /// Slot lists for the income and cost rows; fillBubbleLine grows them by cloning the last slot
    /// when a row has more entries than slots.
    /// </summary>
    List<UnityEngine.UI.Text> incomeTexts = new List<UnityEngine.UI.Text>();
    List<UnityEngine.UI.Text> needTexts = new List<UnityEngine.UI.Text>();
    List<UnityEngine.UI.Image> incomeImage = new List<UnityEngine.UI.Image>();
    List<UnityEngine.UI.Image> needImage = new List<UnityEngine.UI.Image>();

    /// <summary>
    /// A cost the level can pay is drawn in defaultColor, one it can't in brightColor.
    /// </summary>
    Color defaultColor;
    Color brightColor;
    /// <summary>
    /// Time.time at which the pending bubble is revealed; only meaningful while isTimeSet is true.
    /// </summary>
    float endTime;
    bool isTimeSet = false;
    void Start()
    {
      // The bubble stays active from here on, because showing and hiding are done by moving it
      // along Z.
      bubble.SetActive(true);
      bubbleRectTransform = bubble.GetComponent<RectTransform>();

      // The first Text under each row is left out of the slot list while all images are kept, and
      // fillBubbleLine pairs texts and images by the same index.
      incomeTexts.AddRange(IncomeRow.GetComponentsInChildren<UnityEngine.UI.Text>());
      incomeTexts.RemoveAt(0);
      needTexts.AddRange(NeedRow.GetComponentsInChildren<UnityEngine.UI.Text>());
      needTexts.RemoveAt(0);
      incomeImage.AddRange(IncomeRow.GetComponentsInChildren<UnityEngine.UI.Image>());
      needImage.AddRange(NeedRow.GetComponentsInChildren<UnityEngine.UI.Image>());

      // Each of these rows needs at least two Text children; the second one holds the number.
      nowText = NowRow.GetComponentsInChildren<UnityEngine.UI.Text>()[1];
      afterText = AfterRow.GetComponentsInChildren<UnityEngine.UI.Text>()[1];
      nowImage = NowRow.GetComponentInChildren<UnityEngine.UI.Image>();
      afterImage = AfterRow.GetComponentInChildren<UnityEngine.UI.Image>();

      leftText = LeftRow.GetComponentsInChildren<UnityEngine.UI.Text>()[1];

      // Read before fillBubbleLine ever recolours a text, so these are the prefab's own colours.
      brightColor = needTexts[0].color;
      defaultColor = incomeTexts[0].color;

      CLevelController.Instance.OnResourceCountChange.AddListener(UpdateBuble);

      audioSource = gameObject.AddComponent<AudioSource>();
    }

    public void ShowBubble(BubbleInfo _bubbleInfo)
    {
      // An info without a title is ignored and leaves the current bubble as it was.
      if (_bubbleInfo.title == null)
        return;
      bubbleInfo = _bubbleInfo;
      Title.text = TextReplaceController.getTextByKey(bubbleInfo.title);
      TextReplaceController.setTextParametr(Title);
      // The cost row shows needRes, with needResWithDebuff as the raised amount, and is coloured
      // by affordability. The income row adds the level's bonus and joins entries with ' /' for a
      // choice. A row with nothing to show is hidden.
      NeedRow.SetActive(fillBubbleLine(bubbleInfo.needRes, bubbleInfo.needResWithDebuff, needImage, needTexts, true, false));
      ResourceList incomeWithBonus = CLevelController.Instance.UseAllIncomeResourcesBonus(bubbleInfo.incomRes);
      IncomeRow.SetActive(fillBubbleLine(bubbleInfo.incomRes, incomeWithBonus, incomeImage, incomeTexts, false, bubbleInfo.isChoice));

      // hero packs two indices: the low byte picks the first icon and the rest picks the second,
      // so the default 2 gives indices 2 and 0.
      HeroImages[0].sprite = PeopleTypeToSprite[bubbleInfo.hero % 256];
      HeroImages[1].sprite = PeopleTypeToSprite[bubbleInfo.hero / 256];
      HeroImages[0].gameObject.SetActive(HeroImages[0].sprite != null);
      HeroImages[1].gameObject.SetActive(HeroImages[1].sprite != null);

      Picture.sprite = bubbleInfo.bigSprite;
      Picture.gameObject.SetActive(bubbleInfo.bigSprite != null);
      bubble.GetComponent<UnityEngine.UI.Image>().color = bubbleInfo.extraPanelColor;

      // The before/after counters need a building sprite, and each row then appears only for a
      // count above zero.
      if (_bubbleInfo.buildingIncom) {
        nowImage.sprite = _bubbleInfo.buildingIncom;
        afterImage.sprite = _bubbleInfo.buildingIncom;
        nowText.text = _bubbleInfo.nowCount.ToString();
        afterText.text = _bubbleInfo.afterCount.ToString();
        TextReplaceController.setTextParametr(nowText);
        TextReplaceController.setTextParametr(afterText);
        NowRow.SetActive(_bubbleInfo.nowCount > 0);
        AfterRow.SetActive(_bubbleInfo.afterCount > 0);
      }
      else {
        NowRow.SetActive(false);
        AfterRow.SetActive(false);
      }

      // The bar's grandparent is the whole bar widget; it is shown only when a load callback
      // exists, which Update then polls.
      ProgressBar.transform.parent.parent.gameObject.SetActive(bubbleInfo.getLoad != null);

      LeftRow.SetActive(bubbleInfo.timesLeft > 0);
      leftText.text = bubbleInfo.timesLeft.ToString();

      // With the constructor's default deltaTime of 0.01, the bubble is revealed about 0.01 s
      // later.
      endTime = Time.time + _bubbleInfo.deltaTime;
      isTimeSet = true;

      // Reset to the above-the-point pivot each time, since showBubble may have flipped it below.
      bubbleRectTransform.pivot = new Vector2(0.5f, -0.17f);
      // Z 100 keeps the bubble out of view until Update reveals it.
      bubbleRectTransform.position = new Vector3(bubbleInfo.position.x, bubbleInfo.position.y, 100);
    }

    void UpdateBuble()
    {
      // Only an inactive bubble object is skipped; one hidden by Z still refreshes its last cost
      // row.
      if (!bubble.activeSelf)
      {
        return;
      }

      NeedRow.SetActive(fillBubbleLine(bubbleInfo.needRes, bubbleInfo.needResWithDebuff, needImage, needTexts, true, false));
    }

    void Update()
    {
      // Polled every frame, even before the reveal, so the bar already shows the current load when
      // the bubble appears.
      if (bubbleInfo.getLoad != null)
      {
        UpdateProgresBar();
      }
      if (!isTimeSet)
        return;
      // The reveal fires once, because isTimeSet is cleared right after it.
      if (Time.time < endTime)
        return;
      showBubble();
      isTimeSet = false;
    }

    void UpdateProgresBar()
    {
      ProgressBar.fillAmount = bubbleInfo.getLoad();
    }

    void showBubble()
    {
      // Re-applies the info's position first, so the anchoredPosition read next is the unclamped
      // one.
      bubbleRectTransform.position = new Vector3(bubbleInfo.position.x, bubbleInfo.position.y, -25);

      Vector2 newPosition = bubbleRectTransform.anchoredPosition;
      // The limits are half the parent's size: for example, a 1920 by 1080 parent gives ±960 and
      // ±540.
      Vector2 maxBubblePosition = bubble.transform.parent.GetComponent<RectTransform>().sizeDelta / 2;
      // If the bubble's top plus a 15-unit margin would reach the parent's upper limit, the pivot
      // is flipped so the bubble hangs below the point instead.
      if (newPosition.y + bubbleRectTransform.sizeDelta.y + 15 >= maxBubblePosition.y)
      {
        bubbleRectTransform.pivot = new Vector2(0.5f, 1.17f);
      }

      // Keeps the horizontal centre far enough in for half the bubble's width to fit. With a
      // parent half width of 960 and a bubble width of 400, maxX is 760, so x 900 becomes 760 and
      // x -900 becomes -760.
      float maxX = maxBubblePosition.x - bubbleRectTransform.sizeDelta.x / 2;
      if (newPosition.x > maxX)
      {
        newPosition.x = maxX;
      }
      else
      if (newPosition.x < -maxX)
      {
        newPosition.x = -maxX;
      }
      bubbleRectTransform.anchoredPosition = newPosition;
    }

    public void hideBubble()
    {
      // Keeps x and y. Clearing isTimeSet stops a pending reveal from bringing the bubble back.
      bubbleRectTransform.position = new Vector3(bubbleRectTransform.position.x, bubbleRectTransform.position.y, -100);
      isTimeSet = false;
    }

    public bool isBubbleVisible()
    {
      // Only showBubble brings it forward to Z -25; hidden (-100) and pending (100) are not.
      return bubble.activeSelf && Mathf.Abs(bubbleRectTransform.position.z + 25) < 1;
    }

    /// <summary>
    /// Fills one row's slots from res and returns whether any slot is shown. resWithBonus supplies
    /// the '+N' beyond each base amount, isChangeColor colours counts by whether the level has
    /// enough, and isChoice appends ' /' to every shown entry but the last. Each list must hold at
    /// least one slot, since extra slots are cloned from the last one.
    /// </summary>
    bool fillBubbleLine(ResourceList res, ResourceList resWithBonus, List<UnityEngine.UI.Image> images, List<UnityEngine.UI.Text> texts, bool isChangeColor, bool isChoice)
    {
      if (res == null)
      {
        return false;
      }
      int slotCount = System.Math.Min(images.Count, texts.Count);
      int index = 0;
      foreach (KeyValuePair<Sprite, int> pair in res)
      {
        if (index >= slotCount)
        {
          // Clones sit under the same parent as the slot they copy and stay in the lists for later
          // calls.
          images.Add(Instantiate(images[slotCount - 1], images[slotCount - 1].transform.parent));
          texts.Add(Instantiate(texts[slotCount - 1], texts[slotCount - 1].transform.parent));
          slotCount++;
        }

        // Zero or negative amounts and resources not meant to be shown take no slot, so index
        // counts shown entries only.
        if (pair.Value <= 0)
        {
          continue;
        }

        if (!ResourceList.isNeedShow(pair.Key))
          continue;

        // For example, a base of 3 with 5 after the bonus shows '3+2'; a bonus of zero or less
        // shows just '3'.
        int addCount = resWithBonus[pair.Key] - pair.Value;
        if (addCount <= 0)
        {
          texts[index].text = pair.Value.ToString();
        }
        else
        {
          texts[index].text = pair.Value.ToString() + "+" + addCount;
        }
        TextReplaceController.setTextParametr(texts[index]);
        images[index].sprite = pair.Key;
        if (isChangeColor)
        {
          bool isEnough = CLevelController.Instance.EnoughResource(pair.Key, pair.Value);
          texts[index].color = isEnough ? defaultColor : brightColor;
        }
        index++;
      }
      // Slots past the last filled one are hidden, including any left over from a longer earlier
      // list.
      for (int hideIndex = 0; hideIndex < slotCount; hideIndex++)
      {
        bool enabe = hideIndex < index;
        images[hideIndex].gameObject.SetActive(enabe);
        texts[hideIndex].gameObject.SetActive(enabe);
      }
      if (!isChoice)
      {
        return index != 0;
      }
      // For example, three shown entries '2', '1', '4' become '2 /', '1 /', '4'.
      for (int truncateIndex = 0; truncateIndex < index - 1; truncateIndex++)
      {
        texts[truncateIndex].text = texts[truncateIndex].text + " /";
      }
      return index != 0;
    }

    internal void NeedResourcesSound()
    {
      CSoundManager.StartSound(this, audioSource, BubleNeedResourcesSound);
    }

    public void ClickSound()
    {
      CSoundManager.StartSound(this, audioSource, BubleClickSound);
    }
    public void BadClickSound()
    {
      CSoundManager.StartSound(this, audioSource, BubleBadClickSound);
    }
  }
  /// <summary>
  /// Everything one bubble shows; a default-constructed one has a null title, so ShowBubble ignores
  /// it.
  /// </summary>
  public class BubbleInfo
  {
    public string title;
    public Vector2 position;
    public ResourceList needRes;
    public ResourceList incomRes;
    public bool isChoice;
    /// <summary>
    /// Two sprite indices packed as low + high * 256 into PeopleTypeToSprite.
    /// </summary>
    public int hero;
    public Sprite bigSprite;
    public Sprite buildingIncom;
    public int nowCount;
    public int afterCount;
    public int timesLeft;
    /// <summary>
    /// Seconds from ShowBubble to the reveal.
    /// </summary>
    public float deltaTime;
    public float complet;
    public Color extraPanelColor;
    public ResourceList needResWithDebuff;
    /// <summary>
    /// Returns the progress bar fill; null hides the bar.
    /// </summary>
    public GetLoad getLoad;

    public BubbleInfo()
    {
    }
    /// <summary>
    /// Defaults: hero 2 shows sprites 2 and 0, the reveal comes after 0.01 s, the panel is white
    /// and there are no building counters.
    /// </summary>
    public BubbleInfo(string _title, Vector2 _position, ResourceList _needRes = null, ResourceList _incomRes = null, int _hero = 2, Sprite _bigSprite = null)
    {
      title = _title;
      position = _position;
      needRes = _needRes;
      incomRes = _incomRes;
      hero = _hero;
      bigSprite = _bigSprite;

      buildingIncom = null;
      nowCount = 0;
      afterCount = 0;
      deltaTime = 0.01f;
      complet = -1;
      extraPanelColor = Color.white;

      // Starts as the same list as the cost, so no '+N' appears on costs until a caller assigns a
      // different list.
      needResWithDebuff = _needRes;

      getLoad = null;
    }
  };
}
