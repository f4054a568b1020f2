/*
 * Creates one empty Party for each of the Friend and Enemy sides, keyed by PartyType, when
 * constructed.
 */
using System.Collections.Generic;

namespace TORVAVIA.Battles
{
	public class Party
	{
	}

	public class PartyManager
	{
		public Dictionary<PartyType, Party> parties;

		public PartyManager()
		{
			Dictionary<PartyType, Party> p = new Dictionary<PartyType, Party>();
			p.Add(PartyType.Friend, new Party());
			p.Add(PartyType.Enemy, new Party());

			parties = p;
		}
	}
}
