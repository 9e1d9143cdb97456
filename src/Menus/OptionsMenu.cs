/*
 * Handles the volume options screen as a TitleMenu subclass. Its rows are back, master, sound
 * effects and music: vertical input cycles through them with wrap-around, horizontal input changes
 * a volume row in steps of 0.05, and Fire1 on back returns to the base menu. Volumes persist in
 * PlayerPrefs under MasterVolume, MusicVolume and SEVolume, which Start fills with defaults the
 * first time. Each change writes the pref, rewrites that row's label, and pushes the new value to
 * AudioListener, BGMusic or TwoDSoundPlayer.
 */
using UnityEngine;
using SpaceGame.GameSetup;
using SpaceGame.SceneSetup;

namespace SpaceGame.Menus
{
	public class OptionsMenu: TitleMenu
	{
		enum OptionSelectStates{back, masterVolumeSelect, soundEffectVolumeSelect, musicVolumeSelect}

		/// <summary>
		/// Starts as back, the enum's first value.
		/// </summary>
		OptionSelectStates selectedOption;

		/// <summary>
		/// One step is five percentage points on the 0 to 1 volume scale.
		/// </summary>
		private const float CHANGEAMOUNT = .05f;

		tk2dTextMesh masterText;
		tk2dTextMesh musicText;
		tk2dTextMesh effectText;
		tk2dTextMesh backText;
		Transform selectBox;

		// Use this for initialization
		void Start () {
			// Defaults are written only when a key is missing, so saved settings survive.
			if(!PlayerPrefs.HasKey("MasterVolume")) {
				PlayerPrefs.SetFloat("MasterVolume", .8f);
			}
			if(!PlayerPrefs.HasKey("MusicVolume")) {
				PlayerPrefs.SetFloat("MusicVolume", .5f);
			}
			if (!PlayerPrefs.HasKey("SEVolume")) {
				PlayerPrefs.SetFloat("SEVolume", .8f);
			}

			float volume = PlayerPrefs.GetFloat("MasterVolume");
			masterText = (tk2dTextMesh)gameObject.transform.FindChild("Sound").FindChild("masterSelect").FindChild("masterSelectText").GetComponent(typeof(tk2dTextMesh));
			masterText.text = "Master < " + VolumeToString(volume) + " >";

			volume = PlayerPrefs.GetFloat("MusicVolume");
			musicText = (tk2dTextMesh)gameObject.transform.FindChild("Sound").FindChild("musicSelect").FindChild("musicSelectText").GetComponent(typeof(tk2dTextMesh));
			musicText.text = "Music  < " + VolumeToString(volume) + " >";

			volume = PlayerPrefs.GetFloat ("SEVolume");
			effectText = (tk2dTextMesh)gameObject.transform.FindChild("Sound").FindChild("effectSelect").FindChild("effectSelectText").GetComponent(typeof(tk2dTextMesh));
			effectText.text = "S.E.   < " + VolumeToString(volume) + " >";

			backText = (tk2dTextMesh) gameObject.transform.FindChild("backModeSelect").FindChild("Text").GetComponent(typeof(tk2dTextMesh));
			selectBox = gameObject.transform.FindChild("selector");

			base.Start ();	
		}

		/// <summary>
		/// Down input (negative vertical) walks back, master, sound effects, music and wraps to
		/// back; up input walks the reverse. Each vertical or horizontal branch needs the lockout
		/// at zero and requires the change value not to oppose the press direction.
		/// </summary>
		protected override void HandleMenuInput(float horizontal, float vertical, float horChange, float vertChange) {
			// No lockout is set here because ChangeOptionState sets axisInUse itself.
			if(vertical < -INPUTDEADZONE && vertChange <= 0 && axisInUse == 0) {
				switch(selectedOption) { 
				case OptionSelectStates.back:
					ChangeOptionState(OptionSelectStates.masterVolumeSelect);
					break;
				case OptionSelectStates.masterVolumeSelect:
					ChangeOptionState(OptionSelectStates.soundEffectVolumeSelect);
					break;
				
				case OptionSelectStates.soundEffectVolumeSelect:
					ChangeOptionState(OptionSelectStates.musicVolumeSelect);
					break;
				
				case OptionSelectStates.musicVolumeSelect:
					ChangeOptionState(OptionSelectStates.back);
					break;
				}
			} else if(vertical > INPUTDEADZONE && vertChange >= 0 && axisInUse == 0) {
				switch(selectedOption) { 
				case OptionSelectStates.back:
					ChangeOptionState(OptionSelectStates.musicVolumeSelect);
					break;
				case OptionSelectStates.masterVolumeSelect:
					ChangeOptionState(OptionSelectStates.back);
					break;
				
				case OptionSelectStates.soundEffectVolumeSelect:
					ChangeOptionState(OptionSelectStates.masterVolumeSelect);
					break;
				
				case OptionSelectStates.musicVolumeSelect:
					ChangeOptionState(OptionSelectStates.soundEffectVolumeSelect);
					break;
				}
			} else if(horizontal > INPUTDEADZONE && selectedOption != OptionSelectStates.back && horChange >= 0 && axisInUse == 0 ) {
					VolumeChange(CHANGEAMOUNT, selectedOption);
					axisInUse = AXISWAITSECONDS;
			} else if(horizontal < -INPUTDEADZONE && selectedOption != OptionSelectStates.back && horChange <= 0 && axisInUse == 0) {
					VolumeChange(-CHANGEAMOUNT, selectedOption);
					axisInUse = AXISWAITSECONDS;
			} else if(Input.GetButtonDown("Fire1") && selectedOption == OptionSelectStates.back) {
					BackButton();
			}
		}

