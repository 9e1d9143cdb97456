using UnityEngine;
using System;
using System.Collections.Generic;
using SpaceGame.GameObjects;
using SpaceGame.Utility;

namespace SpaceGame.GameObjects
{
    [System.Serializable]
    public class ScriptedMovement : MonoBehaviour
    {
        private ShipControls shipControls;
        public List<ScriptedAction> actions;

        private DateTime lastSystemTime;
        private float totalTime;

        void Awake()
        {
            // Without a ShipControls on the parent there is nothing to drive, so the object
            // disables itself instead of failing each frame.
            if (transform.parent == null)
            {
                Debug.LogError("ScriptedMovement doesn't have a parent, shutting down");
                gameObject.SetActive(false);
            }
            else
            {
                shipControls = transform.parent.GetComponent<ShipControls>();
                if (shipControls == null)
                {
                    Debug.LogError("ScriptedMovement's parent doesn't have a ShipControls, shutting down");
                    gameObject.SetActive(false);
                }
            }

            lastSystemTime = DateTime.Now;
        }

        void Update()
        {
            // The whole elapsed span counts, so a gap of 1.25 s yields 1.25 s; frame time comes
            // from the wall clock, not Unity's Time.
            float deltaTime = ((float)DateTime.Now.Subtract(lastSystemTime).TotalMilliseconds) / 1000;
            totalTime += deltaTime;
            foreach (ScriptedAction action in actions)
            {
                // An action runs once totalTime reaches its startTime while it has duration left;
                // duration is consumed in place, so the list is changed as it runs.
                if (action.startTime <= totalTime && action.duration > 0)
                {
                    action.duration -= deltaTime;
                    switch (action.actionType)
                    {
                        case ScriptedActionType.thrust:
                            shipControls.FireEngines(1f, EngineInputTypes.thrust);
                            break;
                        case ScriptedActionType.left:
                            shipControls.FireEngines(1f, EngineInputTypes.left);
                            break;
                        case ScriptedActionType.right:
                            shipControls.FireEngines(1f, EngineInputTypes.right);
                            break;
                    }
                }
            }

            // The clock advances by the counted delta rather than being reset to now.
            lastSystemTime = lastSystemTime.AddMilliseconds((double)deltaTime * 1000);
        }
    }
}
