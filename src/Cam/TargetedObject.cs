using System;

using UnityEngine;

namespace SpaceGame.Cam {
	/// <summary>
	/// An object the game camera keeps in view, with the kind of target it is.
	/// </summary>
	public class TargetedObject {
		public GameObject gameObject;
		public TargetTypes targetType;
		public bool active;
		
		public TargetedObject(GameObject go, TargetTypes type, bool isActive) {
			gameObject = go;
			targetType = type;
			active = isActive;
		}
		
		/// <summary>
		/// Parses a TargetTypes name, ignoring case, e.g. "Refuel" gives refuel.
		/// </summary>
		public static TargetTypes StringToTargetTypes(string typeName) {
			return (TargetTypes)Enum.Parse(typeof(TargetTypes), typeName, true);
		}
	}
}
