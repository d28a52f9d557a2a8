/*
 * Shows Google billing status on screen. After billing is reported supported, it sets a label and
 * queries inventory for the "noads" product, marking a second label if that product is owned.
 * TestPurchse starts buying the product. It repeats the startup billing steps of AdManager but
 * only writes text.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace IxveRio.EgoProtocol
{
    public class IAB_Wrapper : MonoBehaviour
    {
        public Text BillingSupportedText;
        public Text NoAdsBoughtText;

        private void Awake() // Use this for initialization
        {
            GoogleIAB.init("YOUR_GOOGLE_PLAY_PUBLIC_KEY");
            GoogleIABManager.billingSupportedEvent += GoogleIABManager_billingSupportedEvent;
        }

        void GoogleIABManager_billingSupportedEvent()
        {
            BillingSupportedText.text = "Billing is supported";
            var skus = new List<string>();
            skus.Add("noads");
            // Subscribed before the query is sent, so the result handler is in place when the
            // result arrives.
            GoogleIABManager.queryInventorySucceededEvent += GoogleIABManager_queryInventorySucceededEvent;
            GoogleIAB.queryInventory(skus.ToArray());
        }

        void GoogleIABManager_queryInventorySucceededEvent(List<GooglePurchase> arg1, List<GoogleSkuInfo> arg2)
        {
            foreach (var p in arg1)
            {
                if (p.productId == "noads" && p.purchaseState == GooglePurchase.GooglePurchaseState.Purchased)
                {
                    NoAdsBoughtText.text = "NO ADS BOUGHT";
                }
            }
        }

        public void PurchaseAvailability()
        {
        }

        public void TestPurchse()
        {
            GoogleIAB.purchaseProduct("noads");
        }
    }
}
