/*
 * Player profile for XML serialization: a name, a difficulty and a string-to-int property table.
 * The table is seeded with sound and music volume 50, system cursor off and hints on.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;


namespace game{
	[System.Serializable]
	public class XmlSerializableDictionaryStringInt : XmlSerializableDictionary<string, int> { }

	[System.Serializable]
	public class  CUserProfile{
		public string User_name = "player";
		public XmlSerializableDictionaryStringInt propertyDictionary = new XmlSerializableDictionaryStringInt();
		
		public DIFFICULTY_NAMES Difficulty;
		
		public CUserProfile(){
			propertyDictionary.Add ("sound_volume", 50);
			propertyDictionary.Add ("music_volume", 50);
			propertyDictionary.Add ("isSystemCursor", 0);
			propertyDictionary.Add ("isShowHint", 1);
		}

		public int getProperty(string _name)
		{
			// A missing key reads as 0, the same as a stored zero.
			if (!propertyDictionary.ContainsKey (_name))
				return ( 0 );
			return ( propertyDictionary [_name] );
		}
		
		public void setProperty(string _name, int _value)
		{
			// Removing first lets Add replace an existing key instead of throwing.
			propertyDictionary.Remove (_name);
			propertyDictionary.Add ( _name, _value );
		}

		public void showValues(){
			foreach(KeyValuePair<string, int> keyValue in propertyDictionary){
				Debug.Log( ": " + keyValue.Key + "   " + keyValue.Value );
			}

		}

		/// <summary>
		/// Also removes the seeded defaults, which then read as 0.
		/// </summary>
		public void removeAllProperty(){
			propertyDictionary.Clear();
		}
	}
}
