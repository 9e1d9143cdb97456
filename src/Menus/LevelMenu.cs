/*
 * Builds and drives the level grid for the act selected in GameData: one tile per level plus a
 * back tile. It hands the pick to the mode menu, or back to the act menu. ReadyLevelSelect either
 * reactivates a grid cached for that act in a static dictionary or instantiates one from prefabs,
 * five tiles per row and two rows per page. ChangeLevel keeps three fields in step:
 * selectedLevelNumber, the currentLevel list node and the highlighted tile, which is found among
 * its siblings by name. HandleMenuInput turns axis input into ChangeLevel steps.
 */
using UnityEngine;
using System.Collections.Generic;
using SpaceGame.GameSetup;

namespace SpaceGame.Menus {

    public class LevelMenu : TitleMenu
    {
        /// <summary>
        /// Suffix added to the act name to name each instantiated grid object.
        /// </summary>
        public static string LEVELMENUNAME = "LevelMenus";

        private const float LEVELNAMEX = 100;
        private const float LEVELNAMEY = 520;
        private const float LEVELNAMEZ = 37;
        private const float LEVELNAMESCALE = 10;

        /// <summary>
        /// Layout origin and steps for tiles: the back tile sits at (-250, 300), each column adds
        /// 200 to x and each row adds -250 to y.
        /// </summary>
        private const float LEVELSELECTXSTART = -250;
        private const float LEVELSELECTXINCREMENT = 200;
        private const float LEVELSELECTYSTART = 300;
        private const float LEVELSELECTYINCREMENT = -250;

        /// <summary>
        /// Shift between pages: with two rows per page, level 10 lands at y -1700, exactly 2000
        /// below the back tile's row at 300.
        /// </summary>
        private const float LEVELSELECTYOFFSCREENINCREMENT = -2000;
        private const int LEVELSELECTROWS = 2;
        private const float LEVELSELECTCOLUMNS = 5;

        /// <summary>
        /// Static, so grids outlive a single use of the menu and are shared by all instances; each
        /// value is the grid object for the act named by its key.
        /// </summary>
        private static Dictionary<string, GameObject> loadedLevels = new Dictionary<string, GameObject>();

        /// <summary>
        /// List node for the selected level; it is null while the back tile is selected through a
        /// relative move.
        /// </summary>
        private LinkedListNode<Level> currentLevel;
        private GameObject currentLevelGO;

        public GameObject levelMenuPrefab;
        public GameObject levelSelectPrefab;

        public GameObject levelModeMenuGO;
        private tk2dTextMesh activeLevelName;

        private LevelModeMenu levelModeMenu;
        /// <summary>
        /// Number of leading levels that are available, counted until the first unavailable one; it
        /// is the largest value selectedLevelNumber may take.
        /// </summary>
        private float availableLevels = 0;
        /// <summary>
        /// 0 means the back tile, and 1 to availableLevels mean level tiles, matching the number in
        /// each tile's name.
        /// </summary>
        private float selectedLevelNumber = 0;
        /// <summary>
        /// Set by UpdateLevelScrollIndicator when the last tile lies on a later page. It lets a
        /// down move jump to the last level even when fewer than five levels remain below.
        /// </summary>
        private bool downScrollAvailable = false;

        private LinkedListNode<GameAct> currentAct;


        /// <summary>
        /// Lets ReadyLevelSelect run Start itself when it is called before Unity has started this
        /// component, so that levelModeMenu is set.
        /// </summary>
        private bool hasStarted = false;

        // Use this for initialization
        void Start()
        {
            hasStarted = true;
            levelModeMenu = levelModeMenuGO.GetComponent<LevelModeMenu>();
            base.Start();

            Debug.Log("LevelMenu Start called");
            
        }

        /// <summary>
        /// Destroys every cached grid and empties the cache. Clear comes after the loop because
        /// changing the dictionary during a foreach over its keys throws.
        /// </summary>
        public static void ClearLoadedLevels()
        {
            Debug.Log("Clearing loaded levels");
            if (loadedLevels == null)
            {
                Debug.Log("No levels to clear");
                return;
            }

            foreach (string key in loadedLevels.Keys)
            {
                Destroy(loadedLevels[key]);
            }
            loadedLevels.Clear();
        }

