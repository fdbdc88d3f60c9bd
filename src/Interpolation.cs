/*
 * Moves a point along a smooth chain of cubic Bézier segments through the given dots over several
 * frames, and each frame exposes the current position and the first and second derivatives with
 * respect to the curve parameter. StartInterpolating stops any running run, checks the input and
 * starts the FoolSpline coroutine. FoolSpline first builds two control points between each pair of
 * dots, then advances the parameter once per frame so the point moves at about the requested speed
 * of each segment. isActiv is true while the coroutine runs. The static helpers turn four control
 * points into power-form coefficients and evaluate the cubic and its derivatives.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Interpolation : MonoBehaviour
{

    public Vector3 CurentPosition { get; private set; }
    public Vector3 CurentSpeed { get; private set; }
    public Vector3 CurentAcceliration { get; private set; }
    public bool isActiv { get; private set; }

    /// <summary>
    /// Any earlier run is stopped even when validation then fails. Returns false on null arrays,
    /// fewer than three dots, fewer speeds than segments (dots.Length - 1) or any speed below
    /// 1e-06; the last check also keeps the later divisions by speeds[i] finite.
    /// </summary>
    public bool StartInterpolating(Vector3[] dots, float[] speeds)
    {
        // if interpolating -> cancel
        StopAllCoroutines();
        isActiv = false;

        // if something is not working out -> cancel
        if (dots == null || speeds == null)
        {
            return false;
        }

        if(dots.Length < 3)
        {
            return false;
        }

        if(speeds.Length < dots.Length - 1)
        {
            return false;
        }
    
        foreach(float f in speeds)
        {
            if(f < 1e-06f)
            {
                return false;
            }
        }

        // play it
        StartCoroutine(FoolSpline(dots, speeds));

        return true;
    }

    /// <summary>
    /// Trajectory speed and acceliration are fuction of time not length!!!
    /// </summary>
    private IEnumerator FoolSpline(Vector3[] dots, float[] speeds)
    {
        isActiv = true;

        // Each input dot lands at an index that is a multiple of 3, with two handles between
        // consecutive dots; e.g. 4 dots give 10 entries, with the dots at 0, 3, 6 and 9.
        Vector3[] AllDots = new Vector3[(dots.Length) * 3 - 2];
        // Point
        for (int i = 0; i < dots.Length; i++)
        {
            AllDots[i * 3] = dots[i];
        }

        // CalculateControlPoints
        float oldLength = (dots[1] - dots[0]).magnitude;
        for (int i = 1; i < dots.Length - 1; i++)
        {
            float curentLength = (dots[i + 1] - dots[i]).magnitude;
            // Both handles of an interior dot lie along the chord from the previous dot to the
            // next, each scaled by its own segment length over twice the sum; e.g. lengths 1 and 3
            // put the incoming handle back 1/8 and the outgoing handle forward 3/8 of that chord.
            float TrippleWeight = (oldLength + curentLength) * 2;
            Vector3 direction = dots[i + 1] - dots[i - 1];

            AllDots[i * 3 - 1] = dots[i] - oldLength / TrippleWeight * direction;
            AllDots[i * 3 + 1] = dots[i] + curentLength / TrippleWeight * direction;

            oldLength = curentLength;
        }

        // On an open path the end handles sit on the end dots. On a closed path the join is
        // handled like an interior dot, using the last segment length and the first, with the sum
        // not doubled.
        if (dots[0] != dots[dots.Length - 1]) // find control points if length is not print
        {
            AllDots[1] = dots[0];
            AllDots[AllDots.Length - 2] = dots[dots.Length - 1];

        }
        else // find control points if it is print
        {
            float curentLength = (dots[1] - dots[0]).magnitude;
            float TrippleWeight = oldLength + curentLength;
            Vector3 direction = dots[1] - dots[dots.Length - 2];

            AllDots[AllDots.Length - 2] = dots[0] - oldLength / TrippleWeight * direction;
            AllDots[1] = dots[0] + curentLength / TrippleWeight * direction;
        }

        // DO It using fdt
        CurentPosition = AllDots[0];

        // The first frame shows only the start point.
        yield return null;

        // over carries leftover parameter into the next segment; the first segment starts at t =
        // 0.005 * speeds[0].
        float over = 0.005f;
        // segmentStart walks the start of each segment in AllDots, in steps of 3.
        for (int i = 0, segmentStart = 0; i < dots.Length - 1; i++, segmentStart += 3)
        {
            float t = over * speeds[i];

            Vector3[] coef = CalculateCoefficientsForLerp(AllDots[segmentStart], AllDots[segmentStart + 1], AllDots[segmentStart + 2], AllDots[segmentStart + 3]);

            while (t < 1)
            {
                // Frames with zero delta time leave t and the position unchanged.
                if (Time.deltaTime > 0) // avoid Time.daltaTime = 0; time passed less than Epsilon between frames
                {
                    CurentSpeed = CubeLerpFirstDerivative(coef, t);
                    CurentAcceliration = CubeLerpSecondDerivative(coef, t);

                    float CurentSpeedMagnitude = CurentSpeed.magnitude;

                    // allow o prefer moving with const speed, 
                    // not dependent on value of the first derivative
                    if (CurentSpeedMagnitude != 0)
                    {
                        // Dividing the distance speeds[i] * deltaTime by the derivative's length
                        // turns it into a parameter step, so the speed along the path stays near
                        // constant; e.g. speed 2, deltaTime 0.02 and derivative length 4 give a
                        // step of 0.01.
                        t += (Time.deltaTime * speeds[i]) / CurentSpeedMagnitude;
                    }
                    else
                    { // and deal with insurmountable positions
                        // When the derivative is zero, a step is worked out per axis from coef[0]
                        // and coef[1], and the smallest of the three is used.
                        Vector3 candidate = (-5.0f * coef[1]) / 3.0f + new Vector3(3.0f, 3.0f, 3.0f) * Mathf.Sqrt((Time.deltaTime * speeds[i]));

                        candidate = new Vector3(candidate.x / coef[0].x, candidate.y / coef[0].y, candidate.z / coef[0].z);

                        t += Mathf.Min(candidate.x, candidate.y, candidate.z);
                    }

                    if (t > 1)
                    {
                        t = 1;
                    }

                    CurentPosition = CubeLerp(coef, t);
                }
                yield return null;
            }

            // Snaps to the segment's end dot so each segment ends exactly on its input point.
            CurentPosition = AllDots[segmentStart + 3];

            // t is clamped to 1 inside the loop, so this is 0 unless the loop was skipped because
            // the starting t was already at least 1, which makes it zero or negative.
            over = (1 - t) / speeds[i];
        }

        // One more frame passes before isActiv turns false, so readers can still see the final
        // position.
        yield return null;

        isActiv = false;
    }

    /// <summary>
    /// Computes the coefficients again on every call, unlike the coroutine, which reuses them per
    /// segment.
    /// </summary>
    private static Vector3 CubeLerp(Vector3 A, Vector3 B, Vector3 C, Vector3 D, float t)
    {
        Vector3[] Coeff = CalculateCoefficientsForLerp(A, B, C, D );
        return CubeLerp(Coeff, t);
    }
    /// <summary>
    /// Returns a, b, c, d of a t^3 + b t^2 + c t + d for the Bézier curve with control points A to
    /// D: a = D - A + 3(B - C), b = 3(A - 2B + C), c = 3(B - A), d = A.
    /// </summary>
    private static Vector3[] CalculateCoefficientsForLerp(Vector3 A, Vector3 B, Vector3 C, Vector3 D)
    {
        Vector3[] Coeff = new Vector3[4];

        // calculation are from http://algolist.manual.ru/ds/bezier.php
        Coeff[0] = ((B - C) * 3) + D - A;
        Coeff[1] = ((A + C - B - B) * 3);
        Coeff[2] = ((B - A) * 3);
        Coeff[3] = A;

        return Coeff;
    }

    /// <summary>
    /// Second derivative 6a t + 2b.
    /// </summary>
    private static Vector3 CubeLerpSecondDerivative(Vector3[] Coeff, float t)
    {
        Vector3 result;

        result = Coeff[0] * (t * 6);

        result = result + Coeff[1] + Coeff[1];

        return result;
    }

    /// <summary>
    /// First derivative 3a t^2 + 2b t + c, evaluated as (3a t + 2b) t + c.
    /// </summary>
    private static Vector3 CubeLerpFirstDerivative(Vector3[] Coeff, float t)
    {
        float multT = t + t + t;

        Vector3 result;

        result = Coeff[0] * multT;
        result = (result + Coeff[1] + Coeff[1]) * t + Coeff[2];
        
        return result;
    }

    /// <summary>
    /// Horner form ((a t + b) t + c) t + d; at t = 0 this gives A and at t = 1 it gives D.
    /// </summary>
    private static Vector3 CubeLerp(Vector3[] Coeff, float t)
    {
        Vector3 result;

        result = Coeff[0] * t;
        result = (result + Coeff[1]) * t;
        result = (result + Coeff[2]) * t + Coeff[3];

        return result;
    }
}
