/*
 * Holds a building's stages with a 1-based current_stage cursor. Stages can be looked up by name,
 * chosen by name with an optional chance prefix, or read as the current stage, which is null when
 * the cursor is out of range.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace game
{
	[Serializable]
	public class CObjectConfig
	{
        public UnityEvent DefaultInteraction;
        /// <summary>
        /// A value of 1 means arr_stage[0]; 0 or anything beyond the array length means there is no
        /// current stage.
        /// </summary>
        public int current_stage = 1;
		public Stage[] arr_stage = new Stage[1];

        public Stage getStageByName(string _name)
		{
			for (int i = 0; i < arr_stage.Length; i++)
			{
				if (arr_stage[i].StageName == _name)
					return arr_stage[i];
			}

			return null;
		}

		public void setStageByName(string _name)
		{
			if (_name == "next")
				return;

			// A name such as %30Build is taken 30% of the time. Range(0,100) gives 0 to 99, and
			// any roll of 30 or more (70 of 100 values) only advances current_stage by one.
			// Otherwise the three-character prefix is stripped and Build is looked up.
			if (_name[0] == '%')
			{
				int probability = int.Parse(_name.Substring(1, 2));
				if (UnityEngine.Random.Range(0, 100) >= probability)
				{
					current_stage += 1;
					return;
				}
				_name = _name.Remove(0, 3);
			}

			Debug.Log("setStageByName " + _name);

			// The last matching name wins; when nothing matches, current_stage is left unchanged.
			for (int i = 0; i < arr_stage.Length; i++)
			{
				if (arr_stage[i].StageName == _name)
					current_stage = i + 1;
			}
        }

		public Stage getCurrentStage()
		{
			if (current_stage <= 0 || current_stage > arr_stage.Length)
			{
				return null;
			}

			return arr_stage[current_stage - 1];
		}
    }
}