        protected override void HandleMenuInput(float horizontal, float vertical, float horChange, float vertChange)
        {
            // Left from level 1 reaches the back tile, since this branch only needs
            // selectedLevelNumber above 0. Every branch also needs axisInUse at 0, and ChangeLevel
            // resets it to 0.25 after each move.
            if (selectedLevelNumber > 0 && horizontal < -INPUTDEADZONE && horChange <= 0 && axisInUse == 0)
            {
                    PlayCursorMove();
                    ChangeLevel(-1);
            }
            else if (selectedLevelNumber < availableLevels && horizontal > INPUTDEADZONE && horChange >= 0 && axisInUse == 0)
            {
                    PlayCursorMove();
                    ChangeLevel(1);
            }
            else if ((selectedLevelNumber - LEVELSELECTCOLUMNS) >= 0 && vertical > INPUTDEADZONE && vertChange >= 0 && axisInUse == 0)
            {
                    PlayCursorMove();
                    // Up jumps back five tiles; from level 5 it lands on the back tile, because
                    // the sum reaches 0 in ChangeLevel.
                    ChangeLevel(-1 * LEVELSELECTCOLUMNS);
            }
            else if (((selectedLevelNumber + LEVELSELECTCOLUMNS) <= availableLevels || downScrollAvailable)
                     && vertical < -INPUTDEADZONE && vertChange <= 0 && axisInUse == 0)  // DOWN ARROW
            {
                    // When fewer than five levels lie below, the move goes to the last level
                    // instead: with 12 levels and level 9 selected, the change is 12 - 9 = 3.
                    if ((selectedLevelNumber + LEVELSELECTCOLUMNS) > availableLevels)
                    {
                        PlayCursorMove();
                        ChangeLevel(availableLevels - selectedLevelNumber);
                    }
                    else
                    {
                        PlayCursorMove();
                        ChangeLevel(LEVELSELECTCOLUMNS);
                    }
            }
            else if (Input.GetButtonDown("Fire1"))
            {
                // -1 tells LevelSelect to keep the current selection rather than jump to a
                // numbered tile.
                LevelSelect(-1);
            }
            
        }

        /// <summary>
        /// levelNumber is a tile number from a click, 0 for the back tile, or -1 to confirm the
        /// current selection. A selection of 0 returns to the act menu. Any other selection stores
        /// the act, the level and story mode in GameData and opens the mode menu.
        /// </summary>
        public void LevelSelect(int levelNumber)
        {
            Debug.Log("LevelSelect Called " + levelNumber);
            if (levelNumber != -1)
            {
                // ChangeLevel unhighlights the old selection before it records the new one.
                ChangeLevel(levelNumber, true);
            }
            
            PlayCursorSelect();

            if (selectedLevelNumber == 0)
            {
                ChangeLevel(1);  // Because we need one to be selected, a bit hackish...
                SwitchMenu(StartScreenStates.actMenu);
                startScreenState = StartScreenStates.actMenu;

            }
            else {
                // Uses currentLevel's name, so currentLevel must match selectedLevelNumber at this
                // point.
                GameData.SetMode(GameData.GetSelectedAct().Value.name, currentLevel.Value.name, LevelModes.story);

                ToggleMenu(StartScreenStates.levelMenu, false);
                
                levelModeMenu.ReadyModeSelect();

                startScreenState = StartScreenStates.modeMenu;
            }

            // Starts the same 0.25-second axis lockout that ChangeLevel uses.
            axisInUse = .25f;

        }

