/*
 * Pages through the guide texts for the current level while pausing game time. Start looks up
 * numbered localized strings built from the scene name, hides the Loups markers that have no text,
 * greys the rest and shows the first page. GoNext and GoPriv step through the pages, and OnOff
 * toggles the panel; enabling it sets timeScale to 0 and disabling sets it back to 1.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections.Generic;
using game;

public class GuideController : MonoBehaviour {

    public Text IndexText;
    public Text CurentText;
    public List<Image> Loups;
    public Color InactivColor;
    int curentIndex = 0;
    List<string> texts = new List<string>(12);
	void Start () {
        // Drops the first six characters of the scene name, which must be at least that long or
        // Remove throws.
        string levelNumber = SceneManager.GetActiveScene().name.Remove(0, 6);
        string key = "G" + levelNumber + "_str_";
        for (int i = 1; i <= Loups.Count; i++) {
            string text = TextReplaceController.getTextByKey(key + i);
            // A result that still contains the key counts as missing and ends the list, so pages
            // must be numbered from 1 without gaps.
            if (text.Contains(key)) break;
            texts.Add(text);
        }
        for (int i = texts.Count; i < Loups.Count; i++) {
            Loups[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < texts.Count; i++) {
            Loups[i].color = InactivColor;
        }
        setCurentIndex(0);
    }

    public void OnOff() {
        gameObject.SetActive(!gameObject.activeSelf);
    }

    void OnEnable() {
        Time.timeScale = 0;
    }

    void OnDisable() {
        Time.timeScale = 1;
    }

    /// <summary>
    /// Out-of-range indices are ignored, so stepping past either end does nothing, and with no
    /// texts nothing is shown.
    /// </summary>
    void setCurentIndex(int i) {
        if (i < 0)
            return;
        if (i >= texts.Count)
            return;
        Loups[curentIndex].color = InactivColor;
        Loups[i].color = Color.white;
        curentIndex = i;
        CurentText.text = texts[i];
        // e.g. i = 2 with five texts shows "3/5".
        IndexText.text = (i + 1).ToString() + '/' + texts.Count;
    }

    public void GoNext() {
        setCurentIndex(curentIndex+1);
    }

    public void GoPriv() {
        setCurentIndex(curentIndex-1);
    }
	
	void Update () {
        
	}
}
