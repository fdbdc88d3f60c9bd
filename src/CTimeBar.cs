/*
 * Fills the second Image found among the object's children from 0 to 1 over the time given to
 * StartFilling, then hides the object.
 */
using UnityEngine;
using UnityEngine.UI;

public class CTimeBar : MonoBehaviour
{
	private Image image;

	float allTime, curentTime;

	void Start()
	{
		image = gameObject.GetComponentsInChildren<Image>()[1];	
		gameObject.SetActive(false);
	}

	public void StartFilling(float _allTime)
	{
		allTime = _allTime;
		curentTime = 0;
		gameObject.SetActive(true);
	}

	void Update()
	{
		if(!image.enabled) return;
		curentTime += Time.deltaTime;
		if(curentTime >= allTime){gameObject.SetActive(false);curentTime = allTime;}
		image.fillAmount = curentTime/allTime;
	}
}
