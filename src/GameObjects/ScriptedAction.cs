/*
 * Serializable record of one scripted action: its type, start time and duration.
 */
using System;
using UnityEngine;

namespace SpaceGame.GameObjects
{
    [System.Serializable]
    public class ScriptedAction
    {
        public ScriptedActionType actionType;
        public float startTime;
        public float duration;
    }
}
