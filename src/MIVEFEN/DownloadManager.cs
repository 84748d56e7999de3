using System;
using System.Collections;
using UnityEngine;

namespace MIVEFEN
{
	/// <summary>
	/// Waits for a WWW download on a hidden object that persists across scenes, then hands the
	/// text to onSuccess or the error to onFailure.
	/// </summary>
	public static class DownloadManager
	{
		static DownloadRunner runner;

		public static void GetText( WWW www, Action<string> onSuccess, Action<string> onFailure )
		{
			if( runner == null )
			{
				GameObject go = new GameObject( "DownloadManager" );
				UnityEngine.Object.DontDestroyOnLoad( go );
				runner = go.AddComponent<DownloadRunner>();
			}

			runner.StartCoroutine( Wait( www, onSuccess, onFailure ) );
		}

		static IEnumerator Wait( WWW www, Action<string> onSuccess, Action<string> onFailure )
		{
			while( !www.isDone )
			{
				yield return null;
			}

			if( string.IsNullOrEmpty( www.error ) )
			{
				onSuccess( www.text );
			}
			else
			{
				onFailure( www.error );
			}

			www.Dispose();
		}

		/// <summary>
		/// Only runs the download coroutines.
		/// </summary>
		public class DownloadRunner : MonoBehaviour
		{
		}
	}
}
