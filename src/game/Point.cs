/*
 * Node of the waypoint graph. It holds child links, the pathfinding fields search_cost and
 * search_parent, and the level objects registered on it by CUniversalObject.LevelStart. Those
 * objects decide its danger, and it can show a footprint step object.
 */
using System.Collections.Generic;
using UnityEngine;

namespace game {
	public class Point {
		public List<Point> childs;
		public List<CUniversalObject> objects { get; private set; }
		public Vector3 position;
		public int point_number = 0;
		public int search_cost = 0;
		public Point search_parent = null;
		public string property = "";
		private GameObject step;

		public bool isDanger {
			get {
				foreach (var obj in objects) {
					if (obj.isDanger) return true;
				}
				return false;
			}
		}

		public int danger {
			get {
				int danger_count = 0;
				foreach (var obj in objects) {
					// Each dangerous object adds its absolute weight plus one. For example,
					// weights 1 and -3 give 2 + 4 = 6.
					if (obj.isDanger) danger_count += System.Math.Abs(obj.GetDangerWeight()) + 1;
				}
				return danger_count;
			}
		}

		public Point() {
			position = new Vector3(0, 0, 0);
			point_number = 0;
			search_cost = 0;
			search_parent = null;
			childs = new List<Point>();
			property = "";
			objects = new List<CUniversalObject>();
		}

		public Point(Vector3 pos, int number, string prop, GameObject _step) {
			position = pos;
			point_number = number;
			search_cost = 0;
			search_parent = null;
			childs = new List<Point>();
			property = prop;
			objects = new List<CUniversalObject>();

			step = _step;
			step.transform.position = pos;
			step.SetActive(false);
		}

		/// <summary>
		/// True for a node with zero or one children.
		/// </summary>
		public bool isListNode() {
			return childs.Count <= 1;
		}

		public override string ToString() {
			return point_number.ToString();
		}

		public void AddObject(CUniversalObject obj) {
			objects.Add(obj);
		}

		public void RemoveObject(CUniversalObject obj) {
			objects.Remove(obj);
		}

		/// <summary>
		/// Only valid for nodes built by the four-argument constructor; the parameterless one
		/// leaves step null. Turning the step off and on restarts it. Even step numbers flip it, so
		/// consecutive steps mirror each other.
		/// </summary>
		public void ShowStep(Vector2 to, int stepNumber) {
			step.SetActive(false);
			step.SetActive(true);
			step.GetComponentInChildren<SpriteRenderer>().flipX = (stepNumber % 2 == 0);
			step.transform.LookAt(to, new Vector3(0f, 0f, -1f));
		}
	}
}