		string GetMenuName(StartScreenStates stateToAlter) {
			return stateToAlter.ToString();
		}

		/// <summary>
		/// Sets the lockout so the press that chose back is not read again by the menu it returns
		/// to.
		/// </summary>
		public void BackButton() {
			PlayCursorSelect();
			SwitchMenu(StartScreenStates.baseMenu);
			startScreenState = StartScreenStates.baseMenu;
			axisInUse = AXISWAITSECONDS;
		}

		/// <summary>
		/// newState lets the public button handlers move the highlight to the row they adjust
		/// before changing it. Clamp01 keeps every volume in 0 to 1, so 0.98 plus 0.05 is saved as
		/// 1.0 and shown as 100%.
		/// </summary>
		void VolumeChange(float change, OptionSelectStates newState) {
			axisInUse = AXISWAITSECONDS;
			if(newState != selectedOption) {
				ChangeOptionState(newState);
			}
			PlayCursorMove();
			float volume = 0;
			switch(newState) {
			case OptionSelectStates.masterVolumeSelect:
				volume = PlayerPrefs.GetFloat("MasterVolume");
				
				volume = Mathf.Clamp01(volume + change);
				PlayerPrefs.SetFloat("MasterVolume", volume);
				tk2dTextMesh txt = (tk2dTextMesh)gameObject.transform.FindChild("Sound").FindChild("masterSelect").FindChild("masterSelectText").GetComponent(typeof(tk2dTextMesh));
				txt.text = "Master < " + VolumeToString(volume) + " >";

				// Master volume is applied straight to the global AudioListener.
				AudioListener.volume = volume;
				break;
			case OptionSelectStates.musicVolumeSelect:
				volume = PlayerPrefs.GetFloat("MusicVolume");
				
				volume = Mathf.Clamp01(volume + change);
				PlayerPrefs.SetFloat("MusicVolume", volume);
				txt = (tk2dTextMesh)gameObject.transform.FindChild("Sound").FindChild("musicSelect").FindChild("musicSelectText").GetComponent(typeof(tk2dTextMesh));
				txt.text = "Music  < " + VolumeToString(volume) + " >";
				// The pref is saved before the UpdateVolume call.
				BGMusic.UpdateVolume();
				break;
				
			case OptionSelectStates.soundEffectVolumeSelect:
				volume = PlayerPrefs.GetFloat("SEVolume");
				volume = Mathf.Clamp01(volume + change);
				PlayerPrefs.SetFloat("SEVolume", volume);
				txt = (tk2dTextMesh)gameObject.transform.FindChild("Sound").FindChild("effectSelect").FindChild("effectSelectText").GetComponent(typeof(tk2dTextMesh));
				txt.text = "S.E.   < " + VolumeToString(volume) + " >";
				TwoDSoundPlayer.UpdateVolume();
				break;
			}
			axisInUse = AXISWAITSECONDS;
		}

		/// <summary>
		/// Rounds to a whole percent and left-pads to three digits. For example, 0.05 gives 5, then
		/// "00"+"5" = "005%"; 0.8 gives "080%"; 0 gives "000%".
		/// </summary>
		string VolumeToString(float volume) {
			int percentage = Mathf.RoundToInt(volume*100);

			if(percentage == 100) {
				return "100%";
			}
			return "000".Substring(percentage.ToString().Length) + percentage + "%";
		}


		 /// <summary>
		 /// Colours the new row green and moves the selector box to 10 units left of it in world
		 /// space, keeping the box's own z. It then whitens the previous row and records the new
		 /// state.
		 /// </summary>
		 void ChangeOptionState(OptionSelectStates newState) {
			axisInUse = AXISWAITSECONDS;
			tk2dTextMesh foundMesh = StateToMesh(newState);
			foundMesh.color = Color.green;
			selectBox.position = new Vector3(foundMesh.transform.position.x - 10, foundMesh.transform.position.y, selectBox.position.z);
			foundMesh = StateToMesh(selectedOption);
			foundMesh.color = Color.white;
			selectedOption = newState;
		}
	
		/// <summary>
		/// Maps a row state to its label mesh; returns null for a value without a case.
		/// </summary>
		tk2dTextMesh StateToMesh(OptionSelectStates state) {
			switch(state) {
			case OptionSelectStates.back:
				return backText;
			
			case OptionSelectStates.masterVolumeSelect:
				return masterText;
				
			case OptionSelectStates.soundEffectVolumeSelect:
				return effectText;
				
			case OptionSelectStates.musicVolumeSelect:	
				return musicText;
		
			}
			return null;
		}

		/// <summary>
		/// Button handlers: each one selects its row through VolumeChange and steps it one
		/// increment down or up.
		/// </summary>
		public void MasterDown() {
			VolumeChange(-CHANGEAMOUNT, OptionSelectStates.masterVolumeSelect);
		}
		public void MasterUp() {
			VolumeChange(CHANGEAMOUNT, OptionSelectStates.masterVolumeSelect);
		}
		public void SEDown() {
			VolumeChange(-CHANGEAMOUNT, OptionSelectStates.soundEffectVolumeSelect);
		}
		public void SEUp() {
			VolumeChange(CHANGEAMOUNT, OptionSelectStates.soundEffectVolumeSelect);
		}
		public void MusicDown() {
			VolumeChange(-CHANGEAMOUNT, OptionSelectStates.musicVolumeSelect);
		}
		public void MusicUp() {
			VolumeChange(CHANGEAMOUNT, OptionSelectStates.musicVolumeSelect);
		}
	}
}
