/*
 * Animates the renderer's material by swapping its main texture through a list on each fixed step.
 * Start removes the component when the list is empty; otherwise it caches the material and the
 * texture property id.
 */
using UnityEngine;

public class BGWaterAnimator : MonoBehaviour 
{
    public Texture[] AnimationTextures;
    public float Speed = 0.6f;

    float curentIndex = 0;
    Material material;
    int textureNameID;

	void Start () 
    {
        if (AnimationTextures.Length <= 0)
        {
            Destroy(this);
            return;
        }

        textureNameID = Shader.PropertyToID("_MainTex");
        material = gameObject.GetComponent<Renderer>().material;
        
	}

    void FixedUpdate()
    {

        // The index is fractional. With Speed 0.6 it runs 0.6, 1.2, 1.8, 2.4, which shows textures
        // 0, 1, 1, 2. Once it passes the last texture it resets to exactly 0.
        curentIndex += Speed;
        if (curentIndex >= AnimationTextures.Length)
        {
            curentIndex = 0;
        }
        material.SetTexture(textureNameID, AnimationTextures[(int)curentIndex]);
    }
}
