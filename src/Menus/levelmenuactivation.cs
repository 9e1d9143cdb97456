/*
 * Shows and hides the in-level pause menu on the escape input, and opens the end-of-level screens
 * when scores are ready. Start finds the door and screen animations among the children and
 * subscribes Listener to GameEventManager. Update toggles the pause menu and its in and out
 * animations until the level ends. Listener sets the ungraded or pass/fail state on the score and
 * navigation menus and plays the in animations. It then shows either the notice menu or the menu
 * that follows it.
 */
using UnityEngine;
using System;
using SpaceGame.Events;
using SpaceGame.GameSetup;
using SpaceGame.Anim;

namespace SpaceGame.Menus  
{
    public class LevelMenuActivation : MonoBehaviour
    {
        #region private vars

        private Door5Animation door5;
        private GUIScreenAnimation screen;

        public GameObject levelInteruptMenu;
        public GameObject scoreMenu;
        public GameObject noticeMenu;

        private GameEventManager.GameEventHandler listenerDelegate;

        /// <summary>
        /// Tracks whether the pause menu is up; each escape press flips it.
        /// </summary>
        private bool showingMenu = false;
        /// <summary>
        /// Set once scores are ready; after that, escape no longer opens or closes the pause menu.
        /// </summary>
        private bool levelOver = false;

        #endregion

        void Start()
        {
            Transform background = transform.FindChild("GUIBackground");
            if (background)
            {
                screen = background.gameObject.GetComponent(typeof(GUIScreenAnimation)) as GUIScreenAnimation;
            }
            else
            {
                Debug.Log("Background not found");
            }

            Transform doors = transform.FindChild("Doors");
            if (doors)
            {
                door5 = doors.gameObject.GetComponent(typeof(Door5Animation)) as Door5Animation;
            }
            else {
                Debug.Log("Screen background not found");
            }

            listenerDelegate = new GameEventManager.GameEventHandler(Listener);
            GameEventManager.Subscribe(listenerDelegate);
        }

        // Update is called once per frame
        void Update()
        {
            if ( !levelOver && InputBroker.GetEscape() ) // Replaced this so Android backbutton will work. See: SpaceGame.GameSetup.InputBroker
            {
                // Published on both opening and closing, so listeners get the same event for each
                // toggle.
                GameEventManager.Publish("Pause", string.Empty);

                showingMenu = !showingMenu;
                levelInteruptMenu.SetActive(showingMenu);

                if (showingMenu)
                {
                    door5.MoveIn();
                    screen.MoveIn();
                }
                else {
                    door5.MoveOut();
                    screen.MoveOut();
                }
            }
        }
        protected void Listener(string eventName, string value)
        {
            // Plain ScoresReady means ungraded. A pass is shown only if the current level has a
            // next level, so a pass on the final level, or with no current level, reaches the fail
            // branch.
            if (eventName == "ScoresReady:Passed" || eventName == "ScoresReady:Failed" || eventName == "ScoresReady")
            {
                levelOver = true;
                if (eventName == "ScoresReady")
                {
                    scoreMenu.GetComponent<ScoreMenu>().SetGraded(false);
                }
                else if(eventName == "ScoresReady:Passed" && GameData.GetLevel()!=null && GameData.GetLevel().Next != null)
                {
                    scoreMenu.GetComponent<ScoreMenu>().SetPassFail(true);
                    levelInteruptMenu.GetComponent<NavigationMenu>().SetPassFail(true);
                }
                else {
                    scoreMenu.GetComponent<ScoreMenu>().SetPassFail(false);
                    levelInteruptMenu.GetComponent<NavigationMenu>().SetPassFail(false);
                }

                door5.MoveIn();
                screen.MoveIn();

                // value is read as a number. Above 0 the notice menu is shown; otherwise the menu
                // that NoticesMenu names as next is activated directly. float.Parse throws if
                // value is not numeric.
                if (float.Parse(value) > 0)
                {
                    noticeMenu.SetActive(true);
                }
                else {
                    NoticesMenu nm = noticeMenu.GetComponent<NoticesMenu>();

                    nm.GetNextMenu().SetActive(true);
                }
            }
        }
        void OnDestroy()
        {
            // A new delegate for Listener on this object compares equal to listenerDelegate under
            // C# delegate equality.
            GameEventManager.UnSubscribe(new GameEventManager.GameEventHandler(Listener));
        }
    }
}
