/*
 * Store cell for a coin, potion or offer product. It renders reward, price, type and title text.
 * On tap it either starts a real purchase or, for products without store data, records the offer
 * as done and runs its action. Whether store data is present decides between these two paths
 * throughout.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StoreCoinsCell : MonoBehaviour
{
    public InAppProduct product;

    public Image iconMain;
    public Text textMain;
    public Text textDetail;
    public Text textCost;
    public Text textType;
    public Button btnUpgrade;

    // Use this for initialization
    void Start()
    {
        updatePurchaseView();
    }

    public void actUpgrade()
    {
        Debug.Log("actUpgrade()");
        var evParams = new Dictionary<string, object>();
        evParams.Add("product", product.productID);

        PhAudioEffects.Play(PhAudioEffects.EffectID.BTN_1);
        // Store data means a priced product, so price and currency are logged and the purchase
        // goes to the in-app layer; the view is not refreshed here.
        if (product.storeData != null)
        {
            evParams.Add("currency", product.storeData.metadata.isoCurrencyCode);
            evParams.Add("price", product.storeData.metadata.localizedPrice.ToString());
            LCAnalytics.Event("Store", "BuyCash", evParams);
            LCInApp.BuyProductID(product.productID);
        }
        else
        {
            LCAnalytics.Event("Store", "BuyOffer", evParams);
            // A free offer is recorded as a level-up first. Then the view and the store are
            // refreshed, and only then does the link or ad action run.
            IxvenexData.upgradeLevel(product.productID);
            updatePurchaseView();
            IxvenexStore.PurchaseMade();

            // Social offer IDs open an external page, invite and rewarded video share the ad path,
            // and other IDs do nothing more.
            switch (product.productID)
            {
                case "ixvenex.facebook":
                    Application.OpenURL("https://social.example/music-app/");
                    break;
                case "ixvenex.twitter":
                    Application.OpenURL("https://plus.example/music-app");
                    break;
                case "ixvenex.youtube":
                    Application.OpenURL("https://video.example/channel/music-app");
                    break;
                case "ixvenex.instagram":
                    Application.OpenURL("https://social.example/music-app/");
                    break;
                case "ixvenex.invite":
                case "ixvenex.rewarded.video":
                    IxvenexStore.ShowUnityRewardedAd();
                    break;
            }
        }
    }
    public void updatePurchaseView()
    {
        // Adds thousands separators by inserting commas from the right. Example: 1234567 becomes
        // 1234,567 (insert at 4), then at 8 minus 7 = 1 it becomes 1,234,567. 2500 gives 2,500.
        string strReward = "" + product.reward;
        if (product.reward >= 1000)
        {
            strReward = strReward.Insert(strReward.Length - 3, ",");
            if (product.reward >= 1000000)
            {
                strReward = strReward.Insert(strReward.Length - 7, ",");
            }
        }
        textMain.text = strReward;

        if (product.storeData != null)
        {
            textCost.text = product.storeData.metadata.localizedPriceString;
        }
        else
        {
            if (product.productCat == InAppProduct.Category.POTION)
            {
                textCost.text = "VIDEO";
            }
            else
            {
                // A non-potion offer reads DONE once its level is above zero, i.e. after
                // actUpgrade has recorded it.
                textCost.text = (IxvenexData.curLevel(product.productID) > 0) ? "DONE" : "VISIT";
            }
        }

        if (product.productCat == InAppProduct.Category.COIN)
        {
            textType.text = "Coins";
        }
        else if (product.productCat == InAppProduct.Category.POTION)
        {
            textType.text = "Potions";
        }

        if (product.storeData != null)
        {
            textDetail.text = product.storeData.metadata.localizedTitle;
        }
        else
        {
            textDetail.text = product.customTitle;
        }

        // The double-coins product overrides the texts set above. Once it is owned, its button is
        // disabled.
        if (product.productID == InAppCons.PID_COINS_DOUBLE)
        {
            textMain.text = "Earn Double";
            textType.text = "in each game";
            if (IxvenexData.curLevel(product.productID) >= 1)
            {
                textCost.text = "OWNED";
                btnUpgrade.enabled = false;
            }
        }
    }
}
