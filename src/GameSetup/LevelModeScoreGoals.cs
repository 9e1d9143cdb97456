/*
 * Holds a level mode with its bronze, silver and gold score targets, given in that order.
 */
namespace SpaceGame.GameSetup {
    public class LevelModeScoreGoals {
        public LevelModes levelMode;
        public float bronze;
        public float silver;
        public float gold;

        public LevelModeScoreGoals(LevelModes lm, float b, float s, float g) {
            levelMode = lm;
            bronze = b;
            silver = s;
            gold = g;
        }
    }
}
