/*
 * Runs the store scene. Show stores which tab to open in a static field and loads the scene; Start
 * then builds the upgrade and theme cells, opens that tab, and fills the coin and potion lists
 * once store data is available. Other code reaches the open screen through the static curInstance,
 * which PurchaseMade, InAppLoaded and ShowUnityRewardedAd check before acting and which DismissMe
 * clears. Each cell comes from a prefab, is parented to its tab's container, and is given its icon
 * and product.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class IxvenexStore : MonoBehaviour {

	public const string evCat = "Store";
	
	/// <summary>
	/// Set in Start and cleared in DismissMe; static callers use it to tell whether a store screen
	/// is open.
	/// </summary>
	private static IxvenexStore curInstance;
    /// <summary>
    /// Static so the value survives from Show to the new scene's Start; Show sets it before
    /// loading.
    /// </summary>
    private static int defaultTab = 1;	//1 = Upgrade, 2 = Coins, 3=Potions
	
	public Text myCoins;
	public Text myPotions;
	public GameObject mainPanel;

	/// <summary>
	/// Makes LoadCashPurchases build the coin and potion lists at most once, even when InAppLoaded
	/// arrives after Start has already built them.
	/// </summary>
	private bool isInAppStuffLoaded = false;
    public GameObject restoreBtn;

	public Sprite spriteHeart;
    public Sprite spriteWand;
	public Sprite spriteMirror;
	public Sprite spriteResurrect;
	public Sprite theme1;
	public Sprite theme2;
	public Sprite coins1;
	public Sprite coins2;
	public Sprite coins3;
	public Sprite coins4;
	public Sprite coins5;
	public Sprite coinsSocial;
	public Sprite potions1;
	public Sprite potions2;
	public Sprite potions3;
	public Sprite potions4;
	public Sprite potionsFree;
	
	private Vector3 cellPosition = new Vector3 (0, 0);
	/// <summary>
	/// Kept so that currency updates can refresh this cell's view.
	/// </summary>
	private StoreCoinsCell coinDoubleCell;
	private List<StoreUpgradeCell> boostCells = new List<StoreUpgradeCell>();

	public GameObject prefUpgrade;
	public GameObject prefTheme;
	public GameObject prefCoins;
	public GameObject conUpgrade, conTheme, conCoins, conPotions;
	public GameObject viewUpgrade, viewTheme, viewCoins, viewPotions;

	public StoreTopTab tabUpgrade, tabTheme, tabCoins, tabPotions;
	/// <summary>
	/// The selected tab is fully opaque, and the others are drawn at 80% alpha.
	/// </summary>
	private Color activeColor = new Color (1.0f, 1.0f, 1.0f, 1.0f);
	private Color inActiveColor = new Color(1.0f, 1.0f, 1.0f, 0.8f);




	private void Start() {
		// The restore button is shown only on iPhone and macOS players.
		if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer) {
			restoreBtn.SetActive(true);	
		} else {
			restoreBtn.SetActive(false);
		}

		LCInApp instance_inapp = LCInApp.instance;
		curInstance = this;

        // 2 opens Coins and 3 opens Potions; any other value, including 1 or an unknown number,
        // opens Upgrade, so Theme is never the default.
        if (defaultTab == 2)
        {
            actTabCoins();
        }
        else if (defaultTab == 3)
        {
            actTabPotions();
        }
        else
        {

            actTabUpgrade();
        }
		
		LoadUpgradeCells();
		LoadThemeCells();
		LoadCashPurchases();
        updateAvailableCurrenciesDisplay();
	}

	public void UnityAdCompleted(){
		Debug.Log ("UnityAdCompleted: StoreCoinsCell");
		PurchaseMade();
	}

	/// <summary>
	/// Refreshes the coin and potion counts and plays a coin sound when a store screen is open;
	/// otherwise it only logs an analytics event.
	/// </summary>
	public static void PurchaseMade(){
		if (curInstance != null) {
			curInstance.updateAvailableCurrenciesDisplay();
            PhAudioEffects.Play(PhAudioEffects.EffectID.COIN_FEW);
		}
		else{ LCAnalytics.Event (evCat, "PurchaseMade: No Instance"); }
	}

	public static void ShowUnityRewardedAd(){
		if (curInstance != null) {
			LCAds.ShowUnityRewardedAd(curInstance);
		}
	}

	/// <summary>
	/// Gives the paid cells another chance to be built if the screen opened before store data had
	/// loaded.
	/// </summary>
	public static void InAppLoaded(){
		if (curInstance != null) {
			curInstance.updateAvailableCurrenciesDisplay();
			curInstance.LoadCashPurchases();
		}
	}

	private void LoadCashPurchases(){
		// Acts only the first time store data is available; later calls do nothing, so the lists
		// are not duplicated this way.
		if (!isInAppStuffLoaded && LCInApp.isStoreDataLoaded) {
			isInAppStuffLoaded = true;
			LoadCoinsCells();
			LoadPotionsCells();			
		}
	}
	
	private void updateAvailableCurrenciesDisplay(){
        // Concatenating with string.Empty turns each total into text.
        myCoins.text = string.Empty + IxvenexData.totalCoins();
        myPotions.text = string.Empty + IxvenexData.totalPotions();
		
		if ((coinDoubleCell != null)) {
			coinDoubleCell.updatePurchaseView();
		}
	}
	
	private void LoadUpgradeCells(){
		Debug.Log ("LoadUpgradeCells");

        // Cells appear in the container in the order they are added: heart, wand, mirror.
        boostCells.Add(CreateBoostCell(spriteHeart, LCInApp.productObj(InAppCons.PID_HEART)));
		boostCells.Add(CreateBoostCell(spriteWand, LCInApp.productObj(InAppCons.PID_WAND)));
		boostCells.Add(CreateBoostCell(spriteMirror, LCInApp.productObj(InAppCons.PID_MIRROR)));
		
	}
	
	private StoreUpgradeCell CreateBoostCell(Sprite icon, InAppProduct product){
		// Created at the origin with this object's rotation, then parented with worldPositionStays
		// false so that the container's layout positions it.
		GameObject cellObj = Instantiate (prefUpgrade, cellPosition, transform.rotation);
		cellObj.transform.SetParent (conUpgrade.transform, false);
		
		StoreUpgradeCell cellScript = cellObj.GetComponent<StoreUpgradeCell>();
		cellScript.iconMain.sprite = icon;
        cellScript.productModel = product;
		
		return( cellScript );
	}
	
	private void LoadThemeCells(){
		Debug.Log ("LoadThemeCells");
		LoadThemeCell(theme1, LCInApp.productObj(InAppCons.PID_THEME1));
		LoadThemeCell(theme2, LCInApp.productObj(InAppCons.PID_THEME2));
	}
	
	private StoreThemeCell LoadThemeCell(Sprite mainIcon, InAppProduct product){
		GameObject cellObj = Instantiate (prefTheme, cellPosition, transform.rotation);
		cellObj.transform.SetParent (conTheme.transform, false);
		
		StoreThemeCell cellScript = cellObj.GetComponent<StoreThemeCell>();
		cellScript.iconMain.sprite = mainIcon;
		cellScript.productModel = product;
		
		return( cellScript );
	}
	
	/// <summary>
	/// Adds a coin cell for each paid pack whose storeData is set, largest first, and counts them.
	/// Example: if only PID_COINS_DOUBLE, PID_COINS5 and PID_COINS4 have store data, cashCoins is
	/// 3, so the smallest pack (when it has store data) and the three social offers are added as
	/// well; with only two, they are left out.
	/// </summary>
	private void LoadCoinsCells(){
		Debug.Log ("LoadCoinsCells");
		InAppProduct aProduct;
		int cashCoins = 0;
		
		if (InAppCons.productsData.TryGetValue(InAppCons.PID_COINS_DOUBLE, out aProduct)) {
			if(aProduct.storeData != null){
				cashCoins++;
				coinDoubleCell = LoadCoinPotionsCell(coinsSocial, aProduct);
			}
		}
		
		if (InAppCons.productsData.TryGetValue(InAppCons.PID_COINS5, out aProduct)) {
			if(aProduct.storeData != null){
				cashCoins++;
				LoadCoinPotionsCell(coins5, aProduct);
			}
		}
		
		if (InAppCons.productsData.TryGetValue(InAppCons.PID_COINS4, out aProduct)) {
			if(aProduct.storeData != null){
				cashCoins++;
				LoadCoinPotionsCell(coins4, aProduct);
			}
		}
		
		if (InAppCons.productsData.TryGetValue(InAppCons.PID_COINS3, out aProduct)) {
			if(aProduct.storeData != null){
				cashCoins++;
				LoadCoinPotionsCell(coins3, aProduct);
			}
		}
		
		if (InAppCons.productsData.TryGetValue(InAppCons.PID_COINS2, out aProduct)) {
			if(aProduct.storeData != null){
				cashCoins++;
				LoadCoinPotionsCell(coins2, aProduct);
			}
		}
		
		if (cashCoins > 2) {
			
			if (InAppCons.productsData.TryGetValue(InAppCons.PID_COINS1, out aProduct)) {
				if(aProduct.storeData != null){
					LoadCoinPotionsCell(coins1, aProduct);
				}
			}
			
			// Social offers are added without a storeData check.
			if (InAppCons.productsData.TryGetValue(InAppCons.PID_COINS11, out aProduct))
				LoadCoinPotionsCell(coinsSocial, aProduct);
			
			if (InAppCons.productsData.TryGetValue(InAppCons.PID_COINS12, out aProduct))
				LoadCoinPotionsCell(coinsSocial, aProduct);
			
			if (InAppCons.productsData.TryGetValue(InAppCons.PID_COINS13, out aProduct))
				LoadCoinPotionsCell(coinsSocial, aProduct);
			
		}
	}
	
	/// <summary>
	/// Uses the same scheme for potions, counting all five paid packs; more than two of them unlock
	/// the free video offer.
	/// </summary>
	private void LoadPotionsCells(){
		Debug.Log ("LoadPotionsCells");
		
		int cashPotions = 0;
		
		InAppProduct aProduct;
		
		if (InAppCons.productsData.TryGetValue(InAppCons.PID_POTIONS5, out aProduct)) {
			if(aProduct.storeData != null){
				cashPotions++;
				LoadCoinPotionsCell(potions4, aProduct);
			}
		}
		
		if (InAppCons.productsData.TryGetValue(InAppCons.PID_POTIONS4, out aProduct)) {
			if(aProduct.storeData != null){
				cashPotions++;
				LoadCoinPotionsCell(potions4, aProduct);
			}
		}
		
		if (InAppCons.productsData.TryGetValue(InAppCons.PID_POTIONS3, out aProduct)) {
			if(aProduct.storeData != null){
				cashPotions++;
				LoadCoinPotionsCell(potions3, aProduct);
			}
		}
		
		if (InAppCons.productsData.TryGetValue(InAppCons.PID_POTIONS2, out aProduct)) {
			if(aProduct.storeData != null){
				cashPotions++;
				LoadCoinPotionsCell(potions2, aProduct);
			}
		}
		
		if (InAppCons.productsData.TryGetValue(InAppCons.PID_POTIONS1, out aProduct)) {
			if(aProduct.storeData != null){
				cashPotions++;
				LoadCoinPotionsCell(potions1, aProduct);
			}
		}
		
		if (cashPotions > 2) {
			if (InAppCons.productsData.TryGetValue(InAppCons.PID_POTIONS21, out aProduct))
				LoadCoinPotionsCell(potions1, aProduct);
		}
	}

	/// <summary>
	/// Coin products go to the coin container and every other category to the potion container, so
	/// one prefab serves both tabs.
	/// </summary>
	private StoreCoinsCell LoadCoinPotionsCell(Sprite mainIcon, InAppProduct product){
		GameObject cellObj = Instantiate (prefCoins, cellPosition, transform.rotation);
		if(product.productCat == InAppProduct.Category.COIN)
			cellObj.transform.SetParent (conCoins.transform, false);
		else
			cellObj.transform.SetParent (conPotions.transform, false);
		
		StoreCoinsCell cellScript = cellObj.GetComponent<StoreCoinsCell>();
		cellScript.iconMain.sprite = mainIcon;
		cellScript.product = product;
		
		return( cellScript );
	}
	
	public void actCancel(){
		LCAnalytics.Event(evCat, LCAnalytics.acClick, "Cancel");
		PhAudioEffects.Play(PhAudioEffects.EffectID.BTN_1);
		DismissMe();
	}

	public void actRestore(){
		LCAnalytics.Event(evCat, "Restore");
		PhAudioEffects.Play(PhAudioEffects.EffectID.BTN_1);
		LCInApp.instance.RestorePurchases();
	}

	/// <summary>
	/// Resets to the upgrade tab, since defaultTab would otherwise keep the last value passed in.
	/// </summary>
	public static void Show(LoadSceneMode mode){
		LCAnalytics.Event (evCat, "Show");
		defaultTab = 1;
		SceneManager.LoadScene ("IxvenexStore", mode);
	}

    public static void Show(LoadSceneMode mode, int defTab)
    {
        LCAnalytics.Event(evCat, "Show");
        defaultTab = defTab;
        SceneManager.LoadScene("IxvenexStore", mode);
    }

	/// <summary>
	/// Clears curInstance first so that static callbacks stop touching this screen. If the store is
	/// the only loaded scene, it returns to Landing; otherwise it unloads only its own scene.
	/// </summary>
	private void DismissMe(){
		curInstance = null;
		if (SceneManager.sceneCount <= 1) {
			Landing.Show();
		} else {
			SceneManager.UnloadSceneAsync ("IxvenexStore");
		}
	}

	/// <summary>
	/// Each tab handler highlights its own tab and shows only its own view.
	/// </summary>
	public void actTabUpgrade(){
		LCAnalytics.Event(evCat, "Upgrade");
		tabUpgrade.GetComponent<Image>().color = activeColor;
        tabTheme.GetComponent<Image>().color = inActiveColor;
        tabCoins.GetComponent<Image>().color = inActiveColor;
		tabPotions.GetComponent<Image>().color = inActiveColor;

		viewUpgrade.gameObject.SetActive(true);
		viewTheme.gameObject.SetActive(false);
		viewCoins.gameObject.SetActive(false);
		viewPotions.gameObject.SetActive(false);
	}

	public void actTabTheme(){
		LCAnalytics.Event(evCat, "Theme");
        tabUpgrade.GetComponent<Image>().color = inActiveColor;
        tabTheme.GetComponent<Image>().color = activeColor;
        tabCoins.GetComponent<Image>().color = inActiveColor;
        tabPotions.GetComponent<Image>().color = inActiveColor;

		viewUpgrade.gameObject.SetActive(false);
		viewTheme.gameObject.SetActive(true);
		viewCoins.gameObject.SetActive(false);
		viewPotions.gameObject.SetActive(false);
	}
	
	public void actTabCoins(){
		LCAnalytics.Event(evCat, "Coins");
        tabUpgrade.GetComponent<Image>().color = inActiveColor;
        tabTheme.GetComponent<Image>().color = inActiveColor;
        tabCoins.GetComponent<Image>().color = activeColor;
        tabPotions.GetComponent<Image>().color = inActiveColor;
		
		viewUpgrade.gameObject.SetActive(false);
		viewTheme.gameObject.SetActive(false);
		
		// Rebuilds the coin list from current product data each time the tab opens, which also
		// reassigns coinDoubleCell. Destroy takes effect at the end of the frame, so the old cells
		// still exist while the new ones are being added.
		foreach(Transform child in conCoins.transform) {
			Destroy(child.gameObject);
		}

		LoadCoinsCells ();
		viewCoins.gameObject.SetActive(true);
		viewPotions.gameObject.SetActive(false);
	}

	public void actTabPotions(){
		LCAnalytics.Event(evCat, "Potions");
        tabUpgrade.GetComponent<Image>().color = inActiveColor;
        tabTheme.GetComponent<Image>().color = inActiveColor;
        tabCoins.GetComponent<Image>().color = inActiveColor;
        tabPotions.GetComponent<Image>().color = activeColor;
		
		viewUpgrade.gameObject.SetActive(false);
		viewTheme.gameObject.SetActive(false);
		viewCoins.gameObject.SetActive(false);
		viewPotions.gameObject.SetActive(true);
		
		// Same rebuild for potions, done here after the view has been activated.
		foreach(Transform child in conPotions.transform) {
			Destroy(child.gameObject);
		}
		
		LoadPotionsCells ();
	}
}
