/*
 * Lets code inject axis and Escape input that blends with Unity's real input: real axis movement
 * beyond the deadzone always wins, and otherwise the injected value is returned. Injected axes
 * accumulate and stay in effect until muted, while an injected Escape lasts for one read.
 */
using UnityEngine;

namespace SpaceGame.GameSetup {
    /// <summary>
    /// Allows axis input to persis between Edit and Play
    /// </summary>
    public static class InputBroker {
        private static float DEADZONEVALUE = .005f;

        private static float horAxis = 0,
                             vertAxis = 0;

        private static bool escapePressed = false;

        public static float GetAxis(string axis) {
            float axisValue = Input.GetAxis(axis);

            // Readings with magnitude of 0.005 or less count as no real input, so the injected
            // value for that axis is used instead.
            if(Mathf.Abs(axisValue) > DEADZONEVALUE)
                return axisValue;
            else if(axis == "Horizontal")
                return horAxis;
            else if(axis == "Vertical")
                return vertAxis;

            return 0;
        }

        public static void SetAxis(string axis, float value) {
            if(axis == "Horizontal")
                horAxis = Mathf.Clamp(horAxis += value, -1, 1);
            else if(axis == "Vertical")
                vertAxis = Mathf.Clamp(vertAxis += value, -1, 1);
        }

        public static void MuteAxis(string axis) {
            if(axis == "Horizontal")
                horAxis = 0;
            else if(axis == "Vertical")
                vertAxis = 0;
        }

        public static void SetEscape(bool isPressed) {
            escapePressed = isPressed;
        }

        public static bool GetEscape() {
            bool currentEscapeState = Input.GetKeyDown(KeyCode.Escape) || escapePressed;
            // Clearing the flag after each read makes an injected press fire only once.
            escapePressed = false;

            return currentEscapeState;
        }
    }
}
