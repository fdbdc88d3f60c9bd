/*
 * On wake-up, gives every child Image its own copy of its material. It then sets that copy's
 * _DetailAlbedoMap scale and offset from the sprite's texture size, the panel's size and the
 * image's placement.
 */
using UnityEngine;
using UnityEngine.UI;
public class ShiftController : MonoBehaviour {
	private Vector2 divide(Vector2 a,Vector2 b){
		return new Vector2(a.x/b.x,a.y/b.y);
	}
	private Vector2 mult(Vector2 a,Vector2 b){
		return new Vector2(a.x*b.x,a.y*b.y);
	}
	void Awake(){
		Vector2 window = GetComponent<RectTransform>().rect.size;
		Image[] images = gameObject.GetComponentsInChildren<Image>();
		foreach (Image image in images) {
			if(image.gameObject == gameObject){
				continue;
			}
			// With the copy, the edits below change only this image's material.
			image.material = new Material(image.material);
			Vector2 original_size = new Vector2(image.sprite.texture.width,image.sprite.texture.height);
			// Scale is texture size over panel size: a 1024×512 texture on a 512×512 panel gives
			// (2, 1) before local scale is applied.
			Vector2 change_scale = divide (original_size, window);
			change_scale = mult(change_scale,image.rectTransform.localScale);
			image.material.SetTextureScale("_DetailAlbedoMap", change_scale );

			// Pixel difference between the sprite's first vertex, shifted by half the sprite rect,
			// and the pixel position of its first UV in the texture.
			Vector2 originPoint = image.sprite.vertices[0]*image.sprite.pixelsPerUnit + image.sprite.rect.size/2;
			Vector2 zerozeroUV = mult(image.sprite.uv[0],original_size);
			Vector2 dif = originPoint - zerozeroUV;


			// The offset is the anchored position plus that scaled pixel difference, as a fraction
			// of the panel size.
			Vector2 change_offset = divide(image.rectTransform.anchoredPosition + mult(dif,image.rectTransform.localScale),window);
			image.material.SetTextureOffset("_DetailAlbedoMap", change_offset );

		}
	}

}
