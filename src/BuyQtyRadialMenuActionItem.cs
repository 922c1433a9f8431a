/*
 * Pairs a buy-quantity preference with a Quad amount and attaches that pair to a radial menu item
 * together with the callback it runs.
 */
using UnityEngine;


public struct BuyQtyDetails
{
	public BUY_QTY_PREFERENCE Preference;
	public Quadruple.Quad Qty;
	public BuyQtyDetails(BUY_QTY_PREFERENCE preference, Quadruple.Quad qty)
	{
		Preference = preference;
		Qty = qty;
	}
};

public class BuyQtyRadialMenuActionItem : RadialMenuActionItem
{
	public BuyQtyDetails BuyQtyDetails;
	public BuyQtyRadialMenuActionItem(System.Action callback, BuyQtyDetails buyQtyDetails)
	{
		Callback = callback;
		BuyQtyDetails = buyQtyDetails;
	}
}
