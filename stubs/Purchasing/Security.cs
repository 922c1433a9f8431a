// Stands in for Unity IAP's receipt validation (UnityEngine.Purchasing.Security): CrossPlatformValidator accepts only
// a receipt that the store stand-in issued for a paid purchase (ReceiptBook); any other text throws
// IAPSecurityException. GooglePlayTangle and AppleTangle stand in for the generated files that hide the store keys:
// they hold no data here, and nothing decodes anything.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace UnityEngine.Purchasing.Security
{
    public interface IPurchaseReceipt
    {
        string productID { get; }
        DateTime purchaseDate { get; }
        string transactionID { get; }
    }

    public class IAPSecurityException : Exception
    {
        public IAPSecurityException() { }
        public IAPSecurityException(string message) : base(message) { }
    }

    public static class GooglePlayTangle
    {
        public static byte[] Data() { return new byte[0]; }
    }

    public static class AppleTangle
    {
        public static byte[] Data() { return new byte[0]; }
    }

    internal sealed class StandInReceipt : IPurchaseReceipt
    {
        public string productID { get; set; }
        public DateTime purchaseDate { get; set; }
        public string transactionID { get; set; }
    }

    /// <summary>The receipts the store stand-in issued, by their text.</summary>
    internal static class ReceiptBook
    {
        static readonly Dictionary<string, StandInReceipt> issued = new Dictionary<string, StandInReceipt>();

        public static string Issue(string storeSpecificId, string transactionId)
        {
            var receipt = new StandInReceipt { productID = storeSpecificId, transactionID = transactionId, purchaseDate = DateTime.UtcNow };
            var text = JsonConvert.SerializeObject(new Dictionary<string, string> {
                { "Store", "StandInStore" }, { "TransactionID", transactionId }, { "Payload", storeSpecificId } });
            lock (issued) issued[text] = receipt;
            return text;
        }

        public static StandInReceipt Find(string text)
        {
            StandInReceipt r;
            lock (issued) return text != null && issued.TryGetValue(text, out r) ? r : null;
        }

        public static void Clear()
        {
            lock (issued) issued.Clear();
        }
    }

    public class CrossPlatformValidator
    {
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
        {
        }

        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            var receipt = ReceiptBook.Find(unityIAPReceipt);
            if (receipt == null) throw new IAPSecurityException("The receipt was not issued by the store");
            return new IPurchaseReceipt[] { receipt };
        }
    }
}
