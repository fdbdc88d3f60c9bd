using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace game
{
    /// <summary>
    /// Texts of the current language, read from assets/strings/&lt;language&gt;.xml: a root holding
    /// `&lt;phrase key="..." text="..."/&gt;` entries. A key missing from the table comes back as
    /// itself. "#p" in a text stands for a parameter, and "%key%" inside a text is replaced with
    /// that key's text.
    /// </summary>
    public static class TextReplaceController
    {
        const string stringsPath = "assets/strings/";
        const string parameterMark = "#p";
        const char keyMark = '%';

        static Dictionary<string, string> textDictionary;
        static string loadedLanguage;

        /// <summary>
        /// The table, read again whenever the language changes.
        /// </summary>
        static Dictionary<string, string> table
        {
            get
            {
                if (loadedLanguage != GameController.language)
                    fillDictionary(GameController.language);
                return textDictionary;
            }
        }

        /// <summary>
        /// True when the current language has a table.
        /// </summary>
        public static bool isInstance
        {
            get { return table.Count > 0; }
        }

        static void fillDictionary(string language)
        {
            loadedLanguage = language;
            textDictionary = new Dictionary<string, string>();
            string path = stringsPath + language + ".xml";
            if (!File.Exists(path))
                return;

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(File.ReadAllText(path));
            foreach (XmlNode phraseNode in doc.DocumentElement)
            {
                if (phraseNode.Name != "phrase")
                    continue;
                if (phraseNode.Attributes.Count < 2)
                    continue;

                // Attributes are read by position: first the key, then the text. With duplicate
                // keys the first one read wins.
                string key = phraseNode.Attributes[0].Value;
                if (textDictionary.ContainsKey(key))
                    Debug.Log("Double Key:" + key);
                else
                    textDictionary.Add(key, phraseNode.Attributes[1].Value);
            }
        }

        public static string getTextByKey(string key)
        {
            string text;
            return table.TryGetValue(key, out text) ? text : key;
        }

        /// <summary>
        /// Replaces each "%key%" in str with the key's text, e.g. "%ach_gold_name%" gives that
        /// award's name. A lone '%' stays as it is.
        /// </summary>
        public static string getText(string str)
        {
            int start = str.IndexOf(keyMark);
            while (start >= 0)
            {
                int end = str.IndexOf(keyMark, start + 1);
                if (end < 0)
                    break;
                string text = getTextByKey(str.Substring(start + 1, end - start - 1));
                str = str.Substring(0, start) + text + str.Substring(end + 1);
                start = str.IndexOf(keyMark, start + text.Length);
            }
            return str;
        }

        /// <summary>
        /// The key's text with "#p" replaced by the parameter, e.g. "Episode" and 3 give "Episode 3".
        /// </summary>
        public static string getTextWithParameter<T>(string key, T parameter)
        {
            return getTextByKey(key).Replace(parameterMark, parameter.ToString());
        }

        /// <summary>
        /// The key's text is itself a key pattern: "ToLevelString" holds "level#p_string", so
        /// level 3 gives the text of "level3_string".
        /// </summary>
        public static string getTextThroughParametr<T>(string key, T parameter)
        {
            return getTextByKey(getTextWithParameter(key, parameter));
        }

        public static string getLevelName(int number)
        {
            return getTextByKey("level" + number + "_name");
        }

        /// <summary>
        /// Replaces the marked keys in a UI text's own content.
        /// </summary>
        public static void setTextParametr(Text text)
        {
            text.text = getText(text.text);
        }

        /// <summary>
        /// The texts of every key that contains part, in table order.
        /// </summary>
        public static string[] getStringsContains(string part)
        {
            List<string> texts = new List<string>();
            foreach (KeyValuePair<string, string> pair in table)
            {
                if (pair.Key.Contains(part))
                    texts.Add(pair.Value);
            }
            return texts.ToArray();
        }
    }
}
