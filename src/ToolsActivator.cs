/*
 * Treats each child as a tool and shows the tools picked by the decimal digits of a number,
 * shifted by an offset. Start moves the first tool's children up to this transform after building
 * the array, so they are not counted as tools. It then enables the Animator and toggles the object
 * off and on. ActivateTools fires only once until SetReady is called.
 */
using UnityEngine;

public class ToolsActivator : MonoBehaviour
{
    GameObject[] tools;

    private int offset;

    private bool isReadyToActivateTools = true;

    void Start()
    {
        var tr = transform;
        tools = new GameObject[tr.childCount];
        for (int i = 0; i < tools.Length; i++)
        {
            tools[i] = tr.GetChild(i).gameObject;
        }

        // Reparenting removes a child from the list, so the loop walks backwards.
        for (int i = tools[0].transform.childCount - 1; i >= 0; i--)
            tools[0].transform.GetChild(i).SetParent(tr);

        GetComponent<Animator>().enabled = true;
        gameObject.SetActive(false);
        gameObject.SetActive(true);
    }

    public void SetReady()
    {
        isReadyToActivateTools = true;
    }

    public void ActivateTools(int index)
    {
        if (!isReadyToActivateTools)
            return;

        isReadyToActivateTools = false;

        // Tool 0 is not hidden by this reset.
        for (int i = 1; i < tools.Length; i++)
        {
            tools[i].SetActive(false);
        }

        if (index != 0) non();

        // Each decimal digit picks one tool: index 203 shows tools[3+offset], tools[0+offset] and
        // tools[2+offset].
        while (index > 0)
        {
            tools[(index % 10) + offset].SetActive(true);
            index /= 10;
        }
    }

    public void setOffset(int _offset)
    {
        offset = _offset;
    }

    public void setSecondOffset(int _offset)
    {
        foreach(var tool in tools)
        {
            int chCount = tool.transform.childCount;
            // Shows only the child at _offset inside each tool, clamped to the last child.
            int chIndex = Mathf.Min(tool.transform.childCount - 1, _offset);

            for (int index = 0; index < chCount; index++)
                tool.transform.GetChild(index).gameObject.SetActive(index == chIndex);
        }
    }

    private void non()
    {

    }
}
