/*
 * Drives registered ITimeSchedule jobs from one coroutine that wakes about once per second,
 * measures the wall-clock seconds since the last counted tick with DateTime.Now, and passes that
 * whole-second count to every job whose Running flag is set. The singleton base calls DoAwake to
 * build the lists before Start launches the coroutine, so Register and Unregister need Awake to
 * have run. Each pass iterates a snapshot copy, so a job's callback may register or unregister
 * jobs during a tick.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Fenranor.Infrastructure.Singleton;
using UnityEngine;

namespace Fenranor.Infrastructure.Schedule
{
    /// <summary>
    /// 管理計時器相關Job，當加入的Job被移除時，管理者使用令牌減法球Job
    /// (所有的Job都以秒為單位計算)
    /// </summary>
    public class TimerScheduleManager : FNSingletonBehaviorBase<TimerScheduleManager>
    {
        #region Constraint

        /// <summary>
        /// Length of every WaitForSeconds yield in the tick loop.
        /// </summary>
        private const int IntervalSeconds = 1;

        #endregion

        #region Field

        private WaitForSeconds _waitForSeconds;
        private List<ITimeSchedule> _schedules;
        /// <summary>
        /// Moment the last counted second ended; the tick loop advances it only by whole seconds.
        /// </summary>
        private DateTime _previousDateTime;
        /// <summary>
        /// Staging queue for removals; Unregister fills and empties it within the same call.
        /// </summary>
        private Queue<ITimeSchedule> _pendingRemoveObjs;

        #endregion

        #region Method

        protected override void DoAwake()
        {
            base.DoAwake();
            _schedules = new List<ITimeSchedule>();
            _pendingRemoveObjs = new Queue<ITimeSchedule>();
        }

        private void Start()
        {
            // One WaitForSeconds instance is reused for every yield, so the loop allocates no new
            // wait object per pass.
            _waitForSeconds = new WaitForSeconds(IntervalSeconds);
            _previousDateTime = DateTime.Now;
            StartCoroutine(ETick());
        }


        #region Public

        /// <summary>
        /// 註冊Job
        /// </summary>
        /// <param name="schedule"></param>
        public void Register(ITimeSchedule schedule)
        {
            // Duplicates are rejected with an error log, so a job cannot be ticked twice in one
            // pass.
            if (_schedules.Contains(schedule))
            {
                Debug.LogError("The instance has already been added to the schedules.");
                return;
            }

            _schedules.Add(schedule);
        }

        /// <summary>
        /// 取消Job註冊
        /// </summary>
        /// <param name="schedule"></param>
        public void Unregister(ITimeSchedule schedule)
        {
            if (_pendingRemoveObjs.Contains(schedule))
            {
                Debug.LogError("This instance has already been removed.");
                return;
            }

            // Clearing Running first means the job is skipped even by a tick pass already
            // iterating a snapshot that still holds it.
            schedule.Running = false;
            _pendingRemoveObjs.Enqueue(schedule);

            foreach (var pendingRemoveObj in _pendingRemoveObjs)
            {
                _schedules.Remove(pendingRemoveObj);
            }

            _pendingRemoveObjs.Clear();
        }

        #endregion

        /// <summary>
        /// 各秒數推動更新
        /// </summary>
        /// <returns></returns>
        private IEnumerator ETick()
        {
            while (true)
            {
                //如果沒有Job被加入，就會等待一秒(阻止執行)
                if (_schedules.Count == 0)
                {
                    yield return _waitForSeconds;
                    // Resetting the baseline while nothing is registered keeps the first tick of a
                    // new job from receiving the whole idle period.
                    _previousDateTime = DateTime.Now;
                }
                else
                {
                    yield return _waitForSeconds;
                    var now = DateTime.Now;
                    // Truncated to whole seconds; a pass that measures under one second passes 0
                    // to the jobs.
                    var elapsedSeconds = (int)(now - _previousDateTime).TotalSeconds;
                    var anyRunning = false;
                    foreach (var schedule in _schedules.ToArray())
                    {
                        if (schedule.Running)
                        {
                            anyRunning = true;
                            schedule.Tick(elapsedSeconds);
                        }
                    }

                    // Moving the baseline by the counted seconds rather than to now carries the
                    // fraction forward: 1.6 s measured gives 1 now, and the remaining 0.6 s is
                    // counted in the next pass.
                    _previousDateTime = _previousDateTime.AddSeconds(elapsedSeconds);

                    // When jobs are registered but none is running, an extra wait is added, so
                    // such a pass takes two intervals.
                    if (!anyRunning)
                    {
                        yield return _waitForSeconds;
                    }
                }
            }
        }

        #region

        /// <summary>
        /// Drops every job and any pending removal without changing their Running flags.
        /// </summary>
        public override void DoClear()
        {
            base.DoClear();
            _pendingRemoveObjs.Clear();
            _schedules.Clear();
        }

        #endregion

        #endregion
    }
}
