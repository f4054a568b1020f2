using UnityEngine;

namespace CielaSpike
{
	#region Event
	public enum TaskState
	{
		Init,
		Running,
		Done,
		Cancelled,
		Error
	}

	#endregion
}
