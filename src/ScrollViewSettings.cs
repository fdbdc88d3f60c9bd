/*
 * Multiplies the sibling ScrollRect's scroll sensitivity by WinMultiplier once, then removes this
 * component.
 */
using UnityEngine;

public class ScrollViewSettings : MonoBehaviour
{
    public float WinMultiplier = 25f;
    public float MacMultiplier = 1f;

    void Start()
    {
        var scroll = GetComponent<UnityEngine.UI.ScrollRect>();
        scroll.scrollSensitivity *= WinMultiplier;

        Destroy(this);
    }
}
