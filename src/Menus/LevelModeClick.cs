/*
 * Turns a click on a mode button into a ModeSelect call on the LevelModeMenu found on
 * levelModeMenuGO, choosing the mode from the clicked object's name.
 */
using UnityEngine;
using System.Collections.Generic;
using SpaceGame.GameSetup;

namespace SpaceGame.Menus {
    public class LevelModeClick : MonoBehaviour
    {

        public GameObject levelModeMenuGO;
        private LevelModeMenu levelModeMenu;

        static private Dictionary<string, int> cr;


        // Use this for initialization
        void Start()
        {
            // levelModeMenuGO must be assigned and carry a LevelModeMenu before any click, since
            // OnMouseDown uses the result of this lookup.
            levelModeMenu = levelModeMenuGO.GetComponent<LevelModeMenu>();
        }

        void OnMouseDown()
        {
            levelModeMenu.ModeSelect(ConvertName(name));
        }

        /// <summary>
        /// Names must match exactly; any other name falls through to normalMode.
        /// </summary>
        private ModeSelectStates ConvertName(string modeGOName)
        {
            switch (modeGOName)
            {
                case "normalModeSelect":
                    return ModeSelectStates.normalMode;
                case "timeModeSelect":
                    return ModeSelectStates.timeMode;
                case "fuelModeSelect":
                    return ModeSelectStates.fuelMode;
                case "healthModeSelect":
                    return ModeSelectStates.healthMode;
                case "challengeModeSelect":
                    return ModeSelectStates.challengeMode;
                case "freeModeSelect":
                    return ModeSelectStates.freeMode;
                case "backModeSelect":
                    return ModeSelectStates.backMode;
                default:
                    return ModeSelectStates.normalMode;
            }

        }

    }
}
