/*
 * Declares iResetable, whose single Reset method takes no arguments and returns nothing.
 */
using UnityEngine;

namespace SpaceGame.GameObjects
{
	public interface iResetable
	{	
		void Reset ();
	}
}
