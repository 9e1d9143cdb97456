/*
 * Describes one level: its display name, scene name, order within its act, state and secret count.
 * It loads its scene and writes its fields to and from SerializationInfo under keys indexed by act
 * and level number. It also computes a completion fraction from the current account's best scores
 * at the current difficulty, and caches that value until a recalculation is forced.
 */
using UnityEngine;

using System;
using System.Runtime.Serialization;



namespace SpaceGame.GameSetup {
    /// <summary>
    /// Level
    /// Represents a single level, including all information needed to load play a level.
    /// </summary>
    public class Level {
        /// <summary>
        /// Each of the four side-mode scores counts at half the weight of the main score.
        /// </summary>
        private const float ANCILLARYMODESCOREWEIGHT = .5f;
        /// <summary>
        /// A score must exceed each threshold: clearing 500 adds 50, and clearing 700 and 900 adds
        /// 10 each.
        /// </summary>
        private const float RANKWEIGHT = 10f,
                            CLEARWEIGHT = 50f,
                            SECRETWEIGHT = 10f,
                            BRONZESCORE = 500,
                            SILVERSCORE = 700,
                            GOLDSCORE = 900;
        /// <summary>
        /// A value of -1 means the fraction has not been computed yet.
        /// </summary>
        private float completePercentage = -1;

        public GameAct act;
        public int order;
        public string name;
        public string applicationLevelName;
        public LevelStates state;

        /// <summary>
        /// Each secret adds 10 to the maximum weight. Zero secrets adds nothing.
        /// </summary>
        public int secrets;

        #region Constructors
        /// <summary>
        /// The state keeps its enum default and act stays null.
        /// </summary>
        public Level(string n, string ap, int o) {
            name = n;
            applicationLevelName = ap;
            order = o;
        }

        public Level(String n, String ap, int o, LevelStates s, GameAct parentAct) {
            name = n;
            applicationLevelName = ap;
            order = o;
            state = s;
            act = parentAct;
        }
        #endregion

        /// <summary>
        /// Only order and name are copied. The scene name, state, act and secrets keep their
        /// current values.
        /// </summary>
        public void UpdateLevel(Level updateData) {
            order = updateData.order;
            name = updateData.name;
        }

        public void Load() {
            // Spaces are removed from the scene name before loading.
            Application.LoadLevel(applicationLevelName.Replace(" ", string.Empty));
        }

        #region Serialization
        public void AddSerializationInfo(SerializationInfo info, int actNum, int levelNum) {
            // Keys take the form "act.level.field", so act 1, level 2 gives "1.2.order".
            info.AddValue(actNum + "." + levelNum + ".order", order);
            info.AddValue(actNum + "." + levelNum + ".aName", applicationLevelName);
            info.AddValue(actNum + "." + levelNum + ".name", name);
            info.AddValue(actNum + "." + levelNum + ".state", state.ToString());
        }

        /// <summary>
        /// Each key is read on its own, and a missing key keeps its default (order -1, empty
        /// strings, default state). Only a missing name makes the method return null. The act and
        /// secrets are not restored.
        /// </summary>
        public static Level LoadSerializationInfo(SerializationInfo info, int actNum, int levelNum) {
            bool success = false;
            int order = -1;
            string name = string.Empty,
                   applicationName = string.Empty;

            try {
                order = (int)info.GetValue(actNum + "." + levelNum + ".order", typeof(int));
            }
            catch (SerializationException) {
                //Key not available
            }

            try {
                name = (string)info.GetValue(actNum + "." + levelNum + ".name", typeof(string));
                success = true;
            }
            catch (SerializationException) {
                //Key not available
            }

            try {
                applicationName = (string)info.GetValue(actNum + "." + levelNum + ".aName", typeof(string));
            }
            catch (SerializationException) {
                //Key not available
            }

            Level levelRead = new Level(name, applicationName, order);

            try {
                // The state is stored as its enum name and parsed back from that text.
                levelRead.state = (LevelStates)Enum.Parse(typeof(LevelStates), (string)info.GetValue(actNum + "." + levelNum + ".state", typeof(string)));
            }
            catch (SerializationException) {
                //Key not available
            }

            if(!success) return null;

            return levelRead;
        }
        #endregion

        #region Calculation
        public float GetCompletePercentage(bool forceCalculation, Account currentAccount) {
            // The cache is used unless recalculation is forced or the value is still -1. With a
            // null account, 0 is computed and cached.
            if(!forceCalculation && completePercentage != -1)
                return completePercentage;
            else
                return completePercentage = CalculateCompletePercentage(currentAccount);
        }

        private float CalculateCompletePercentage(Account currentAccount) {
            if(currentAccount == null)
                return 0;

            float currentWeight = 0f,
                  maxWeight = 0f;

            AccountScore scoreToEvaluate = currentAccount.GetAccountScore(this, GameData.GetDifficulty());

            currentWeight += ScoreToWeight(scoreToEvaluate.bestChallengeScore);

            currentWeight += ScoreToWeight(scoreToEvaluate.bestFuelScore);

            currentWeight += ScoreToWeight(scoreToEvaluate.bestHealthScore);

            currentWeight += ScoreToWeight(scoreToEvaluate.bestTimeScore);

            currentWeight *= ANCILLARYMODESCOREWEIGHT;

            // This evaluates to (50 + 20) * 4 * 0.5 = 140. Adding the main mode's 70 below gives a
            // maximum of 210 plus the secrets.
            maxWeight = (CLEARWEIGHT + RANKWEIGHT * 2) * 4 * ANCILLARYMODESCOREWEIGHT;

            currentWeight += ScoreToWeight(scoreToEvaluate.maxScore);

            maxWeight += CLEARWEIGHT + RANKWEIGHT * 2;

            currentWeight += scoreToEvaluate.secretsFound * SECRETWEIGHT;
            maxWeight += secrets * SECRETWEIGHT;

            // For example, all four side modes above 900 give 140, a main score of 800 gives 60,
            // and 1 of 2 secrets found gives 10. That is 210 out of 230, about 0.91.
            return currentWeight / maxWeight;
        }

        private float ScoreToWeight(float score) {
            float weight = 0f;

            // With strict comparisons, a score of exactly 500 gives 0, 800 gives 60 and 950 gives
            // 70.
            if(score > BRONZESCORE)
                weight += CLEARWEIGHT;
            if(score > SILVERSCORE)
                weight += RANKWEIGHT;
            if(score > GOLDSCORE)
                weight += RANKWEIGHT;

            return weight;
        }
        #endregion

        /// <summary>
        /// Story mode displays as "Normal". Any other mode shows its enum name with only the first
        /// character capitalized.
        /// </summary>
        public static string LevelModesToString(LevelModes levelMode) {
            switch(levelMode) {
                case LevelModes.story:
                    return "Normal";
                default:
                    string original = levelMode.ToString();
                    return Char.ToUpper(original[0]) + original.Substring(1);
            }
        }
    }
}
