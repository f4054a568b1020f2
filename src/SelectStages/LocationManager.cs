/*
 * Builds the stage map by following Location links outward from the starting location. It shows
 * only the locations that can be reached in the current graph and are cleared or selectable, hides
 * every other location found in the scene, and draws a curved line for each visible link. The
 * current graph differs from the full one by cutting the outgoing links of starting nodes that are
 * end points. Refresh also computes padded bounds around the visible locations for camera
 * movement, and Start refreshes once, then jumps the camera to the location of the last chapter.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TORVAVIA.SelectStages
{
	public class LocationManager : MonoBehaviour
	{
		public Bounds Bounds { get; private set; }

		[SerializeField] Location startingLocation;

		[SerializeField] GameObject linkPrefab;

		public Location StartingLocation { get { return startingLocation; } }

		readonly List<GameObject> linkObjects = new List<GameObject>();

		private void Start()
		{
			Refresh();

			if (GameData.Instance.LastChapter != null)
			{
				var loc = Search(GameData.Instance.LastChapter.Value);
				SelectStage.Instance.EyeTarget.JumpTo(loc.transform.position);
			}
		}

		public void Refresh()
		{
			var foundLocations = FindObjectsOfType<Location>();

			var nodes = GenerateGraph().ComputeAllNodes();
			var graph = GenerateCurrentGraph();
			var map = graph.ComputeDistancesFrom(startingLocation, double.PositiveInfinity);
			// Reachability uses the current graph with no distance limit, so locations that lie
			// only past an end-point start are left out.
			var enableLocations = map.Distances.Keys.Where(a => a.Symbol.IsCleared || a.Symbol.IsSelectable).ToList();

			foreach (var location in nodes)
			{
				location.RefreshSymbol();
				location.gameObject.SetActive(enableLocations.Contains(location));
			}

			foreach (var location in foundLocations)
			{
				if (!nodes.Contains(location))
				{
					location.gameObject.SetActive(false);
				}
			}

			foreach (var obj in linkObjects)
			{
				Destroy(obj);
			}
			linkObjects.Clear();
			foreach (var fromNode in nodes)
			{
				var index = 0;
				foreach (var toNode in fromNode.Links)
				{
					// A link is drawn only if it survives in the current graph and both of its
					// ends are active.
					if (graph.NextNodesFrom(fromNode).ContainsKey(toNode) && fromNode.gameObject.activeSelf && toNode.gameObject.activeSelf)
					{
						var fromOrigin = fromNode.transform.position;
						var toOrigin = toNode.transform.position;
						// The control points sit at 30% and 70% along the straight segment.
						// Without offsets the curve stays straight and is sampled only at its two
						// ends.
						var c0 = Vector3.Lerp(fromOrigin, toOrigin, 0.3f);
						var c1 = Vector3.Lerp(fromOrigin, toOrigin, 0.7f);
						var resolution = 2;
						if (index < fromNode.LinkFromOffsets.Length)
						{
							var offset = fromNode.LinkFromOffsets[index];
							var v = toOrigin - fromOrigin;
							// Cross(v, up) is perpendicular to the link in the horizontal plane
							// and scales with its length. For v = (10,0,0) it gives (0,0,10), so
							// an offset of 0.1 shifts the control point 1 unit sideways.
							var add = Vector3.Cross(v, Vector3.up);
							c0 -= add * offset;
							resolution = 32;
						}
						if (index < fromNode.LinkToOffsets.Length)
						{
							var offset = fromNode.LinkToOffsets[index];
							var v = toOrigin - fromOrigin;
							var add = Vector3.Cross(v, Vector3.up);
							c1 -= add * offset;
							resolution = 32;
						}
						var curve = CubicFunction3.Process4Points(0, fromOrigin, 1, toOrigin, 0.3f, c0, 0.7f, c1);

						var rates = new float[resolution];
						for (var i = 0; i < rates.Length; i++)
						{
							// These are evenly spaced curve parameters from 0 to 1. Resolution 2
							// gives 0 and 1, and resolution 32 gives 0, 1/31, and so on up to 1.
							rates[i] = (float)i / (rates.Length - 1);
						}
						var positions = rates.Select(a => curve.Evaluate(a)).ToArray();
						var obj = Instantiate(linkPrefab, transform, false);
						var rend = obj.GetComponent<LineRenderer>();
						rend.positionCount = positions.Length;
						rend.SetPositions(positions);
						linkObjects.Add(obj);
					}
					index++;
				}
			}

			var bounds = MathUtil.ComputeMinBounds(nodes.Where(a => a.gameObject.activeInHierarchy).Select(a => a.transform.position).ToList());
			bounds.Expand(5f);
			Bounds = bounds;
		}

		public Graph<Location> GenerateCurrentGraph()
		{
			var graph = GenerateGraph();
			foreach (var start in graph.StartingNodes)
			{
				if (start.Symbol.IsEndPoint)
				{
					// 終点だったらリンクは消す
					foreach (var to in graph.NextNodesFrom(start).Keys.ToList())
					{
						graph.Unlink(start, to);
						if (to.Symbol.IsEndPoint)
						{
							graph.Unlink(to, start);
						}
					}
				}
			}
			return graph;
		}

		private Graph<Location> GenerateGraph()
		{
			var graph = new Graph<Location>();
			graph.CreateNode(startingLocation);

			var embarkedLocations = new HashSet<Location>();
			var locationQueue = new Stack<Location>();
			locationQueue.Push(startingLocation);
			while (locationQueue.Count > 0)
			{
				var from = locationQueue.Pop();
				embarkedLocations.Add(from);
				foreach (var to in from.Links)
				{
					graph.Link(from, to, 1);

					if (!embarkedLocations.Contains(to))
					{
						locationQueue.Push(to);
					}
				}
			}
			return graph;
		}

		private Location Search(ChapterType chapter)
		{
			var graph = GenerateGraph();
			var nodes = graph.ComputeAllNodes();
			return nodes.FirstOrDefault(a => a.Symbol.ChapterType == chapter);
		}
	}
}
