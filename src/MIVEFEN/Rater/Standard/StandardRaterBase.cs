using System;
using UnityEngine;
using MIVEFEN.ProjectPluginParameters;
using MIVEFEN.Rater.Controller;

namespace MIVEFEN.Rater.Standard
{
	/// <summary>
	/// Singleton facade over AppRaterController. Instance is the scene's component of type T, or a
	/// new persistent object holding one. The player's answer is kept in PlayerPrefs: once rated,
	/// the rater is not offered again.
	/// </summary>
	public class StandardRaterBase<T> : MonoBehaviour where T : StandardRaterBase<T>
	{
		const string ResultKey = "AppRaterResult";

		static T instance;

		Action<string, string> reportToAnalytics;

		public static T Instance
		{
			get
			{
				if( instance == null )
				{
					GameObject go = new GameObject( typeof(T).Name );
					DontDestroyOnLoad( go );
					instance = go.AddComponent<T>();
				}
				return instance;
			}
		}

		/// <summary>
		/// A component placed in a scene becomes the instance. Protected, so the engine finds it
		/// on T.
		/// </summary>
		protected void Awake()
		{
			if( instance == null )
			{
				instance = (T)this;
			}
		}

		/// <summary>
		/// Starts the controller without conditions or window; a game's rater overrides this and
		/// calls the Init taking its counters.
		/// </summary>
		public virtual void Init()
		{
			StartController();
		}

		/// <summary>
		/// The four counters feed the config's "_cond_" targets; each holds when the counter is at
		/// least its target.
		/// </summary>
		protected void Init( Func<int> session, Func<int> gameCounter, Func<int> gameBalance, Func<int> wonInARow, Func<bool> isRaterWindowReady, Action launchRaterWindow )
		{
			AppRaterController.SetCondition( "apprater_cond_gamesession", session );
			AppRaterController.SetCondition( "apprater_cond_game_counter", gameCounter );
			AppRaterController.SetCondition( "apprater_cond_minimum_game_balance", gameBalance );
			AppRaterController.SetCondition( "apprater_cond_minimum_win_in_row", wonInARow );

			AppRaterController.SetRaterWindowReadinessGetter( isRaterWindowReady );
			AppRaterController.SetRaterLaunchAction( launchRaterWindow );

			StartController();
		}

		protected void SetAnalyticsAction( Action<string, string> reportToAnalytics )
		{
			this.reportToAnalytics = reportToAnalytics;
		}

		/// <summary>
		/// Opens the rater window when the trigger is the configured one and every condition
		/// holds; returns whether it opened.
		/// </summary>
		public bool Show( string trigger )
		{
			return AppRaterController.ShowAppRater( trigger );
		}

		public void SetConfigUrlOverride( string url )
		{
			AppRaterController.SetConfigUrlOverride( url );
		}

		/// <summary>
		/// "Not now": nothing is stored as rated, so the rater can come back in a later session.
		/// </summary>
		public void NoAction()
		{
			SetResult( RaterResult.Later );
		}

		public void LowAction()
		{
			SetResult( GetResult() == RaterResult.High ? RaterResult.CameBackAfterHigh : RaterResult.Low );
		}

		/// <summary>
		/// A high score sends the player to the store page named by the "apprater_link" parameter.
		/// </summary>
		public void HighAction()
		{
			SetResult( RaterResult.High );
			Application.OpenURL( ParameterManager.Instance.Get( "apprater_link" ) );
		}

		void StartController()
		{
			AppRaterController.SetRaterHasRatedFunc( HasRated );
			AppRaterController.Init();
		}

		bool HasRated()
		{
			RaterResult result = GetResult();
			return result != RaterResult.NotShown && result != RaterResult.Later;
		}

		RaterResult GetResult()
		{
			return (RaterResult)PlayerPrefs.GetInt( ResultKey, (int)RaterResult.NotShown );
		}

		void SetResult( RaterResult result )
		{
			PlayerPrefs.SetInt( ResultKey, (int)result );

			AppRaterController.AnalyticsEvent analyticsEvent = AppRaterController.GetAnalyticsEventFor( result );
			if( analyticsEvent != null && reportToAnalytics != null )
			{
				reportToAnalytics( analyticsEvent.category, analyticsEvent.action );
			}
		}
	}
}
