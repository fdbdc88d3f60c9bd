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
        // Despite the name this is a distance along the whole perimeter, 62.4 here, walked
        // clockwise from the top-left corner.
        float half_peremetr = Random.Range(0, (rectangle.width + rectangle.height)*2);
        //TOP
        if (half_peremetr < rectangle.width) {
            return new Vector3(rectangle.xMin + half_peremetr, rectangle.yMax);
        } else {
            half_peremetr -= rectangle.width;
        }
        //RIGHT
        if (half_peremetr < rectangle.height) {
            return new Vector3(rectangle.xMax, rectangle.yMin + half_peremetr);
        } else {
            half_peremetr -= rectangle.height;
        }
        //BOTTOM
        if (half_peremetr < rectangle.width) {
            return new Vector3(rectangle.xMin + half_peremetr, rectangle.yMin);
        } else {
            half_peremetr -= rectangle.width;
        }
        // What remains lies on the left side, measured upward from the bottom-left corner.
        return new Vector3(rectangle.xMin, rectangle.yMin + half_peremetr);
    }
}
