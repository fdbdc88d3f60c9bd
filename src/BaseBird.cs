using UnityEngine;

/// <summary>
/// Flies between random points on the edge of a fixed 20 by 11.2 area centred on the parent origin.
/// </summary>
public class BaseBird : BaseAnimal {
    new void Start() {
        // Starting on the edge keeps the first flight on the border as well.
        transform.localPosition = getRandomPoint(GetRect());
        base.Start();
    }

    protected override Rect GetRect() {
        return new Rect(-10, -5.6f, 20, 11.2f);
    }

    protected override Vector3 getRandomPoint(Rect rectangle) {
        // A distance along the whole perimeter, 62.4 here, laid along the top, right, bottom and
        // left sides in turn, each measured from its left or lower end.
        float distance = Random.Range(0, (rectangle.width + rectangle.height)*2);
        //TOP
        if (distance < rectangle.width) {
            return new Vector3(rectangle.xMin + distance, rectangle.yMax);
        } else {
            distance -= rectangle.width;
        }
        //RIGHT
        if (distance < rectangle.height) {
            return new Vector3(rectangle.xMax, rectangle.yMin + distance);
        } else {
            distance -= rectangle.height;
        }
        //BOTTOM
        if (distance < rectangle.width) {
            return new Vector3(rectangle.xMin + distance, rectangle.yMin);
        } else {
            distance -= rectangle.width;
        }
        // What remains lies on the left side, measured upward from the bottom-left corner.
        return new Vector3(rectangle.xMin, rectangle.yMin + distance);
    }
}
