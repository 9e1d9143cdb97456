using UnityEngine;

namespace SpaceGame.SceneSetup {
	public class OneTimeExpense : MonoBehaviour {
	
		//expense variables
		public float expenseValue;
		public string expenseName;
		
		//condition variables
		public float conditionValue; //ie. 10*60f;
		public string conditionKey; //(aka. 10 min or conditionValue = 600f and conditionKey = seconds)
		
		public bool lessThan = true;
		
		private SceneManager sceneManager;
		
		// Use this for initialization
		void Start () {
			sceneManager = GameObject.Find("Scene Setup").GetComponent<SceneManager>();
			Expense ex = new Expense(expenseName, expenseValue, conditionKey, conditionValue, lessThan);
			sceneManager.AddExpense(ex);
		}
	}
}
