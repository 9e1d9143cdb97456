/*
 * Plain data holders. StatHelper is a named value with an overwrite flag that can be serialised in
 * the inspector. Expense stores a cost together with the condition key, condition value and
 * comparison flag that OneTimeExpense passes to SceneManager.
 */
using System;
using UnityEngine;

namespace SpaceGame.SceneSetup {
	[System.Serializable]
	public class StatHelper {
		public string name;
		public float value;
		public bool overwrite;	//do we overwrite the corisponding ship value
	}

	public class Expense {
		public string expenseName;
		public float expenseValue;
		
		public string conditionKey;
		public float conditionValue;
		
		public bool lessThan;
		
		public Expense(string eN, float e, string cK, float cV, bool lt) {
			expenseName 	= eN;
			expenseValue 	= e;
			conditionKey 	= cK;
			conditionValue 	= cV;
			lessThan		= lt;
		}
	}
}
