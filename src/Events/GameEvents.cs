/*
 * Maps named game events to actions on scene objects. GenericGameEventListener subscribes to
 * GameEventManager in Start and finds the CameraFollow on the object tagged "GameCamera". On each
 * event it runs every operation whose eventName matches, targeting its own object when no target
 * is set. Its PerformAction first tries the base switch, which covers toggling, joint removal and
 * camera target or collidable changes. Only when that returns false does it handle input toggling
 * and ending the scene.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using SpaceGame.Cam;
using SpaceGame.GameObjects;

namespace SpaceGame.Events {
	[Serializable]
	public class GameEventTrigger {
		public string eventName;
		public float triggerTime;
		public bool hasFired;
	}
	
	[Serializable]
	public class GenericEventOperation {
		public string operationName;
		public string eventName;
		public eventOperation operation;
		public GameObject targetGameObject;
		public string[] arguments;
		
		/// <summary>
		/// The base invoker handles the first six values; toggleInput and endScene are reached only
		/// through the listener's PerformAction.
		/// </summary>
		public enum eventOperation {
			toggle, detachFixedJoint, addTarget, removeTarget, addCollidable, removeCollidable, toggleInput, endScene
		};
	}
	
	[Serializable]
	public abstract class GenericEventInvoker : MonoBehaviour {
		protected CameraFollow cf;
		
		/// <summary>
		/// Returns true for each case it handles, even when nothing changed, such as a target with
		/// no FixedJoint. Other operations return false, so a derived handler can take them. The
		/// camera cases require cf to be set first.
		/// </summary>
		protected bool PerformAction(GenericEventOperation op, GameObject targetObject) {
			bool actionSuccess = false;
			switch(op.operation) {
				case GenericEventOperation.eventOperation.toggle:
					// Flips the object's own state, so an active object under an inactive parent
					// gets deactivated.
					targetObject.SetActive(!targetObject.activeSelf);
					actionSuccess = true;
					break;
				case GenericEventOperation.eventOperation.detachFixedJoint:
					Component fixedJoint = targetObject.GetComponent(typeof(FixedJoint));
					if(fixedJoint != null) {
						Destroy(fixedJoint);
					}
					actionSuccess = true;
					break;
				case GenericEventOperation.eventOperation.addTarget:
					// The first argument, if present, is parsed into a target type; otherwise land
					// is used. The target's own active state is also passed.
					cf.AddTarget(targetObject,
						(op.arguments != null && op.arguments.Length > 0)?
							TargetedObject.StringToTargetTypes(op.arguments[0]):
							TargetTypes.land,
					    	targetObject.activeSelf);
					actionSuccess = true;
					break;
				case GenericEventOperation.eventOperation.removeTarget:
					cf.RemoveTarget(targetObject);
					actionSuccess = true;
					break;
				case GenericEventOperation.eventOperation.addCollidable:
					cf.AddCollidable(targetObject);
					actionSuccess = true;
					break;
				case GenericEventOperation.eventOperation.removeCollidable:
					cf.RemoveCollidable(targetObject);
					actionSuccess = true;
					break;
			}
			return actionSuccess;
		}
	}
	
	[Serializable]
	public class GenericGameEventListener : GenericEventInvoker {
		public List<GenericEventOperation> operations;
		
		private GameEventManager.GameEventHandler listenerDelegate;
		
		public void Start() {
			listenerDelegate = new GameEventManager.GameEventHandler(GenericListener);
			GameEventManager.Subscribe(listenerDelegate);
			cf = (CameraFollow)GameObject.FindGameObjectWithTag("GameCamera").GetComponent("CameraFollow");
		}
		
		/// <summary>
		/// Removes the same delegate instance that Start subscribed.
		/// </summary>
		void OnDestroy() {
			GameEventManager.UnSubscribe(listenerDelegate);
		}
		
		protected void GenericListener(string eventName, string value) {
			foreach(GenericEventOperation op in operations) {
				if(op.eventName == eventName) {
					// A target that is unassigned or destroyed compares equal to null, so the
					// operation falls back to this listener's own object.
					GameObject targetObject = (op.targetGameObject == null)? gameObject:op.targetGameObject;
					if(targetObject == null) {
						continue;
					}
					// This call resolves to the hiding PerformAction below, so the extra
					// operations are reachable from here.
					PerformAction(op, targetObject);
				}
			}
		}
		
		/// <summary>
		/// The `new` modifier hides the base method rather than overriding it, so calls made
		/// through a GenericEventInvoker reference reach only the base switch.
		/// </summary>
		new protected bool PerformAction(GenericEventOperation op, GameObject targetObject) {
			if(base.PerformAction(op, targetObject)) {
				return true;
			}
			
			bool actionSuccess = false;
			switch(op.operation) {
				case GenericEventOperation.eventOperation.toggleInput:
					// A Ship component is preferred; otherwise the input flag on
					// ShipControls.shipMovement is flipped. A target with neither is still
					// reported as a success.
					Ship shipComponent = targetObject.GetComponent<Ship>();
					if(shipComponent != null) {
						shipComponent.enableInput = !shipComponent.enableInput;
					} else {
						ShipControls shipControlsComponent = targetObject.GetComponent<ShipControls>();
						if(shipControlsComponent != null) {
							shipControlsComponent.shipMovement.enableInput = !shipControlsComponent.shipMovement.enableInput;
						}
					}
					actionSuccess = true;
					break;
				case GenericEventOperation.eventOperation.endScene:
					// "Scene Setup" is looked up by name each time an endScene event arrives.
					SpaceGame.SceneSetup.SceneManager sceneManager = GameObject.Find("Scene Setup").
						GetComponent<SpaceGame.SceneSetup.SceneManager>();
					sceneManager.InvokeSceneFinished();
					actionSuccess = true;
					break;
			}
			return actionSuccess;
		}
	}
}
