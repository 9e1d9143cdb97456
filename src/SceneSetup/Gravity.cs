/*
 * Simulates mutual attraction between registered bodies in place of Unity's global gravity. Awake
 * registers the parent of each object tagged "GravityParticipant", then sets Physics.gravity to
 * staticGravity. Every FixedUpdate, each registered body is pulled toward every other body flagged
 * biDirectional. AddGravObject and RemoveGravObject change the set of bodies only while
 * useOmniGravity is on.
 */
using UnityEngine;
using System.Collections.Generic;
using SpaceGame.Events;

namespace SpaceGame.SceneSetup {
	public class Gravity : MonoBehaviour {
		public float gravConstant = 6.7384e7f;
		public bool useOmniGravity = true;
		public Vector3 staticGravity = new Vector3(0, 0, 0);
		
		private List<GravityParticipant> gravObjects = new List<GravityParticipant>();
		
		/// <summary>
		/// biDirectional marks a body that pulls others. Every registered body is pulled, flagged
		/// or not, and each one needs a Rigidbody.
		/// </summary>
		public class GravityParticipant {
			public GameObject gameObject;
			public Vector3 centerOfMass;
			public bool biDirectional;
			public GravityParticipant(GameObject go, Vector3 com, bool bd) {
				gameObject = go;
				centerOfMass = com;
				biDirectional = bd;
			}
		}

		void Awake() {
			if(useOmniGravity) {
				GameObject[] objects = GameObject.FindGameObjectsWithTag("GravityParticipant");
				foreach(GameObject obj in objects) {
					CenterOfMass com = obj.GetComponent<CenterOfMass>();
					// The tagged object is a marker child and its parent is the body that gets
					// registered. An optional CenterOfMass on the marker supplies the offset, and
					// a marker named "HasGravity" makes the body pull others.
					AddGravObject(obj.transform.parent.gameObject, com==null?Vector3.zero:com.position, obj.name=="HasGravity");
				}
			}
			// Runs whatever useOmniGravity is set to, so the default zero vector turns off Unity's
			// built-in gravity for the scene.
			Physics.gravity = staticGravity;
		}
		
		void FixedUpdate () {
			if(gravObjects != null && useOmniGravity) {
				Color color = Color.blue;
				foreach(GravityParticipant obj1 in gravObjects) {
					foreach(GravityParticipant obj2 in gravObjects) {
						if(obj1.gameObject.GetInstanceID() != obj2.gameObject.GetInstanceID() && obj2.biDirectional) {
							Vector3 diff = 
								obj2.gameObject.transform.position + (obj2.gameObject.transform.rotation * obj2.centerOfMass) - // the centers of mass might not be
								(obj1.gameObject.transform.position + (obj1.gameObject.transform.rotation * obj1.centerOfMass));//in the desired location, so we adjust

							// The force magnitude, G·m1·m2/r². It becomes infinite when the two
							// centres coincide.
							float forceMagnitude = gravConstant * obj1.gameObject.rigidbody.mass * obj2.gameObject.rigidbody.mass / (diff.magnitude * diff.magnitude);
							// z is cleared after normalising, so the pull stays in the XY plane
							// and is weaker when the bodies differ in z.
							Vector3 forceDir = diff.normalized;
							forceDir.z = 0;
							
							if(obj1.centerOfMass != Vector3.zero) {
								// A nonzero offset also overwrites the Rigidbody's own centre of
								// mass on every step.
								obj1.gameObject.rigidbody.centerOfMass = obj1.centerOfMass;
							}
							
							// The force is scaled by the step time. Masses of 1 and 10 at a
							// distance of 100 give 6.7384e7 × 10 / 10000 = 67384, and a 0.02 step
							// gives 1347.68.
							obj1.gameObject.rigidbody.AddForce(forceDir * forceMagnitude * Time.deltaTime);
							Debug.DrawRay(	obj1.gameObject.transform.position + (obj1.gameObject.transform.rotation * obj1.centerOfMass),
											forceDir * forceMagnitude, color);
						}
					}
					// The ray colour alternates for each pulled body, so overlapping debug rays
					// can be told apart.
					color = (color == Color.blue)?Color.red:Color.blue;
				}
			}
		}
		
		public bool AddGravObject(GameObject newGravObject, Vector3 centerOfMass, bool fullGravity) {
			if(useOmniGravity) {
				gravObjects.Add(new GravityParticipant(newGravObject, centerOfMass, fullGravity));
				return true;
			}
			return false;
		}
		
		public bool RemoveGravObject(GameObject removeThis) {
			if(useOmniGravity) {
				// Matches by instance ID. If nothing matches, Remove receives null and changes
				// nothing, but the method still returns true.
				GravityParticipant participant = gravObjects.Find(delegate(GravityParticipant x) {
					return x.gameObject.GetInstanceID() == removeThis.GetInstanceID();
				});
				gravObjects.Remove(participant);
				return true;
			}
			return false;
		}
	}
}
