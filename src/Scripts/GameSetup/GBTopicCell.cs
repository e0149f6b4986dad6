/*
 * Holds references to one cell's icon image, title and subtitle.
 */
using UnityEngine;
using UnityEngine.UI;




public class GBTopicCell : MonoBehaviour {


	public Image icon;
	public Text title, subtitle;


	void Start() {
	}

	void Update() {
	}

	public void actSelect() {

	}
}