        public void ReadyLevelSelect()
        {
            if (!hasStarted)
            {
                Start();
            }
            currentAct = GameData.GetSelectedAct();

            // A cached grid is only reshown; its tiles, percentages and scroll position are left
            // as they were.
            if (loadedLevels.ContainsKey(currentAct.Value.name))
            {
                loadedLevels[currentAct.Value.name].SetActive(true);

                currentLevel = currentAct.Value.levels.First;
                // GameObject.Find only returns active objects, so this search must follow the
                // SetActive call above.
                currentLevelGO = GameObject.Find(currentAct.Value.name + "-1");

                Transform ln = loadedLevels[currentAct.Value.name].transform.FindChild("LevelName");
                activeLevelName = ln.GetComponent<tk2dTextMesh>();
                // The count and selection are this act's, not those of the last act shown.
                LoadLevelSetDetails();
            }
            else {
                // instantiate new level menu from prefab
                GameObject levelMenu = (GameObject)Instantiate(levelMenuPrefab);
                levelMenu.name = currentAct.Value.name + LEVELMENUNAME;
                levelMenu.transform.parent = transform;
                // x follows the act menu's world x, while y and z are fixed.
                levelMenu.transform.localPosition = new Vector3(actMenu.transform.position.x, -12f, ActMenu.ACTSELECTZ);

                Transform levelNameTransform = levelMenu.transform.FindChild("LevelName");
                activeLevelName = levelNameTransform.GetComponent<tk2dTextMesh>(); 

                activeLevelName.text = currentAct.Value.levels.First.Value.name;
                levelMenu.SetActive(true);

                levelNameTransform.localPosition = new Vector3(LEVELNAMEX, LEVELNAMEY, LEVELNAMEZ);
                levelNameTransform.localScale = new Vector3(LEVELNAMESCALE, LEVELNAMESCALE, 1f);

                GameObject levelSelect = (GameObject)Instantiate(levelSelectPrefab);
                levelSelect.transform.parent = levelMenu.transform;

                tk2dTextMesh levelText = levelSelect.transform.FindChild("Text").GetComponent(typeof(tk2dTextMesh)) as tk2dTextMesh;

                // The first tile is the back tile, named BackLevel, which ChangeLevel, LevelClick
                // and UpdateLevelScrollIndicator look up by that name.
                levelText.text = "<";

                levelSelect.transform.localPosition = new Vector3(LEVELSELECTXSTART, LEVELSELECTYSTART, levelSelect.transform.localPosition.z);
                levelSelect.name = "BackLevel";

                GameObject completePercentage = levelSelect.transform.FindChild("CompletePercentage").gameObject;
                completePercentage.SetActive(false);

                levelSelect.SetActive(true);


                float levelCount = 1;
                this.selectedLevelNumber = 1;

                float rows = 0;
                //drawing the menu for the first time

                LinkedListNode<Level> tmpLevel = currentAct.Value.levels.First;
                currentLevel = currentAct.Value.levels.First;

                // Only the unbroken run of available levels from the first one gets tiles; the
                // loop stops at the first unavailable level, even if later ones are available.
                while (tmpLevel != null && GameData.GetAccount().IsLevelAvailable(tmpLevel.Value, GameData.GetDifficulty()) == LevelStates.available)
                {
                    GameObject levelSelect1 = (GameObject)Instantiate(levelSelectPrefab);
                    levelSelect1.transform.parent = levelMenu.transform;

                    tk2dTextMesh levelText1 = levelSelect1.transform.FindChild("Text").GetComponent(typeof(tk2dTextMesh)) as tk2dTextMesh;
                    levelText1.text = levelCount.ToString();

                    // Worked layout: level 1 is at (-50, 300) and level 4 at (550, 300). Level 5
                    // wraps to (-250, 50) under the back tile. Level 10 starts the next page at
                    // (-250, -1700), 2000 below the first row.
                    levelSelect1.transform.localPosition = new Vector3(LEVELSELECTXSTART + LEVELSELECTXINCREMENT * (levelCount - rows * LEVELSELECTCOLUMNS),
                                                                       LEVELSELECTYSTART + LEVELSELECTYINCREMENT * Mathf.Floor((levelCount) / LEVELSELECTCOLUMNS) + Mathf.Floor(rows / LEVELSELECTROWS) * LEVELSELECTYOFFSCREENINCREMENT - Mathf.Floor(rows / LEVELSELECTROWS) * LEVELSELECTYINCREMENT * LEVELSELECTROWS, levelSelect1.transform.localPosition.z);

                    // Names such as act-name-3 tie tiles to selectedLevelNumber; ChangeLevel finds
                    // tiles only through this name.
                    levelSelect1.name = currentAct.Value.name + "-" + levelCount;

                    if (levelCount == 1)
                    {
                        currentLevelGO = levelSelect1;

                        tk2dSprite sprite = levelSelect1.transform.FindChild("levelSelectBG").GetComponent(typeof(tk2dSprite)) as tk2dSprite;

                        sprite.color = SELECTEDCOLOR;
                    }
                    completePercentage = levelSelect1.transform.FindChild("CompletePercentage").gameObject;

                    tk2dTextMesh percentageText = completePercentage.GetComponent<tk2dTextMesh>();
                    // The fraction is shown as a rounded percent, so 0.456 shows 46%. Anything
                    // under 0.005 rounds to 0%, and that label is hidden.
                    percentageText.text = Mathf.Round(tmpLevel.Value.GetCompletePercentage(true, GameData.GetAccount()) * 100).ToString() + "%";
                    if (percentageText.text == "0%")
                    {
                        completePercentage.SetActive(false);
                    }

                    levelSelect1.SetActive(true);

                    tmpLevel = tmpLevel.Next;
                    levelCount += 1;

                    // rows counts completed rows of five. It rises after levels 4, 9, 14 and so
                    // on, because the back tile fills the first slot of row 0.
                    if (levelCount % LEVELSELECTCOLUMNS == 0)
                    {
                        rows += 1;
                    }

                }

                // levelCount ends one past the last tile, so this is the number of level tiles.
                availableLevels = levelCount - 1;

                UpdateLevelScrollIndicator();

                // Add would throw on a repeated key, but this branch only runs when the act is not
                // yet cached.
                loadedLevels.Add(currentAct.Value.name, levelMenu);

            }
        }

