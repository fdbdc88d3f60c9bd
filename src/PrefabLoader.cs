using UnityEngine;

public class PrefabLoader : MonoBehaviour {
	[SerializeField]
	Transform Preafab;

	void Start () {
		if(Preafab == null)// if prefav is empty, return nothing
			return;
		// Skips when the field points at this object itself, so it never clones itself into its
		// own children.
		if(Preafab == transform)
			return;
		
		Transform instance = Instantiate(Preafab,transform);
		instance.localPosition = Vector3.zero;//position centr panel 

	}
	public void OnBeforeSerialize(){}


}
