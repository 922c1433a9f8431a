/*
 * Records how many times an in-app purchase identifier has been bought. The count is kept in
 * memory as an obscured int and written as a plain int under key C, with the identifier under key
 * I.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;

[Serializable]
public class PurchaseItem : System.Runtime.Serialization.ISerializable
{
    public ObscuredInt PurchaseCount;
    public string IAPID;

    public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
    {
        info.AddValue("C", (int)PurchaseCount);
        info.AddValue("I", IAPID);
    }


    private PurchaseItem(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
    {
        // The plain int read back is converted into the obscured type when it is assigned.
        PurchaseCount = (int)info.GetValue("C", typeof(int));
        IAPID = (string)info.GetValue("I", typeof(string));
    }


    public PurchaseItem(string iapID, int purchaseCount)
    {
        IAPID = iapID;
        PurchaseCount = purchaseCount;
    }
}
