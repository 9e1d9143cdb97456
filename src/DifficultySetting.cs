/*
 * Orders five difficulty levels, from supereasy at 0 up to superhard at 4.
 */
using UnityEngine;

public enum DifficultySetting {
	supereasy, easy, medium, hard, superhard
}
