/*
 * Concrete non-generic subclass so a float UnityEvent can be serialized and shown in the
 * inspector.
 */
using System;
using UnityEngine.Events;

namespace game
{

	[Serializable]
	public class UnityEventFloat : UnityEvent<float>
	{
	}
}
