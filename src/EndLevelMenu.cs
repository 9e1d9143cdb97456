/*
 * Shows the end-of-level screen: score lines, a delayed pass or fail stamp, and restart, level
 * select and next options, chosen either by clicking or by horizontal input plus Fire1. Awake
 * caches the child objects by name, reads the scores from the SceneManager on the Scene Setup
 * object, draws them and calls LevelFinished, which picks the starting option and turns on input
 * handling. LevelFinished reads passed and graded, so SetPassFail and SetGraded only affect calls
 * to it that come after them; the call from Awake sees false and true unless they were set
 * earlier. Flags stop Fire1 from acting again after a choice and stop the next level from loading
 * twice.
 */
using UnityEngine;
using System.Collections;
using SpaceGame.GameSetup;
using SpaceGame.SceneSetup;
namespace SpaceGame
{
	namespace Menus
	{
		public class EndLevelMenu : MonoBehaviour
		{
			const float SELECTOROFFSET = -8.0f;
			const float AXISWAITSECONDS = 0.25f;

			Color UNSELECTEDCOLOR = new Color(1.0f,1.0f,1.0f);
			Color SELECTEDCOLOR = new Color(0.2f,1.0f,0.2f);
			
			tk2dUIItem restartButton;
			tk2dTextMesh restartText;
			tk2dUIItem levelSelectButton;
			tk2dTextMesh levelSelectText;
			tk2dUIItem nextButton;
			tk2dTextMesh nextText;
			
			tk2dTextMesh scoreCategories;
			tk2dTextMesh scoreValues;
			tk2dSprite selector;
			
			/// <summary>
			/// Whether the level was passed; only a pass unlocks the next option.
			/// </summary>
			bool passed = false;
			/// <summary>
			/// Wall-clock time of the last Update, used to count down axisInUse.
			/// </summary>
			System.DateTime lastSystemTime;
			
			SelectOptions selectedOption;
			/// <summary>
			/// Input cooldown in seconds; horizontal moves are only taken while it is zero.
			/// </summary>
			float axisInUse = 0.0f;
			bool loadingNextLevel = false;
			SceneManager sceneManager;
			
			AudioSource audioSource;
			public AudioClip stampSound;		
			public AudioClip cursorMove;
			public AudioClip cursorSelect;
			public GameObject passFailDisplay;

			bool showMenu = false;
			bool nextEnabled = false;
			/// <summary>
			/// Set by every chosen option; Update then ignores Fire1, but button clicks are not
			/// checked against it.
			/// </summary>
			bool inTransistion = false;
			private bool graded = true;
			
