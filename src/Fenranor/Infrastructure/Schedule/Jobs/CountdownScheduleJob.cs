/*
 * Counts down a whole-second budget: each Tick subtracts the elapsed seconds, raises TickAction,
 * and once the remainder reaches zero or below clears Running and raises CompletedAction. The
 * constructor does not set Running, so the job is not ticked by TimerScheduleManager until a
 * caller turns it on.
 */
using UnityEngine.Events;

namespace Fenranor.Infrastructure.Schedule.Jobs
{
    //倒數計時任務
    public class CountdownScheduleJob : ITimeSchedule
    {
        /// <summary>
        /// 倒數總計
        /// </summary>
        public int TotalSeconds { get; private set; }

        /// <summary>
        /// 開啟/停止 (倒數計時)
        /// </summary>
        public bool Running { get; set; }

        #region Action

        public event UnityAction<int> TickAction;
        public event UnityAction<int> CompletedAction;

        #endregion

        #region Method

        public CountdownScheduleJob(int totalSeconds)
        {
            TotalSeconds = totalSeconds;
        }

        /// <summary>
        /// 呼叫Job
        /// </summary>
        /// <param name="elapsedSeconds"></param>
        public void Tick(int elapsedSeconds)
        {
            // TotalSeconds can go negative: with 2 left and a 3-second tick it becomes -1, and
            // both events receive the elapsed seconds, not the remainder.
            TotalSeconds -= elapsedSeconds;
            TickAction?.Invoke(elapsedSeconds);
            if (TotalSeconds > 0) return;
            Running = false;
            CompletedAction?.Invoke(elapsedSeconds);
        }

        #endregion
    }
}
