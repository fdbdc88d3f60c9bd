/*
 * Holds one achievement: what it needs, how many, its image and name, and whether it is complete,
 * which is false when built.
 */
using UnityEngine;

namespace game
{
	public struct Achievment
	{
		public Achievment (string _need, int _needCount, Sprite _image, string _name)
		{
			Need = _need;
			NeedCount = _needCount;
			Image = _image;
			Name = _name;
			isComplete = false;
		}
		public string Need;
		public int NeedCount;
		public Sprite Image;
		public string Name;
		public bool isComplete;
	}
}
