/*
 * Holds references to one cell's icon image and title label.
 */
using UnityEngine;
using UnityEngine.UI;




public class GBLangCell : MonoBehaviour {


	public Image icon;
	public Text title;

	void Start() {

	}

	void Update() {

	}

	public void actSelect() {

	}
}
