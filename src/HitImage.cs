/*
 * Tints every renderer under this object whose material name contains hit_material through one
 * shared material and its _TintColor. Awake makes the first matching renderer's material the
 * shared one, gives it to the other matches and records its tint as the normal colour.
 * SetBaseColor and SetNormalColor change the lasting colour, SetTempColor overrides it until
 * ResetTempColor, and RednessTimes plays red flashes.
 */
using UnityEngine;
using System.Collections;

public class HitImage : MonoBehaviour {
    
    /// <summary>
    /// Shared by every instance and set again in each Awake to the same id.
    /// </summary>
    static int PropertyId;
    static string MaterialName;
    Color baseColor = Color.gray;
    Color normalColor = Color.gray;

    static HitImage() {
        MaterialName = "hit_material";
    }

    Material SingleMaterial;
    void Awake() {
        PropertyId = Shader.PropertyToID("_TintColor");
        addNodeMaterial(gameObject.transform);
        // Needs at least one matching renderer under this object, and the naming step needs a
        // parent transform.
        normalColor = SingleMaterial.GetColor(PropertyId);
    }

    void addNodeMaterial(Transform node) {
        Renderer curentRenderer = node.GetComponent<Renderer>();
        if (curentRenderer && curentRenderer.material.name.Contains(MaterialName)) {            
            // Later matches receive the first match's material, so one SetColor call tints them
            // all.
            if (SingleMaterial) {
                curentRenderer.material = SingleMaterial;
            }
            else {
                SingleMaterial = curentRenderer.material;
                SingleMaterial.name = "hit_material for " + transform.parent.name;
            }
        }
        for (int i = 0; i < node.childCount; i++) {
            addNodeMaterial(node.GetChild(i));
        }
    }

    // normal color for color reseting
    public Color GetNormalColor() {
        return normalColor;
    }

    public void SetNormalColor() {
        baseColor = normalColor;
        SetTintColor(baseColor);
    }

    public void SetBaseColor(Color c) {
        baseColor = c;
        SetTintColor(baseColor);
    }

    // color will be reset after
    public void SetTempColor(Color c) {
        SetTintColor(c);
    }

    public void ResetTempColor() {
        SetTintColor(baseColor);
    }

    void SetTintColor(Color c) {
        SingleMaterial.SetColor(PropertyId, c);
    }
    // little red image when our gangster being torn to pieces)
    public void RednessTimes(int count) {
        StartCoroutine(redness(count));
    }

    IEnumerator redness(int count) {
        if (count <= 0) yield break;
        // t runs from -1 past 1 at 4 per second, so each flash lasts about half a second; k = (1 -
        // t²) * 0.3 peaks at 0.3 red at t = 0.
        float t = -1;
        while (t <= 1) {
            t += Time.deltaTime * 4;
            float k = (1 - t*t) * 0.3f;
            // On the last step t exceeds 1, k turns negative and Lerp clamps it, so each flash
            // ends on normalColor rather than baseColor.
            Color hit_color = Color.Lerp(normalColor, Color.red, k);
            SetTempColor(hit_color);
            yield return null;
        }
        yield return redness(count - 1);
    }
}
