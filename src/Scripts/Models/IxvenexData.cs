/*
 * Keeps the player's coins, potions, points and upgrade levels in the current device data record;
 * levels of other items go in PlayerPrefs. Currency changes go through updateCurrency, which adds
 * to the bucket for the kind of change, moves the total, raises the high mark, logs an analytics
 * event, and saves and uploads the record. upgradeLevel ties levels to currency: it charges coins
 * for upgrades or grants a one-time free coin reward before raising the level. ResetData clears
 * the record and zeroes the PlayerPrefs level of every catalog product.
 */
using UnityEngine;

public static class IxvenexData {

    /// <summary>
    /// NONE makes updateCurrency return before any change, event or save.
    /// </summary>
    public enum CurrencyUpdateType { NONE, REWARD, EARNED, BOUGHT, SPENT }

    private const string evName = "IxvenexData";

    //------------------------------------------------- Currencies

    public static long totalCoins() {
        return DeviceDataModel.curDeviceData.CS.t;
    }

    public static long totalPotions() {
        return DeviceDataModel.curDeviceData.PO.t;
    }

    public static void updateCoins(long amount, CurrencyUpdateType type) {
        updateCurrency(DeviceDataModel.curDeviceData.CS, amount, type);
    }

    public static void updatePotions(long amount, CurrencyUpdateType type) {
        updateCurrency(DeviceDataModel.curDeviceData.PO, amount, type);
    }

    public static void earnedCoins(long amount) {
        updateCoins(amount, CurrencyUpdateType.EARNED);
    }

    public static void rewardPotions(long amount) {
        updatePotions(amount, CurrencyUpdateType.REWARD);
    }

    public static void spendPotions(long amount) {
        updatePotions(amount, CurrencyUpdateType.SPENT);
    }

    static void updateCurrency(DeviceDataModel.GameCurrency currency, long amount, CurrencyUpdateType type) {
        switch (type) {
            // Each kind adds to its own running bucket and moves the total t, and only SPENT
            // lowers t. Example: with t 100 and h 120, EARNED 50 adds 50 to e, makes t 150, and h
            // rises to 150.
            case CurrencyUpdateType.REWARD: currency.r += amount; currency.t += amount; break;
            case CurrencyUpdateType.EARNED: currency.e += amount; currency.t += amount; break;
            case CurrencyUpdateType.BOUGHT: currency.b += amount; currency.t += amount; break;
            case CurrencyUpdateType.SPENT: currency.s += amount; currency.t -= amount; break;
            default: return;
        }
        if (currency.t > currency.h) {
            currency.h = currency.t;
        }
        LCAnalytics.Event(evName, "Currency " + type, (int)amount);
        // Every change saves and uploads the device record at once.
        DeviceDataModel.SaveAndUploadCurDevData();
    }

    public static void updatePoints(long points) {
        DeviceDataModel.Points ps = DeviceDataModel.curDeviceData.PS;
        ps.t += points;
        // h is compared with this call's points, not with the total, so it keeps the largest
        // single amount. Calls with 40 then 25 add 65 to t and leave h at 40 if it was below that.
        if (points > ps.h) {
            ps.h = points;
        }
        DeviceDataModel.SaveAndUploadCurDevData();
    }

    //------------------------------------------------- Levels

    public static long curLevel(string itemID) {
        DeviceDataModel.Upgrades ug = DeviceDataModel.curDeviceData.UG;
        switch (itemID) {
            case InAppCons.PID_HEART: return ug.h;
            case InAppCons.PID_WAND: return ug.w;
            case InAppCons.PID_MIRROR: return ug.m;
            case InAppCons.PID_RESURRECT: return ug.r;
            // Items other than the four kept in the device record have their level in PlayerPrefs
            // under their own id, which is 0 when never set.
            default: return PlayerPrefs.GetInt(itemID, 0);
        }
    }

    static void setLevel(string itemID, long level) {
        DeviceDataModel.Upgrades ug = DeviceDataModel.curDeviceData.UG;
        switch (itemID) {
            case InAppCons.PID_HEART: ug.h = level; break;
            case InAppCons.PID_WAND: ug.w = level; break;
            case InAppCons.PID_MIRROR: ug.m = level; break;
            case InAppCons.PID_RESURRECT: ug.r = level; break;
            default:
                // The PlayerPrefs path saves the prefs itself and returns before the device-data
                // upload, since the record did not change.
                PlayerPrefs.SetInt(itemID, (int)level);
                PlayerPrefs.Save();
                return;
        }
        DeviceDataModel.SaveAndUploadCurDevData();
    }

    /** Upgrades cost coins; a free coin offer rewards once; anything else just goes up a level */
    public static void upgradeLevel(string itemID) {
        InAppProduct item = InAppCons.ItemObj(itemID);
        // Read before any change, so the free-offer check and setLevel both use the level from
        // before this call.
        long level = curLevel(itemID);
        LCAnalytics.Event(evName, "Upgrade", itemID);
        if (item != null && item.productCat == InAppProduct.Category.UPGRADE) {
            // Coins are spent before the level rises.
            updateCoins(InAppCons.nextLevelItemCost(itemID), CurrencyUpdateType.SPENT);
        } else if (item != null && item.productCat == InAppProduct.Category.COIN && !item.IsCashPurchase && item.reward > 0) {
            // A free coin offer pays only from level 0: a reward of 50 at level 0 adds 50 coins
            // and sets level 1, and later calls return here with no change.
            if (level > 0) {
                return;
            }
            updateCoins(item.reward, CurrencyUpdateType.REWARD);
        }
        // Cash coin items, unknown ids and other categories only go up one level.
        setLevel(itemID, level + 1);
    }

    public static void ResetData() {
        LCAnalytics.Event(evName, "Reset");
        DeviceDataModel.ResetCurDeviceData();
        // Only the ids in productsData are zeroed; the four record-kept upgrades are cleared by
        // the device record reset above.
        foreach (string itemID in InAppCons.productsData.Keys) {
            PlayerPrefs.SetInt(itemID, 0);
        }
        PlayerPrefs.Save();
    }
}
