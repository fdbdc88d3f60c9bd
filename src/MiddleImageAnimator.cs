/*
 * Animates a sprite every frame. Its tint alpha pulses, its rotation eases toward one of three
 * preset z angles, and the material float "_R" eases toward one of three preset angles corrected
 * for the sprite's own rotation. The sprite also drifts in a small circle around its start
 * position, and its two children keep facing two sibling buttons. SetFirstState and SetSecondState
 * choose the targets, and the coroutine started in Start reads them each frame.
 */
using UnityEngine;
using System.Collections;

public class MiddleImageAnimator : MonoBehaviour
{
    [SerializeField]
    private float RotationSpeed;

    /// <summary>
    /// Rotation targets of +45, 0 and -45 degrees about z.
    /// </summary>
    private Quaternion[] firstImageStates = new Quaternion[]
    {
        Quaternion.Euler(0,0,45),//1 = 315;
        Quaternion.Euler(0,0,0),//3 = 1;
        Quaternion.Euler(0,0,-45),//5 = 45

    };

    /// <summary>
    /// Targets for "_R", in radians.
    /// </summary>
    private float[] secondImageStates = new float[]
    {
        315 * Mathf.Deg2Rad,
        225 * Mathf.Deg2Rad,
        135 * Mathf.Deg2Rad
    };

    // [ 0 .. 2 ]
    private int firstState = 1;
    private int secondState = 1;

    // Use this for initialization
    void Start()
    {
        StartCoroutine(CircleMove());
    }

    IEnumerator CircleMove()
    {
        // The drift circles the position held at start.
        Vector3 centrPosition = transform.position;

        Transform leftChild = transform.GetChild(0);
        Transform rightChild = transform.GetChild(1);

        Vector3 leftDirection = transform.parent.Find("Button<").position;
        leftDirection.z = leftChild.position.z;
        // The targets are raised 0.8 units and keep each child's own z.
        leftDirection.y += 0.8f;

        Vector3 rightDirection = transform.parent.Find("Button|").position;
        rightDirection.z = rightChild.position.z;
        rightDirection.y += 0.8f;

        int rotationId = Shader.PropertyToID("_R");
        int colorId = Shader.PropertyToID("_TintColor");

        Material mat = GetComponent<SpriteRenderer>().material;

        // The start angle in degrees, mapped to (-180, 180] as rZ is below.
        float startR = transform.rotation.eulerAngles.z;
        startR = startR > 180 ? startR - 360 : startR;

        while (true)
        {
            {
                // meterial colors color
                float time = Time.time / 7;
                // Keeps the fractional part of Time.time / 7 and folds it into a triangle wave
                // from 1 to 0 and back over 7 seconds; e.g. at 3.5 s the alpha is at its lowest,
                // 0.4.
                time -= (int)time;
                time *= 2;
                time--;
                time = Mathf.Abs(time);
                mat.SetColor(colorId, new Color(1, 1, 1, Mathf.Lerp(0.4f, 1, time)));
            }

            // lerp for z rotation
            {
                // Compares raw quaternion z components, not degrees. The lerp fraction is
                // RotationSpeed * deltaTime over the remaining difference, clamped to 1, so that
                // component closes at about RotationSpeed per second.
                float deltaF = transform.rotation.z - firstImageStates[firstState].z;
                if (deltaF != 0)
                {
                    float lerp = (RotationSpeed * Time.deltaTime) / Mathf.Abs(deltaF);
                    if (lerp > 1)
                    {
                        lerp = 1;
                    }
                    transform.rotation = Quaternion.Lerp(transform.rotation, firstImageStates[firstState], lerp);
                }
            }

            // lerp for r paramertr of the material
            {
                float rZ = transform.rotation.eulerAngles.z;
                rZ = rZ > 180 ? rZ - 360 : rZ;

                // Rotation gained since start, in radians; it shifts the "_R" target by the same
                // amount.
                float FirstCorrection = Mathf.Deg2Rad * (rZ - startR);

                float deltaS = mat.GetFloat(rotationId) - (secondImageStates[secondState] - FirstCorrection);

                if (deltaS != 0)
                {
                    // "_R" moves by 2 * RotationSpeed per second and snaps to the target once
                    // within one step.
                    float dP = RotationSpeed * Time.deltaTime * 2;
                    if (dP < Mathf.Abs(deltaS))
                    {
                        mat.SetFloat(rotationId, mat.GetFloat(rotationId) - dP * Mathf.Sign(deltaS));
                    }
                    else
                    {
                        mat.SetFloat(rotationId, secondImageStates[secondState] - FirstCorrection);
                    }
                }
            }

            // A circle of radius 0.1 units at RotationSpeed radians per second.
            Vector3 drift = new Vector3(Mathf.Sin(Time.time * RotationSpeed), Mathf.Cos(Time.time * RotationSpeed)) / 10;
            transform.position = drift + centrPosition;

            leftChild.LookAt(leftDirection, Vector3.up);
            rightChild.LookAt(rightDirection, Vector3.up);

            yield return null;
        }
    }

    public void SetFirstState(int state)  // 0 - 1 - 2
    {
        // Out-of-range states are ignored and the current target stays.
        if (state < 0)
        {
            return;
        }

        if (state >= firstImageStates.Length)
        {
            return;
        }

        firstState = state;
    }

    public void SetSecondState(int state) // 0 - 1 - 2
    {
        if (state < 0)
        {
            return;
        }

        if (state >= secondImageStates.Length)
        {
            return;
        }

        secondState = state;
    }


}
