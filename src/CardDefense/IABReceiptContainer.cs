/*
 * Stores pairs of sku and serialized receipt in PlayerPrefs as JSON, using two parallel lists that
 * are kept aligned by index. The data is loaded lazily on first access, and every change is saved
 * at once.
 */
using System.Collections.Generic;
using Pathfinding.Serialization.JsonFx;
using UnityEngine;

namespace CardDefense
{
    public class IABReceiptContainer
    {
        public const string ReceiptKeyInPlayerPrefs = "IABReceiptContainer_Receipts";
        
        protected SkuReceiptList mReceiptMapping;

        #region Properties

        /// <summary>
        /// The first access reads PlayerPrefs and logs each pair. If deserialization gives null, an
        /// empty list is used instead.
        /// </summary>
        protected SkuReceiptList ReceiptMapping
        {
            get
            {
                if (mReceiptMapping == null)
                {
                    string receiptString = PlayerPrefs.GetString(ReceiptKeyInPlayerPrefs, string.Empty);
                    UnityEngine.Debug.Log("load receipt from PlayerPrefs = " + receiptString);
                    mReceiptMapping = JsonReader.Deserialize<SkuReceiptList>(receiptString);
                    if (mReceiptMapping != null)
                    {
                        for (int i = 0; i < mReceiptMapping.SkuList.Count; i++)
                        {
                            UnityEngine.Debug.Log(mReceiptMapping.SkuList[i] + "====>" + mReceiptMapping.ReceiptList[i]);
                        }
                    }
                    if (mReceiptMapping == null)
                    {
                        mReceiptMapping = new SkuReceiptList();
                    }
                }
                return mReceiptMapping;
            }
        }

        #endregion
		
        /// <summary>
        /// Appends without a duplicate check, so one sku can appear twice; lookups by sku then find
        /// the first entry.
        /// </summary>
        public void SaveAReceipt(string sku, string serializedReceipt)
        {
            ReceiptMapping.SkuList.Add(sku);
            ReceiptMapping.ReceiptList.Add(serializedReceipt);
            Save();
        }

        /// <summary>
        /// Removes the first entry for the sku from both lists at the same index. An unknown sku
        /// changes nothing and nothing is saved.
        /// </summary>
        public void EraseAReceipt(string sku)
        {
            int index = ReceiptMapping.SkuList.IndexOf(sku);
            if (index < 0)
            {
                return;
            }
            ReceiptMapping.SkuList.RemoveAt(index);
            ReceiptMapping.ReceiptList.RemoveAt(index);
            Save();
        }

        public bool HaveAReceipt(string sku)
        {
            return ReceiptMapping.SkuList.Contains(sku);
        }

        /// <summary>
        /// Returns null when the sku has no saved receipt.
        /// </summary>
        public string GetAReceipt(string sku)
        {
            int index = ReceiptMapping.SkuList.IndexOf(sku);
            if (index < 0)
            {
                return null;
            }
            return ReceiptMapping.ReceiptList[index];
        }

        public string[] GetReceiptSkus()
        {
            return ReceiptMapping.SkuList.ToArray();
        }

        public string[] GetReceipts()
        {
            return ReceiptMapping.ReceiptList.ToArray();
        }

        /// <summary>
        /// PlayerPrefs.Save writes to disk at once, so a new receipt is kept even if the app ends
        /// unexpectedly.
        /// </summary>
        protected void Save()
        {
            string receiptString = JsonWriter.Serialize(ReceiptMapping);
            UnityEngine.Debug.Log("save to PlayerPrefs = " + receiptString);
            PlayerPrefs.SetString(ReceiptKeyInPlayerPrefs, receiptString);
            PlayerPrefs.Save();
        }

        #region Class SkuReceiptList

        /// <summary>
        /// With JsonOptIn, only the fields marked JsonMember are serialized.
        /// </summary>
        [JsonOptIn]
        protected class SkuReceiptList
        {
            [JsonMember]
            public List<string> SkuList = new List<string>();

            [JsonMember]
            public List<string> ReceiptList = new List<string>();
        }
		
        #endregion
    }
}
