/*
 * Keeps the play-session and game-result counters in the shared SessionInfo fields that
 * RaterController reads. Init registers the controller, then loads the stored session count and
 * adds one. Wins and losses also move a balance that cannot go below zero, and a win streak.
 */
using UnityEngine;
using MIVEFEN.Rater.Standard;
namespace MIVEFEN.Rater.Example
{
	public class Rater : MonoBehaviour
	{
		public static Rater instance;
		public GameObject raterWindow;
		/// <summary>
		/// 1, 2 and 3 choose where RaterPopup.ButtonClicked navigates after the popup closes, and
		/// any other value navigates nowhere.
		/// </summary>
		public int backWindow = 0;
		public int track;

		void Start()
		{
			instance = this;
		}

		public void Init()
		{	
			instance = this;
			DontDestroyOnLoad(gameObject);

			StandardRaterBase<RaterController>.Instance.Init();
			// Loading before AddSession means a stored 4 becomes 5, and 5 is written back.
			SessionInfo.Session = PlayerPrefs.GetInt("RaterSession", 0);
			AddSession();
		}

		void OnDestroy()
		{
			instance = null;
			Destroy(gameObject.rigidbody);
			Destroy(gameObject.collider);
			Destroy(gameObject);
			Destroy(this);
		}

		public void AddSession()
		{
			SessionInfo.Session++;
			PlayerPrefs.SetInt("RaterSession", SessionInfo.Session);
		}

		public void AddGameWin()
		{
			SessionInfo.GameCounter++;
			SessionInfo.GameBalance++;
			SessionInfo.WonInARow++;
		}

		public void AddGameLoose()
		{
			SessionInfo.GameCounter++;
			SessionInfo.GameBalance--;

			// Starting from 0, a loss leaves the balance at 0 rather than -1.
			if (SessionInfo.GameBalance < 0)
			{
				SessionInfo.GameBalance = 0;
			}

			SessionInfo.WonInARow = 0;
		}

		public void AddGame()
		{
			SessionInfo.GameCounter++;
		}

		void OnGUI(){
		}

	}
}
