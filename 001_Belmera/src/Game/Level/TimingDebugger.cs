/*
 * Collects debug timings for the running level and draws them as an IMGUI overlay while ShowInfo
 * is set. The listeners added in Init record the level time at which work, production, running or
 * a unit's stay on a base began, and drop that entry when the activity ends. OnGUI then labels
 * each tracked object on screen with the time elapsed since its start. Task events feed a
 * completion counter and the time of the last queued task, which the "Timings" window shows
 * through DrawDebugInfo. Every figure is a difference of Level.CurrentLevelTime, so the timings
 * follow level time rather than real time.
 */
using System;
using System.Collections.Generic;
using Belmera.Common.Events;
using Belmera.Game.LevelObject.Components.Producer.ObjectProducer;
using Belmera.Game.LevelObject.Components.Runner;
using Belmera.Game.LevelObject.Components.UnitsBase;
using Belmera.Game.LevelObject.Components.Work;
using Belmera.Game.TaskManagement;
using Belmera.Utils;
using Belmera.Utils.Singleton;
using UnityEngine;
using Event = UnityEngine.Event;

namespace Belmera.Game.Level
{
    public class TimingDebugger : SceneSingleton<TimingDebugger>
    {
        /// <summary>
        /// Set through ShowInfo and cleared by the window's Close button. While it is false, OnGUI
        /// draws nothing and the running maxima stop updating.
        /// </summary>
        private bool _showInfo;

        private int _tasksComplete;
        /// <summary>
        /// Level time of the most recent TaskQueued event. It starts at 0, so until a task is
        /// queued "time from last task" equals the level time itself.
        /// </summary>
        private float _lastTaskTime;
        /// <summary>
        /// Largest gap seen between the last queued task and the current time. It is raised only
        /// while the window is being drawn.
        /// </summary>
        private float _maxTimeFromLastTask = 0;

        /// <summary>
        /// Each start-time map holds a component only between its begin event and its end event, so
        /// its keys are exactly the objects labelled on screen.
        /// </summary>
        private Dictionary<ObjectProducerComponent, float> _objectProducerStartTime;
        private Dictionary<WorkComponent, float> _workStartTime;
        private Dictionary<RunnerComponent, float> _runnerStartTime;
        /// <summary>
        /// Maps a base to the level time its unit arrived, or to -1 while no unit is on it. The -1
        /// makes OnGUI skip that base.
        /// </summary>
        private Dictionary<UnitsBaseComponent, float> _unitsOnBaseLastArrivalTime;
        /// <summary>
        /// Longest stay seen for each base. It is filled in by OnGUI, so a stay that begins and
        /// ends while the overlay is hidden is never recorded.
        /// </summary>
        private Dictionary<UnitsBaseComponent, float> _maxOnBaseTime;

        public bool ShowInfo
        {
            get => _showInfo;
            set => _showInfo = value;
        }

        /// <summary>
        /// Creates the maps and subscribes five handlers; OnDestroy removes the same five.
        /// </summary>
        protected override void Init()
        {
            _maxOnBaseTime = new Dictionary<UnitsBaseComponent, float>();
            _objectProducerStartTime = new Dictionary<ObjectProducerComponent, float>();
            _workStartTime = new Dictionary<WorkComponent, float>();
            _runnerStartTime = new Dictionary<RunnerComponent, float>();
            _unitsOnBaseLastArrivalTime = new Dictionary<UnitsBaseComponent, float>();
            SceneSingleton<EventManager>.Instance.AddEventListener<TaskInQueueEvent>(OnTaskInQueueEvent);
            SceneSingleton<EventManager>.Instance.AddEventListener<UnitsBaseComponentEvent>(OnUnitsBaseEvent);
            SceneSingleton<EventManager>.Instance.AddEventListener<RunnerComponentEvent>(OnRunnerEvent);
            SceneSingleton<EventManager>.Instance.AddEventListener<ObjectProducerEvent>(OnObjectProducerEvent);
            SceneSingleton<EventManager>.Instance.AddEventListener<WorkComponentEvent>(OnWorkEvent);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // The null-conditional lets teardown go on when the EventManager singleton no longer
            // exists.
            SceneSingleton<EventManager>.Instance?.RemoveEventListener<TaskInQueueEvent>(OnTaskInQueueEvent);
            SceneSingleton<EventManager>.Instance?.RemoveEventListener<UnitsBaseComponentEvent>(OnUnitsBaseEvent);
            SceneSingleton<EventManager>.Instance?.RemoveEventListener<RunnerComponentEvent>(OnRunnerEvent);
            SceneSingleton<EventManager>.Instance?.RemoveEventListener<ObjectProducerEvent>(OnObjectProducerEvent);
            SceneSingleton<EventManager>.Instance?.RemoveEventListener<WorkComponentEvent>(OnWorkEvent);
        }

