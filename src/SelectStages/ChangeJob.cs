/*
 * Lists the jobs a ghost's shell allows. After a confirm dialog and then a notice, it sets the
 * ghost's job and destroys this screen.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace TORVAVIA.SelectStages
{
	public class ChangeJob : MonoBehaviour
	{
		[SerializeField]
		private GameObject jobListItemPrefab = default;
		[SerializeField]
		private ScrollRect jobList = default;
		private Ghost ghost = default;

		public void Show(Ghost ghost)
		{
			this.gameObject.SetActive(true);
			this.ghost = ghost;
			foreach (var job in ghost.Shell.ChangeableJobs)
			{
				var obj = Instantiate(this.jobListItemPrefab, this.jobList.content, false);
				var item = obj.GetComponent<JobListItem>();
				// The row for the ghost's current job gets no click handler.
				item.Show(job, ghost, ghost.Job == job ? null : this.OnClicked);
			}
		}

		private void OnClicked(Job job)
		{
			var sb = new StringBuilder();
			sb.AppendLine(Localization.Get(job.DisplayName));
			sb.Append(job.Description);
			UIResource.Instance.CreateConfirmDialog(sb.ToString(), "ok", "cancel", () => this.OnSubmitted(job), null, true);
		}

		private void OnSubmitted(Job job)
		{
			// The job is assigned and the screen destroyed inside the notice's callback, not at
			// confirm time.
			UIResource.Instance.CreateNotice(Localization.Get(this.ghost.Name) + "は" + Localization.Get(job.DisplayName) + "にジョブチェンジした", () =>
			{
				this.ghost.Job = job;
				Destroy(this.gameObject);
			});
		}

		public void OnCanceled()
		{
			Destroy(this.gameObject);
		}
	}
}
