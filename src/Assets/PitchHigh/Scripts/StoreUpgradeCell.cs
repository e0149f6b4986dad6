/*
 * Expandable store cell for a power upgrade bought with coins. It shows one level marker per child
 * of levels, colours the owned ones, and records an upgrade through the data layer when the coin
 * check passes. Collapsed and expanded heights are set on its LayoutElement.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class StoreUpgradeCell : MonoBehaviour {

	public InAppProduct productModel;

	public Image iconMain;
	public Image iconCost;
	public Text textMain;
	public Text textDetail;
	public Text textCost;
	public Button btnUpgrade;
	public GameObject btnExpand;
	public Text textUpgrade;

	public bool isExpanded;

	public GameObject topView;
	public GameObject bottomView;
	public GameObject levels;

	LayoutElement layoutElement;

	// Use this for initialization
	void Start () {
		// LayoutElement must be cached before shrinkCell, which sets its height, so every cell
		// starts collapsed.
		layoutElement = this.GetComponent<LayoutElement>();
		shrinkCell();

		updateLevelView();
	}

	/// <summary>
	/// Toggles on isExpanded, which shrinkCell and actExpand keep in step with the visible views.
	/// </summary>
	public void actSwapExpandedState(){
		if(isExpanded){
			actShrink();
		}else{
			actExpand();
		}
	}

	public void actShrink(){
		var evParams = new Dictionary<string, object>();
		evParams.Add("product", productModel.productID);
		LCAnalytics.Event("Store", LCAnalytics.acClick, "Shrink", evParams);

		shrinkCell();
	}

	public void shrinkCell(){
		isExpanded = false;
		layoutElement.preferredHeight = 130f;
		btnExpand.gameObject.SetActive(true);
		bottomView.gameObject.SetActive(false);
	}

	public void actExpand(){
		var evParams = new Dictionary<string, object>();
		evParams.Add("product", productModel.productID);
		LCAnalytics.Event("Store", LCAnalytics.acClick, "Expand", evParams);
		isExpanded = true;
		layoutElement.preferredHeight = 190f;
		btnExpand.gameObject.SetActive(false);
		bottomView.gameObject.SetActive(true);
	}

	public void actUpgrade(){
		int curLevel = (int)IxvenexData.curLevel(productModel.productID);
		int nextLevelCost = InAppCons.nextLevelItemCost(productModel.productID);
		long totalCoins = IxvenexData.totalCoins();

		PhAudioEffects.Play(PhAudioEffects.EffectID.BTN_1);

		var evParams = new Dictionary<string, object>();
		evParams.Add("product", productModel.productID);
		evParams.Add("price", nextLevelCost.ToString() );
		evParams.Add("curlevel", curLevel.ToString() );

		// Requires strictly more coins than the cost, so a cost of 500 with 500 coins is denied.
		// PurchaseMade runs in both branches.
		if( nextLevelCost < totalCoins ){
			LCAnalytics.Event("Store", "UpgradePower Do", evParams);

			IxvenexData.upgradeLevel(productModel.productID);
			updateLevelView();
		}else{
			LCAnalytics.Event("Store", "UpgradePower Deny", evParams);
		}
		IxvenexStore.PurchaseMade();

	}

	void updateLevelView(){
		int level = 0;
		bool hasUpgradeLeft = false;
		// Each child's index is compared with the current level. With 5 children at level 2,
		// children 0–1 get the unlocked colour and 2–4 the locked one, so an upgrade remains and
		// its cost is shown.
		foreach (Transform t in levels.transform) {
			Image curImage = t.GetComponent<Image>();
			if(level < IxvenexData.curLevel(productModel.productID)){
				/** unlocked color fill */
				curImage.color = new Color(1f, 0.8f, 0f, 1f);
			}else{
				hasUpgradeLeft = true;
				/** locked color fill */
				curImage.color = new Color(0.62f, 0.29f, 0.29f, 1f);
			}
			level++;
		}


		// When every child is unlocked, the upgrade button and cost icon are hidden and the cost
		// text is cleared.
		if(hasUpgradeLeft == false){
			/** Upgrading disabled */
			btnUpgrade.gameObject.SetActive(false);
			iconCost.gameObject.SetActive(false);
			textCost.text = string.Empty;
		}else{
			int nextLevelCost = InAppCons.nextLevelItemCost(productModel.productID);
			textCost.text = "" + nextLevelCost;
		}


		textMain.text = productModel.customTitle;
		textDetail.text = InAppCons.itemDetail(productModel.productID);
	}
}
