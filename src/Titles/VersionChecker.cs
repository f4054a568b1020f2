/*
 * Shows a fixed version string, then waits on a VersionRequest and reveals the new-version message
 * with its short text only when a newer version is reported; the button handler opens a download
 * page.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace TORVAVIA.Titles
{
	public class VersionChecker : MonoBehaviour
	{
		[SerializeField]
		Text versionLabel = default;
		[SerializeField]
		Text newVersionMessageLabel = default;

		IEnumerator Start()
		{
			versionLabel.text = "demo version 0.01";

			newVersionMessageLabel.gameObject.SetActive(false);

			var req = new VersionRequest();
			yield return req;
			if (req.FoundNewVersion)
			{
				newVersionMessageLabel.gameObject.SetActive(true);
				newVersionMessageLabel.text = req.ShortMessage;
			}
		}

		public void OnClickedNewVersionButton()
		{
			Application.OpenURL("http://downloads.example/mst/");
		}
	}
}