        private void OnWorkEvent(WorkComponentEvent workComponentEvent)
        {
            if (workComponentEvent.Target == null)
            {
                return;
            }

            switch (workComponentEvent.EventSubtype)
            {
                // Only the first progress event sets the start; later ones leave it unchanged, so
                // the label counts from when work first progressed. For example, progress at 4.0
                // and 6.0 with the level at 9.0 gives "5.0".
                case WorkComponentEventType.WorkProgress:
                    if (!_workStartTime.ContainsKey(workComponentEvent.Target))
                    {
                        _workStartTime.Add(workComponentEvent.Target, SceneSingleton<Level>.Instance.CurrentLevelTime);
                    }

                    break;
                // Removing the key stops the label. A completion with no recorded start changes
                // nothing.
                case WorkComponentEventType.WorkComplete:
                    if (_workStartTime.ContainsKey(workComponentEvent.Target))
                    {
                        _workStartTime.Remove(workComponentEvent.Target);
                    }

                    break;
            }
        }

        private void OnObjectProducerEvent(ObjectProducerEvent objectProducerEvent)
        {
            switch (objectProducerEvent.EventSubtype)
            {
                // Follows the same pattern as OnWorkEvent: the first StartProduce sets the time
                // and Produced clears it.
                case ObjectProducerEventType.StartProduce:
                    if (!_objectProducerStartTime.ContainsKey(objectProducerEvent.Target))
                    {
                        _objectProducerStartTime.Add(objectProducerEvent.Target, SceneSingleton<Level>.Instance.CurrentLevelTime);
                    }

                    break;
                case ObjectProducerEventType.Produced:
                    if (_objectProducerStartTime.ContainsKey(objectProducerEvent.Target))
                    {
                        _objectProducerStartTime.Remove(objectProducerEvent.Target);
                    }

                    break;
            }
        }

        private void OnRunnerEvent(RunnerComponentEvent runnerComponentEvent)
        {
            switch (runnerComponentEvent.EventSubtype)
            {
                // The first StartRunning sets the time and CompleteRunning clears it.
                case RunnerComponentEventType.StartRunning:
                    if (!_runnerStartTime.ContainsKey(runnerComponentEvent.Target))
                    {
                        _runnerStartTime.Add(runnerComponentEvent.Target, SceneSingleton<Level>.Instance.CurrentLevelTime);
                    }

                    break;
                case RunnerComponentEventType.CompleteRunning:
                    if (_runnerStartTime.ContainsKey(runnerComponentEvent.Target))
                    {
                        _runnerStartTime.Remove(runnerComponentEvent.Target);
                    }

                    break;
            }
        }

        private void OnUnitsBaseEvent(UnitsBaseComponentEvent unitsBaseComponentEvent)
        {
            // Any base that sends an event of any subtype gets an entry, starting at -1 (no unit).
            if (!_unitsOnBaseLastArrivalTime.ContainsKey(unitsBaseComponentEvent.Target))
            {
                _unitsOnBaseLastArrivalTime.Add(unitsBaseComponentEvent.Target, -1);
            }

            // Every subtype other than UnitArrived is treated as the unit leaving, which resets
            // the entry to -1.
            if (unitsBaseComponentEvent.EventSubtype == UnitsBaseComponentEventType.UnitArrived)
            {
                _unitsOnBaseLastArrivalTime[unitsBaseComponentEvent.Target] = SceneSingleton<Level>.Instance.CurrentLevelTime;
            }
            else
            {
                _unitsOnBaseLastArrivalTime[unitsBaseComponentEvent.Target] = -1;
            }
        }

