/*
 * Base class for the title-screen menus. Start finds the GUI window's background, the door and
 * screen animations, and the act menu. Each frame, Update reads the Horizontal and Vertical axes,
 * passes their values and their change since the last frame to the subclass's HandleMenuInput, and
 * then runs down the axisInUse debounce. Menus are children of the background named after
 * StartScreenStates values; switching hides the one for the current state before showing the new
 * one. The current state and the act menu are static, so every instance shares them.
 */
using UnityEngine;
using SpaceGame.Anim;
using SpaceGame.GameSetup;
using SpaceGame.SceneSetup;

namespace SpaceGame.Menus {
	public abstract class TitleMenu :MonoBehaviour {
		protected enum StartScreenStates {title, baseMenu, actMenu, levelMenu, modeMenu, storeMenu, optionsMenu};
		
		protected const float AXISWAITSECONDS = .2f;
		protected const float INPUTDEADZONE = 0.0f;
		protected Color UNSELECTEDCOLOR = new Color(1, 1, 1);
		protected Color SELECTEDCOLOR = new Color(.2f, 1, .2f);
		
		protected GameObject background;
		
		public GameObject mainGUIWindow;		//the parent animation object that holds potential animation children objects
		
		protected Door5Animation door5;
		protected GUIScreenAnimation screen;
	
		protected GameObject actMenuGO;
		protected static ActMenu actMenu = null;
	
		/// <summary>
		/// Names the background child that is currently shown. It is static, so it is shared by
		/// every subclass instance.
		/// </summary>
		protected static StartScreenStates startScreenState = StartScreenStates.title;
		protected float axisInUse;
		protected float lastVertical;
		protected float lastHorizontal;
		
		public AudioClip cursorMove, cursorSelect;
		protected AudioSource audioSource;

		// Use this for initialization
		public void Start () {
			SetupVolumeKeys();
			// Start must run before SwitchToBaseMenu or ToggleMenu, because both use background,
			// door5 and screen.
			Transform temp = mainGUIWindow.transform.FindChild("GUIBackground");
			screen = (GUIScreenAnimation)temp.gameObject.GetComponent(typeof(GUIScreenAnimation));
			background = temp.FindChild("Screen").gameObject;
			
			temp = mainGUIWindow.transform.FindChild("Doors");
			door5 = (Door5Animation)temp.gameObject.GetComponent(typeof(Door5Animation));
			
			actMenuGO = background.transform.FindChild("actMenu").gameObject;
			actMenu = actMenuGO.GetComponent<ActMenu>();
			
			audioSource = (AudioSource)gameObject.GetComponent(typeof(AudioSource));
		}

		/// <summary>
		/// Writes defaults only for keys that are missing, so saved values are kept. Only
		/// MasterVolume is applied here, and it is 0.8 on first run.
		/// </summary>
		protected void SetupVolumeKeys() {
			if(!PlayerPrefs.HasKey("MasterVolume")) {
				PlayerPrefs.SetFloat("MasterVolume", .8f);
				AudioListener.volume = .8f;
			}else{
				AudioListener.volume = PlayerPrefs.GetFloat("MasterVolume");
			}
			
			if(!PlayerPrefs.HasKey("MusicVolume")) {
				PlayerPrefs.SetFloat("MusicVolume", .5f);
			}
			if(!PlayerPrefs.HasKey("SEVolume")) {
				PlayerPrefs.SetFloat("SEVolume", .8f);
			}
		}
		
		/// <summary>
		/// Runs GameData's load, update and save sequence only while GameData reports it is not
		/// loaded.
		/// </summary>
		protected void  Initialize() {
			if(!GameData.IsLoaded()){
				GameData.Load();
				GameData.UpdateGameData();
				GameData.Save();
			}
		}

		// Update is called once per frame
		void Update () {
			float horizontal = Input.GetAxis("Horizontal");
			float vertical = Input.GetAxis("Vertical");	
			// The change is last minus current, so it is positive when the axis falls. Moving from
			// 0.5 to 0.1 gives 0.4.
			float horChange = lastHorizontal - horizontal;
			float vertChange = lastVertical - vertical;
			
			lastHorizontal = horizontal;
			lastVertical = vertical;
			
			//overidden by extended class
			HandleMenuInput(horizontal, vertical, horChange, vertChange);
			
			//debounce fighting against the analog sticks
			if(axisInUse > 0) {
				// Runs after the subclass has handled input and is clamped at zero. At 60 frames
				// per second, a 0.2 second wait lasts about 12 frames.
				axisInUse -= Time.deltaTime;
				if(axisInUse < 0)
					axisInUse = 0;
			}
		}
		
		protected abstract void HandleMenuInput (float horizontal, float vertical, float horChange, float vertChange);
	
		protected void PlayCursorMove () {
			TwoDSoundPlayer.Play(cursorMove, 1);
		}
		
		protected void PlayCursorSelect () {
			TwoDSoundPlayer.Play(cursorSelect, 1);
		}
	
		/// <summary>
		/// Fills the act list first, then shows the background and the child for the new state.
		/// Passing true goes to actMenu with fast animations; false goes to baseMenu with the
		/// normal ones. Input is then held off for 0.4 seconds.
		/// </summary>
		protected void SwitchToBaseMenu (bool straitToActSelect) {
			actMenu.PopulateActSelect();
			
			if(straitToActSelect) {
				startScreenState = StartScreenStates.actMenu;
			}else{
				startScreenState = StartScreenStates.baseMenu;
			}
			
			background.SetActive(true);
			Transform temp;
			temp = background.transform.FindChild(startScreenState.ToString());
			temp.gameObject.SetActive(true);
			
			axisInUse = .4f;
			
			if(straitToActSelect) {
				door5.MoveInFast();
				screen.MoveInFast();
			}else{

				door5.MoveIn();
				screen.MoveIn();
			}
		}
		
		protected void HideCurrentMenu () {
			ToggleMenu(startScreenState, false);
		}
		
		//show/hide menu
		protected void ToggleMenu (StartScreenStates stateToAlter, bool active) {
			// The level menu is two levels deep: the shared LevelMenu.LEVELMENUNAME object and,
			// inside it, a child named by the selected act's name followed by that same constant.
			// Both are toggled together.
			if(stateToAlter == StartScreenStates.levelMenu) {
				Transform effectedState = background.transform.FindChild(LevelMenu.LEVELMENUNAME);
				effectedState.gameObject.SetActive(active);
				string effectedLevel = GameData.GetSelectedAct().Value.name + LevelMenu.LEVELMENUNAME;
				effectedState.FindChild(effectedLevel).gameObject.SetActive(active);
				
			}else {
				// Every other state maps directly to a background child through GetMenuName, which
				// by default returns the enum name, such as "optionsMenu".
				string menuName = GetMenuName(stateToAlter);
				Transform effectedState;
				effectedState = background.transform.FindChild(menuName);
				effectedState.gameObject.SetActive(active);
			}
		}
		
		//might need to override this if bloody non-sequential indices
		protected virtual string GetMenuName (StartScreenStates stateToAlter) {
			return stateToAlter.ToString();
		}
		
		protected void SwitchMenu(StartScreenStates newState) {
			// Must be called while startScreenState still holds the old state, because
			// HideCurrentMenu reads it. Callers set the new state afterwards.
			HideCurrentMenu();
			ToggleMenu(newState, true);
		}
	}
}
