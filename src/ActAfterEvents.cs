using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SpaceGame.GameObjects;
using SpaceGame.Events;

namespace SpaceGame
{
	using SpaceGame.Cam;
	using HashTable = System.Collections.Hashtable;

namespace SingleUse.DriversEd {
	[System.Serializable]
	public class ActAfterEvents : GenericEventInvoker 
	{
		public List<string> eventsNeedingFired;
		public List<GenericEventOperation> targetOperations;
		
		GameEventManager.GameEventHandler listenerDelegate;
		
		// Use this for initialization
		void Start () 
		{
			// Make the script listen for game events
			listenerDelegate = new GameEventManager.GameEventHandler(MyListener); 
			GameEventManager.Subscribe(listenerDelegate);
			
			// cf is not declared here, so it has to be a member inherited from
			// GenericEventInvoker.
			cf = (CameraFollow) GameObject.FindGameObjectWithTag("GameCamera").GetComponent("CameraFollow");
		}
		
		void OnDestroy()
		{
			GameEventManager.UnSubscribe(listenerDelegate);
		}
		
		/// <summary>
		/// Listens for the needed game events and performs the target operations once all have fired
		/// </summary>
		/// <param name='eventName'>The event that occurred</param>
		/// <param name='value'>The value of that event's information</param>
		private void MyListener(string eventName, string value)
		{
			// Each needed name is removed only once, so a name listed twice has to fire twice
			// before the operations run.
			if(eventsNeedingFired.IndexOf(eventName) != -1) {
				// Remove the event name now that it's firing
				eventsNeedingFired.Remove(eventName);
				
				// The operations run only at the moment the last needed event arrives; once the
				// list is empty, later events never match again.
				if(eventsNeedingFired.Count == 0) {
					foreach(GenericEventOperation operation in targetOperations) {				
						PerformAction(operation, operation.targetGameObject);
					}				
				}
			}
		}
	}
}
}
