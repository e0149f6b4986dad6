/*
 * Holds the product identifiers, a catalogue that maps each identifier to an InAppProduct with its
 * title or store type, its category and its reward, and the pricing and text rules for level-based
 * upgrades. productsData builds the dictionary on first access, so callers never receive null, and
 * ItemObj looks up a single entry. Upgrade costs and labels depend on the level that
 * IxvenexData.curLevel reports for an item.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

public static class InAppCons{
	//Coins
	public const string PID_COINS11 = "ixvenex.facebook";
	public const string PID_COINS12 = "ixvenex.twitter";
	public const string PID_COINS13 = "ixvenex.youtube";
    public const string PID_COINS14 = "ixvenex.instagram";
    public const string PID_COINS21 = "ixvenex.invite";

	public const string PID_POTIONS21 = "ixvenex.rewarded.video";

	//Indivisual sub
	public const string PID_HEART = "ixvenex.heart";
	public const string PID_WAND = "ixvenex.wand";
	public const string PID_MIRROR = "ixvenex.mirror";
	public const string PID_RESURRECT = "ixvenex.resurrect";

	//Theme
	public const string PID_THEME1 = "ixvenex.theme1";
	public const string PID_THEME2 = "ixvenex.theme2";

	//Coins
	public const string PID_COINS5 = "ixvenex.coins5";
	public const string PID_COINS4 = "ixvenex.coins4";
	public const string PID_COINS3 = "ixvenex.coins3";
	public const string PID_COINS2 = "ixvenex.coins2";
	public const string PID_COINS1 = "ixvenex.coins1";

	//Potions
	public const string PID_POTIONS5 = "ixvenex.potions5";
	public const string PID_POTIONS4 = "ixvenex.potions4";
	public const string PID_POTIONS3 = "ixvenex.potions3";
	public const string PID_POTIONS2 = "ixvenex.potions2";
	public const string PID_POTIONS1 = "ixvenex.potions1";

	public const string PID_COINS_DOUBLE = "ixvenex.coins.2x";
	
	/// <summary>
	/// Backing store for productsData; stays null until the first read.
	/// </summary>
	private static Dictionary<string, InAppProduct> _productsData;

	public static Dictionary<string, InAppProduct> productsData { 
		get { 
			// Filled on the first read, then shared by every later caller and never rebuilt.
			if( _productsData == null ) {
				BuildProductsInfo();
			}
			return _productsData;
		} 
	}
	/// <summary>
	/// Maps an upgrade level to a starting item count: 1 or below gives 1, 2 and 3 give 2, 4 and 5
	/// give 3, 6 gives 4, 7 gives 5, 8 gives 6, and anything above 8 falls back to 1.
	/// </summary>
	public static int SpecialUpgradeRewardCount( long level ){
		if( level <= 1 ){
			return 1;
		}
		else if( level <= 3 ){
			return 2;
		}
		else if( level <= 5 ){
			return 3;
		}
		else if( level <= 6 ){
			return 4;
		}
		else if( level <= 7 ){
			return 5;
		}
		else if( level <= 8 ){
			return 6;
		}
		else {
			return 1;
		}
	}
	/// <summary>
	/// Builds the label for an upgrade at the given level: levels 0, 2 and 4 describe drop changes,
	/// levels 1, 3, 5, 6 and 7 give a starting count from SpecialUpgradeRewardCount, and any other
	/// level, negatives included, reads as fully upgraded. Example: level 3 with Heart gives "Start
	/// with 2 Heart".
	/// </summary>
	private static string SpecialUpgradeTitle( long level, string itemName ){
		int itemsCount = SpecialUpgradeRewardCount( level );

		string aStr = "Start with " + itemsCount + " " + itemName;

		if( level == 0 ){ return "Enable extra " + itemName + " drop"; }
		else if( level == 1 ){ return aStr; }
		else if( level == 2 ){ return "Increase " + itemName + " drop"; }
		else if( level == 3 ){ return aStr; }
		else if( level == 4 ){ return "Increase " + itemName + " drop"; }
		else if( level == 5 ){ return aStr; }
		else if( level == 6 ){ return aStr; }
		else if( level == 7 ){ return aStr; }
		else{ return "Fully upgraded"; }
	}
	/// <summary>
	/// Entries made with a title use the first InAppProduct constructor and are not cash purchases,
	/// while entries made with a ProductType are marked as cash purchases. Each id may be added
	/// only once, because Dictionary.Add throws on a duplicate key.
	/// </summary>
	private static void BuildProductsInfo(){
		_productsData = new Dictionary<string, InAppProduct>();

		// Upgrades and themes carry a reward quantity of 0.
		_productsData.Add(PID_HEART, new InAppProduct(PID_HEART, "Heart", InAppProduct.Category.UPGRADE, 0));
        _productsData.Add(PID_WAND, new InAppProduct(PID_WAND, "Magic Wand", InAppProduct.Category.UPGRADE, 0));
		_productsData.Add(PID_MIRROR, new InAppProduct(PID_MIRROR, "Magic Mirror", InAppProduct.Category.UPGRADE, 0));
		_productsData.Add(PID_RESURRECT, new InAppProduct(PID_RESURRECT, "Resurrect", InAppProduct.Category.UPGRADE, 0));

		_productsData.Add(PID_THEME1, new InAppProduct(PID_THEME1, "Theme Default", InAppProduct.Category.THEME, 0));
		_productsData.Add(PID_THEME2, new InAppProduct(PID_THEME2, "Theme Sona", InAppProduct.Category.THEME, 0));


		//Free
		_productsData.Add(PID_COINS11, new InAppProduct(PID_COINS11, "Facebook", InAppProduct.Category.COIN, 200));
        _productsData.Add(PID_COINS12, new InAppProduct(PID_COINS12, "Twitter", InAppProduct.Category.COIN, 200));
        _productsData.Add(PID_COINS13, new InAppProduct(PID_COINS13, "YouTube", InAppProduct.Category.COIN, 200));
        _productsData.Add(PID_COINS21, new InAppProduct(PID_COINS21, "Invite Friends", InAppProduct.Category.COIN, 200));

        _productsData.Add(PID_POTIONS21, new InAppProduct(PID_POTIONS21, "Watch Video", InAppProduct.Category.POTION, 2));


		//Paid
		_productsData.Add(PID_COINS5, new InAppProduct(PID_COINS5, ProductType.Consumable, InAppProduct.Category.COIN, 750000));
        _productsData.Add(PID_COINS4, new InAppProduct(PID_COINS4, ProductType.Consumable, InAppProduct.Category.COIN, 300000));
        _productsData.Add(PID_COINS3, new InAppProduct(PID_COINS3, ProductType.Consumable, InAppProduct.Category.COIN, 90000));
        _productsData.Add(PID_COINS2, new InAppProduct(PID_COINS2, ProductType.Consumable, InAppProduct.Category.COIN, 15000));
        _productsData.Add(PID_COINS1, new InAppProduct(PID_COINS1, ProductType.Consumable, InAppProduct.Category.COIN, 1500));


		_productsData.Add(PID_POTIONS5, new InAppProduct(PID_POTIONS5, ProductType.Consumable, InAppProduct.Category.POTION, 1800));
        _productsData.Add(PID_POTIONS4, new InAppProduct(PID_POTIONS4, ProductType.Consumable, InAppProduct.Category.POTION, 750));
        _productsData.Add(PID_POTIONS3, new InAppProduct(PID_POTIONS3, ProductType.Consumable, InAppProduct.Category.POTION, 240));
        _productsData.Add(PID_POTIONS2, new InAppProduct(PID_POTIONS2, ProductType.Consumable, InAppProduct.Category.POTION, 90));
        _productsData.Add(PID_POTIONS1, new InAppProduct(PID_POTIONS1, ProductType.Consumable, InAppProduct.Category.POTION, 30));



        // The doubling product is NonConsumable, meaning it is bought once rather than used up,
        // and has no reward quantity.
        _productsData.Add(PID_COINS_DOUBLE, new InAppProduct(PID_COINS_DOUBLE, ProductType.NonConsumable, InAppProduct.Category.COIN, 0));
    }
    /// <summary>
    /// Returns null for an id that is not in the catalogue, because TryGetValue leaves the out
    /// value at its default; a null id makes TryGetValue throw.
    /// </summary>
    public static InAppProduct ItemObj(string itemID){
        InAppProduct item;
        productsData.TryGetValue(itemID, out item);
        return item;
    }

	/// <summary>
	/// Price of an item's next level, based on its current level: 0 costs 250, 1 costs 900, and so
	/// on up to 7, which costs 200000; any other level, including 8 and above or a negative one,
	/// costs 1000000.
	/// </summary>
	public static int nextLevelItemCost( string itemID ){
        long curLevel = IxvenexData.curLevel(itemID);
		if( curLevel == 0 ){
			return 250;
		}
		else if( curLevel == 1 ){
			return 900;
		}
		else if( curLevel == 2 ){
			return 3000;
		}
		else if( curLevel == 3 ){
			return 10000;
		}
		else if( curLevel == 4 ){
			return 30000;
		}
		else if( curLevel == 5 ){
			return 60000;
		}
		else if( curLevel == 6 ){
			return 100000;
		}
		else if( curLevel == 7 ){
			return 200000;
		}
		else {
			return 1000000;
		}
	}
    /// <summary>
    /// The four upgrades get a level-dependent label from SpecialUpgradeTitle, built from their
    /// catalogue title, while packs and free offers get fixed strings. Any other id reads "Fully
    /// upgraded" at level 8 or more and "Unknown request" otherwise. The level is read for every
    /// id, even ids that never use it.
    /// </summary>
    public static string itemDetail(string itemID){
		long curLevel = IxvenexData.curLevel(itemID);

		if( itemID == PID_HEART )
			return SpecialUpgradeTitle( curLevel,ItemObj(itemID).customTitle );
		else if( itemID == PID_WAND )
			return SpecialUpgradeTitle( curLevel,ItemObj(itemID).customTitle );
		else if( itemID == PID_MIRROR )
			return SpecialUpgradeTitle( curLevel,ItemObj(itemID).customTitle );
		else if( itemID == PID_RESURRECT )
			return SpecialUpgradeTitle( curLevel,ItemObj(itemID).customTitle );
		else if( itemID == PID_COINS1 ){ return "Starter Pack"; }
		else if( itemID == PID_COINS2 ){ return "100% off"; }
		else if( itemID == PID_COINS3 ){ return "150% off"; }
		else if( itemID == PID_COINS4 ){ return "200% off"; }
		else if( itemID == PID_COINS5 ){ return "Best Value"; }
        else if( itemID == PID_COINS11 ){ return "Facebook"; }
        else if( itemID == PID_COINS12 ){ return "Twitter"; }
        else if( itemID == PID_COINS13 ){ return "Instagram"; }
        else if( itemID == PID_COINS14 ){ return "Coins 4"; }
		else if( itemID == PID_COINS21 ){ return "Invite friends"; }
		else if( itemID == PID_POTIONS1 ){ return "Starter Pack"; }
		else if( itemID == PID_POTIONS2 ){ return "100% off"; }
		else if( itemID == PID_POTIONS3 ){ return "200% off"; }
		else if( itemID == PID_POTIONS4 ){ return "Best Value"; }
		else if( itemID == PID_POTIONS21 ){ return "Watch Video"; }
		else if( curLevel >= 8 ){ return "Fully upgraded"; }
		else { return "Unknown request"; }
	}
}
