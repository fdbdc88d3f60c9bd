/*
 * Freezes game time on Awake and fills in the episode, level and goal texts at Start. ClosePanel
 * hides the panel and starts the parent CDialog with the level's dialog settings; it does not
 * reset Time.timeScale.
 */
using game;
using UnityEngine;
using UnityEngine.UI;

public class StartPanel : MonoBehaviour
{
    void Awake()
    {
        Time.timeScale = 0;
    }

    void Start()
    {
        Transform content = transform.Find("content");

        int levelNumber = GameController.Current_level_number;
        content.Find("Episode").GetComponent<Text>().text = TextReplaceController.getTextWithParameter("Episode", levelNumber);
        content.Find("Level_text").GetComponent<Text>().text = TextReplaceController.getTextThroughParametr("ToLevelString", levelNumber);
        
        Transform goalsParent = content.Find("Goals");
        var objectives = CLevelConfig.Instance.objectives;
        int index = 0;
        int i = 0;
        
        // Only children whose name contains "goal" count, and they take objectives in child order.
        // With 4 such children and 2 objectives, the first two are filled and the last two are
        // hidden.
        while (index < goalsParent.childCount)
        {
            Transform goal = goalsParent.GetChild(index);
            if (goal.name.Contains("goal"))
            {
                if (objectives.Count > i)
                {
                    // Runs of four spaces are removed from dict_text before it is used as the text
                    // key.
                    goal.GetComponent<Text>().text = TextReplaceController.getTextWithParameter(objectives[i].dict_text.Replace("    ", string.Empty), objectives[i].need_count);
                }
                else
                {
                    goal.gameObject.SetActive(false);
                }

                i++;
            }

            index++;
        }
    }

    public void ClosePanel()
    {
        gameObject.SetActive(false);
        transform.parent.GetComponent<CDialog>().MainStart(
            CLevelConfig.Instance.DialogSprites,
            CLevelConfig.Instance.DialogImage,
            CLevelConfig.Instance.dialog_key,
            CLevelConfig.Instance.dialog_left_first);
    }
}
