/*
 * Contract for a source of acts: a linked list of GameAct, a float version and a reset flag.
 */
using System.Collections.Generic;


namespace SpaceGame.GameSetup
{
	public interface iLoadableAct
	{
		LinkedList<GameAct> GetActs();
		float GetVersion();
		bool ResetRequired();
	}

}
