/*
 * Keeps an ordered list of log lines that serializes as the list itself.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace TORVAVIA
{
    public class PlayLog
    {
        List<string> items = new List<string>();

        public object Serialize()
        {
            // Returns the live list, not a copy.
            return items;
        }

		public void Deserialize(object jsonObject)
		{
            // Expects a list whose elements are all strings, because Cast throws on any other
            // element.
            items = ((List<object>)jsonObject).Cast<string>().ToList();
		}

		public void Append(string log)
		{
			items.Add (log);
		}

		public string Last
		{
			// Returns null when the log is empty.
			get { return items.LastOrDefault (); }
		}

		public string AllLogs
		{
			get
			{
				var buffer = new StringBuilder ();

				foreach (var item in items)
				{
					// Every line ends with a newline, including the last one.
					buffer.AppendLine (item);
				}

				return buffer.ToString ();
			}
		}

		public void Clear()
		{
			items.Clear ();
		}
	}
}
