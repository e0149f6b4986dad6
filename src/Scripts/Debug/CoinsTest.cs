/*
 * Debug screen, loaded as its own scene, that shows stored currency figures in text labels. Start
 * fills every label once. The points and reset handlers first call into IxvenexData, and every
 * handler then redraws all labels from DeviceDataModel.curDeviceData. The labels only change when
 * a handler runs, because Update does nothing.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.Advertisements;
using UnityEngine.UI;

public class CoinsTest : MonoBehaviour {

	public Text coinsTotal, coinsHighest, coinsRewarded, coinsEarned, coinsBought, coinsSpent;
	public Text keysTotal, keysHighest, keysRewarded, keysEarned, keysBought, keysSpent;
	public Text pointsTotal, pointsHighest, pointsEarned;
	
	public static void Show() {
		SceneManager.LoadScene("CoinsTest"); 
	}

	public void actLandingPage() {
		Landing.Show();
	}

	void Start() {

		updateAllUI();

	}
	
	void Update() {
	}

	public void updateCoins(int index) {

		updateAllUI();
	}

	public void updateKeys(int index) {

		updateAllUI();
	}

	public void updatePoints() {

		// Passes a fixed amount of 20 to IxvenexData, then redraws.
		IxvenexData.updatePoints(20);
		updateAllUI();
	}

	public void resetData() {

		IxvenexData.ResetData();
		updateAllUI();
	}

	/// <summary>
	/// Maps the index to an update kind: 3 gives REWARD, 4 EARNED, 5 BOUGHT and 6 SPENT. Any other
	/// value, including 0 to 2 or a negative, gives NONE.
	/// </summary>
	public IxvenexData.CurrencyUpdateType IndexToUpdateType(int index) {

		if(index == 3) {
			return IxvenexData.CurrencyUpdateType.REWARD;
		} else if(index == 4) {
			return IxvenexData.CurrencyUpdateType.EARNED;
		} else if(index == 5) {
			return IxvenexData.CurrencyUpdateType.BOUGHT;
		} else if(index == 6) {
			return IxvenexData.CurrencyUpdateType.SPENT;
		} else {
			return IxvenexData.CurrencyUpdateType.NONE;
		}

	}

	/// <summary>
	/// Concatenating with an empty string turns each number into text. The coin labels read CS, the
	/// key labels read PO and the points labels read PS.
	/// </summary>
	void updateAllUI() {

		coinsTotal.text = "" + DeviceDataModel.curDeviceData.CS.t;
		coinsHighest.text = "" + DeviceDataModel.curDeviceData.CS.h;
		coinsRewarded.text = "" + DeviceDataModel.curDeviceData.CS.r;
		coinsEarned.text = "" + DeviceDataModel.curDeviceData.CS.e;
		coinsBought.text = "" + DeviceDataModel.curDeviceData.CS.b;
		coinsSpent.text = "" + DeviceDataModel.curDeviceData.CS.s;

		keysTotal.text = "" + DeviceDataModel.curDeviceData.PO.t;
		keysHighest.text = "" + DeviceDataModel.curDeviceData.PO.h;
		keysRewarded.text = "" + DeviceDataModel.curDeviceData.PO.r;
		keysEarned.text = "" + DeviceDataModel.curDeviceData.PO.e;
		keysBought.text = "" + DeviceDataModel.curDeviceData.PO.b;
		keysSpent.text = "" + DeviceDataModel.curDeviceData.PO.s;

		pointsTotal.text = "" + DeviceDataModel.curDeviceData.PS.t;
		pointsHighest.text = "" + DeviceDataModel.curDeviceData.PS.h;
	}
}
