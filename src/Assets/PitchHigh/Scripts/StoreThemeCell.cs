/*
 * Shows a theme product in a store cell, setting the main text from the product's custom title
 * when the cell starts.
 */
using UnityEngine;
using UnityEngine.UI;

public class StoreThemeCell : MonoBehaviour {

	public InAppProduct productModel;

	public Image iconMain;
	public Text textMain;
	public Text textCost;
	public Button btnBuy;
	public Button btnTry;

	// Use this for initialization
	void Start () {
		updateLevelView();
	}

	public void actTry(){

	}

	void actBuy(){

	}

	void updateLevelView(){
		textMain.text = productModel.customTitle;
	}
}
