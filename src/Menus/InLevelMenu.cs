/*
 * Runs an in-level menu with three entries: restart, level select and quit. Input comes from tk2d
 * button presses and from the vertical axis with Fire1. Awake finds the buttons, their text meshes
 * and a selector sprite among the children by name, and OnEnable and OnDisable attach and detach
 * the button handlers. Update steps the selection, with a wall-clock lockout between moves.
 * ChangeSelectedOption recolors the texts and slides the selector to the chosen row. The three
 * Down handlers mark the menu as in transition before reloading the scene, loading another scene
 * or quitting.
 */
using UnityEngine;
using SpaceGame.SceneSetup;

namespace SpaceGame.Menus  {
    public class InLevelMenu : MonoBehaviour
    {
        /// <summary>
        /// Seconds the vertical axis is ignored after each move; Update loads this into axisInUse
        /// and counts it down.
        /// </summary>
        private const float AXISWAITSECONDS = 0.25f;

        /// <summary>
        /// Restart is value 0, so it is the selection before any input arrives.
        /// </summary>
        private enum SelectOptions { restart, levelSelect, quit};

        private tk2dUIItem restartButton;
        private tk2dTextMesh restartText;
        private tk2dUIItem levelSelectButton;
        private tk2dTextMesh levelSelectText;
        private tk2dUIItem quitButton;
        private tk2dTextMesh quitText;
        private tk2dSprite selector;

        /// <summary>
        /// Wall-clock time of the previous Update, used instead of frame time to measure how long
        /// the axis lockout has run.
        /// </summary>
        private System.DateTime lastSystemTime;
        
        private Color UNSELECTEDCOLOR = new Color( 1.0f, 1.0f, 1.0f);
        private Color SELECTEDCOLOR = new Color(0.2f, 1f, 0.2f);

        private SelectOptions selectedOption;
        /// <summary>
        /// Seconds left before the axis may move the selection again; the move branches only fire
        /// when this is exactly 0.
        /// </summary>
        private float axisInUse;

        private AudioSource audioSource;
        public AudioClip cursorMove;
        public AudioClip cursorSelect;

        /// <summary>
        /// Set by each Down handler and not cleared in this class, so after a choice Fire1 no
        /// longer triggers a handler from Update.
        /// </summary>
        private bool inTransistion;

        void Awake()
        {
            // Each child is looked up by its exact name; a missing child leaves the matching field
            // null, and OnEnable skips null buttons.
            Transform restartButtonTransform = transform.FindChild("restartSelect");
            if (restartButtonTransform)
            {
                restartButton = restartButtonTransform.gameObject.GetComponent(typeof(tk2dUIItem)) as tk2dUIItem;
            }

            Transform levelSelectButtonTransform = transform.FindChild("levelSelect");
            if (levelSelectButtonTransform)
            {
                levelSelectButton = levelSelectButtonTransform.gameObject.GetComponent(typeof(tk2dUIItem)) as tk2dUIItem;
            }

            Transform quitButtonTransform = transform.FindChild("quitSelect");
            if (quitButtonTransform)
            {
                quitButton = quitButtonTransform.gameObject.GetComponent(typeof(tk2dUIItem)) as tk2dUIItem;
            }

            Transform selectorTransform = transform.FindChild("selector");
            if (selectorTransform)
            {
                selector = selectorTransform.gameObject.GetComponent(typeof(tk2dSprite)) as tk2dSprite;
            }

            // Each entry's label is a child of its button object, which is why
            // ChangeSelectedOption reads the row height from the text's parent.
            restartText = restartButtonTransform.transform.FindChild("restartSelectText").GetComponent(typeof(tk2dTextMesh)) as tk2dTextMesh;
            levelSelectText = levelSelectButtonTransform.transform.FindChild("levelSelectText").GetComponent(typeof(tk2dTextMesh)) as tk2dTextMesh;
            quitText = quitButtonTransform.transform.FindChild("quitSelectText").GetComponent(typeof(tk2dTextMesh)) as tk2dTextMesh;

            audioSource = transform.GetComponent(typeof(AudioSource)) as AudioSource;
            // Seeds the timer so the first Update measures its gap from Awake rather than from the
            // default DateTime, which would give a huge first gap.
            lastSystemTime = System.DateTime.Now;

        }

        /// <summary>
        /// Awake runs before OnEnable on the same object, so the button fields are already set when
        /// the handlers are attached here.
        /// </summary>
        void OnEnable()
        {
            if (restartButton)
            {
                restartButton.OnDown += RestartDown;
            }
            if (levelSelectButton)
            {
                levelSelectButton.OnDown += LevelSelectDown;
            }
            if (quitButton)
            {
                quitButton.OnDown += QuitDown;
            }
            
        }

