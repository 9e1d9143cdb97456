/*
 * Caches the ActMenu on the assigned object in Start, then reports this object's name when
 * ActClicked runs.
 */
using UnityEngine;

using SpaceGame.GameSetup;

namespace SpaceGame.Menus {
    public class ActClick : MonoBehaviour {
        public GameObject actMenuGO;

        ActMenu actMenu;

        void Start() {
            actMenu = actMenuGO.GetComponent<ActMenu>();
        }

        void ActClicked() {
            actMenu.OptionSelect(name);
        }
    }
}
