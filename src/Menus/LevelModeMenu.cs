/*
 * Runs the mode-selection list shown after a level is picked. ReadyModeSelect builds a linked list
 * of the modes the account has unlocked for the current level and difficulty, fills their boxes
 * with best results and highlights a starting entry. HandleMenuInput then steps up and down that
 * list through ChangeMode, which recolours the boxes and moves the selector. On the fire button it
 * passes the highlighted entry to ModeSelect, which either returns to the level menu or stores the
 * chosen mode in GameData and loads the level. Start must run before ReadyModeSelect uses modeMenu
 * and modeSelector, and hasStarted makes sure of that.
 */
using UnityEngine;
using System.Collections.Generic;
using SpaceGame.GameSetup;

namespace SpaceGame.Menus
{
    public class LevelModeMenu : TitleMenu
    {
        /// <summary>
        /// Node of modeOrder that is highlighted; moving only through its Previous and Next links
        /// means input past either end of the list does nothing.
        /// </summary>
        private LinkedListNode<ModeSelectStates> currentModeState;
        /// <summary>
        /// Navigation order of the selectable entries, rebuilt by each ReadyModeSelect: backMode
        /// first, then each available mode in the order Enum.GetValues yields LevelModes.
        /// </summary>
        private LinkedList<ModeSelectStates> modeOrder = new LinkedList<ModeSelectStates>();
        private GameObject modeMenu;
        private GameObject modeSelector;
        public GameObject backModeSelect;
        public GameObject normalModeSelect;
        public GameObject timeModeSelect;
        public GameObject healthModeSelect;
        public GameObject fuelModeSelect;
        public GameObject challengeModeSelect;
        public GameObject freeModeSelect;
        /// <summary>
        /// Set once Start has looked up the mode menu objects, so ReadyModeSelect can run Start
        /// itself if it is called earlier.
        /// </summary>
        private bool hasStarted;

        void Start()
        {
            base.Start();
            // Both lookups go by child name, so the scene needs a "modeMenu" under background and
            // a "selector" under that; ChangeMode and ReadyModeSelect move that selector.
            modeMenu = background.transform.FindChild("modeMenu").gameObject;
            modeSelector = modeMenu.transform.FindChild("selector").gameObject;
            hasStarted = true;
        }

        protected override void HandleMenuInput(float horizontal, float vertical, float horChange, float vertChange)
        {
            // Up moves to the previous entry only when one exists, the input is past the dead
            // zone, the vertical change isn't heading the other way and axisInUse is 0; ChangeMode
            // sets axisInUse, so one push moves the cursor a single step.
            if (currentModeState.Previous != null && vertical > INPUTDEADZONE && vertChange >= 0 && axisInUse == 0)
            {
                PlayCursorMove();
                ChangeMode(-1);
            }
            else if (currentModeState.Next != null && vertical < -INPUTDEADZONE && vertChange <= 0 && axisInUse == 0)
            {
                // Mirror of the up case: input below the negative dead zone steps to the next
                // entry.
                PlayCursorMove();
                ChangeMode(1);
            }
            else if (Input.GetButtonDown("Fire1"))
            {
                // Fire acts on whatever entry is highlighted, backMode included.
                ModeSelect(currentModeState.Value);
            }
        }

        /// <summary>
        /// Plays the select sound, then either goes back to the level menu or starts the current
        /// level in the chosen mode.
        /// </summary>
        public void ModeSelect(ModeSelectStates modeState)
        {
            PlayCursorSelect();

            if (modeState == ModeSelectStates.backMode)
            {
                // Going back switches the menu and also sets the shared startScreenState to
                // levelMenu, then sets the same input wait that ChangeMode uses, so movement input
                // is ignored until axisInUse is 0 again.
                SwitchMenu(TitleMenu.StartScreenStates.levelMenu);
                TitleMenu.startScreenState = TitleMenu.StartScreenStates.levelMenu;
                axisInUse = AXISWAITSECONDS;
                return;
            }
            // The mode is stored against the selected act's and level's names, then that same
            // level node is loaded; backMode returned above, so only playable entries are mapped
            // here.
            GameData.SetMode(GameData.GetSelectedAct().Value.name, GameData.GetLevel().Value.name, ModeSelectStatesToLevelModes(modeState));
            GameData.GetLevel().Value.Load();
        }

        /// <summary>
        /// normalMode maps to story; backMode or any unlisted value falls to the default, which
        /// logs and also returns story.
        /// </summary>
        public static LevelModes ModeSelectStatesToLevelModes(ModeSelectStates mss)
        {
            switch (mss)
            {
                case ModeSelectStates.normalMode:
                    return LevelModes.story;
                case ModeSelectStates.healthMode:
                    return LevelModes.health;
                case ModeSelectStates.fuelMode:
                    return LevelModes.fuel;
                case ModeSelectStates.timeMode:
                    return LevelModes.time;
                case ModeSelectStates.challengeMode:
                    return LevelModes.challenge;
                case ModeSelectStates.freeMode:
                    return LevelModes.free;
                default:
                    Debug.Log("Didn't find the given mode, returning 'story'");
                    return LevelModes.story;
            }
        }

