/*
 * Pulses the alpha of a SpriteRenderer, or of a CanvasGroup when there is no sprite, back and
 * forth between MinAlpha and MaxAlpha, each leg lasting CycleTime seconds. Start sets the first
 * phase: either falling from MaxAlpha, or rising toward it from a random level. Update then
 * advances the phase every frame.
 */
using UnityEngine;
using System;

public class AlphaBlinker : MonoBehaviour {
    private static System.Random rand = new System.Random();

    public bool randomStartAlpha;

	public float MinAlpha = 0.2f;
	public float MaxAlpha = 1.0f;
	public float CycleTime = 4;

    private Color startColor;

    private float curTime;
    private float curDir = 1;
    private float curAlpha;
    private float curAlphaDelta;

    private SpriteRenderer sprite;
    private CanvasGroup group;

	// Use this for initialization
	void Start () 
	{

        sprite = GetComponent<SpriteRenderer>();
        group = GetComponent<CanvasGroup>();

        if (sprite != null)
        {
            startColor = sprite.color;
        }
        
		if(randomStartAlpha)
		{
			float alpha = ((float)rand.NextDouble()) * MaxAlpha;
			alpha = Mathf.Max(alpha, MinAlpha);
			
			UpdateStartColor(alpha);
			
			// With MinAlpha 0.2, MaxAlpha 1 and CycleTime 4, a start of 0.6 gives 2 seconds of
			// rising at 0.2 per second, so it reaches MaxAlpha exactly when the first leg ends.
			float timeToTrack = ((MaxAlpha - alpha) / (MaxAlpha - MinAlpha)) * CycleTime;
			
			curAlpha = alpha;
			curDir = 1;
			curTime = timeToTrack;
			
			curAlphaDelta = (MaxAlpha - MinAlpha)/ CycleTime;
		}else
			StartAlphaCycle();
	}
	
	void UpdateStartColor(float alpha)
	{
        startColor.a = alpha;

        if (sprite != null)
        {
            sprite.color = startColor;
        }else if (group != null)
        {
            group.alpha = startColor.a;
        }
	}
	
	void OnAlphaUpdate(float alpha)
	{
        UpdateStartColor(alpha);
	}
	
	void StartAlphaCycle()
	{
		randomStartAlpha = false;
		
		curAlpha = MaxAlpha;
		curTime = CycleTime;
		curDir = -1f;
		
		curAlphaDelta = (MaxAlpha - MinAlpha)/ CycleTime;
	}

	// Update is called once per frame
	void Update () 
	{
		// Unscaled time keeps the blinking going while Time.timeScale is zero.
		curTime -= Time.unscaledDeltaTime;
		
		if(curTime <= 0)
		{
			curTime = CycleTime;
			curDir *= -1;
		}
		
		curAlpha += curDir * curAlphaDelta * Time.unscaledDeltaTime;
		curAlpha = Mathf.Clamp(curAlpha, MinAlpha, MaxAlpha);
		
		OnAlphaUpdate(curAlpha);
	}
}
