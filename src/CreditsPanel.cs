/*
 * Builds a credits list from the localized strings whose key contains "authors" and scrolls it
 * upward forever. The first two strings go into the existing header and body Text objects. Each
 * later string is cloned from one of those two, with a spacer placed before every header.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using game;

public class CreditsPanel : MonoBehaviour
{
    public Text HeaderText;
    public Text BodyText;
    public Transform space;
    RectTransform textParent;
    // Use this for initialization
    void Start()
    {
        textParent = HeaderText.transform.parent.GetComponent<RectTransform>();
        var authors = TextReplaceController.getStringsContains("authors");
        if (authors.Length < 2)
            return;

        List<Text> texts = new List<Text>(authors.Length);
        texts.Add(HeaderText);
        texts.Add(BodyText);
        // The list already holds two entries, so index i here matches authors[i].
        for (int i = 2; i < authors.Length; i++)
        {
            bool isHeader = !isFullName(authors[i]);
            var prefab = isHeader ? HeaderText : BodyText;
            if (isHeader)
            {
                Instantiate(space, textParent);
            }
            texts.Add(Instantiate(prefab, textParent));
            texts[i].text = authors[i];
        }

        HeaderText.text = authors[0];
        BodyText.text = authors[1];
    }

    /// <summary>
    /// A string counts as a full name when its first space is followed by an uppercase letter:
    /// "Anna Smith" passes, while "Lead artist" fails on the lowercase "a" and "Level 2" fails on
    /// the digit.
    /// </summary>
    bool isFullName(string str)
    {
        int idx = str.IndexOf(' ');
        if (idx < 0 || idx + 1 >= str.Length)
            return false;
        char letter = str[idx + 1];
        if (char.IsDigit(letter))
            return false;
        return char.ToUpper(letter) == letter;
    }

    // Update is called once per frame
    void Update()
    {
        if (textParent.anchoredPosition.y > textParent.sizeDelta.y)
        {
            textParent.anchoredPosition = Vector2.zero;
        }
        textParent.anchoredPosition += new Vector2(0, Time.deltaTime * 100);
    }
}