        /// <summary>
        /// Resets navigation to the single backMode entry and puts the cursor on it;
        /// ReadyModeSelect appends the available modes after it, so backMode is the top entry.
        /// </summary>
        private void LoadDefaultModeStates()
        {
            modeOrder.Clear();

            modeOrder.AddLast(ModeSelectStates.backMode);
            currentModeState = modeOrder.Find(ModeSelectStates.backMode);
        }

        /// <summary>
        /// Moves the highlight one entry up for a negative argument, otherwise one down; callers
        /// check that the neighbour exists, as a null Previous or Next would leave currentModeState
        /// null. Boxes are found by enum name plus "Select", e.g. healthMode finds
        /// "healthModeSelect", so scene names must match the ModeSelectStates names.
        /// </summary>
        private void ChangeMode(int modeNumberChange)
        {
            //Unselect the old mode box and set the textColor to the UNSELECTEDCOLOR
            Transform oldModeBox = modeMenu.transform.FindChild(currentModeState.Value.ToString() + "Select");
            foreach (tk2dTextMesh t2m in oldModeBox.GetComponentsInChildren(typeof(tk2dTextMesh)))
            {
                t2m.color = UNSELECTEDCOLOR;
            }

            if (modeNumberChange < 0)
            {
                currentModeState = currentModeState.Previous;
            }
            else
            {
                currentModeState = currentModeState.Next;
            }

            Debug.Log("Current mode set to " + currentModeState.Value.ToString());

            //Set the textColor of the new mode box to the SELECTEDCOLOR. They're still not selected, but they're the right colour
            Transform newModeBox = modeMenu.transform.FindChild(currentModeState.Value.ToString() + "Select");
            foreach (tk2dTextMesh t2m in newModeBox.GetComponentsInChildren(typeof(tk2dTextMesh)))
            {
                t2m.color = SELECTEDCOLOR;
            }

            // Only the selector's y changes, lining it up with the new box while keeping its own x
            // and z.
            modeSelector.transform.localPosition = new Vector3(modeSelector.transform.localPosition.x, newModeBox.localPosition.y, modeSelector.transform.localPosition.z);

            //basically just wait a few seconds and refuse input until
            //that time has elapsed
            axisInUse = AXISWAITSECONDS;
        }

