/*
 * Moves the game between named locations from the "flow" JSON: a link is looked up on the current
 * location or globally and resolved to a target, then every registered handler is told of the
 * change in priority order. Handlers may redirect the move through their ref argument; each
 * earlier location is pushed on a stack that nothing here pops.
 */
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;

namespace Highwire.FlowSystem
{
	public interface ILocationHandler
	{
		void ChangeLocation(string previous, ref string current, string linkName, JsonData linkData, JsonData currentLocationData);
		int locationChangePriority { get; }
	}

	/// <summary>
	/// The game's flow: locations and the links between them, read from the "flow" JSON data.
	/// A link is {"to": location} or a list of them, the first whose "if" condition is set being taken;
	/// "to": "@bookmark" goes to the bookmarked location.
	/// </summary>
	public class FlowFacade : MonoBehaviour
	{
		private const string BOOKMARK = "@bookmark";

		public static FlowFacade Instance { get; private set; }

		private JsonData _flow;
		private List<ILocationHandler> _handlers = new List<ILocationHandler>();
		private Dictionary<string, bool> _conditions = new Dictionary<string, bool>();
		private Stack<string> _locationStack = new Stack<string>();

		public string CurrentLocation { get; private set; }
		public string BookmarkedLocation { get; set; }

		void Awake()
		{
			Instance = this;
			_flow = JsonLoader.data("flow");
		}

		public void AddLocationChangeTarget(ILocationHandler handler)
		{
			_handlers.Add(handler);
		}

		public void RemoveLocationChangeTarget(ILocationHandler handler)
		{
			_handlers.Remove(handler);
		}

		public void SetFlowCondition(string condition, bool value)
		{
			_conditions[condition] = value;
		}

		public void RemoveFlowCondition(string condition)
		{
			_conditions.Remove(condition);
		}

		public void SetBookmark(string location)
		{
			BookmarkedLocation = location;
		}

		public Stack<string> GetLocationStack()
		{
			return _locationStack;
		}

		public void FollowLink(string linkName)
		{
			Follow(linkName, _flow["locations"].TryGet(CurrentLocation ?? "").TryGet("links").TryGet(linkName));
		}

		public void FollowGlobalLink(string linkName)
		{
			Follow(linkName, _flow.TryGet("globalLinks").TryGet(linkName));
		}

		private void Follow(string linkName, JsonData link)
		{
			if (link != null && link.IsArray)
			{
				JsonData chosen = null;
				// Entries are tried in order, and the first with no "if", or whose condition was
				// set true, wins. E.g. [{"if":"a","to":"X"},{"to":"Y"}] goes to X only while a is
				// true, else to Y; a condition never set counts as false.
				for (int i = 0; i < link.Count && chosen == null; i++)
				{
					JsonData condition = link[i].TryGet("if");
					bool value;
					if (condition == null || _conditions.TryGetValue((string)condition, out value) && value)
					{
						chosen = link[i];
					}
				}
				link = chosen;
			}
			JsonData target = link.TryGet("to");
			string current = target == null ? null : (string)target == BOOKMARK ? BookmarkedLocation : (string)target;
			JsonData locationData = _flow["locations"].TryGet(current ?? "");
			// An unknown link, no matching entry, or a target that names no location leaves
			// CurrentLocation and the stack untouched.
			if (locationData == null)
			{
				Debug.LogWarning("FlowFacade: no link [" + linkName + "] to follow from [" + CurrentLocation + "]");
				return;
			}
			string previous = CurrentLocation;
			if (previous != null)
			{
				_locationStack.Push(previous);
			}
			CurrentLocation = current;
			Debug.Log("FlowFacade: [" + previous + "] -> [" + current + "] by [" + linkName + "]");
			// Lowest priority runs first, and the ToArray copy lets a handler add or remove
			// targets during the loop. A handler that rewrites current redirects the move: later
			// handlers see the new name, and the location data follows it when that name exists in
			// the flow.
			foreach (ILocationHandler handler in _handlers.OrderBy(h => h.locationChangePriority).ToArray())
			{
				string handled = current;
				handler.ChangeLocation(previous, ref current, linkName, link, locationData);
				if (current != handled)
				{
					CurrentLocation = current;
					locationData = _flow["locations"].TryGet(current) ?? locationData;
				}
			}
		}
	}
}
