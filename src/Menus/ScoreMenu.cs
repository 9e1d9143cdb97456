/*
 * Shows the end-of-level score sheet and then hands control to the interrupt menu. Awake finds the
 * child text meshes, the "Scene Setup" SceneManager and the sibling "levelInteruptMenu". It then
 * fills in the scores and starts the delayed pass/fail stamp, so those objects must already exist
 * when this one wakes. While the sheet is shown, a Fire1 press or the continue button's OnDown
 * runs ContinueDown, which hides this menu and the stamp and activates the next menu.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SpaceGame.GameSetup;
using SpaceGame.SceneSetup;

namespace SpaceGame.Menus {
	public class ScoreMenu : MonoBehaviour {
		private const float AXISWAITSECONDS = .25f;
		private const string LEVELINTERUPTMENUGONAME = "levelInteruptMenu";
		private Color UNSELECTEDCOLOR = new Color(1, 1, 1);
		private Color SELECTEDCOLOR = new Color(.2f, 1, .2f);
		private	tk2dUIItem continueButton;
		private tk2dTextMesh scoreCategories, scoreValues, flavorText;
		private bool passed, graded = true;
		private DateTime lastSystemTime;
		private float axisInUse;
		private bool loadingNextLevel;
		private SceneManager sceneManager;
		private AudioSource audioSource;

		public AudioClip stampSound, cursorMove, cursorSelect;
		
		public GameObject passFailDisplay;
		
		private GameObject nextMenu;
		private bool showMenu;
		private bool nextEnabled;
		private bool inTransistion = false;

		private void Awake() {
			// The search runs on the parent, so the interrupt menu must be a sibling of this
			// object. If it is not found, nextMenu stays null.
			Transform temp = transform.parent.FindChild(LEVELINTERUPTMENUGONAME);
			if(temp != null) {
				nextMenu = temp.gameObject;
			}
			temp = transform.FindChild("continueSelect");
			if(temp) {
				continueButton = (tk2dUIItem)temp.gameObject.GetComponent(typeof(tk2dUIItem));
			}
			temp = transform.FindChild("flavorText");
			if(temp) {
				flavorText = temp.gameObject.GetComponent<tk2dTextMesh>();
			}
			temp = transform.FindChild("ScoreCategories");
			if(temp) {
				scoreCategories = (tk2dTextMesh)temp.gameObject.GetComponent(typeof(tk2dTextMesh));
			}
			temp = transform.FindChild("ScoreValues");
			if(temp) {
				scoreValues = (tk2dTextMesh)temp.gameObject.GetComponent(typeof(tk2dTextMesh));
			}
			
			GameObject scene = GameObject.Find("Scene Setup");
			if(scene) {
				sceneManager = (SceneManager)scene.GetComponent(typeof(SceneManager));
			}
			
			audioSource = (AudioSource)transform.GetComponent(typeof(AudioSource));
			
			lastSystemTime = System.DateTime.Now;
			
			// DrawScores runs before LevelFinished so that the stamp text is already set when the
			// coroutine reveals it.
			DrawScores();
			LevelFinished();
		}

		private void OnEnable() {
			//listen for events from our button widgets
			if(continueButton)
				continueButton.OnDown += ContinueDown;
			
		}
		
		// Update is called once per frame
		private void Update () {
			
			if(showMenu) {
				// A press only counts once axisInUse is exactly zero. Otherwise the else branch
				// counts axisInUse down each frame and clamps it at zero.
				if(!inTransistion && Input.GetButtonDown("Fire1") && axisInUse == 0) {
					ContinueDown();
				}else{
					if(axisInUse > 0) {
						axisInUse = Mathf.Max(0, axisInUse - Time.deltaTime);
					}
				}
				
				lastSystemTime = DateTime.Now;
			}
		}

		private void ContinueDown() {
			PlaySound(cursorSelect);
			// Deactivating this object triggers OnDisable, which detaches ContinueDown from the
			// button's OnDown.
			gameObject.SetActive(false);
			passFailDisplay.SetActive(false);
			
			nextMenu.SetActive(true);
			
		}

		private void PlaySound(AudioClip clip) {
			TwoDSoundPlayer.Play(clip, 1);
		}

		public void SetPassFail(bool p) {
			passed = p;
			Debug.Log("LevelEndMenu.passed set to " + passed);
		}
		
		public void SetGraded(bool isGraded) {
			graded = isGraded;
		}
		
		/// <summary>
		/// Sets showMenu so that Update starts reading Fire1. When graded is true, it also starts
		/// the stamp coroutine; because this runs from Awake, a later SetGraded(false) cannot
		/// cancel a stamp that has already started.
		/// </summary>
		public void LevelFinished() {
			Debug.Log("LevelFinished.passed = " + passed);
			showMenu = true;
			if(graded)
				StartCoroutine(PassFailDisplay());
		}
		
		private void DrawScores() {
			ScoreValues scores = sceneManager.GetScores();
			
			string categories = "Time\nDamage\nFuel\n";
			string values = Mathf.Floor(scores.timeScore) + "\n" +
							Mathf.Floor(scores.healthScore) + "\n" +
							Mathf.Floor(scores.fuelScore) + "\n";

			// A zero bonus still adds a blank row to both columns, so Total stays on the fifth
			// line.
			if(scores.bonusScore != 0) {
				categories += "Bonus\n";
				values += Mathf.Floor(scores.bonusScore) + "\n";
			}else{
				categories += "\n";
				values += "\n";
			}
			
			categories += "Total\n";
			values += Mathf.Floor(scores.totalScore);
			
			scoreCategories.text = categories;
			scoreValues.text += values;
			
			tk2dTextMesh passFailDisplayText = passFailDisplay.GetComponent<tk2dTextMesh>();
			passFailDisplayText.color = new Color(0,1,0,.75f);
			// Totals are tiered at 500, 700 and 900. For example, 620 shows "PASS" and Ceil(700 -
			// 620) gives "80 more for silver", while 480.4 is drawn red as "FAIL" with "20 more
			// for bronze".
			if(scores.totalScore < 500) {
				passFailDisplayText.color = new Color(1,0,0,.75f);
				passFailDisplayText.text = "FAIL";
				flavorText.text = Mathf.Ceil(500 - scores.totalScore) + " more for bronze";
			}else if(scores.totalScore < 700) {
				passFailDisplayText.text = "PASS";
				flavorText.text = Mathf.Ceil(700 - scores.totalScore) + " more for silver";
			}else if(scores.totalScore < 900) {
				passFailDisplayText.text = "PASS :)";
				flavorText.text = Mathf.Ceil(900 - scores.totalScore) + " more for gold";
			}else{
				passFailDisplayText.text = "PASS :)\nAWESOME!";
				flavorText.text = "You're a shooting star!";
			}
		}
	
		/// <summary>
		/// Waits 1.25 seconds of scaled game time, then plays the stamp sound and shows the
		/// display.
		/// </summary>
		private IEnumerator PassFailDisplay() {
			yield return new WaitForSeconds(1.25f);
			TwoDSoundPlayer.Play(stampSound, 1);
			passFailDisplay.SetActive(true);
		}
		
		void OnDisable() {
			if(continueButton)
				continueButton.OnDown -= ContinueDown;
		}
	}
}
