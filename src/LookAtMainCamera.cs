using UnityEngine;

/// <summary>
/// Keeps the start rotation against parent rotation. The object hides itself on Awake until
/// something activates it.
/// </summary>
public class LookAtMainCamera : MonoBehaviour {

	private Quaternion startRotation;
	void Awake () {
        startRotation = transform.rotation;
        gameObject.SetActive(false);
    }
	
	// Update is called once per frame
	void Update () {
        transform.rotation = startRotation;
    }
}
