/*
 * Turns the clicked button's Image green and calls the method named after this object on
 * ButtonController via SendMessage.
 */
using UnityEngine;
using UnityEngine.UI;

public class CategoryButton : MonoBehaviour
{
	GameObject ButtonController;
	GameObject panel_object;
	
	public string pushButtonName;

	public void Awake()
	{
		ButtonController = GameObject.Find("ButtonController");
		panel_object = gameObject;
	}

	public void OnClick()
	{
		panel_object.GetComponent<Image> ().color =  new Color (0f, 1f, 0f, 1);
		pushButtonName = panel_object.name;
		ButtonController.SendMessage( pushButtonName );
	}
}
