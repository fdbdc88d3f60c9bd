/*
 * Shows the child models of the "3D" object one at a time, chosen from a dropdown and turned with
 * the arrow keys, and lists the main texture names of the shown model. Start collects each model's
 * materials and makes renderers whose materials share a name use one material. Whenever a model is
 * shown or the application regains focus, its textures are reloaded from image files under
 * "assets/textures/" that changed since that model's last check.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;

public class Helper3D : MonoBehaviour
{
	List<Transform> models;
	int curentModel;

	List<Material> allMaterials;
	List<List<Material>> modelsMaterials;
	/// <summary>
	/// One entry per model: when its textures were last checked, starting at DateTime.MinValue so
	/// the first check loads any file present.
	/// </summary>
	List<System.DateTime> lastChecks;

	string subDirName = "assets/textures/";
	Text UsingTextures;

	// Use this for initialization
	void Start()
	{
		//get child models
		Transform modelsParent = GameObject.Find("3D").transform;

		models = new List<Transform>(modelsParent.childCount);
		List<string> modelsNames = new List<string>(modelsParent.childCount);
		modelsMaterials = new List<List<Material>>(modelsParent.childCount);
		allMaterials = new List<Material>(modelsParent.childCount * 2);
		lastChecks = new List<System.DateTime>(modelsParent.childCount);

		for (int i = 0; i < modelsParent.childCount; i++)
		{
			modelsMaterials.Add(new List<Material>(2));
			lastChecks.Add(System.DateTime.MinValue);

			models.Add(modelsParent.GetChild(i));
			modelsNames.Add(models[i].name);
			foreach (Renderer r in models[i].GetComponentsInChildren<Renderer>(true))
			{
				Material alreadyMaterial = null;				
				foreach (Material m in allMaterials)
				{
					// A material whose name was already met is reused for this renderer and is
					// listed only under the model that met it first.
					if (m.name == r.material.name)
					{
						alreadyMaterial = m;
					}
				}

				if (alreadyMaterial != null)
					r.material = alreadyMaterial;
				else
				{
					modelsMaterials[i].Add(r.material);
					allMaterials.Add(r.material);
				}
			}
		}
		UsingTextures = GameObject.Find("UsingTextures").GetComponentInChildren<Text>();
		Dropdown dropdown = GetComponentInChildren<Dropdown>();
		dropdown.AddOptions(modelsNames);
		dropdown.onValueChanged.AddListener(showModel);

		// curentModel starts at 0, so this first showModel(0) turns model 0 off and straight back
		// on.
		dropdown.value = 0;
		showModel(0);
	}

	// Update is called once per frame
	void Update()
	{
		int rotSide = 0;
		if (Input.GetKey(KeyCode.LeftArrow))
			rotSide = 1;
		else if (Input.GetKey(KeyCode.RightArrow))
			rotSide = -1;

		if (rotSide != 0)
			models[curentModel].Rotate(0, 40.0f * rotSide * Time.deltaTime, 0.0f);
	}

	void showModel(int index)
	{
		models[curentModel].gameObject.SetActive(false);
		models[index].gameObject.SetActive(true);
		curentModel = index;

		checkTextures();

		//выведим названия текстур

		string texturesNamesList = string.Empty;
		// A material without a main texture has no name to list.
		foreach (Material m in modelsMaterials[curentModel])
			if (m.mainTexture)
				texturesNamesList += m.mainTexture.name + '\n';

		UsingTextures.text = texturesNamesList;

	}

	void checkTextures()
	{
		if (modelsMaterials == null)
			return;

		foreach (Material m in modelsMaterials[curentModel])
		{
			// The file is named after the texture, so a material without one has nothing to reload.
			Texture newTexture = m.mainTexture ? LoadNewTexture(m.mainTexture.name, lastChecks[curentModel]) : null;
			if (newTexture)
				m.mainTexture = newTexture;
		}

		// Set after the loop, so only files written after this moment count as new at the next
		// check.
		lastChecks[curentModel] = System.DateTime.Now;
	}

	Texture LoadNewTexture(string fileName, System.DateTime lastCheck, float PixelsPerUnit = 100.0f, bool isMinimazed = true)
	{
		string targetFile = subDirName + fileName;
		// The path is relative to the working directory; a ".jpg" file is preferred over a ".png"
		// of the same name.
		if (!System.IO.File.Exists(targetFile + ".jpg") &&
			!System.IO.File.Exists(targetFile + ".png"))
			return null;

		targetFile += System.IO.File.Exists(targetFile + ".jpg") ? ".jpg" : ".png";
		// A file last written before the model's previous check is not loaded again.
		if (System.IO.File.GetLastWriteTime(targetFile) < lastCheck)
			return null;

		byte[] fileBytes = System.IO.File.ReadAllBytes(targetFile);

		// LoadImage resizes the texture to the decoded image, so the initial 4x4 size does not
		// limit it; a failed decode returns null and the material keeps its texture.
		Texture2D myTexture = new Texture2D(4, 4, TextureFormat.DXT1, isMinimazed);
		myTexture.name = fileName;

		if (myTexture.LoadImage(fileBytes))
			return myTexture;

		return null;
	}

	void OnApplicationFocus(bool hasFocus)
	{
		// Reloading on focus picks up texture files edited in another program while this one was
		// in the background.
		if(hasFocus)
			checkTextures();
	}
}
