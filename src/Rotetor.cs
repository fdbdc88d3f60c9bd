using UnityEngine;

public class Rotetor : MonoBehaviour
{
    public float speed = 10f;

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Turns about local z by speed degrees per second; a negative speed reverses the
        // direction.
        transform.localRotation *= Quaternion.Euler(0, 0, speed * Time.deltaTime);
    }

}
