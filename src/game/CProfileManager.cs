/*
 * Keeps one persistent manager that stores game settings as a string dictionary in an XML file,
 * and the current user profile as an encrypted, hash-checked file in the same folder under the
 * user's home directory. Awake on the first instance loads the settings, then the profile named by
 * the "last_player_name" setting; later instances are destroyed. A profile file holds the MD5 of a
 * Base64 AES ciphertext, followed by that text, and loading checks the hash before decrypting.
 * Static methods reach the profile through Instance, so Awake must have run first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Xml.Serialization;
using System.Security.Cryptography;
using System.Text;
using game;

namespace game
{
	public class CProfileManager : MonoBehaviour
	{
		private static CProfileManager Instance;
		private static bool isInstance = false;
		void Awake()
		{ 
			if(!isInstance)
			{
				// Only the first instance reads the settings file; a duplicate's Awake leaves the
				// static settings, and removals made with DeleteKey and not yet saved, as they are.
				InstansePlayerPrefs();
				isInstance = true;
				// Keeps the manager alive across scene loads, so the static Instance does not
				// point to a destroyed object.
				DontDestroyOnLoad(this.gameObject);
				Instance = this;
				// When no name is stored, or the stored name is empty, GetString falls back to
				// "New Player"; if that file is missing, the profile from the field initializer
				// stays.
				string last_player =  GetString("last_player_name", "New Player");

				loadProfile(last_player);
			}else 
			{
				if (Instance != this)
					Destroy(gameObject);
			}
		}

		public static bool isExist(){return isInstance;}
		/// <summary>
		/// Replaced wholesale by loadProfile and createProfile; a failed load leaves whatever
		/// profile was already here.
		/// </summary>
		private CUserProfile current_profile = new CUserProfile();
#region PlayerPrefs_Replacment
		static string full_path ;
		static string playerPrefsName = "//common_settings";
		
		public static XmlSerializableDictionary<string, string> playerPrefs;

		private static void InstansePlayerPrefs()
		{
			full_path = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
			full_path = Path.Combine(full_path, "DalvetraEntertainment");
			full_path = Path.Combine(full_path, Application.companyName);
			full_path = Path.Combine(full_path, Application.productName);
			// Creating the folder at start lets SavePlayerPrefs and saveProfile write into it
			// without checks; CreateDirectory does nothing if it already exists.
			Directory.CreateDirectory(full_path);
			playerPrefs = null;
			XmlSerializer serializer = new XmlSerializer(typeof(XmlSerializableDictionary<string, string>));
			if ( File.Exists(full_path + playerPrefsName) )
			{
				using ( StreamReader reader = new StreamReader(full_path + playerPrefsName) )
				{
					playerPrefs = serializer.Deserialize(reader) as XmlSerializableDictionary<string, string> ; 
				}
			}
			
			// Covers both a missing file and a result that is not the expected type, so
			// playerPrefs is not null after this method returns.
			if ( playerPrefs == null )
			{
				playerPrefs = new XmlSerializableDictionary<string, string>();
			}
		}

		public static void SavePlayerPrefs()
		{
			XmlSerializer serializer = new XmlSerializer(typeof(XmlSerializableDictionary<string, string>));			
			
			using ( StreamWriter writer = new StreamWriter(full_path + playerPrefsName) )
			{
				serializer.Serialize(writer, playerPrefs);				
			}
		}
		
		public static void SetString(string key, string value)
		{
			// Remove then Add overwrites an existing key, since Add alone throws on a duplicate.
			// Every call rewrites the whole settings file.
			if ( playerPrefs.ContainsKey(key) )
			{
				playerPrefs.Remove(key);
			}
			playerPrefs.Add(key, value);
			SavePlayerPrefs();
		}
		
		public static string GetString(string key, string defaultValue = "")
		{
			string ret = defaultValue;
			// On a missing key TryGetValue sets ret to null, so the default is restored below. A
			// stored empty string also yields the default, though HasKey reports it as present.
			playerPrefs.TryGetValue(key, out ret);
			if ( ret != null && ret != string.Empty)
			{
				return ret;
			}
			return defaultValue;			
		}
		
		public static void SetInt(string key, int value)
		{
			SetString(key, value.ToString());			
		}
		
		public static int GetInt(string key, int defaultValue = 0)
		{
			// int.Parse throws FormatException when the stored text is not an integer; the default
			// is parsed back from its own string form.
			return int.Parse(GetString(key, defaultValue.ToString()));			
		}
		
		public static bool HasKey(string key)
		{
			return playerPrefs.ContainsKey(key);
		}
		
		public static void DeleteKey(string key)
		{
			playerPrefs.Remove(key);
		}
		
#endregion
		#region StaticMethods
		
		/// <summary>
		/// Declared per instance, but it reads and writes Instance's profile.
		/// </summary>
		public DIFFICULTY_NAMES Difficulty
		{
			get 
			{
				return Instance.current_profile.Difficulty;
			}
			set 
			{
				Instance.current_profile.Difficulty = value;
			}
		}
		
		//--- COMMOM PROPERTIES
		
		public static string getCurrentProfileName()
		{
			return Instance.current_profile.User_name;
		}
		
		public static DIFFICULTY_NAMES CurrentProfileDifficulty
		{
			get 
			{
				// Falls back to NORMAL before any manager exists; the setter has no such check.
				if(Instance==null)
					return DIFFICULTY_NAMES.NORMAL;
				return Instance.current_profile.Difficulty;
			}
			set 
			{
					Instance.current_profile.Difficulty = value;
			}
		}
		
		public static int getProperty(string name)
		{
			// Keys are split per difficulty by appending the enum name: getProperty("score") at
			// NORMAL reads "scoreNORMAL", while getCommonProperty("score") reads "score".
			return Instance.current_profile.getProperty(name + Instance.current_profile.Difficulty);
		}
		
		public static void setProperty(string name, int value)
		{
			Instance.current_profile.setProperty(name + Instance.current_profile.Difficulty, value); 
		}
		
		//--- COMMON
		public static int getCommonProperty(string name)
		{
			return Instance.current_profile.getProperty(name);
		}
		
		public static void setCommonProperty(string name, int value)
		{
			Instance.current_profile.setProperty(name, value); 
		}
		
		public static void deleteAllProperty()
		{
			Debug.Log("All property in profile \"" + Instance.current_profile.User_name + "\" has been deleted!!!");
			Instance.current_profile.removeAllProperty();
		}
		
		/// <summary>
		/// Runs the same file and hash checks as loadProfile without decrypting or changing the
		/// current profile.
		/// </summary>
		public static READ_PROFILE_RESULT checkProfile(string profile_name)
		{
			string file_path = Path.Combine(full_path, profile_name + ".xml"); 
			if (!File.Exists(file_path))
				return READ_PROFILE_RESULT.FILE_NOT_FOUND;

			int hash_len = 32; 
			string file_hash, eText;
			using (StreamReader stream = new StreamReader(file_path))
			{
				eText = stream.ReadToEnd();
				// A file shorter than the 32 hex digits cannot hold a hash and is reported as a
				// mismatch.
				if (eText.Length < hash_len)
					return READ_PROFILE_RESULT.HASH_DOES_NOT_MATCH;
				file_hash = eText.Substring(0, hash_len);
				eText = eText.Substring(hash_len, eText.Length-hash_len);
			}
			string data_hash;
			using (MD5 md5Hash = MD5.Create())
			{
				// Drops the line ending that WriteLine adds in saveProfile ("\r\n", or "\n" in a
				// file written where that is the newline), so the hash covers the same Base64
				// text that was hashed on save.
				data_hash = GetMd5Hash(md5Hash, eText.TrimEnd('\r', '\n'));
			}
			if (!file_hash.Equals(data_hash))
				return READ_PROFILE_RESULT.HASH_DOES_NOT_MATCH;
			return READ_PROFILE_RESULT.READ_SUCCESS;
		}

		public static READ_PROFILE_RESULT loadProfile(string profile_name)
		{
			string file_path = Path.Combine(full_path, profile_name + ".xml"); 
			if (!File.Exists(file_path))
				return READ_PROFILE_RESULT.FILE_NOT_FOUND;


			int hash_len = 32;
			string file_hash, eText;
			using (StreamReader stream = new StreamReader(file_path))
			{
				eText = stream.ReadToEnd();
				if (eText.Length < hash_len)
					return READ_PROFILE_RESULT.HASH_DOES_NOT_MATCH;
				file_hash = eText.Substring(0, hash_len);
				eText = eText.Substring(hash_len, eText.Length-hash_len);
			}
			string data_hash;
			using (MD5 md5Hash = MD5.Create())
			{
				data_hash = GetMd5Hash(md5Hash, eText.TrimEnd('\r', '\n'));
			}
			if (!file_hash.Equals(data_hash))
			{
				Debug.Log("Hash does not match");
				Debug.Log(Instance.current_profile.User_name + " FILE HASH = " + data_hash);
				Debug.Log(Instance.current_profile.User_name + " PROFILE HASH = " + file_hash);
				return READ_PROFILE_RESULT.HASH_DOES_NOT_MATCH;
			}
			// Decryption and deserialization run only after the hash matches.
			string textXml = Decrypt(eText);
			Debug.Log("loadProfile: "+ profile_name + "\r\n" + textXml);
			StringReader sReader = new StringReader(textXml);
			XmlSerializer serializer = new XmlSerializer(typeof(CUserProfile));
			Instance.current_profile = serializer.Deserialize(sReader) as CUserProfile;

			return READ_PROFILE_RESULT.READ_SUCCESS;
		}
		
		public static void saveProfile()
		{
			XmlSerializer serializer = new XmlSerializer(typeof(CUserProfile));
			StringWriter sWriter = new StringWriter();
			serializer.Serialize(sWriter, Instance.current_profile);
			string textXml = sWriter.ToString();
			Debug.Log("saveProfile: "+ Instance.current_profile.User_name + "\r\n" + textXml);
			string eText = Encrypt(textXml);
			string data_hash;
			using (MD5 md5Hash = MD5.Create())
			{
				data_hash = GetMd5Hash(md5Hash, eText);
			}
			// File layout: 32 hex digits of the MD5 of the Base64 text, then the Base64 text, then
			// "\r\n". checkProfile and loadProfile split the file back at character 32.
			data_hash += eText;
			// The file is named after the profile's User_name and overwrites any file of that
			// name.
			string file_path = Path.Combine(full_path, Instance.current_profile.User_name + ".xml"); 
			StreamWriter sw = new StreamWriter(file_path) { NewLine = "\r\n" };
			sw.WriteLine(data_hash); 
			sw.Flush();
			sw.Close(); 
		}
		
		public static void deleteProfile(string _name)
		{
			// Removes the "<name>_hash" setting in memory only; the change reaches disk on the
			// next SetString or SavePlayerPrefs. File.Delete does nothing when the file is already
			// gone.
			DeleteKey(_name+"_hash"); 
			string file_path = Path.Combine(full_path,  _name + ".xml"); 
			File.Delete(file_path);
		}

		public static void createProfile(string _name){
			// Replaces the current profile without saving it first, writes the new one, then
			// reloads it through the full hash check.
			Instance.current_profile = new CUserProfile();
			Instance.current_profile.User_name = _name;
			saveProfile();
			loadProfile(_name);
		}
		
		
		
		
#endregion end static methods
		
#region Crypt
		
		private static readonly string PasswordHash = "PASSWORD_PLACEHOLDER";
		private static readonly string SaltKey = "SALT_PLACEHOLDER";
		private static readonly string VIKey = "IV_PLACEHOLDER16";
		
		
		// The Encrypt function takes a text string as input and returns an AES encrypted string
		
		private static string Encrypt(string plainText) {
			
			byte[] plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
			
			// 32 bytes from Rfc2898DeriveBytes give a 256-bit AES key; Decrypt repeats the same
			// derivation so the keys match.
			byte[] keyBytes = new Rfc2898DeriveBytes(PasswordHash, System.Text.Encoding.ASCII.GetBytes(SaltKey)).GetBytes(256 / 8);
			// Zero padding fills the last 16-byte block with zero bytes. Decrypt reads with no
			// padding mode and strips trailing NUL characters instead.
			var aes = new System.Security.Cryptography.RijndaelManaged {Mode = System.Security.Cryptography.CipherMode.CBC, Padding = System.Security.Cryptography.PaddingMode.Zeros};
			// The IV is the ASCII bytes of VIKey, which must be 16 bytes to fit the 128-bit block.
			var encryptor = aes.CreateEncryptor(keyBytes, System.Text.Encoding.ASCII.GetBytes(VIKey));
			
			using (var memoryStream = new System.IO.MemoryStream()) {
				using (var cryptoStream = new System.Security.Cryptography.CryptoStream(memoryStream, encryptor, System.Security.Cryptography.CryptoStreamMode.Write)) {
					cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
					cryptoStream.FlushFinalBlock();
					byte[] cipherTextBytes = memoryStream.ToArray();
					cryptoStream.Close();
					memoryStream.Close();
					return Convert.ToBase64String(cipherTextBytes);
				}
			}
		}
		
		// The Decrypt function takes a text string as input and returns an AES decrypted string
		
		private static string Decrypt(string encryptedText) {
			
			byte[] cipherTextBytes = Convert.FromBase64String(encryptedText);
			byte[] keyBytes = new Rfc2898DeriveBytes(PasswordHash, System.Text.Encoding.ASCII.GetBytes(SaltKey)).GetBytes(256 / 8);
			var aes = new System.Security.Cryptography.RijndaelManaged { Mode = System.Security.Cryptography.CipherMode.CBC, Padding = System.Security.Cryptography.PaddingMode.None };
			
			var decryptor = aes.CreateDecryptor(keyBytes, System.Text.Encoding.ASCII.GetBytes(VIKey));
			var memoryStream = new System.IO.MemoryStream(cipherTextBytes);
			var cryptoStream = new System.Security.Cryptography.CryptoStream(memoryStream, decryptor, System.Security.Cryptography.CryptoStreamMode.Read);
			// Ciphertext read without a padding mode decrypts to its own length, so a buffer of
			// that size is enough.
			byte[] plainTextBytes = new byte[cipherTextBytes.Length];
			
			int decryptedByteCount = cryptoStream.Read(plainTextBytes, 0, plainTextBytes.Length);
			memoryStream.Close();
			cryptoStream.Close();
			return System.Text.Encoding.UTF8.GetString(plainTextBytes, 0, decryptedByteCount).TrimEnd("\0".ToCharArray());
		}


		
		private static  string GetMd5Hash(MD5 md5Hash, string input)
		{
			// Convert the input string to a byte array and compute the hash.
			byte[] data = md5Hash.ComputeHash(System.Text.Encoding.UTF8.GetBytes(input));
			
			// Create a new Stringbuilder to collect the bytes
			// and create a string.
			StringBuilder sBuilder = new StringBuilder();
			
			// Loop through each byte of the hashed data 
			// and format each one as a hexadecimal string.
			for (int i = 0; i < data.Length; i++)
			{
				// "x2" writes each of the 16 hash bytes as two lowercase hex digits, giving the
				// 32-character hash that profile files start with.
				sBuilder.Append(data[i].ToString("x2"));
			}
			
			// Return the hexadecimal string.
			return sBuilder.ToString();
		}
#endregion

		/// <summary>
		/// Saves the profile and the settings, including any DeleteKey removals not yet written.
		/// </summary>
		private void OnApplicationQuit()
		{
			saveProfile();			
			SavePlayerPrefs();
		}
	}
}