        /// <summary>
        /// Each LevelModes value needs a case here, since a null return would fail in
        /// ReadyModeSelect when SetActive is called on it.
        /// </summary>
        private GameObject GetGameModeObject(LevelModes mode)
        {
            switch (mode)
            {
                case LevelModes.story:
                    return normalModeSelect;
                case LevelModes.health:
                    return healthModeSelect;
                case LevelModes.fuel:
                    return fuelModeSelect;
                case LevelModes.time:
                    return timeModeSelect;
                case LevelModes.challenge:
                    return challengeModeSelect;
                case LevelModes.free:
                    return freeModeSelect;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Rebuilds the list for the level currently selected in GameData and shows the menu;
        /// earlier entries and highlights are cleared, so it can be called each time the menu
        /// opens.
        /// </summary>
        public void ReadyModeSelect()
        {
            LinkedListNode<Level> level = GameData.GetLevel();

            // Unity may not have called Start yet when this runs, and the steps below need the
            // modeMenu and modeSelector it looks up.
            if(!hasStarted)
            {
                Start();
            }

            LoadDefaultModeStates();

            // Every mode box starts hidden and back starts unhighlighted; the loop re-shows each
            // box, then hides again the health, fuel, time, challenge and free boxes whose mode
            // isn't available.
            HideAllModes();
            backModeSelect.SetActive(true);
            tk2dTextMesh backValue = (tk2dTextMesh)backModeSelect.transform.FindChild("Value").GetComponent(typeof(tk2dTextMesh));
            tk2dTextMesh backText = (tk2dTextMesh)backModeSelect.transform.FindChild("Text").GetComponent(typeof(tk2dTextMesh));
            backText.color = UNSELECTEDCOLOR;
            backValue.color = UNSELECTEDCOLOR;

            // Best results come from the account's record for this level at the current
            // difficulty; a value of -1 means no result yet and shows as empty text.
            AccountScore accountScore = GameData.GetAccount().GetAccountScore(level.Value, GameData.GetDifficulty());
            foreach (LevelModes mode in System.Enum.GetValues(typeof(LevelModes)))
            {
                GameObject modeObject = GetGameModeObject(mode);
                modeObject.SetActive(true);
                tk2dTextMesh modeValue = (tk2dTextMesh)modeObject.transform.FindChild("Value").GetComponent(typeof(tk2dTextMesh));
                tk2dTextMesh modeText = (tk2dTextMesh)modeObject.transform.FindChild("Text").GetComponent(typeof(tk2dTextMesh));

                switch (mode)
                {
                    case LevelModes.story:
                        // When story is available it replaces backMode as the highlighted entry,
                        // coloured as selected with the selector moved to its row; e.g. a maxScore
                        // of 1234.5 shows as "1234.50".
                        if (accountScore.normalState == LevelStates.available)
                        {
                            modeOrder.AddLast(ModeSelectStates.normalMode);
                            currentModeState = modeOrder.Find(ModeSelectStates.normalMode);
                            if (accountScore.maxScore != -1)
                            {
                                modeValue.text = accountScore.maxScore.ToString("F2");
                            }
                            else
                            {
                                modeValue.text = string.Empty;
                            }
                            modeText.color = SELECTEDCOLOR;
                            modeValue.color = SELECTEDCOLOR;
                            modeSelector.transform.localPosition = new Vector3(modeSelector.transform.localPosition.x, modeObject.transform.localPosition.y, modeSelector.transform.localPosition.z);
                        }
                        break;
                    case LevelModes.health:
                        if (accountScore.healthState == LevelStates.available)
                        {
                            modeOrder.AddLast(ModeSelectStates.healthMode);
                            // The fraction is scaled to a percentage: bestHealth 0.755 with
                            // bestHealthScore 1200 shows as "75.50% 1200.00".
                            if (accountScore.bestHealth != -1)
                            {
                                modeValue.text = (accountScore.bestHealth * 100f).ToString("F2") + "% " + accountScore.bestHealthScore.ToString("F2");
                            }
                            else
                            {
                                modeValue.text = string.Empty;
                            }
                            modeText.color = UNSELECTEDCOLOR;
                            modeValue.color = UNSELECTEDCOLOR;
                        }
                        else
                        {
                            modeObject.SetActive(false);
                        }
                        break;
                    case LevelModes.fuel:
                        if (accountScore.fuelState == LevelStates.available)
                        {
                            modeOrder.AddLast(ModeSelectStates.fuelMode);
                            // Same layout as health, using the fuel fraction and its score.
                            if (accountScore.bestFuel != -1)
                            {
                                modeValue.text = (accountScore.bestFuel * 100f).ToString("F2") + "% " + accountScore.bestFuelScore.ToString("F2");
                            }
                            else
                            {
                                modeValue.text = string.Empty;
                            }
                            modeText.color = UNSELECTEDCOLOR;
                            modeValue.color = UNSELECTEDCOLOR;
                        }
                        else
                        {
                            modeObject.SetActive(false);
                        }
                        break;
                    case LevelModes.time:
                        if (accountScore.timeState == LevelStates.available)
                        {
                            modeOrder.AddLast(ModeSelectStates.timeMode);
                            // bestTime 42.5 with bestTimeScore 300 shows as "42.50s 300.00".
                            if (accountScore.bestTime != -1)
                            {
                                modeValue.text = accountScore.bestTime.ToString("F2") + "s " + accountScore.bestTimeScore.ToString("F2");
                            }
                            else
                            {
                                modeValue.text = string.Empty;
                            }
                            modeText.color = UNSELECTEDCOLOR;
                            modeValue.color = UNSELECTEDCOLOR;
                        }
                        else
                        {
                            modeObject.SetActive(false);
                        }
                        break;
                    case LevelModes.challenge:
                        if (accountScore.challengeState == LevelStates.available)
                        {
                            modeOrder.AddLast(ModeSelectStates.challengeMode);
                            if (accountScore.bestChallengeScore != -1)
                            {
                                modeValue.text = accountScore.bestChallengeScore.ToString("F2");
                            }
                            else
                            {
                                modeValue.text = string.Empty;
                            }
                            modeText.color = UNSELECTEDCOLOR;
                            modeValue.color = UNSELECTEDCOLOR;
                        }
                        else
                        {
                            modeObject.SetActive(false);
                        }
                        break;
                    case LevelModes.free:
                        if (accountScore.freeState == LevelStates.available)
                        {
                            modeOrder.AddLast(ModeSelectStates.freeMode);
                            // Free mode shows a count of secrets, not a score; 3 shows as "3", and
                            // zero leaves the value empty.
                            if (accountScore.secretsFound > 0)
                            {
                                modeValue.text = accountScore.secretsFound.ToString("F0");
                            }
                            else
                            {
                                modeValue.text = string.Empty;
                            }
                            modeText.color = UNSELECTEDCOLOR;
                            modeValue.color = UNSELECTEDCOLOR;
                        }
                        else
                        {
                            modeObject.SetActive(false);
                        }
                        break;
                    default:
                        break;
                }
            }

            // Activates the mode menu only after every box has been set.
            OrganizeModeSelect();
        }

        private void OrganizeModeSelect()
        {
            modeMenu.SetActive(true);
        }

        //Hide all the mode boxes
        private void HideAllModes()
        {
            // backModeSelect is left out here; ReadyModeSelect activates it separately.
            normalModeSelect.SetActive(false);
            timeModeSelect.SetActive(false);
            healthModeSelect.SetActive(false);
            fuelModeSelect.SetActive(false);
            challengeModeSelect.SetActive(false);
            freeModeSelect.SetActive(false);
        }
    }
}