			void Awake() {
				Transform restartTransform = transform.FindChild("restartSelect");
				if(restartTransform) {
					restartButton = (tk2dUIItem) restartTransform.gameObject.GetComponent(typeof(tk2dUIItem));
				}
				Transform levelTransform = transform.FindChild("levelSelect");
				if(levelTransform) {
					levelSelectButton = (tk2dUIItem) levelTransform.gameObject.GetComponent(typeof(tk2dUIItem));
				}
				Transform nextTransform = transform.FindChild("nextSelect");
				if(nextTransform) {
					nextButton = (tk2dUIItem) nextTransform.gameObject.GetComponent(typeof(tk2dUIItem));
				}
				
				Transform scoreCatTrans = transform.FindChild("ScoreCategories");
				if(scoreCatTrans) {
					scoreCategories = (tk2dTextMesh) scoreCatTrans.gameObject.GetComponent(typeof(tk2dTextMesh));
				}
				Transform scoreValTrans = transform.FindChild("ScoreValues");
				if(scoreValTrans) {
					scoreValues = (tk2dTextMesh) scoreValTrans.gameObject.GetComponent(typeof(tk2dTextMesh));
				}
				Transform selTrans = transform.FindChild("selector");
				if(selTrans) {
					selector = (tk2dSprite)selTrans.gameObject.GetComponent(typeof(tk2dSprite));
				}
				
				// The scores come from this scene object, so DrawScores below needs it to be found
				// here.
				GameObject sceneSetup = GameObject.Find("Scene Setup");
				if(sceneSetup) {
					sceneManager = (SceneManager) sceneSetup.GetComponent(typeof(SceneManager));	
				}
				
				restartText = (tk2dTextMesh)restartButton.transform.FindChild("restartSelectText").GetComponent(typeof(tk2dTextMesh));
				levelSelectText = (tk2dTextMesh)levelSelectButton.transform.FindChild("levelSelectText").GetComponent(typeof(tk2dTextMesh));
				nextText = (tk2dTextMesh)nextButton.transform.FindChild("nextSelectText").GetComponent(typeof(tk2dTextMesh));
				
				audioSource = (AudioSource) transform.GetComponent(typeof(AudioSource));
				// Seeds the timer so that the first countdown in Update measures from Awake.
				lastSystemTime = System.DateTime.Now;
				DrawScores();
				LevelFinished();
			}
			/// <summary>
			/// Handlers are added here and removed in OnDisable, so re-enabling never adds a second
			/// handler; Unity runs Awake first, so the buttons are already found.
			/// </summary>
			void OnEnable() {
				if(restartButton) {
					restartButton.OnDown += RestartDown;
				}
				if(levelSelectButton) {
					levelSelectButton.OnDown += LevelSelectDown;
				}
				if(nextButton) {
					nextButton.OnDown += NextDown;
				}
			}
			// Update is called once per frame
			void Update () {
				if(showMenu) {
					float horInput = Input.GetAxisRaw ("Horizontal");
					// Fire1 acts on whichever option is highlighted, and only once, because each
					// handler sets inTransistion.
					if(!inTransistion && Input.GetButtonDown("Fire1")) {
						if(selectedOption == SelectOptions.restart) {
							RestartDown();
						}
						else if(selectedOption == SelectOptions.levelSelect) {
							LevelSelectDown();
						}
						else if(selectedOption == SelectOptions.next) {
							NextDown();
						}
					}
					else if(horInput < -0.0f && axisInUse == 0.0f) {
						ChangeSelectedOption(1);
						axisInUse = AXISWAITSECONDS;
					}
					else if(horInput > 0.0f && axisInUse == 0.0f) {
						ChangeSelectedOption(-1);
						axisInUse = AXISWAITSECONDS;
					}
					else if(axisInUse > 0.0f) {
						float milliseconds = System.DateTime.Now.Subtract(lastSystemTime).Milliseconds / 1000.0f;
						axisInUse-= milliseconds;
						if(axisInUse < 0.0f) {
							axisInUse = 0.0f;
						}
					}
					lastSystemTime = System.DateTime.Now;
				}


			}
			void ChangeSelectedOption(int direction) {
				// The options run restart, level select, next; a positive direction steps toward
				// restart and a negative one toward next, with no wrap at either end.
				if(direction > 0) {
					if(selectedOption == SelectOptions.next) {
						PlaySound(cursorMove);
						selectedOption = SelectOptions.levelSelect;
						nextText.color = UNSELECTEDCOLOR;
						levelSelectText.color = SELECTEDCOLOR;
						// The selector moves to the chosen button's x plus SELECTOROFFSET and
						// keeps its y and z.
						selector.transform.localPosition = 
							new Vector3(levelSelectText.transform.parent.localPosition.x + SELECTOROFFSET, 
							            selector.transform.localPosition.y, selector.transform.localPosition.z);
					}
					else if(selectedOption == SelectOptions.levelSelect) {
						PlaySound(cursorMove);
						selectedOption = SelectOptions.restart;
						levelSelectText.color = UNSELECTEDCOLOR;
						restartText.color = SELECTEDCOLOR;
						selector.transform.localPosition = 
							new Vector3(restartText.transform.parent.localPosition.x + SELECTOROFFSET, 
							            selector.transform.localPosition.y, selector.transform.localPosition.z);
					}
				}
				else if(direction < 0) {
					if(selectedOption == SelectOptions.restart) {
						PlaySound(cursorMove);
						selectedOption = SelectOptions.levelSelect;
						restartText.color = UNSELECTEDCOLOR;
						levelSelectText.color = SELECTEDCOLOR;
						selector.transform.localPosition = 
							new Vector3(levelSelectText.transform.parent.localPosition.x + SELECTOROFFSET, 
							            selector.transform.localPosition.y, selector.transform.localPosition.z);
					}
					else if(selectedOption == SelectOptions.levelSelect && nextEnabled) {
						PlaySound(cursorMove);
						selectedOption = SelectOptions.next;
						levelSelectText.color = UNSELECTEDCOLOR;
						nextText.color = SELECTEDCOLOR;
						selector.transform.localPosition = 
							new Vector3(nextText.transform.parent.localPosition.x + SELECTOROFFSET, 
							            selector.transform.localPosition.y, selector.transform.localPosition.z);
					}
				}

			}
			void RestartDown() {

				inTransistion = true;
				selectedOption = SelectOptions.restart;
				PlaySound(cursorSelect);
				Application.LoadLevel(Application.loadedLevel);

			}
			void LevelSelectDown() {
				inTransistion = true;
				selectedOption = SelectOptions.levelSelect;
				PlaySound(cursorSelect);
				Application.LoadLevel("titleAndLevelSelect");				
			}
			void NextDown() {
				inTransistion = true;
				selectedOption = SelectOptions.next;
				PlaySound(cursorSelect);

				// Clicks are not blocked by inTransistion, so this flag is what keeps a second
				// click from loading the next level again.
				if(!loadingNextLevel) {
					loadingNextLevel = true;
					GameData.LoadNextLevel();
				}
			}
			void PlaySound(AudioClip clip) {
				TwoDSoundPlayer.Play(clip, 1.0f);
			}
			public void SetPassFail(bool p) {
				passed = p;
				Debug.Log ("LevelEndMenu.passed set to " + passed);
			}

