/*
 * Counts scaled time while not paused and reports progress as a fraction through InCount. At
 * CountTime it restarts from 0, fires AfterCount, hides the sprites under the first two children
 * of main_image, and pauses if IsPauseAfterCount is set.
 */
using UnityEngine;
using UnityEngine.Events;

public class TimerAction : MonoBehaviour
{
    [System.Serializable]
    public class UnityEventF : UnityEvent<float> { }

    public  bool          IsPause;
    public  bool          IsPauseAfterCount;
    public  float         CountTime;

    public  UnityEventF   AfterStart;
    public  UnityEvent    AfterCount;
    public  UnityEventF   InCount;

    private float curentTime;

    public void PlayTimer()
    {
        IsPause = false;
        // AfterStart receives the seconds left: CountTime 10 with 4 elapsed passes 6.
        AfterStart.Invoke(CountTime - curentTime);
    }

    public void PauseTimer()
    {
        IsPause = true;
    }

    public void ResetTimer()
    {
        curentTime = 0;
        InCount.Invoke(0);
    }

    public void StopTimer()
    {
        curentTime = 0;
        // Unlike PauseTimer, this also discards the elapsed time.
        IsPause = true;
    }

    void Update()
    {
        if (IsPause)
            return;

        curentTime += Time.deltaTime;
        
        InCount.Invoke(curentTime/CountTime);

        if (curentTime < CountTime)
            return;

        // Time past CountTime on the last frame is dropped rather than carried over.
        curentTime = 0;

        AfterCount.Invoke();

        var main_img = transform.Find("main_image");
        main_img.GetChild(0).GetComponentInChildren<SpriteRenderer>().enabled = false;
        main_img.GetChild(1).GetComponentInChildren<SpriteRenderer>().enabled = false;

        
        IsPause = IsPauseAfterCount;
    }
}
