/*
 * Turns a mouse click on a level tile into a LevelMenu.LevelSelect call, passing 0 for the tile
 * named BackLevel.
 */
using UnityEngine;

namespace SpaceGame.Menus  {
    public class LevelClick : MonoBehaviour {
	
    	public GameObject levelMenuGO;
        private LevelMenu levelMenu;
    	
    	// Use this for initialization
    	void Start () {
    		levelMenu = levelMenuGO.GetComponent<LevelMenu>();
    	}

        void OnMouseDown()
        {
            if (name == "BackLevel")
                levelMenu.LevelSelect(0);
            else {
                // A tile named like Act-3 yields 3, the text after the first hyphen; int.Parse
                // throws if that text is not a whole number.
                int levelNumber = int.Parse(name.Substring(name.IndexOf("-") + 1));
                levelMenu.LevelSelect(levelNumber);
            }
        }
    	
    }
}
