/*
 * Starts a coroutine that carries this transform to a target's position, read once at call time,
 * by parabola or in a straight line at Speed.
 */
using UnityEngine;

public class TransformMoover : MonoBehaviour
{
    public float Speed = 5;

    public void JumpTo(Transform target)
    {
        StartCoroutine(game.MoveCurves.Parabola(transform, target.position, Speed, true));
    }

    public void MoveTo(Transform target)
    {
        StartCoroutine(game.MoveCurves.Line(transform, target.position, Speed));
    }
}
