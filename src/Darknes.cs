using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Builds a sprite mesh from the polygon collider by ear clipping and scrolls its texture. Every
/// instance ends up sharing the first instance's material.
/// </summary>
public class Darknes : MonoBehaviour {
    public SpriteRenderer spriteRenderer;
    public PolygonCollider2D polygonCollider;

    private static Darknes first;
    private Vector2 CurentOffset = Vector2.zero;

    void Start()
    {
        // Чтобы леес был виден после starta, чтобы рассчитался материал
        spriteRenderer.enabled = true;    

        Vector2[] points = polygonCollider.points;
        Vector2 spriteSize = spriteRenderer.sprite.rect.size;
        
        // Make sure polygon is counter-clockwise
        float area = 0;
        // Sums cross products over consecutive point triples to find the winding. At least two
        // points are needed, or the indices go negative.
        int j = points.Length - 2; // second to last point
        int i = points.Length - 1; // last point
        for (var k = 0; k < points.Length; k++)
        {
            // k = current point; j = previous point, i = next point
            Vector2 A = points[j] - points[i];
            Vector2 B = points[k] - points[i];
            area += A.x*B.y - A.y*B.x;
            j = i;
            i = k;
        }

        // Polygon is clockwise - reverse points array
        if (area > 0)
        {  
            // After reversal, the winding matches IsConvex, which treats a positive cross product
            // as convex.
            for (var k = 0; k < points.Length / 2; k++)
            {
                Vector2 temp = points[k];
                points[k] = points[points.Length - 1 - k];
                points[points.Length - 1 - k] = temp;
            }
        }

        // Translate coordinates into sprite space
        for (var k = 0; k < points.Length; k++)
        {
            // Collider units map to sprite pixels: x = -2.56 goes to 0 and x = 2.56 goes to
            // spriteSize.x; y = ±1.44 likewise maps to 0 and spriteSize.y.
            points[k] = new Vector2((points[k].x / 5.12f + 0.5f) * spriteSize.x, (points[k].y / 2.88f + 0.5f) * spriteSize.y);
            // OverrideGeometry rejects vertices outside the sprite rect, hence the clamping.
            if (points[k].x < 0) points[k].x = 0;
            if (points[k].y < 0) points[k].y = 0;
            if (points[k].x > spriteSize.x) points[k].x = spriteSize.x;
            if (points[k].y > spriteSize.y) points[k].y = spriteSize.y;
        }

        // Create triangles
        ushort[] indices = new ushort[(polygonCollider.points.Length-2)*3];
        // A polygon of n points yields n-2 triangles of 3 indices each. ushort limits the vertex
        // count to 65535.
        int indices_index = 0;

        // Create a linked list that contains the points from the polygon
        var vertexList = new LinkedList<Vector3>();
        for (var k = 0; k < points.Length; k++)
        {
            vertexList.AddLast(new Vector3(points[k].x, points[k].y, k)); // z coordinate is used to store initial index
        }

        LinkedListNode<Vector3> n = vertexList.First;
        while (vertexList.Count > 3)
        {
            if (IsConvex(vertexList, n))
            {
                bool isEar = true;
                var other = vertexList.First;
                while (other != null)
                {
                    var prev = CyclePrevious(vertexList, n);
                    var next = CycleNext(vertexList, n);
                    if (other != prev && other != n && other != next)
                    {
                        if (IsPointInTriangle(other.Value, prev.Value, n.Value, next.Value))
                        {
                            isEar = false;
                            break;
                        }
                    }
                    other = other.Next;
                }

                // No other vertex lies inside the triangle, so n is an ear and can be cut off.
                if (isEar)
                {
                    // Add vertex index to the index array
                    indices[indices_index] = (ushort) CyclePrevious(vertexList, n).Value.z;
                    indices_index++;
                    indices[indices_index] = (ushort) n.Value.z;
                    indices_index++;
                    indices[indices_index] = (ushort) CycleNext(vertexList, n).Value.z;
                    indices_index++;

                    // Remove point
                    vertexList.Remove(n);
                }
            }
            // After a removal, n is detached and its Next is null, so CycleNext restarts at the
            // list head.
            n = CycleNext(vertexList, n);
        }

        // Add the remaining triangle to the index list
        foreach (Vector3 vertex in vertexList)
        {
            indices[indices_index] = (ushort) vertex.z;
            indices_index++;
        }

        // Create a new sprite and set it
        Sprite overridenSprite = Sprite.Create(spriteRenderer.sprite.texture, spriteRenderer.sprite.rect, new Vector2(0.5f, 0.5f));
        overridenSprite.OverrideGeometry(points, indices);

        //сохраняем спрайт, чтоб его текстуру перенести всем дочерним объектам
        spriteRenderer.sprite = overridenSprite;

        //существует только одна, первая, текстура 
        if (first != null && first != this)
        {
            // Later instances adopt the first material so all fog scrolls in step. Only this
            // component is removed; the new sprite stays.
            spriteRenderer.material = first.spriteRenderer.material;
            Destroy(this);
            return;
        }
        //точка отсчета для первой, и единственной, текстуры
        spriteRenderer.material.SetTextureOffset("_MainTex", CurentOffset);
        first = this;
    }

    
    private LinkedListNode<Vector3> CycleNext(LinkedList<Vector3> l, LinkedListNode<Vector3> p)
    {
        return (p.Next == null ? l.First : p.Next);
    }

    private LinkedListNode<Vector3> CyclePrevious(LinkedList<Vector3> l, LinkedListNode<Vector3> p)
    {
        return (p.Previous == null ? l.Last : p.Previous);
    }

    // Determines if the internal angle formed between point, its previous and next point is convex
    private bool IsConvex(LinkedList<Vector3> l, LinkedListNode<Vector3> p)
    {
        Vector2 v1 = p.Value - CyclePrevious(l, p).Value;
        Vector2 v2 = CycleNext(l, p).Value - p.Value;
        // A positive z cross product is a left turn, which is convex for counter-clockwise order.
        float zcrossProduct = v1.x * v2.y - v1.y * v2.x;
        return zcrossProduct > 0;
    }

    private bool IsPointInTriangle(Vector3 p, Vector3 t1, Vector3 t2, Vector3 t3)
    {
        Vector3 s = t2 - t1;
        Vector3 r = t3 - t1;
        Vector3 Q = p - t1;
        // Solves p - t1 = u*r + t*s. Points on an edge count as inside.
        float u = (Q.x*s.y-s.x*Q.y)/(r.x*s.y-s.x*r.y);
        if (u >= 0 && u <= 1)
        {
            float t = (Q.x*r.y-r.x*Q.y)/(s.x*r.y-r.x*s.y);
            if (t >= 0 && u + t <= 1)
                return true; 
        }
        return false;
    }

	// Update is called once per frame
	void Update () 
    {
        // Only the first instance still runs Update, moving the shared material's offset 0.010 and
        // 0.022 UV per second.
        CurentOffset += new Vector2(0.010f, 0.022f) * Time.deltaTime;
        spriteRenderer.material.SetTextureOffset("_MainTex", CurentOffset);
	}
}
