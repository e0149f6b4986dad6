/*
 * Shows a text message under the given parent by building a toast object that destroys itself
 * after two seconds; the position only tags where it belongs.
 */
using UnityEngine;
using UnityEngine.UI;

public class AlertToast : MonoBehaviour {

	public enum Position { Top, Middle, Bottom }

	public Position position;

	const float showDuration = 2f;

	public static void Show(MonoBehaviour sender, string msg, Transform parent, Position pos) {
		GameObject toast = new GameObject("AlertToast");
		toast.transform.SetParent(parent, false);
		toast.AddComponent<AlertToast>().position = pos;
		toast.AddComponent<Text>().text = msg;
		Destroy(toast, showDuration);
	}
}
