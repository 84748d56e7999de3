/*
 * Holds the text, button and headline labels of a one-button popup.
 */
using UnityEngine;

public class OneButtonPopupController : MonoBehaviour {

	public TextMesh text;
	public TextMesh button;
	public TextMesh headline;
}
