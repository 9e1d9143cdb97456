/*
 * Serializable enum of three actions, numbered thrust 0, right 1 and left 2.
 */
using System;
using UnityEngine;


namespace SpaceGame.GameObjects{
	[System.Serializable]
public enum ScriptedActionType {
    thrust, right, left
    }
}