        void Update()
        {
            // GetAxisRaw skips Unity's smoothing, so a key press reads straight away as -1, 0 or
            // 1.
            float axis = Input.GetAxisRaw("Vertical");

            // Fire1 is tested first, so holding it while pushing the stick picks the current entry
            // without moving. GetButton is true on every frame the button is held, not just the
            // first.
            if (!inTransistion && Input.GetButton("Fire1")) {
                if (selectedOption == SelectOptions.restart)
                {
                    RestartDown();
                }
                else if (selectedOption == SelectOptions.levelSelect)
                {
                    LevelSelectDown();
                }
                else if (selectedOption == SelectOptions.quit)
                {
                    QuitDown();
                }
            }
            else if (axis > 0 && axisInUse == 0)
            {
                ChangeSelectedOption(1);
                // The lockout is set even when ChangeSelectedOption has nothing to change, such as
                // pushing up while restart is already selected.
                axisInUse = AXISWAITSECONDS;
            }
            else if (axis < 0 && axisInUse == 0)
            {
                ChangeSelectedOption(-1);
                axisInUse = AXISWAITSECONDS;
            }
            else {
                // The whole gap counts, so 1.2 seconds counts as 1.2.
                float secondsPassed = (float)(System.DateTime.Now.Subtract(lastSystemTime).TotalMilliseconds / 1000f);
                // Only frames that reach this branch count down. lastSystemTime is still reset
                // below, so time spent in the Fire1 or move branches is never subtracted. At 60
                // frames a second, 0.25 runs out after about 15 frames.
                axisInUse -= secondsPassed;
                // Clamping matters because the move branches compare axisInUse with 0 exactly; a
                // negative leftover would block every later move.
                if (axisInUse < 0)
                {
                    axisInUse = 0;
                }
            }
            lastSystemTime = System.DateTime.Now;
        }

        /// <summary>
        /// Moves one step with no wraparound. A positive direction goes from quit to levelSelect to
        /// restart, and a negative one goes the other way. A push past either end does nothing, not
        /// even the sound. Only the outgoing and incoming texts are recolored, so the colors stay
        /// right only if the starting highlight already matches selectedOption.
        /// </summary>
        private void ChangeSelectedOption(int direction)
        {
            Debug.Log("Chaning selected option");
            if (direction > 0)
            {
                if (selectedOption == SelectOptions.quit)
                {
                    PlaySound(cursorMove);
                    selectedOption = SelectOptions.levelSelect;
                    quitText.color = UNSELECTEDCOLOR;
                    levelSelectText.color = SELECTEDCOLOR;

                    // Only y changes: the selector takes the local y of the button that holds the
                    // text and keeps its own x and z.
                    selector.transform.localPosition = new Vector3(selector.transform.localPosition.x,
                                                                   levelSelectText.transform.parent.localPosition.y,
                                                                   selector.transform.localPosition.z);
                    Debug.Log("Option set to levelSelect");
                }
                else if (selectedOption == SelectOptions.levelSelect)
                {
                    PlaySound(cursorMove);
                    selectedOption = SelectOptions.restart;
                    levelSelectText.color = UNSELECTEDCOLOR;
                    restartText.color = SELECTEDCOLOR;

                    selector.transform.localPosition = new Vector3(selector.transform.localPosition.x,
                                                                   restartText.transform.parent.localPosition.y,
                                                                   selector.transform.localPosition.z);
                    Debug.Log("Option set to restart");

                }
            }
            else if (direction < 0)
            {
                if (selectedOption == SelectOptions.restart)
                {
                    PlaySound(cursorMove);
                    selectedOption = SelectOptions.levelSelect;
                    restartText.color = UNSELECTEDCOLOR;
                    levelSelectText.color = SELECTEDCOLOR;

                    selector.transform.localPosition = new Vector3(selector.transform.localPosition.x,
                                                                   levelSelectText.transform.parent.localPosition.y,
                                                                   selector.transform.localPosition.z);
                    Debug.Log("Option set to levelSelect");
                }
                else if (selectedOption == SelectOptions.levelSelect)
                {
                    PlaySound(cursorMove);
                    selectedOption = SelectOptions.quit;
                    levelSelectText.color = UNSELECTEDCOLOR;
                    quitText.color = SELECTEDCOLOR;

                    selector.transform.localPosition = new Vector3(selector.transform.localPosition.x,
                                                                   quitText.transform.parent.localPosition.y,
                                                                   selector.transform.localPosition.z);
                    Debug.Log("Option set to quit");
                }
            }
            
        }
        
        /// <summary>
        /// Each handler records its option as selected, so Update's state agrees with a mouse
        /// click.
        /// </summary>
        void RestartDown()
        {
            inTransistion = true;
            selectedOption = SelectOptions.restart;
            PlaySound(cursorSelect);
			// Reloads the scene that is loaded now, by its build index.
			Application.LoadLevel(Application.loadedLevel );
        }
        
        void LevelSelectDown()
        {
            inTransistion = true;
            selectedOption = SelectOptions.levelSelect;
            PlaySound(cursorSelect);

            // The scene is loaded by name, so a scene with exactly this name must be in the build.
            Application.LoadLevel("titleAndLevelSelect");
        }
        
        void QuitDown()
        {
            inTransistion = true;
            selectedOption = SelectOptions.quit;
            PlaySound(cursorSelect);
            
            
            Application.Quit();
        }
        
        void PlaySound(AudioClip clip)
        {
            TwoDSoundPlayer.Play(clip, 1f);
        }
        
        /// <summary>
        /// Removes the handlers OnEnable added, so disabling and re-enabling does not attach them
        /// twice.
        /// </summary>
        void OnDisable()
        {
            if (restartButton)
            {
                restartButton.OnDown -= RestartDown;
            }
            if (levelSelectButton)
            {
                levelSelectButton.OnDown -= LevelSelectDown;
            }
            if (quitButton)
            {
                quitButton.OnDown -= QuitDown;
            }
        }
    }
}
