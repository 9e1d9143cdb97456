/*
 * Names three engine inputs, numbered thrust 0, right 1 and left 2.
 */
using UnityEngine;

namespace SpaceGame.GameObjects{
	public enum EngineInputTypes
	{
		thrust, right, left
	}
}