        private void OnTaskInQueueEvent(TaskInQueueEvent taskInQueueEvent)
        {
            switch (taskInQueueEvent.EventSubtype)
            {
                // Only TaskQueued and TaskComplete change state. The other listed subtypes are
                // accepted and ignored, and any other value throws.
                case TaskManagerEventType.TaskQueued:
                    _lastTaskTime = SceneSingleton<Level>.Instance.CurrentLevelTime;
                    break;
                case TaskManagerEventType.TaskCancelled:
                    break;
                case TaskManagerEventType.TaskStarted:
                    break;
                case TaskManagerEventType.TaskComplete:
                    _tasksComplete++;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void OnGUI()
        {
            if (!_showInfo)
            {
                return;
            }

            // Each label sits one world unit above its object. WorldToScreenPoint measures y from
            // the bottom of the screen while GUI rects measure from the top, hence Screen.height -
            // pos.y.
            foreach (var key in _workStartTime.Keys)
            {
                Vector3 pos = Camera.main.WorldToScreenPoint(key.transform.position + new Vector3(0f, 1f, 0f));
                GUIExtend.LabelOutlined(
                    new Rect(pos.x, Screen.height - pos.y, 100f, 100f),
                    (SceneSingleton<Level>.Instance.CurrentLevelTime - _workStartTime[key]).ToString("0.0")
                );
            }

            foreach (var key in _objectProducerStartTime.Keys)
            {
                Vector3 pos = Camera.main.WorldToScreenPoint(key.transform.position + new Vector3(0f, 1f, 0f));
                GUIExtend.LabelOutlined(
                    new Rect(pos.x, Screen.height - pos.y, 100f, 100f),
                    (SceneSingleton<Level>.Instance.CurrentLevelTime - _objectProducerStartTime[key]).ToString("0.0")
                );
            }

            foreach (var key in _runnerStartTime.Keys)
            {
                Vector3 pos = Camera.main.WorldToScreenPoint(key.transform.position + new Vector3(0f, 1f, 0f));
                GUIExtend.LabelOutlined(
                    new Rect(pos.x, Screen.height - pos.y, 100f, 100f),
                    (SceneSingleton<Level>.Instance.CurrentLevelTime - _runnerStartTime[key]).ToString("0.0")
                );
            }

            // Also raises the per-base maximum. For example, a unit that arrived at 12.0 with the
            // level now at 15.5 is labelled "3.5", and the maximum becomes 3.5 unless it is
            // already larger.
            foreach (var key in _unitsOnBaseLastArrivalTime.Keys)
            {
                if (_unitsOnBaseLastArrivalTime[key] >= 0)
                {
                    if (!_maxOnBaseTime.ContainsKey(key))
                    {
                        _maxOnBaseTime.Add(key, 0);
                    }

                    if (_maxOnBaseTime[key] < SceneSingleton<Level>.Instance.CurrentLevelTime - _unitsOnBaseLastArrivalTime[key])
                    {
                        _maxOnBaseTime[key] = SceneSingleton<Level>.Instance.CurrentLevelTime - _unitsOnBaseLastArrivalTime[key];
                    }

                    Vector3 pos = Camera.main.WorldToScreenPoint(key.transform.position + new Vector3(0f, 1f, 0f));
                    GUIExtend.LabelOutlined(
                        new Rect(pos.x, Screen.height - pos.y, 100f, 100f),
                        (SceneSingleton<Level>.Instance.CurrentLevelTime - _unitsOnBaseLastArrivalTime[key]).ToString("0.0")
                    );
                }
            }

            // Window id 1003 identifies the window to IMGUI. GUILayout fits its height to the
            // content, so the 0 height is only a starting size.
            GUILayout.Window(
                1003,
                new Rect(0, 0, 200, 0),
                DrawDebugInfo,
                "Timings"
            );
        }

        /// <summary>
        /// Window callback that shows the level time, the completed task count, the gap since the
        /// last queued task and the largest such gap, then each base's longest stay under its
        /// object's name.
        /// </summary>
        private void DrawDebugInfo(int id)
        {
            GUILayout.Label($"Level time: {SceneSingleton<Level>.Instance.CurrentLevelTime:0.0}");
            GUILayout.Label($"Tasks complete: {_tasksComplete}");
            GUILayout.Label($"Time from last task: {(SceneSingleton<Level>.Instance.CurrentLevelTime - _lastTaskTime):0.0}");

            // The maximum is taken here, so it only reflects gaps observed while the window is
            // drawn.
            _maxTimeFromLastTask = Mathf.Max(_maxTimeFromLastTask, SceneSingleton<Level>.Instance.CurrentLevelTime - _lastTaskTime);

            GUILayout.Label($"Max time between tasks: {_maxTimeFromLastTask:0.0}");

            GUILayout.Label("Unit is on base max time:");
            foreach (var key in _maxOnBaseTime.Keys)
            {
                GUILayout.Label($"{key.name}: {_maxOnBaseTime[key]:0.0}");
            }

            // Close only hides the overlay; the event handlers go on tracking.
            if (GUILayout.Button("Close"))
            {
                _showInfo = false;
            }
        }
    }
}
