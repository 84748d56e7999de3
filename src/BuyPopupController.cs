/*
 * Fills a purchase popup's texts; SetTexts turns "unlock car" into "Do you want to unlock car
 * for".
 */
using UnityEngine;

public class BuyPopupController : MonoBehaviour {

	// components
	public TextMesh headlineText;
	public TextMesh buyText;
	public TextMesh priceText;

	public void SetTexts(string headline, string buy, string price) {
		buyText.text = string.Concat("Do you want to ", buy, " for");
		priceText.text = price;
		headlineText.text = headline;
	}
}
