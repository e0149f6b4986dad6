/*
 * One catalogue entry holds its id, category and reward quantity, plus either a display title for
 * free items or a store product type for cash items; neither constructor sets storeData.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class InAppProduct{

	public enum Category { NA, COIN, POTION, THEME, UPGRADE};

	public string customTitle;
	public string productID;
	public int reward;
	public ProductType productType;

	public UnityEngine.Purchasing.Product storeData;
	public Category productCat;
	public bool IsCashPurchase;

	public InAppProduct(string pID, string title, Category category, int rewardQuantity){
		productID = pID;
		customTitle = title;
		productCat = category;
		reward = rewardQuantity;
		IsCashPurchase = false;
	}
	
	/// <summary>
	/// Cash constructor: customTitle stays null.
	/// </summary>
	public InAppProduct(string pID, ProductType pType, Category category, int rewardQuantity){
		productID = pID;
		productType = pType;
		productCat = category;
		reward = rewardQuantity;
		IsCashPurchase = true;
	}

}
