/*
 * Three ship controls, numbered thrust 0, left 1 and right 2.
 */
namespace SpaceGame.Menus.TouchControls
{
	public enum ShipControls{
		thrust, left, right
    }
}
