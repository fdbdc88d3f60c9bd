/*
 * Level-selection diary: a column of level labels shown in groups of TextsLength, with up and down
 * buttons and a right panel showing the chosen level's name, texts and picture. Start finds the
 * first level without a medal, moves to its group and opens its page. Levels above that one cannot
 * be selected.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using game;

public class MapDiary : MonoBehaviour
{
    public AudioClip BookClip;
    private AudioSource audioSource;

    private Button ButtoUp;
    private Button ButtonDown;
    private Text[] Texts;
    private int maxIndex;
    private int curentIndex;

    int TextsLength;

    int StandartLevelCount = 45;

    private string Level = "Level";

    private int groupIndex = -1;

    void Start()
    {
        audioSource = gameObject.AddComponent<AudioSource>();

        Transform levels = transform.Find("Levels");
        Texts = levels.GetComponentsInChildren<Text>();
        ButtoUp = levels.Find("ButtonUP").GetComponent<Button>();
        ButtonDown = levels.Find("ButtonDown").GetComponent<Button>();
        TextsLength = Texts.Length;

        Level = TextReplaceController.getTextWithParameter( Level, string.Empty );

        int max = StandartLevelCount;

        // maxIndex becomes the first level without a medal, the one to play next, or max when all
        // have medals.
        maxIndex = max;
        for (int i = 1; i <= max; i++)
        {
            // A saved medal above 0 marks a level as done.
            int medalVal = CProfileManager.getProperty( "level" + i + "_medal" );

            if ( medalVal > 0 )
                 continue;

            maxIndex = i;
            break;
        }

        // Cheat mode enable
        if ( GameController.isMapCheats )
        {
            maxIndex = max;
        }

        // groupIndex starts at -1, so this lands on group (maxIndex - 1) / TextsLength; e.g.
        // maxIndex 12 with 5 labels reaches group 2, which shows levels 11 to 15.
        moveGroup( ( maxIndex - 1 ) / TextsLength + 1 );

        openPageByIndex( maxIndex ); 
    }

    public void SetActivIndexByCurentGroup( int i )
    {
        // i is the zero-based label position within the current group.
        openPageByIndex( i + groupIndex * TextsLength + 1 );
    }

    private void setGroupIndex(int index)
    {
        if ( index == groupIndex )
        {
            return;
        }

        groupIndex = index;
        renameAllTexts();
    }

    private void renameAllTexts()
    {

        int index = groupIndex * TextsLength;

        for ( int i = 0; i < TextsLength; i++ )
        {
            // index is zero-based. From 45 on, the label gets an "A" and the numbering wraps; e.g.
            // index 47 reads "A3". Only labels with index < maxIndex are clickable, which includes
            // level maxIndex itself.
            Texts[ i ].text = Level + ( ( index / StandartLevelCount > 0 ) ? "A" : string.Empty ) + ( index % StandartLevelCount + 1 ).ToString();
            Texts[ i ].GetComponent<Button>().interactable = index < maxIndex;

            index++;
        }
    }

    private void openPageByIndex(int index)
    {
        // Only levels 1 to maxIndex open.
        if (index > maxIndex || index <= 0)
        {
            return;
        }

        CSoundManager.StartSound( this, audioSource, BookClip, 0f );

        openPage(index);
    }

    private void openPage( int number )
    {
        // The third text is left unchanged.
        Text[] texts = transform.Find("TailsRightPanel").GetComponentsInChildren<Text>(true);
        texts[0].text = TextReplaceController.getLevelName( number );
        texts[1].text = TextReplaceController.getTextThroughParametr( "ToLevelString", number );
        texts[3].text = TextReplaceController.getTextThroughParametr( "ToLevelTask", number );

        transform.Find("TailsRightPanel").GetComponentInChildren<Image>(true).sprite = CLevelsConfig.Instance.getDiaryPage( number ).Photo;
    }

    // to - is direction of movement by 1 step for now
    public void moveGroup( int to )
    {
        int newIndex = groupIndex + to;

        if (newIndex < 0 )
        {
            return;
        }

        // Groups 0 to maxIndex / TextsLength are accepted. The down button is enabled only below
        // group (maxIndex - 1) / TextsLength; e.g. maxIndex 10 with 5 labels disables it at group
        // 1.
        if ( newIndex > maxIndex / TextsLength )
        {
            return;
        }

        ButtoUp.interactable = newIndex > 0;
        ButtonDown.interactable = newIndex < ( maxIndex - 1 ) / TextsLength;

        setGroupIndex(newIndex);
    }
}
