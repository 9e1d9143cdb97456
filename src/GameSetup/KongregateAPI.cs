using UnityEngine;

namespace SpaceGame.GameSetup {
    /// <summary>
    /// Disabled for now, but keeping in case we want to add it at a future time.
    /// </summary>
    public class KongregateAPI : MonoBehaviour {
        bool isKongregate = false;

        private int userId = 0;
        private string username = "Guest";
        private string gameAuthToken = string.Empty;

        void Awake() {
        }

        /// <summary>
        /// Expects "id|name|token"; int.Parse throws on a non-numeric id and fewer than three
        /// fields throws an index error.
        /// </summary>
        public void OnKongregateAPILoaded(string userInfoString) {
            isKongregate = true;
            Debug.Log("ON KONG");
            // The login fields are stored but not read elsewhere in this class.
            string[] userInfoParams = userInfoString.Split("|".ToCharArray());
            userId = int.Parse(userInfoParams[0]);
            username = userInfoParams[1];
            gameAuthToken = userInfoParams[2];
        }

        public void SubmitStat(string statName, int statValue) {
        }
    }
}
