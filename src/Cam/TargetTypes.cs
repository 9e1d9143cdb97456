/*
 * Names five target kinds: land, collect, refuel, danger and exit.
 */
using UnityEngine;

namespace SpaceGame.Cam{
	public enum TargetTypes {
		land, collect, refuel, danger, exit
	}
}
