/*
 * Runs a timed job on a level object while one of its inner work states is current. Activation
 * resets progress and, depending on StateType, starts the PerformWork coroutine at once or waits
 * until enough workers of the current task report TaskStarted. The coroutine raises WorkProgress
 * from 0 toward 1 in 0.1-second steps and dispatches a WorkProgress event on each step. It then
 * hands out per-worker resources, completes the task with TaskManager and dispatches WorkComplete.
 * CurrentTask comes from TaskQueued events for this object; leaving the state completes the task
 * if work had started and cancels it otherwise.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Belmera.Common.AnimationBehaviours;
using Belmera.Common.Events;
using Belmera.Game.Bonuses;
using Belmera.Game.Bonuses.LevelObjectBonuses.Speed;
using Belmera.Game.Level;
using Belmera.Game.LevelObject.Components.Runner;
using Belmera.Game.LevelObject.Components.Work.Waypoint;
using Belmera.Game.LevelObject.Components.Worker;
using Belmera.Game.Resources;
using Belmera.Game.TaskManagement;
using Belmera.Utils.Cache;
using Belmera.Utils.Singleton;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.Work
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(WorkWaypointComponent))]
    public class WorkComponent : BaseComponent<WorkComponentState, WorkStateType>
    {
        [SerializeField, AnimatorParameterSelector] private string _animatorProgressParameter;
        [SerializeField, AnimatorParameterSelector] private string _animatorSpeedBonusParameter;

        /// <summary>
        /// Both fall back when no state is current: WorkTime to 0 and the state type to
        /// WorkStartsWithoutWorkers.
        /// </summary>
        public float WorkTime => CurrentState?.WorkTime ?? 0;
        public float WorkProgress { get; private set; }
        public TaskInQueue CurrentTask { get; private set; }
        public WorkStateType CurrentStateType => CurrentState?.StateType ?? WorkStateType.WorkStartsWithoutWorkers;

        /// <summary>
        /// _workStarted turns true when PerformWork begins and stays true until the next activation
        /// resets it; it decides whether deactivation completes or cancels the task.
        /// _workersStarted holds the task workers that reported TaskStarted during this activation.
        /// </summary>
        private bool _workStarted;
        private HashSet<WorkerComponent> _workersStarted;
        private Coroutine _workCoroutine;
        /// <summary>
        /// Product of the modifiers of every WorkSpeedBonus that affects this object; it is 1 when
        /// none do or when no Level exists.
        /// </summary>
        private float _resultSpeedBonus;
        private Animator _animator;

        protected override void Awake()
        {
            base.Awake();
            _workersStarted = new HashSet<WorkerComponent>();
            // Registered in Awake, not on activation, so a task queued before this state
            // activates is still recorded.
            SceneSingleton<EventManager>.Instance.AddEventListener<TaskInQueueEvent>(OnTaskManagerEvent);
            _animator = LevelObject.GetComponent<Animator>();
        }

        private void OnDestroy()
        {
            SceneSingleton<EventManager>.Instance?.RemoveEventListener<TaskInQueueEvent>(OnTaskManagerEvent);
        }

        /// <summary>
        /// Resets per-activation state before checking whether work can start, so a
        /// WorkStartsWithoutWorkers state starts on the spot. The worker and bonus listeners are
        /// added here and removed on deactivation.
        /// </summary>
        protected override void ActivateCurrentState()
        {
            WorkProgress = 0;
            UpdateAnimatorProgressParameter();
            _workersStarted.Clear();
            _workStarted = false;
            CheckWorkCanBeStarted();
            RefreshResultSpeedBonus();   
            SceneSingleton<EventManager>.Instance.AddEventListener<WorkerComponentEvent>(OnWorkerEvent);
            SceneSingleton<EventManager>.Instance.AddEventListener<BonusEvent>(OnBonusEvent);
        }

        protected override void OnActivationComplete()
        {
            
        }

        protected override void DeactivateCurrentState()
        {
            if (_workCoroutine != null)
            {
                StopCoroutine(_workCoroutine);
            }
            // A task whose work has started is completed; one still waiting for workers is
            // cancelled.
            if (CurrentTask != null && _workStarted)
            {
                SceneSingleton<TaskManager>.Instance?.CompleteTask(CurrentTask);
            }
            else if (CurrentTask != null)
            {
                SceneSingleton<TaskManager>.Instance?.CancelTask(CurrentTask);
            }
            CurrentTask = null;
            SceneSingleton<EventManager>.Instance?.RemoveEventListener<WorkerComponentEvent>(OnWorkerEvent);
            SceneSingleton<EventManager>.Instance?.RemoveEventListener<BonusEvent>(OnBonusEvent);
        }

        private void OnBonusEvent(BonusEvent bonusEvent)
        {
            // Only a work speed bonus that affects this object triggers a full recompute over all
            // bonuses in the Level.
            if (!(bonusEvent.Target is WorkSpeedBonus))
            {
                return;
            }
            WorkSpeedBonus workSpeedBonus = (WorkSpeedBonus) bonusEvent.Target;
            if (workSpeedBonus == null || !workSpeedBonus.IsLevelObjectAffected(LevelObject))
            {
                return;
            }
            RefreshResultSpeedBonus();
        }

        /// <summary>
        /// Example: two affecting bonuses with modifiers 1.5 and 2 give 3, which triples each
        /// progress step. The value is also written to the speed-bonus animator parameter when one
        /// is named.
        /// </summary>
        private void RefreshResultSpeedBonus()
        {
            _resultSpeedBonus = 1;
            
            if (SceneSingleton<Game.Level.Level>.Instance == null)
            {
                return;
            }
            
            IEnumerable<WorkSpeedBonus> bonuses = SceneSingleton<Game.Level.Level>.Instance.GetBonuses<WorkSpeedBonus>();
            foreach (WorkSpeedBonus speedBonus in bonuses)
            {
                if (speedBonus.IsLevelObjectAffected(LevelObject))
                {
                    _resultSpeedBonus *= speedBonus.SpeedModifier;
                }
            }

            if (!string.IsNullOrEmpty(_animatorSpeedBonusParameter))
            {
                LevelObject.GetComponent<Animator>().SetFloat(AnimatorStringsHashesCache.GetStringHash(_animatorSpeedBonusParameter), _resultSpeedBonus);
            }
        }

        /// <summary>
        /// Does nothing once work has started, and every mode except WorkStartsWithoutWorkers waits
        /// for a task. WorkStartsWithOneWorker needs one started worker, and
        /// WorkStartsWithSpecificWorkersCount needs at least WorkersCount. WorkStartsWithAllWorkers
        /// needs exactly the outstanding worker costs plus the assigned workers, which for a task
        /// with 1 cost and 2 workers is 3. An unknown StateType throws.
        /// </summary>
        private void CheckWorkCanBeStarted()
        {
            if (_workStarted)
            {
                return;
            }
            
            switch (CurrentState.StateType)
            {
                case WorkStateType.WorkStartsWithOneWorker:
                    if (CurrentTask == null)
                    {
                        break;
                    }
                    if (_workersStarted.Count > 0)
                    {
                        StartWork();
                    }
                    break;
                case WorkStateType.WorkStartsWithoutWorkers:
                    StartWork();
                    break;
                case WorkStateType.WorkStartsWithAllWorkers:
                    if (CurrentTask == null)
                    {
                        break;
                    }
                    int fullWorkersCount = CurrentTask.WorkerCosts.Count + CurrentTask.Workers.Count;
                    if (_workersStarted.Count == fullWorkersCount)
                    {
                        StartWork();
                    }
                    break;
                case WorkStateType.WorkStartsWithSpecificWorkersCount:
                    if (CurrentTask == null)
                    {
                        break;
                    }
                    if (_workersStarted.Count >= CurrentState.WorkersCount)
                    {
                        StartWork();
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private float CurrentWorkSpeed()
        {
            switch (CurrentState.StateType)
            {
                case WorkStateType.WorkStartsWithOneWorker:
                    if (CurrentTask == null)
                    {
                        return 0;
                    }
                    // The speed is the sum of the started workers' speed bonuses divided by all
                    // slots, so a partial crew works slower. For example, workers with 1.0 and 1.5
                    // on a task with 1 cost and 2 workers give 2.5 / 3, about 0.83.
                    float speedResult = 0;
                    foreach (WorkerComponent workerComponent in _workersStarted)
                    {
                        speedResult += workerComponent.ResultSpeedBonus;
                    }
                    return speedResult / (CurrentTask.WorkerCosts.Count + CurrentTask.Workers.Count);
                // These modes ignore worker bonuses and work at speed 1.
                case WorkStateType.WorkStartsWithoutWorkers:
                case WorkStateType.WorkStartsWithAllWorkers:
                case WorkStateType.WorkStartsWithSpecificWorkersCount:
                    return 1;
            }
            return 0;
        }

        /// <summary>
        /// The TaskStarted event goes out only when a task exists; a WorkStartsWithoutWorkers state
        /// with no task still runs its progress.
        /// </summary>
        private void StartWork()
        {
            if (CurrentTask != null)
            {
                SceneSingleton<EventManager>.Instance.DispatchEvent(new TaskInQueueEvent(
                    TaskManagerEventType.TaskStarted, CurrentTask));
            }

            _workCoroutine = StartCoroutine(PerformWork());
        }

        private IEnumerator PerformWork()
        {
            WaitForSeconds wait = new WaitForSeconds(0.1f);
            _workStarted = true;

            while (WorkProgress < 1)
            {
                // Each 0.1-second step adds 0.1 / WorkTime, multiplied by speed and bonus, and by
                // timeScale only when timeScale exceeds 1, so a slowed game does not shrink the
                // step. Example: WorkTime 5, speed 1 and bonus 1 give 0.02 per step, so progress
                // reaches 1 after about 50 steps.
                WorkProgress += 0.1f * (Time.timeScale > 1 ? Time.timeScale : 1) / CurrentState.WorkTime * CurrentWorkSpeed() * _resultSpeedBonus;
                UpdateAnimatorProgressParameter();
                SceneSingleton<EventManager>.Instance.DispatchEvent(new WorkComponentEvent(WorkComponentEventType.WorkProgress, this));
                yield return wait;
            }
            
            // Once progress reaches 1, worker events stop being handled, so late TaskStarted
            // reports change nothing.
            SceneSingleton<EventManager>.Instance.RemoveEventListener<WorkerComponentEvent>(OnWorkerEvent);
            
            if (CurrentTask != null && CurrentState.HasResourcesForWorkers())
            {
                // Worker i receives the resources configured at index i; a worker past the end of
                // that list is passed null.
                for (int i = 0; i < CurrentTask.Workers.Count; i++)
                {
                    CurrentTask.Workers[i].AddResourceValuesToBackpack(CurrentState.GetResourcesForWorker(i));
                }
            }
            
            if (CurrentTask != null)
            {
                // CurrentTask is cleared before CompleteTask, so a later deactivation finds no
                // task and does not complete it a second time.
                TaskInQueue temporaryTask = CurrentTask;
                CurrentTask = null;
                SceneSingleton<TaskManager>.Instance.CompleteTask(temporaryTask);
            }
            SceneSingleton<EventManager>.Instance.DispatchEvent(new WorkComponentEvent(WorkComponentEventType.WorkComplete, this));
        }

        private void OnWorkerEvent(WorkerComponentEvent baseEvent)
        {
            // Only TaskStarted reports from workers assigned to the current task count, and the
            // set ignores repeat reports from the same worker.
            if (baseEvent.EventSubtype != WorkerComponentEventType.TaskStarted || CurrentTask == null ||
                !CurrentTask.Workers.Contains(baseEvent.Target))
            {
                return;
            }

            _workersStarted.Add(baseEvent.Target);
            CheckWorkCanBeStarted();
        }

        private void OnTaskManagerEvent(TaskInQueueEvent baseEvent)
        {
            // Any task queued for this object becomes current, even when this component is not
            // active.
            if (baseEvent.EventSubtype == TaskManagerEventType.TaskQueued && baseEvent.Target.Target == LevelObject)
            {
                CurrentTask = baseEvent.Target;
            }
        }

        private void UpdateAnimatorProgressParameter()
        {
            if (_animator != null && !string.IsNullOrEmpty(_animatorProgressParameter))
            {
                _animator.SetFloat(AnimatorStringsHashesCache.GetStringHash(_animatorProgressParameter), WorkProgress);
            }
        }

        /// <summary>
        /// Looks up the inner state for a named level-object state, which need not be the current
        /// one. It returns the union of that state's per-worker resources, or null when no state
        /// matches.
        /// </summary>
        public IEnumerable<ResourceValue> GetResourcesForWorker(string levelObjectStateName)
        {
            return GetInnerStateForLevelObjectState(levelObjectStateName)?.GetAllResourcesForWorkers();
        }

        /// <summary>
        /// True when any inner state, current or not, defines resources for workers.
        /// </summary>
        public bool HasRecorcesForWorker()
        {
            foreach (WorkComponentState workComponentState in ComponentStates)
            {
                if (workComponentState.HasResourcesForWorkers())
                {
                    return true;
                }
            }
            return false;
        }
    }
}
