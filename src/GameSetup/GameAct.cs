/*
 * Describes an act: its order, name, version and state, plus its levels in insertion order. It
 * finds levels by name or order and averages level completion for an account, keeping the result
 * cached. It writes and reads itself through a SerializationInfo under keys prefixed by the act
 * number, and passes each level's entries to Level.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;
using UnityEngine;

namespace SpaceGame.GameSetup {
	public class GameAct {
		public int order;
		public string name;
		public float version;
		public LevelStates state;
		public LinkedList<Level> levels = new LinkedList<Level>();
		private float completePercentage = -1;

		public GameAct(string n, int o) {
			this.name = n;
			this.order = o;
		}
		
		public GameAct(string n, int o, LevelStates s) {
			this.name = n;
			this.order = o;
			this.state = s;
		}

		public void AddLevel(Level l) {
			levels.AddLast(l);
		}
		
		/// <summary>
		/// Linear scan that returns the first match or null. Loading an AccountScore resolves saved
		/// level names through this method.
		/// </summary>
		public Level GetLevel(string levelName) {
			foreach (Level l in levels) {
				if (l.name==levelName) {
					return l;	
				}
			}
			return null;
		}
		
		public Level GetLevelByOrder(int order) {
			foreach (Level l in levels) {
				if (l.order==order) {
					return l;	
				}
			}
			return null;
		}
		
		/// <summary>
		/// Cached until forced. -1 means not yet computed. An act with no levels is 0 complete.
		/// </summary>
		public float GetCompletePercentage(bool forceCalculation, Account currentAccount) {
			if (!forceCalculation && completePercentage != -1) {
				return this.completePercentage;
			}
			// Sums each level's percentage, passing forceCalculation down so levels recompute too,
			// then divides by the level count. Levels at 1, 0.5 and 0 give 0.5.
			this.completePercentage = 0;
			foreach(Level level in this.levels) {
				this.completePercentage += level.GetCompletePercentage(forceCalculation, currentAccount);
			}
			Debug.Log(this.name + " " + this.completePercentage + " / " + this.levels.Count + " = " + (this.completePercentage / this.levels.Count));
			if (this.levels.Count > 0) {
				this.completePercentage /= this.levels.Count;
			}
			return this.completePercentage;
		}
		
		public void AddSerializationInfo(SerializationInfo info, int actNum) {
			info.AddValue(actNum+".order",order);
			info.AddValue(actNum+".name",name);
			info.AddValue(actNum+".version",version);
			info.AddValue(actNum+".state",state.ToString());
			// Levels are numbered by position from 0, not by their order field, and the loader
			// walks the same numbering.
			int levelnum = 0;
			foreach (Level l in levels) {
				l.AddSerializationInfo(info,actNum,levelnum++);
			}
		}
		
		public static GameAct LoadSerializationInfo(SerializationInfo info, int actNum) {
			bool foundAct = false;
			int order = -1;
			string name = string.Empty;
			try {
				order = (int)info.GetValue(actNum+".order", typeof(int));
			}
			catch (SerializationException) {}
			try {
				name = (string)info.GetValue(actNum+".name", typeof(string));
				// Only the name key decides whether the act exists. A missing order leaves -1.
				foundAct = true;
			}
			catch (SerializationException) {}
			GameAct gAct = new GameAct(name,order);
			try {
				gAct.version = (float)info.GetValue(actNum+".version", typeof(float));
			}
			catch (SerializationException) {}
			try {
				gAct.state = (LevelStates)Enum.Parse(typeof(LevelStates),(string)info.GetValue(actNum+".state", typeof(string)));
			}
			catch (SerializationException) {}
			// Returns null before reading any levels when no name was stored.
			if (!foundAct) { return null; }
			int levelnum = 0;
			// Reads levels 0, 1, 2 and onward until an index yields null, appending them in their
			// saved sequence.
			while (true) {
				Level l = Level.LoadSerializationInfo(info, actNum, levelnum++); //if we don't find a level of the act, break out of the loop
				if (l==null) {
					break;
				}
				gAct.AddLevel(l);
			}
			return gAct;
		}
	}
}
