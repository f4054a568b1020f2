/*
 * Tracks the durable states on a unit along with each one's turn count and permanence. Entries
 * marked Immortal survive every removal here: Clear, the harm filters, turn expiry and FinishTurn.
 * Removal loops take a ToArray snapshot first, because changing a Dictionary while enumerating it
 * throws.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TORVAVIA
{
	public class StateManager
	{
		public Dictionary<DurableState, StateStatus> states = new Dictionary<DurableState, StateStatus>();

		public void Clear()
		{
			var matured = states.Where(a => !a.Value.Immortal).ToArray();
			foreach (var pair in matured)
			{
				states.Remove(pair.Key);
			}
		}

		public void RemoveAllHarmStates()
		{
			var matured = states.Where(a => a.Key.Harm && !a.Value.Immortal).ToArray();
			foreach (var pair in matured)
			{
				states.Remove(pair.Key);
			}
		}

		public void RemoveAllHarmlessStates()
		{
			var matured = states.Where(a => !a.Key.Harm && !a.Value.Immortal).ToArray();
			foreach (var pair in matured)
			{
				states.Remove(pair.Key);
			}
		}

		public void Append(DurableState durableState, bool permanent)
		{
			if (durableState != null) {
				StateStatus status = null;
				if (!states.TryGetValue(durableState, out status))
				{
					status = new StateStatus();
					states[durableState] = status;
				}

				if(durableState.ResetTurnCountWhenOverwrite)
				{
					status.TurnCount = 0;
				}
				status.Permanent |= permanent;
			}
		}

		/// <summary>ターンを加算する</summary>
		/// <param name="removedStates">切れたステート</param>
		public void IncreaseTurn(out List<DurableState> removedStates)
		{
			removedStates = new List<DurableState>();

			foreach (var pair in states)
			{
				// Counts rise even for permanent and immortal states; only expiry is skipped for
				// them.
				pair.Value.TurnCount++;

				if (pair.Key.Permanent || pair.Value.Permanent)
				{
					continue;
				}

				if (pair.Value.Immortal)
				{
					continue;
				}

				// A duration of 3 expires on the third call: counts 1 and 2 leave 2 and 1 turns,
				// and count 3 leaves 0.
				int restDurationTurnCount = pair.Key.DurationTurnCount - pair.Value.TurnCount;
				if (restDurationTurnCount <= 0)
				{
					removedStates.Add(pair.Key);
				}
			}

			// Removal waits until after the first loop, which is still enumerating states.
			foreach (var removedState in removedStates)
			{
				states.Remove(removedState);
			}
		}

		/// <summary>ターンが終了する</summary>
		public void FinishTurn()
		{
			var matured = states.Where(a => a.Key.ShouldRemoveOnFinishTurn && !a.Value.Immortal).ToArray();
			foreach (var pair in matured)
			{
				states.Remove(pair.Key);
			}
		}

		public bool Contains(StateTypes types)
		{
			// True when any state's type shares a bit with types, immortal states included.
			return states.Any(a => (a.Key.Type & types) != 0);
		}
	}
}
