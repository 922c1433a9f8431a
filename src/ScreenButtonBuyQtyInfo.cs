/*
 * Stores a screen button's buy-quantity settings: a selected and a custom preference, each with
 * its quantity. Saves and loads them through ISerializable under the keys "sp", "cp", "sq" and
 * "cq".
 */
using System.Runtime.Serialization;
using Quadruple;

[System.Serializable]
public class ScreenButtonBuyQtyInfo : ISerializable
{
    public BUY_QTY_PREFERENCE SelectedBuyQtyPreference;
    public BUY_QTY_PREFERENCE CustomBuyQtyPreference;
    public Quad SelectedQty;
    public Quad CustomQty;

    public ScreenButtonBuyQtyInfo(BUY_QTY_PREFERENCE selectedBuyQtyPreference, BUY_QTY_PREFERENCE customBuyQtyPreference, Quad selectedQty, Quad customQty)
    {
        SelectedBuyQtyPreference = selectedBuyQtyPreference;
        CustomBuyQtyPreference = customBuyQtyPreference;
        SelectedQty = selectedQty;
        CustomQty = customQty;
    }
    /// <summary>
    /// Reads the four keys GetObjectData writes. A missing key makes GetValue throw, so saved data
    /// must contain all four.
    /// </summary>
    ScreenButtonBuyQtyInfo(SerializationInfo info, StreamingContext context)
    {
        SelectedBuyQtyPreference = (BUY_QTY_PREFERENCE) info.GetValue("sp", typeof(BUY_QTY_PREFERENCE));
        CustomBuyQtyPreference = (BUY_QTY_PREFERENCE) info.GetValue("cp", typeof(BUY_QTY_PREFERENCE));
        SelectedQty = (Quad) info.GetValue("sq", typeof(Quad));
        CustomQty = (Quad) info.GetValue("cq", typeof(Quad));
    }
    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        info.AddValue("sp", SelectedBuyQtyPreference);
        info.AddValue("cp", CustomBuyQtyPreference);
        // Quantities are stored as Quad objects rather than text.
        info.AddValue("sq", SelectedQty);
        info.AddValue("cq", CustomQty);
    }
}