        /// <summary>
        /// Resets the selection to level 1 and recounts the available levels for the current act,
        /// with the same stopping rule as the grid builder. It does not touch any tile.
        /// </summary>
        private void LoadLevelSetDetails()
        {
            currentLevelGO = GameObject.Find(currentAct.Value.name + "-1");

            availableLevels = 0;
            selectedLevelNumber = 1;

            LinkedListNode<Level> tmpLevel = currentAct.Value.levels.First;
            currentLevel = currentAct.Value.levels.First;

            while (tmpLevel != null && GameData.GetAccount().IsLevelAvailable(tmpLevel.Value, GameData.GetDifficulty()) == LevelStates.available)
            {
                availableLevels++;

                tmpLevel = tmpLevel.Next;
            }
        }

        private void ChangeLevel(float levelNumberChange)
        {
            ChangeLevel(levelNumberChange, false);
        }

        /// <summary>
        /// With exactLevel false, levelNumberChange is an offset from selectedLevelNumber; with
        /// true, it is the target number itself. The old tile is unhighlighted and the selection
        /// fields are moved. The new tile is then found by name, highlighted, and scrolled into
        /// view if needed.
        /// </summary>
        private void ChangeLevel(float levelNumberChange, bool exactLevel) {
            // With no tile remembered yet, LoadLevelSetDetails supplies tile 1 and resets the
            // selection to 1.
            if (currentLevelGO == null)
            {
                LoadLevelSetDetails();
            }

            if (selectedLevelNumber != 0)
            {
                // first unhilight the currently selected level
                tk2dSprite currentSprite = currentLevelGO.transform.FindChild("levelSelectBG").GetComponent(typeof(tk2dSprite)) as tk2dSprite;

                currentSprite.color = UNSELECTEDCOLOR;

            }
            else {
                // if current is 0 unhilight the back button
                tk2dSprite currentSprite = currentLevelGO.transform.parent.FindChild("BackLevel").FindChild("levelSelectBG").GetComponent(typeof(tk2dSprite)) as tk2dSprite;

                currentSprite.color = UNSELECTEDCOLOR;

            }

            if (!exactLevel) {
                // Landing on 0 selects the back tile, which has no level node.
                if ((selectedLevelNumber ) + levelNumberChange == 0)
                {
                    currentLevel = null;
                    activeLevelName.text = "Job Select";
                }
                else {
                    // Coming from the back tile there is no node to step from, so the walk starts
                    // at First: a change of 1 gives level 1, and a change of 5 gives level 5.
                    if (selectedLevelNumber == 0)
                    {
                        currentLevel = currentAct.Value.levels.First;

                        for (int i = 1; i < levelNumberChange; i++)
                        {
                            currentLevel = currentLevel.Next;
                        }

                    }
                    else if (levelNumberChange > 0)
                    {
                        for (int i = 0; i < levelNumberChange; i++)
                        {
                            currentLevel = currentLevel.Next;
                        }

                    }
                    else {

                        // Negative changes walk back through Previous the same number of steps.
                        for (int i = 0; i < levelNumberChange * -1; i++)
                        {
                            currentLevel = currentLevel.Previous;
                        }
                    }
                    activeLevelName.text = currentLevel.Value.name;
                }
                selectedLevelNumber += levelNumberChange;
            }
            else {
                Debug.Log("Chaning to exactly " + levelNumberChange);
                // An exact target n is reached by stepping from First n - 1 times. A target of 0
                // leaves currentLevel at First while selecting the back tile.
                currentLevel = currentAct.Value.levels.First;

                for (int i = 1; i < levelNumberChange; i++)
                {
                    currentLevel = currentLevel.Next;
                }

                selectedLevelNumber = levelNumberChange;
            }
            
            string placeholder = "BackLevel";
            if (selectedLevelNumber != 0) {
                placeholder = currentAct.Value.name + "-" + selectedLevelNumber;
            }

            // The new tile is looked up among the old tile's siblings, so both tiles must share
            // the grid object as their parent.
            currentLevelGO = currentLevelGO.transform.parent.FindChild(placeholder).gameObject;

            tk2dSprite sprite = currentLevelGO.transform.FindChild("levelSelectBG").GetComponent(typeof(tk2dSprite)) as tk2dSprite;

            sprite.color = SELECTEDCOLOR;

            // Tiles more than 1500 units above or below lie on another page. Shifting the whole
            // grid by 2000 brings the new tile's page to the first page's row positions, so -1700
            // becomes 300.
            if (currentLevelGO.transform.localPosition.y > 1500)
            {
                ScrollLevels(currentLevelGO.transform.parent, LEVELSELECTYOFFSCREENINCREMENT);
            }
            else if (currentLevelGO.transform.localPosition.y < -1500)
            {
                ScrollLevels(currentLevelGO.transform.parent, LEVELSELECTYOFFSCREENINCREMENT * -1);
            }


            axisInUse = .25f;
        }

