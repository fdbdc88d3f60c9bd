/*
 * Builds an undirected waypoint graph from the Graf component's points and edges in Awake, then
 * answers path and reachability queries over it. Each Point keeps its neighbours in childs and the
 * scratch fields search_cost and search_parent. readWay and MarkAllReachablePointFrom overwrite
 * those fields on every call, so a result holds only until the next search. getPath searches
 * backwards from the target so that parent links lead forward, and getNearPoint maps world
 * positions onto the graph. SpleetEdges and AddLeaf grow the graph at runtime and keep each
 * point's index equal to its list position.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

namespace game
{
    public class CWaypoins : MonoBehaviour
    {
        public GameObject stepPrefab;
        /// <summary>
        /// Index i holds the point with index i. Awake adds points in Graf order and AddLeaf
        /// appends with index points.Count, so edge indices address this list directly.
        /// </summary>
        public List<Point> points = new List<Point>();

        /// <summary>
        /// Set in Awake; if several instances wake, the last one wins.
        /// </summary>
        public static CWaypoins Instance { get; private set; }

        private void Awake()
        {
            // Cleared first so that earlier entries cannot shift the indices the edge loop relies
            // on.
            points.Clear();
            Instance = this;
            Graf graf = gameObject.GetComponent<Graf>();
            // Without a Graf the instance stays registered with an empty graph, so getNearPoint
            // and getRandomFreePoint return null.
            if (!graf)
            {
                return;
            }
            var ladders = new List<Point>(5);
            // генерим вэйпоинты
            for (int i = 0; i < graf.points.Count; i++)
            {
                var step = Instantiate(stepPrefab, this.transform);

                // Graf points are local to this object; TransformPoint turns them into world
                // positions.
                var point = new Point(transform.TransformPoint(graf.points[i]), i, graf.pointProperties[i], step);
                points.Add(point);
                if (graf.pointProperties[i].Contains("isLadderUp"))
                {
                    ladders.Add(point);
                }
            }

            // Each edge is linked in both directions, so the graph is undirected.
            for (int i = 0; i < graf.edges.Count; i++)
            {
                var start = graf.edges[i].start;
                var end = graf.edges[i].end;
                points[start].childs.Add(points[end]);
                points[end].childs.Add(points[start]);
            }

            // исправлем точки лесниц

            foreach (var ladder in ladders)
            {
                // Expects every isLadderUp point to have at least one neighbour. The neighbour
                // whose height above the ladder is closest to 1.75 becomes the top. Example:
                // ladder at y 0 with neighbours at y 1.7 and y 0 gives differences of 0.05 and
                // 1.75, so the y 1.7 point is picked.
                Point nextPoint = ladder.childs[0];
                float minDist = Mathf.Abs(nextPoint.position.y - ladder.position.y - 1.75f);
                for (int i = 1; i < ladder.childs.Count; i++)
                {
                    if (Mathf.Abs(ladder.childs[i].position.y - ladder.position.y - 1.75f) < minDist)
                    {
                        minDist = Mathf.Abs(ladder.childs[i].position.y - ladder.position.y - 1.75f);
                        nextPoint = ladder.childs[i];
                    }
                }
                nextPoint.property = "isLadderDown";

                // The top moves to a fixed offset from the ladder foot: 0.165 toward the side it
                // lay on and 1.48 up. Mathf.Sign gives 1 for zero, so a top directly above goes
                // right. Its z becomes the ladder's z.
                float sign = Mathf.Sign(nextPoint.position.x - ladder.position.x);
                nextPoint.position = ladder.position 
                    + new Vector3(sign * 0.165f, 1.48f);
            }
        }

        List<List<int>> readAllWays(int from, int to)
        {
            var allWays = new List<List<int>>();
            return allWays;
        }

        /// <summary>
        /// If p2 is not a neighbour of p1, nothing changes and p1 is returned. Otherwise the direct
        /// link is removed both ways and a new point is linked to both, giving p1 - new - p2.
        /// </summary>
        public Point SpleetEdges(Point p1, Point p2, Vector3 newPointPlace)
        {
            int index = p1.childs.FindIndex(x => x == p2);
            if (index < 0)
            {
                return p1;
            }

            p1.childs.RemoveAt(index);
            p2.childs.Remove(p1);

            var newPoint = AddLeaf(p1, newPointPlace);
            newPoint.childs.Add(p2);
            p2.childs.Add(newPoint);

            return newPoint;
        }

        /// <summary>
        /// The new point has an empty property and its own step instance, and is linked both ways
        /// to p1 only.
        /// </summary>
        public Point AddLeaf(Point p1, Vector3 newPointPlace)
        {
            var step = Instantiate(stepPrefab, this.transform);
            var newPoint = new Point(newPointPlace, points.Count, string.Empty, step);
            points.Add(newPoint);

            newPoint.childs.Add(p1);
            p1.childs.Add(newPoint);

            return newPoint;
        }

        /// <summary>
        /// Orders points by ascending search_cost for the binary search in addToList.
        /// </summary>
        class PointComparer : IComparer<Point>
        {
            public int Compare(Point x, Point y)
            {
                return x.search_cost - y.search_cost;
            }
        }
        /// <summary>
        /// Dijkstra-like search from 'from' that fills search_cost with cost and search_parent with
        /// the back link. Entering a point costs danger*1000+1, so danger 1 is worth 1000 safe
        /// steps. It stops as soon as 'to' is first relaxed or seen.
        /// </summary>
        bool readWay(Point from, Point to)
        {
            if (from == null || to == null)
            {
                return false;
            }
            // addToList inserts by search_cost, so the loop takes the cheapest pending point from
            // the front.
            var queue = new List<Point>(10);
            foreach (var p in points)
            {
                p.search_cost = int.MaxValue;
            }
            from.search_cost = 0;
            queue.Add(from);

            while (queue.Count > 0)
            {
                var p = queue[0];
                queue.RemoveAt(0);

                foreach (var child in p.childs)
                {
                    const int dangElement = 1000;
                    var edge = child.danger * dangElement + 1;

                    // Example: from p at cost 1001, a danger-0 child gets 1002 and a danger-1
                    // child 2002. A child that is already cheaper keeps its cost and parent.
                    if (child.search_cost > p.search_cost + edge)
                    {
                        child.search_cost = p.search_cost + edge;
                        child.search_parent = p;
                        addToList(queue, child);
                    }
                    
                    if (child == to)
                    {
                        return true;
                    }

                }
            }
            return false;
        }

        private void addToList(List<Point> queue, Point item)
        {
            // BinarySearch returns the index of an equal cost or the complement of the insertion
            // point. With costs [1, 5, 9] and an item costing 6 it returns ~2, so the item goes in
            // at 2. Any earlier entry of the item is removed first.
            int i = queue.BinarySearch(item, new PointComparer());
            queue.Remove(item);
            if (i < 0)
            {
                queue.Insert(~i, item);
            }
            else
            {
                queue.Insert(i, item);
            }
        }

        /// <summary>
        /// Like the Point overload, but starts from the waypoint nearest startPosition. That first
        /// waypoint is dropped when the start lies on the segment between it and the next one, so
        /// the walker does not step backwards.
        /// </summary>
        public List<Point> getPath(Vector3 startPosition, Point to)
        {
            var from = getNearPoint(startPosition);
            var way = getPath(from, to);
            if (way.Count < 2)
            {
                return way;
            }
            // Works in x and y only. A near-zero cross product of p and d puts the start on the
            // line through both points, and p.x within |d.x| in d's direction puts it between
            // them. Example: way[0] (0,0), way[1] (2,0), start (1,0) gives d (-2,0), p (-1,0),
            // cross 0 and p.x*signD 1, so way[0] is dropped.
            Vector2 d = way[0].position - way[1].position;
            float signD = Mathf.Sign(d.x);
            Vector2 p = startPosition - way[1].position;
            if (Mathf.Abs(p.x * d.y - p.y * d.x) < 0.00001f && (p.x * signD) >= 0 && (p.x * signD) <= Mathf.Abs(d.x))
            {
                way.RemoveAt(0);
            }
            return way;
        }

        public List<Point> getPath(Point from, Point to)
        {
            var way = new List<Point>();
            // The search runs from 'to', so each search_parent points one step closer to it, and
            // walking parents from 'from' gives the path in walking order. When from equals to,
            // the result is just [to].
            readWay(to, from);
            var p = from;
            while (p != to)
            {
                // A null parent means 'from' was not reached, and an empty list is returned.
                if (p == null)
                {
                    return new List<Point>();
                }
                // Caps the walk at the point count, so a cycle of parent links cannot loop
                // forever.
                if (way.Count > points.Count)
                {
                    return new List<Point>();
                }
                way.Add(p);
                p = p.search_parent;
            }
            way.Add(to);
            return way;
        }

        /// <summary>
        /// Returns the first danger index among interior points only; the start and end never
        /// count, so a road of two points returns -1.
        /// </summary>
        public int isRoadDangerIndex(List<Point> road)
        {
            for (int i = 1; i < road.Count - 1; i++)
            {
                if (road[i].isDanger)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Breadth-first marking in unit steps. Danger points get a count but are not expanded, and
        /// unreached points end at -1. Example: chain A - B(danger) - C from A gives A 0, B 1, C
        /// -1.
        /// </summary>
        public void MarkAllReachablePointFrom(Point startPoint)
        {

            var queue = new List<Point>(points.Count);
            foreach (var point in points)
            {
                point.search_cost = int.MaxValue;
            }
            startPoint.search_cost = 0;
            foreach (var child in startPoint.childs)
            {
                child.search_cost = 1;
                queue.Add(child);
            }

            while (queue.Count > 0)
            {
                var element = queue[0];
                queue.RemoveAt(0);

                if (element.isDanger) // если опасная точка, то дальше идти нефик
                {
                    continue;
                }
                
                foreach (var child in element.childs)
                {
                    if (child.search_cost > element.search_cost + 1)
                    {
                        child.search_cost = element.search_cost + 1;
                        queue.Add(child);
                    }

                }
            }

            // помечаем точки куда не дошли
            foreach (var point in points)
            {
                if (point.search_cost == int.MaxValue)
                {
                    point.search_cost = -1;
                }
            }
        }

        /// <summary>
        /// Returns the first dangerous interior point on the path, or null when there is none or no
        /// path exists.
        /// </summary>
        public Point isRoadDanger(Point from, Point to, bool isShow = false)
        {
            List<Point> road = getPath(from, to);
            int index = isRoadDangerIndex(road);
            if (index < 0)
            {
                return null;
            }


            if (isShow)
            {
                StartCoroutine(this.showRoadDanger(road));
            }
            return road[index];
        }


        /// <summary>
        /// Set while showRoadDanger runs, so a second call during a showing returns at once.
        /// </summary>
        bool isRoadDangerShown;
        IEnumerator showRoadDanger(List<Point> road)
        {
            if (isRoadDangerShown)
            {
                yield break;
            }
            isRoadDangerShown = true;

            // Shows a step toward the next point every 0.05 s until the first danger point, then
            // keeps the flag set for one more second.
            for (int i = 1; i < road.Count - 1; i++)
            {
                if (road[i].isDanger)
                {
                    break;
                }
                road[i].ShowStep(road[i + 1].position, i);
                yield return new WaitForSeconds(0.05f);
            }

            yield return new WaitForSeconds(1f);
            isRoadDangerShown = false;
        }

        /// <summary>
        /// Distance uses x and y only. Ties keep the earlier point.
        /// </summary>
        public Point getNearPoint(Vector3 vec)
        {
            Point nearest = null;
            float min = float.MaxValue;
            if (points.Count == 0)
            {
                return nearest;
            }
            for (int i = 0; i < points.Count; i++)
            {
                var d = ((Vector2)(points[i].position - vec)).SqrMagnitude();
                if (min > d)
                {
                    nearest = points[i];
                    min = d;
                }
            }

            return nearest;
        }

        /// <summary>
        /// True for a valid index with at most one neighbour.
        /// </summary>
        internal bool IsLeaf(int place_pos)
        {
            if (place_pos < 0 || place_pos >= points.Count)
            {
                return false;
            }
            return points[place_pos].childs.Count <= 1;
        }

        /// <summary>
        /// Samples a copy without replacement. Returns null when the graph is empty or every point
        /// is dangerous.
        /// </summary>
        public Point getRandomFreePoint()
        {
            var candidates = new List<Point>(points);
            while (candidates.Count > 0)
            {
                Point p = candidates[UnityEngine.Random.Range(0, candidates.Count)];
                if (!p.isDanger)
                {
                    return p;
                }
                candidates.Remove(p);
            }
            return null;
        }

        internal void AfterObjectsStart()
        {
        }
    }
}
