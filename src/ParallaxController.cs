using UnityEngine;

public class ParallaxController : MonoBehaviour
{
    private Animator parallaxAnimator;

    // Use this for initialization
    void Start()
    {
        parallaxAnimator = GetComponent<Animator>();
    }

    // Update is called once per frame
    void Update()
    {
        if (parallaxAnimator != null)
            parallaxAnimator.Play("Parallax", 0, Mathf.Clamp(Input.mousePosition.x / Screen.width, 0, (0.9999999f)));
    }
}