        /// <summary>
        /// Shifts every grid child except the UP and DOWN markers and the level name by amount on
        /// y, then refreshes the markers.
        /// </summary>
        private void ScrollLevels(Transform levelMenuTransform, float amount) {
            foreach (Transform child in levelMenuTransform)
            {
                if (child.name == "DOWN" || child.name == "UP" || child.name == "LevelName")
                {
                    continue;
                }
                child.localPosition = new Vector3(child.localPosition.x,
                                                  child.localPosition.y + amount,
                                                  child.localPosition.z);
            }

            UpdateLevelScrollIndicator();
        }

        /// <summary>
        /// UP is shown while the back tile has been scrolled above 1500, meaning earlier pages
        /// exist. DOWN is shown, and downScrollAvailable set, while the last tile lies below -1500.
        /// </summary>
        private void UpdateLevelScrollIndicator() {
            GameObject backLevel = currentLevelGO.transform.parent.FindChild("BackLevel").gameObject;
            GameObject lastLevel = currentLevelGO.transform.parent.FindChild(currentAct.Value.name + "-" + availableLevels).gameObject;

            GameObject upScroll = currentLevelGO.transform.parent.FindChild("UP").gameObject;
            GameObject downScroll = currentLevelGO.transform.parent.FindChild("DOWN").gameObject;

            if (backLevel.transform.localPosition.y > 1500)
            {
                upScroll.transform.localPosition = new Vector3(150, 450, 128);
                upScroll.transform.localScale = new Vector3(18f, 18f, 1);
                upScroll.SetActive(true);
            }
            else
            {
                upScroll.SetActive(false);
            }

            if (lastLevel.transform.localPosition.y < -1500)
            {
                downScroll.transform.localPosition = new Vector3(150, -100, 28);
                downScroll.transform.localScale = new Vector3(18f, 18f, 1);
                downScrollAvailable = true;
                downScroll.SetActive(true);
            }
            else {
                downScrollAvailable = false;
                downScroll.SetActive(false);
            }
        }

        void OnDestroy()
        {

            // Grids were parented under this object, so Unity destroys them with it. Emptying the
            // static cache keeps a later ReadyLevelSelect from reusing those destroyed objects.
            loadedLevels.Clear();

        }
    }
}
