/*
 * Serializable inspector description of one building stage: required resources and workers,
 * income, work time and interaction settings.
 */
using System;
using UnityEngine;

namespace game
{

	[Serializable]
	public class Stage
	{
		public string StageName;

		[Header("Need & Income")]
		public StageNeed Need;
		public StageIncom Incom;

		[Header("Workers")]
		public bool isTwoWorkerTypes;
		public StageNeedWorker[] Workers;
		public float WorkTime;

		[Header("Interaction")]
		public Interaction interaction;
		public bool isPapallelWorks = true;
	}
}
