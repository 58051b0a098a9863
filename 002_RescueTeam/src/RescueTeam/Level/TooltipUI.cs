/*
 * Shows one text tooltip next to level objects in response to mouse, resource and state events
 * from the event manager. Hovering a visible object that has a tooltip component builds text from
 * the component's current state and that state's tags. A click on such an object can replace the
 * text with a list of missing resources or a blocked-path message. _currentLevelObject links the
 * handlers: resource changes rebuild its tooltip, while a mouse-out or a state change on it closes
 * the tooltip and clears it. The tag flags are shared state that CheckTooltipComponent must fill
 * before the text is assembled.
 */
using System.Linq;
using RescueTeam.Level.Tutorial;
using RescueTeam.Profiles;
using Belmera.Common.Events;
using Belmera.Common.Localization;
using Belmera.Game.Level;
using Belmera.Game.LevelObject;
using Belmera.Game.LevelObject.Components.Tooltip;
using Belmera.Game.LevelObject.Components.Visibility;
using Belmera.Game.LevelObject.Components.Work;
using Belmera.Game.LevelObject.Components.Work.Waypoint;
using Belmera.Game.Resources;
using Belmera.Game.TaskManagement;
using Belmera.Utils;
using Belmera.Utils.Singleton;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace RescueTeam.Level
{
	public class TooltipUI : SceneSingleton<TooltipUI>
	{
		/// <summary>
		/// Only hidden in Init; the tooltip text itself is written to _simpleText.
		/// </summary>
		[SerializeField] private TextMeshProUGUI _text;
		[SerializeField] private Text _simpleText;
		/// <summary>
		/// Root object that OpenTooltip activates and moves and CloseTooltip deactivates.
		/// </summary>
		[SerializeField] private GameObject _tooltipGameObject;

		/// <summary>
		/// Object whose tooltip is shown or was last pointed at; while it is null, resource changes
		/// refresh nothing.
		/// </summary>
		private LevelObject _currentLevelObject;
		private string _tooltipText;
		private bool _hasMissingResources;

		/// <summary>
		/// CheckTooltipComponent resets these flags and fills them from the tooltip state's tags;
		/// GetTooltipText reads them right after that call.
		/// </summary>
		private bool _showHeader;
		private bool _showNeededResources;
		private bool _showRecievedResources;
		private bool _workInProgress;
		private bool _noTooltip;

		/// <summary>
		/// Tag names matched against the tooltip state's tags; _workInProgressTag doubles as the
		/// localization key for the work-in-progress text.
		/// </summary>
		private const string _showHeaderTag = "ShowHeader";
		private const string _needResourcesTag = "NeededResources";
		private const string _receivedResourcesTag = "ReceivedResources";
		private const string _workInProgressTag = "WorkInProgress";
		private const string _noTooltipTag = "NoTooltip";
		/// <summary>
		/// Localization key shown on a click when the object's waypoint is blocked.
		/// </summary>
		private const string _roadBlockedKey = "PathIsBlocked";

		/// <summary>
		/// Subscribes to mouse, resource and level object events; OnDestroy removes the same three
		/// listeners.
		/// </summary>
		protected override void Init()
		{
			_text.gameObject.SetActive(false);
			EventManager.Instance.AddEventListener<LevelMouseEvent>(OnLevelMouseEventHandler);
			EventManager.Instance.AddEventListener<ResourceValueEvent>(OnResourceChanged);
			EventManager.Instance.AddEventListener<LevelObjectEvent>(OnStateChanged);
			_currentLevelObject = null;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			// During teardown the event manager may already be gone, so removal is skipped rather
			// than dereferencing null.
			if (EventManager.Instance == null)
			{
				return;
			}

			EventManager.Instance.RemoveEventListener<LevelMouseEvent>(OnLevelMouseEventHandler);
			EventManager.Instance.RemoveEventListener<ResourceValueEvent>(OnResourceChanged);
			EventManager.Instance.RemoveEventListener<LevelObjectEvent>(OnStateChanged);
		}

		private void OnLevelMouseEventHandler(LevelMouseEvent levelMouseEvent)
		{
			// Mouse events whose target is not a level object are ignored.
			LevelObject levelObject = levelMouseEvent.Target as LevelObject;
			if (levelObject == null)
			{
				return;
			}

			// While an arrow tutorial runs, only objects sharing at least one tag with the
			// tutorial react; every other object gets no tooltip and no click feedback.
			if (TutorialController.Instance.CurrentTutorial != null && TutorialController.Instance.CurrentTutorial.TutorialType == LevelTutorial.TypeOftutorial.WithArrow)
			{
				if (!TutorialController.Instance.CurrentTutorial.Tag.HasIntersection(levelObject.TagCollection))
				{
					return;
				}
			}

			// Hidden objects ignore hover and click, but a mouse-out still passes through so an
			// open tooltip can close.
			if (levelMouseEvent.EventSubtype == LevelMouseEventType.MouseOver || levelMouseEvent.EventSubtype == LevelMouseEventType.MouseDown)
			{
				var visibilityComponent = levelObject.GetComponent<VisibilityComponent>();
				if (visibilityComponent != null && !visibilityComponent.Visible)
				{
					return;
				}
			}

			// The object is stored before the subtype branches. A click therefore also makes it
			// current, and so does hovering an object without a tooltip component. On a mouse-out,
			// CloseTooltip clears it again straight away.
			_currentLevelObject = levelObject;
			if (levelMouseEvent.EventSubtype == LevelMouseEventType.MouseOver)
			{
				var tooltipComponent = levelObject.GetComponent<TooltipComponent>();
				if (tooltipComponent == null)
				{
					return;
				}

				CheckTooltipComponent(levelObject);
				OpenTooltip(GetTooltipText(levelObject), (Vector2) levelObject.transform.position);
			}
			else if (levelMouseEvent.EventSubtype == LevelMouseEventType.MouseOut)
			{
				CloseTooltip();
			}

			// Everything below handles a click.
			if (levelMouseEvent.EventSubtype != LevelMouseEventType.MouseDown)
			{
				return;
			}

			// Click feedback needs tooltip text, which is null without a component or state or
			// when the NoTooltip tag is set. It also needs the level to allow every task of the
			// current state.
			if (GetTooltipText(levelObject) == null)
			{
				return;
			}

			if (!IsAllowedTask(levelObject))
			{
				return;
			}

			// Missing resources take precedence over a blocked path, and only one message is
			// shown.
			if (CheckForMissingResources(levelObject))
			{
				OpenTooltip(GetMissingResources(levelObject), (Vector2) levelObject.transform.position);
				return;
			}

			if (CheckForRoadBlocked(levelObject))
			{
				OpenTooltip(LocalizationManager.Instance.GetString(_roadBlockedKey), (Vector2) levelObject.transform.position);
				// Forgetting the object keeps a later resource change from overwriting the
				// blocked-path message with the normal tooltip.
				_currentLevelObject = null;
			}
		}

		/// <summary>
		/// Returns false when there is no current state; a state with no tasks passes, because All
		/// is true on an empty sequence.
		/// </summary>
		private bool IsAllowedTask(LevelObject levelObject)
		{
			if (levelObject.CurrentState == null)
			{
				return false;
			}

			var tasks = levelObject.CurrentState.Tasks;
			return tasks.All(task => Belmera.Game.Level.Level.Instance.IsTaskAllowed(task));
		}

		/// <summary>
		/// Only objects with a waypoint component can report a blocked path.
		/// </summary>
		private bool CheckForRoadBlocked(LevelObject levelobject)
		{
			var waypointComponent = levelobject.GetComponent<WorkWaypointComponent>();
			return waypointComponent != null && waypointComponent.Blocked;
		}

		/// <summary>
		/// A state change on the shown object makes its text stale, so the tooltip is closed rather
		/// than rebuilt; events about other objects are ignored.
		/// </summary>
		private void OnStateChanged(LevelObjectEvent levelObjectEvent)
		{
			if (levelObjectEvent.EventSubtype != LevelObjectEventType.StateChanged)
			{
				return;
			}

			var levelObject = levelObjectEvent.Target;
			if (levelObject == _currentLevelObject)
			{
				CloseTooltip();
			}
		}

		/// <summary>
		/// Returns true as soon as any cost of a task is unavailable. In Normal mode the first
		/// worker cost of a task settles the result: true when no free worker of that kind exists,
		/// otherwise false, and later tasks are not examined. Other modes skip the free-worker
		/// check.
		/// </summary>
		private bool CheckForMissingResources(LevelObject levelObject)
		{
			if (levelObject.CurrentState == null)
			{
				return false;
			}

			var tasks = levelObject.CurrentState.Tasks;
			foreach (Task task in tasks)
			{
				var costs = task.GetCurrentCosts();
				if (costs.Any(cost => !cost.IsAvailable()))
				{
					return true;
				}

				if (ProfileManager.Instance.GetActiveProfile<PlayerProfile>().Mode != ModeType.Normal)
				{
					continue;
				}
				
				foreach (var cost in costs)
				{
					if (cost.Resource is WorkerResource worker)
					{
						return !TaskManager.Instance.HasFreeWorkers(worker);
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Builds the localized NeedMore text, then ": ", then a resource symbol and the red
		/// shortfall for each unavailable non-worker cost. For example, a cost of 5 with 3 in stock
		/// adds the symbol and a red 2. A worker cost with no free worker (Normal mode) or that is
		/// unavailable returns its own NeedMore&lt;name&gt;s message instead.
		/// </summary>
		private string GetMissingResources(LevelObject levelObject)
		{
			string total = null;
			var tasks = levelObject.CurrentState.Tasks;
			var needMore = LocalizationManager.Instance.GetString("NeedMore");

			_hasMissingResources = false;

			foreach (Task task in tasks)
			{
				var costs = task.GetCurrentCosts();
				foreach (TaskCost cost in costs)
				{
					if (!(cost.Resource is WorkerResource))
					{
						if (cost.IsAvailable())
						{
							continue;
						}

						_hasMissingResources = true;
						// Appending to the initial null works because string concatenation treats
						// null as empty.
						total += LevelContextMenu.Instance.GetSymbol(cost.Resource) +
						         $"<color=#ff0000ff>{cost.ResourceCount - Belmera.Game.Level.Level.Instance.GetResourceCount(cost.Resource)}</color>";
					}
					else
					{
						if (ProfileManager.Instance.GetActiveProfile<PlayerProfile>().Mode == ModeType.Normal)
						{
							if (!TaskManager.Instance.HasFreeWorkers(cost.Resource as WorkerResource))
							{
								return LocalizationManager.Instance.GetString($"NeedMore{cost.Resource.name}s");
							}
						}

						if (!cost.IsAvailable())
						{
							return LocalizationManager.Instance.GetString($"NeedMore{cost.Resource.name}s");
						}
					}
				}
			}

			// With no missing non-worker cost the result is only the prefix and ": ".
			total = needMore + ": " + total;
			return total;
		}

		private void OnResourceChanged(ResourceValueEvent resourceValueEvent)
		{
			if (resourceValueEvent.EventSubtype == ResourceValueEventType.ResourceValueChanged)
			{
				UpdateTooltip();
			}
		}

		/// <summary>
		/// Rebuilds the tooltip for the current object with fresh flags and text; OpenTooltip
		/// ignores null or empty text, so the previous text stays in that case.
		/// </summary>
		private void UpdateTooltip()
		{
			if (_currentLevelObject == null)
			{
				return;
			}

			CheckTooltipComponent(_currentLevelObject);
			_tooltipText = GetTooltipText();
			OpenTooltip(_tooltipText, (Vector2) _currentLevelObject.transform.position);
		}

		public void OpenTooltip(string text, Vector2 position)
		{
			// Null or empty text leaves the tooltip as it was, open or closed.
			if (string.IsNullOrEmpty(text))
			{
				return;
			}

			Vector2 offset = TooltipPositionOffset(position);

			_tooltipGameObject.SetActive(true);
			_tooltipGameObject.transform.position = position + offset;
			_simpleText.text = text;
		}

		public void CloseTooltip()
		{
			// Clearing the object stops resource changes from reopening the tooltip.
			_currentLevelObject = null;
			_tooltipGameObject.SetActive(false);
		}

		/// <summary>
		/// Shifts the tooltip half a unit toward the world origin on each axis. For example, (3,
		/// -2) gets offset (-0.5, 0.5) and lands at (2.5, -1.5). A zero coordinate counts as
		/// non-positive and gets +0.5.
		/// </summary>
		private Vector2 TooltipPositionOffset(Vector2 position)
		{
			float x = position.x > 0f ? -0.5f : 0.5f;
			float y = position.y > 0f ? -0.5f : 0.5f;
			return new Vector2(x, y);
		}

		/// <summary>
		/// Priority order: NoTooltip returns null, ShowHeader returns only the localized header,
		/// and WorkInProgress returns its localized text. Otherwise the header, needed and received
		/// sections are joined by spaces, and a disabled section stays empty, leaving spare spaces.
		/// </summary>
		private string GetTooltipText(LevelObject levelObject = null)
		{
			if (levelObject == null)
			{
				// A null argument falls back to the current object, as UpdateTooltip relies on;
				// that object must then be non-null.
				levelObject = _currentLevelObject;
			}

			var tooltipComponent = levelObject.GetComponent<TooltipComponent>();
			if (tooltipComponent == null)
			{
				return null;
			}

			var tooltipState = tooltipComponent.GetCurrentState();
			if (tooltipState == null)
			{
				return null;
			}

			string tooltipText = LocalizationManager.Instance.GetString(tooltipState.TooltipText);
			string workInProgress = LocalizationManager.Instance.GetString(_workInProgressTag);

			string neededResources = string.Empty;
			string receivedResources = string.Empty;

			CheckTooltipComponent(levelObject);

			if (_noTooltip)
			{
				return null;
			}

			if (_showHeader)
			{
				return tooltipText;
			}

			if (_workInProgress)
			{
				return workInProgress;
			}

			if (_showNeededResources)
			{
				neededResources = GetNeededResources(levelObject);
			}

			if (_showRecievedResources)
			{
				receivedResources = GetReceivedResources(levelObject);
			}

			return string.Format("{0} {1} {2}", tooltipText, neededResources, receivedResources);
		}

		private void CheckTooltipComponent(LevelObject levelObject)
		{
			_showRecievedResources = false;
			_showNeededResources = false;
			_showHeader = false;
			_workInProgress = false;
			_noTooltip = false;

			var tooltipComponent = levelObject.GetComponent<TooltipComponent>();
			if (tooltipComponent == null)
			{
				return;
			}

			var tooltipState = tooltipComponent.GetCurrentState();
			if (tooltipState == null)
			{
				return;
			}

			var tagCollection = tooltipState.Tags;
			if (tagCollection == null)
			{
				return;
			}

			if (tagCollection.Count <= 0)
			{
				return;
			}

			_showHeader = tagCollection.Contains(_showHeaderTag.Yield());
			_showNeededResources = tagCollection.Contains(_needResourcesTag.Yield());
			_showRecievedResources = tagCollection.Contains(_receivedResourcesTag.Yield());
			_workInProgress = tagCollection.Contains(_workInProgressTag.Yield());
			_noTooltip = tagCollection.Contains(_noTooltipTag.Yield());
		}

		/// <summary>
		/// Adds one line per task, made of the localized Price text and ": ", followed by a symbol
		/// and count for each non-worker cost. Unavailable costs are red and worker costs are left
		/// out. Returns null when the state has no tasks.
		/// </summary>
		private string GetNeededResources(LevelObject levelObject)
		{
			string total = null;
			var tasks = levelObject.CurrentState.Tasks;
			var priceKey = LocalizationManager.Instance.GetString("Price");

			foreach (Task task in tasks)
			{
				var costs = task.GetCurrentCosts();
				total += "\n" + priceKey + ": ";
				foreach (TaskCost cost in costs)
				{
					if (!(cost.Resource is WorkerResource))
					{
						total += cost.IsAvailable()
							? LevelContextMenu.Instance.GetSymbol(cost.Resource) + " " + cost.ResourceCount
							: LevelContextMenu.Instance.GetSymbol(cost.Resource) + " " +
							  $"<color=#ff0000ff>{cost.ResourceCount}</color>";
					}
				}
			}

			return total;
		}

		private string GetReceivedResources(LevelObject levelObject)
		{
			// Profit comes from the work component's resources for the state reached after the
			// current state's task; when these are null the method returns null, which
			// string.Format prints as empty.
			var afterTaskStateName = levelObject.GetStateNameAfterTask(levelObject.CurrentStateName);
			string total = string.Empty;
			var profit = LocalizationManager.Instance.GetString("Profit");
			var workComponent = levelObject.GetComponent<WorkComponent>();
			var costValues = workComponent.GetResourcesForWorker(afterTaskStateName);

			if (costValues == null)
			{
				return null;
			}

			foreach (ResourceValue value in costValues)
			{
				string symbol = LevelContextMenu.Instance.GetSymbol(value.Resource);
				string count = value.Count.ToString();
				// Entries are appended with no separator, each a symbol followed directly by its
				// count.
				total += symbol + count;
			}

			total = "\n" + profit + ": " + total;
			return total;
		}
	}
}
