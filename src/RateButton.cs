/*
 * Handles taps on the rating window, choosing the action by the tapped GameObject's name.
 * TouchController calls xOnTouchBegan by name through SendMessage. Every star closes the window
 * and sets rated to 1. Only star4 also opens the store page. Tapping the window itself only closes
 * it.
 */
using UnityEngine;
using Syletix.Controllers;

public class RateButton : MonoBehaviour 
{
	void xOnTouchBegan(TouchData touchData)
	{
		switch(this.name){
		case "ratingWin":
			Floor.instance.rateWin.SetActive(false);
			break;
		case "star0":
			Floor.instance.rateWin.SetActive(false);
			Floor.instance.rated = 1;
			break;
		case "star1":
			Floor.instance.rateWin.SetActive(false);
			Floor.instance.rated = 1;
			break;
		case "star2":
			Floor.instance.rateWin.SetActive(false);
			Floor.instance.rated = 1;
			break;
		case "star3":
			Floor.instance.rateWin.SetActive(false);
			Floor.instance.rated = 1;
			break;
		case "star4":
			Floor.instance.rateWin.SetActive(false);
			Floor.instance.rated = 1;
			Application.OpenURL("market://details?id=com.example.jelly2048");
			break;
		}

	}
}