			public void SetGraded(bool isGraded) {
				graded = isGraded;
			}
			public void LevelFinished() {				
				Debug.Log ("LevelFinished.passed = " + passed);
				// A pass highlights and shows the next button and starts the cursor there;
				// otherwise the cursor starts on restart.
				if(passed) {
					restartText.color = UNSELECTEDCOLOR;
					nextText.color = SELECTEDCOLOR;
					selector.transform.localPosition = new Vector3(nextText.transform.parent.localPosition.x + SELECTOROFFSET, selector.transform.localPosition.y, selector.transform.localPosition.z);
					selectedOption = SelectOptions.next;
					nextButton.gameObject.SetActive(true);
					nextEnabled = true;
				}
				else {
					selectedOption = SelectOptions.restart;
				}
				showMenu = true;
				if(graded) {
					StartCoroutine(PassFailDisplay());
				}

			}
			
			void DrawScores() {
				ScoreValues scores = sceneManager.GetScores();
				
				string scoreCats = "Time\nDamage\nFuel\n";
				// Each score is rounded down, and both columns get one line per row so that the
				// values line up with their labels.
				string scoreVals = Mathf.Floor(scores.timeScore) + "\n" + Mathf.Floor(scores.healthScore) + "\n" + Mathf.Floor(scores.fuelScore) + "\n";
				// With no bonus a blank line is added instead, so Total stays on the same line in
				// both columns.
				if(scores.bonusScore != 0.0f)
				{
					scoreCats+= "Bonus\n";
					scoreVals+= Mathf.Floor(scores.bonusScore) + "\n";
				}
                else
                {
					scoreCats+= "\n";
					scoreVals+= "\n";
				}
                scoreCats += "Total\n";
                scoreVals += Mathf.Floor(scores.totalScore);
				
				scoreCategories.text = scoreCats;
				// Values are appended to whatever text the mesh already holds, while the category
				// text is replaced.
				scoreValues.text += scoreVals;
				
				tk2dTextMesh passFailText = passFailDisplay.GetComponent<tk2dTextMesh>();
				passFailText.color = new Color(0.0f, 1.0f, 0.0f, 0.75f);
				// Totals below 500 fail in red; the rest pass in green, with 750, for instance,
				// giving PASS :) and 900 or more adding AWESOME!.
				if(scores.totalScore < 500.0f) {
					passFailText.color = new Color(1.0f, 0.0f, 0.0f, 0.75f);
					passFailText.text = "FAIL";
				}
				else if(scores.totalScore < 700.0f) {
					passFailText.text = "PASS";
				}
                else if (scores.totalScore < 900.0f)
                {
					passFailText.text = "PASS :)";
				}
                else
                {
					passFailText.text = "PASS :)\nAWESOME!";
				}
			}
			
			IEnumerator PassFailDisplay() {
				// The stamp and its sound appear 1.25 seconds after LevelFinished starts this.
				yield return new WaitForSeconds(1.25f);
				TwoDSoundPlayer.Play(stampSound, 1.0f);
				passFailDisplay.SetActive(true);
			}
			void OnDisable() {
				if(restartButton) {
					restartButton.OnDown -= RestartDown;
				}
				if(levelSelectButton) {
					levelSelectButton.OnDown -= LevelSelectDown;
				}
				if(nextButton) {
					nextButton.OnDown -= NextDown;
				}
			}
			
		    /// <summary>
		    /// restart is 0, so it is also the default value of selectedOption.
		    /// </summary>
		    enum SelectOptions {
				restart=0,
				levelSelect,
				next
			};
		}
	}
}
