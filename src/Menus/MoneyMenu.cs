/*
 * Shows the money earned in the level that just ended and adds it to the account. Awake finds the
 * text meshes, continue button, next menu and scene manager, then fills in the balance sheet and
 * credits the total right away, so crediting happens once per object. Continuing, by the button or
 * by the fire button once the sheet is shown, hides this menu and activates the sibling score
 * menu.
 */
using UnityEngine;
using System.Collections.Generic;
using SpaceGame.SceneSetup;
using SpaceGame.GameSetup;
using System.Linq;

namespace SpaceGame.Menus
{
    /// <summary>
    /// This menu shows the money earned in the level that just ended
    /// and adds the total to the account's funds
    /// </summary>
    public class MoneyMenu : MonoBehaviour
    {
        /// <summary>
        /// Name of the sibling under the same parent that is shown after this menu.
        /// </summary>
        private const string SCOREMENUGONAME = "scoreMenu";
        private tk2dUIItem continueButton;
        private tk2dTextMesh continueText;
        private tk2dTextMesh categoryDisplay;
        private tk2dTextMesh valueDisplay;
        private GameObject nextMenu;
        private SceneManager sceneManager;
        private AudioSource audioSource;
        public AudioClip cursorSelect;
        /// <summary>
        /// Becomes true once the balance sheet is filled and gates the fire-button shortcut in
        /// Update.
        /// </summary>
        private bool showMenu;

        private void Awake()
        {
            Transform tformObject;
            tformObject = transform.parent.FindChild(SCOREMENUGONAME);
            if (tformObject != null) nextMenu = tformObject.gameObject;
            tformObject = transform.FindChild("continue");
            if (tformObject)
            {
                continueButton = (tk2dUIItem)tformObject.gameObject.GetComponent(typeof(tk2dUIItem));
            }
            tformObject = transform.FindChild("moneyCategories");
            if (tformObject != null)
            {
                categoryDisplay = (tk2dTextMesh)tformObject.gameObject.GetComponent(typeof(tk2dTextMesh));
            }
            tformObject = transform.FindChild("moneyValues");
            if (tformObject != null)
            {
                valueDisplay = (tk2dTextMesh)tformObject.gameObject.GetComponent(typeof(tk2dTextMesh));
            }
            GameObject temp;
            temp = GameObject.Find("Scene Setup");
            if (temp)
            {
                sceneManager = (SceneManager)temp.GetComponent(typeof(SceneManager));
            }
            if (continueButton)
            {
                continueText = (tk2dTextMesh)continueButton.transform.FindChild("continueText").GetComponent(typeof(tk2dTextMesh));
            }
            audioSource = (AudioSource)transform.GetComponent(typeof(AudioSource));

            // Runs last in Awake because it uses sceneManager and both text meshes found above.
            DisplayBalanceSheet();
        }

        private void OnEnable()
        {
            if (continueButton)
            {
                // Subscribing here and unsubscribing in OnDisable keeps one handler attached
                // however often the menu is toggled.
                continueButton.OnDown += ContinueDown; // Note: there is also an "OnHover" event
            }
        }

        private void Update()
        {
            if (showMenu && Input.GetButtonDown("Fire1"))
            {
                ContinueDown();
            }
        }

        private void ContinueDown()
        {
            PlaySound(cursorSelect);
            // With no score menu to go to, this one stays shown.
            if (nextMenu == null)
            {
                return;
            }
            gameObject.SetActive(false);
            nextMenu.SetActive(true);
        }

        private void PlaySound(AudioClip clip)
        {
            TwoDSoundPlayer.Play(clip, 1f);
        }

        /// <summary>
        /// Fill this menu with the line items from the BalanceSheet
        /// </summary>
        private void DisplayBalanceSheet()
        {
            // Each entry adds a label line and a value line, and the total goes on one extra value
            // line; e.g. {Base: 100, Bonus: 25.5} gives values "100.00\n25.50\n125.50" and adds
            // 125.5 to funds. Text is appended to whatever the meshes already hold.
            Dictionary<string, float> balanceSheet = sceneManager.GetBalanceSheet();
            float postMultTotal = 0;
            Account userAccount = GameData.GetAccount();

            foreach (string key in balanceSheet.Keys)
            {
                categoryDisplay.text += key + "\n";
                valueDisplay.text += balanceSheet[key].ToString("F2") + "\n";
                postMultTotal += balanceSheet[key];
            }
            valueDisplay.text += postMultTotal.ToString("F2");
            showMenu = true;
            // With no account the sheet is still shown, but no funds are added.
            if (userAccount != null)
            {
                Debug.Log("MoneyMenu altering total funds");
                userAccount.AlterFunds(postMultTotal);
            }

        }

        private void OnDisable()
        {
            if (continueButton)
            {
                continueButton.OnDown -= ContinueDown;
            }
        }
    }
}
