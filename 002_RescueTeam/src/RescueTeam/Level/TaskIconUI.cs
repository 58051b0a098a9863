/*
 * Drives one task button in a level object's context menu. Init stores the object, task and shared
 * tooltip, picks the active or disabled sprite and sets the button's angle. While the pointer
 * hovers, IgnoreMouse is set on the Level, a tooltip shows the task name and its costs, and a
 * click runs SetTask. SetTask queues the task with the TaskManager and closes the tooltip and
 * menu.
 */
using Belmera.Common.Events;
using Belmera.Common.Localization;
using Belmera.Game.LevelObject;
using Belmera.Game.Resources;
using Belmera.Game.TaskManagement;
using Belmera.Utils.Cache;
using Belmera.Utils.Singleton;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace RescueTeam.Level
{
    public class TaskIconUI : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] private GameObject _button;
        [SerializeField] private Image _icon;
        [SerializeField] private Button _taskButton;

        private Task _task;
        private LevelObject _levelObject;
        private TooltipUI _tooltip;
        /// <summary>
        /// World-space offset added to the button position when the tooltip opens: half a unit
        /// right, one unit down.
        /// </summary>
        private Vector3 _tooltipFixPosition;
        private float _startAngle;
        private bool _hasMissingResources = false;

        private void Awake()
        {
            _tooltipFixPosition = new Vector3(0.5f, -1, 0);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            SceneSingleton<Belmera.Game.Level.Level>.Instance.IgnoreMouse = true;
            OpenTooltip(GetTooltipText());
            // Added after OpenTooltip has removed any earlier copy, so the button holds at most
            // one SetTask listener; OnPointerExit removes it, so clicks act only while hovered.
            _taskButton.onClick.AddListener(SetTask);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            SceneSingleton<Belmera.Game.Level.Level>.Instance.IgnoreMouse = false;
            CloseTooltip();
            _taskButton.onClick.RemoveListener(SetTask);
        }

        private string GetTooltipText()
        {
            // Availability is checked again on every hover, since it may have changed after Init.
            _taskButton.interactable = _task.IsTaskAvailable();

            string costType = null;

            var taskCost = _task.GetCurrentCosts();
            foreach (var cost in taskCost)
            {
                // The loop overwrites costType, so only the last cost decides between Price and
                // Profit; with no costs it stays null.
                costType = cost.ResourceCount > 0 ? "Price" : "Profit"; 
            }
            
            var neededResources = GetNeededResources();
            // Strips minus signs so negative amounts read as plain numbers, e.g. "-5" becomes "5".
            neededResources = neededResources.Replace("-", string.Empty);
            var nameKey = _task.name;
            
            // Takes the first NamesForTasks entry for this task as the localization key; without
            // one the task asset's name is used.
            foreach (var nameForTask in SceneSingleton<LevelContextMenu>.Instance.NamesForTasks)
            {
                if (nameForTask.Task != _task) continue;
                
                nameKey = nameForTask.TaskLocaleName;
                break;
            }
            
            var taskName = SceneSingleton<LocalizationManager>.Instance.GetString(nameKey);
            var costTitle = SceneSingleton<LocalizationManager>.Instance.GetString(costType);

            return $"{taskName}\n{costTitle}: {neededResources}";
        }

        /// <summary>
        /// Builds a space-separated "symbol count" list of costs, skipping worker costs.
        /// Unaffordable counts are wrapped in a red rich-text tag, e.g. a wood cost of 5 that can
        /// be paid and a food cost of 3 that cannot give "&lt;wood symbol&gt; 5 &lt;food symbol&gt;
        /// &lt;color=#ff0000ff&gt;3&lt;/color&gt;".
        /// </summary>
        private string GetNeededResources()
        {
            string resources = string.Empty;
            var taskCost = _task.GetCurrentCosts();
            foreach (var cost in taskCost)
            {
                if (cost.Resource is WorkerResource) continue;
                if (resources.Length > 0) resources += " ";

                if (cost.IsAvailable())
                {
                    resources += $"{SceneSingleton<LevelContextMenu>.Instance.GetSymbol(cost.Resource)} {cost.ResourceCount}";
                    // _hasMissingResources is rewritten for each cost, so it ends up describing
                    // only the last non-worker cost.
                    _hasMissingResources = false;
                }
                else
                {
                    _hasMissingResources = true;
                    resources += $"{SceneSingleton<LevelContextMenu>.Instance.GetSymbol(cost.Resource)} {string.Format("<color=#ff0000ff>{0}</color>",cost.ResourceCount)}";
                }
            }

            return resources;
        }
        
        private void OpenTooltip(string text)
        {
            _tooltip.OpenTooltip(text, _button.transform.position + _tooltipFixPosition);
            _taskButton.onClick.RemoveListener(SetTask);
        }

        private void CloseTooltip()
        {
            _tooltip.CloseTooltip();
        }

        public void Init(TooltipUI tooltip, TaskIcon taskIcon, LevelObject setObject, Task setTask,  float angle)
        {
            _levelObject = setObject;
            _task = setTask;
            _taskButton.interactable = setTask.IsTaskAvailable();
            _tooltip = tooltip;

            _icon.sprite = setTask.IsTaskAvailable() ? taskIcon.ActiveIcon : taskIcon.DisableIcon;
            _icon.SetNativeSize();

            // Turns the button against its icon's angle so it stands upright; SetRotatin then
            // rotates relative to it.
            _button.transform.localRotation = UnityEngine.Quaternion.Euler(0,0,angle);
        }

        public void SetRotatin(float angle)
        {
            // Rotates by the negated angle on top of the current rotation, rather than setting it
            // outright.
            _button.transform.Rotate(new Vector3(0, 0, -angle));
        }

        private void SetTask()
        {
            SceneSingleton<TaskManager>.Instance.AddTask(_levelObject, _task);
            _tooltip.CloseTooltip();
            SceneSingleton<LevelContextMenu>.Instance.CloseContextMenu();
            // Clears IgnoreMouse as OnPointerExit would, since the menu is closed from here.
            SceneSingleton<Belmera.Game.Level.Level>.Instance.IgnoreMouse = false;
        }
    }
}
