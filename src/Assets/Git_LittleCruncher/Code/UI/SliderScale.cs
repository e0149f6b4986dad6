using UnityEngine;
using UnityEngine.UI;
public class SliderScale : MonoBehaviour {

	private Slider _slider;

	public GameObject GaneratePoint_scale;

	// Use this for initialization
	void Start () {
		_slider = GameObject.Find ("Slider").GetComponent<Slider> ();

		GaneratePoint_scale = GameObject.Find("GaneratePoint");
	}
	
	// Update is called once per frame
	void Update () {
		// Applies the slider value uniformly on all axes each frame, so 0 collapses the object.
		GaneratePoint_scale.transform.localScale = new Vector3 (_slider.value,_slider.value,_slider.value);
	}
}
