/*
 * Holds references to one cell's icon, tick image and title label.
 */
using UnityEngine;
using UnityEngine.UI;



public class GBEraCell : MonoBehaviour {

	public Image icon, tickIcon;
	public Text title;

	void Start() {

	}

	void Update() {

	}

	public void actSelect() {

	}
	
}
