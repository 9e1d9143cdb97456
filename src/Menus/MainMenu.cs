using UnityEngine;

namespace SpaceGame.Menus
{
    /// <summary>
    /// Loads a scene picked from a drop-down when the test button is pressed.
    /// </summary>
    public class MainMenu : MonoBehaviour
    {
        private tk2dUIItem testbutton;
        private tk2dUIDropDownMenu dropDown;

        private void Awake()
        {
            GameObject temp;
            temp = GameObject.Find("TestButton");
            // Both objects are optional in the scene. If either is missing, its field stays null.
            if (temp)
            {
                testbutton = (tk2dUIItem)temp.GetComponent(typeof(tk2dUIItem));
            }
            temp = GameObject.Find("MainDropDownMenu");
            if (temp)
            {
                dropDown = (tk2dUIDropDownMenu)temp.GetComponent(typeof(tk2dUIDropDownMenu));
            }
        }

        private void OnEnable()
        {
            if (testbutton)
            {
                testbutton.OnDown += ButtonDown; // Note: there is also an "OnHover" event
                testbutton.OnClickUIItem += Clicked; // Note: for a button it doesn't matter whether you use OnClick or OnRelease
                Debug.Log("Registered");
            }
        }

        private void ButtonDown()
        {
            // The scene index is the drop-down index plus one, so scene 0 is never loaded from
            // here. Without a drop-down its first entry, index 0, is taken.
            UnityEngine.Application.LoadLevel((dropDown ? dropDown.Index : 0) + 1);
        }

        private void Clicked(tk2dUIItem clickedUIItem)
        {
            Debug.Log("Clicked:" + clickedUIItem);
        }

        /// <summary>
        /// Unsubscribes the handlers that OnEnable added, so a re-enable does not register them
        /// twice.
        /// </summary>
        private void OnDisable()
        {
            if (testbutton)
            {
                testbutton.OnDown -= ButtonDown;
                testbutton.OnClickUIItem -= Clicked;
            }
        }
    }
}
