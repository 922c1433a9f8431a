/*
 * Marks a button with the upgrade that ButtonSelected looks up when that button is clicked.
 */
using UnityEngine;

public class GoldBugUpgradeitemController : MonoBehaviour {
	public GOLD_BUG_UPGRADE GoldBugUpgrade;
}
