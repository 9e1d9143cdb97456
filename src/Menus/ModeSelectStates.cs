/*
 * Seven mode-select states, from backMode at 0 through freeMode at 6.
 */
namespace SpaceGame.Menus
{
	public enum ModeSelectStates{
    backMode, normalMode, timeMode, fuelMode, healthMode, challengeMode, freeMode
}
}
