/*
 * Keeps one persistent holder that reads the "AwardLevels" XML text resource into a static table
 * mapping each phrase key to a list of integer levels, and answers level lookups from it. Awake
 * keeps the first instance, destroys later copies and fills the table once that instance is kept.
 * getLevelByName can also resolve a key ending in "_b", "_s" or "_g" to the first, second or third
 * level of the base key.
 */
using UnityEngine;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;

public class CAwardLevelsHolder : MonoBehaviour
{
    public static CAwardLevelsHolder Instance = null;

    private string insrustionName = "AwardLevels";
    /// <summary>
    /// Static, so the table is shared by all instances and outlives any single one.
    /// </summary>
    private static Dictionary<string, int[]> levelsDictionary = new Dictionary<string, int[]>();

    void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);

        fillDictionary();
    }

    private void fillDictionary()
    {
        string text = Resources.Load<TextAsset>(insrustionName).text;

        XmlDocument doc = new XmlDocument();
        Debug.Log(text);
        doc.LoadXml(text);
        XmlElement elRoot = doc.DocumentElement;

        foreach (XmlNode phraseNode in elRoot)
        {
            if (phraseNode.Name != "phrase")
                continue;
            if (phraseNode.Attributes.Count < 2)
                continue;


            // Attributes are read by position, not by name: the first is the key and the second
            // the '|'-separated levels, so "1|5|10" becomes {1, 5, 10}; a part that is not an
            // integer makes int.Parse throw.
            string key = phraseNode.Attributes[0].Value;
            string[] lvls = phraseNode.Attributes[1].Value.Split('|');
            int[] nums = new int[lvls.Length];
            for (int i = 0; i < lvls.Length; i++)
                nums[i] = int.Parse(lvls[i]);

            // A repeated key is only logged, and the first entry stays.
            if (levelsDictionary.ContainsKey(key))
                Debug.Log("Double Key:" + key);
            else
                levelsDictionary.Add(key, nums);
        }
    }

    public int getLevelByName(string key)
    {
        if (levelsDictionary.ContainsKey(key))
            return getLevelsByShortName(key)[0];

        // For "win_s" the cut index is 3, ind is 's' and the base key becomes "win", so with
        // levels {1, 5, 10} the result is 5.
        int cut_sim_ind = key.LastIndexOf('_');
        // without '_' there is no letter to cut
        if (cut_sim_ind < 0)
            return -1;
        char ind = key[cut_sim_ind + 1];
        key = key.Remove(cut_sim_ind, key.Length - cut_sim_ind);
        // if after cut dont have value
        if (!levelsDictionary.ContainsKey(key))
            return -1;

        int[] lvls = getLevelsByShortName(key);

        switch (ind)
        {
            case 'b':
                return lvls[0];

            case 's':
                return lvls[1];

            case 'g':
                return lvls[2];
        }
        // Any other suffix letter gives -1, the same value as a missing key.
        return -1;
    }

    public int[] getLevelsByShortName(string key)
    {
        // A missing key yields an empty array rather than null.
        if (!levelsDictionary.ContainsKey(key))
            return new int[0];

        int[] ret;
        levelsDictionary.TryGetValue(key, out ret);
        return ret;
    }
}
