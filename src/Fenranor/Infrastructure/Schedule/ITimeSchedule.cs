/*
 * Timer contract: callers pass elapsed seconds to Tick, while TickAction and CompletedAction
 * report updates and completion with an int.
 */
using UnityEngine.Events;

namespace Fenranor.Infrastructure.Schedule
{
	public interface ITimeSchedule
	{
		//每个计时器更新时的回调
		public event UnityAction<int> TickAction;
		//计时器完成时的回调
		public event UnityAction<int> CompletedAction;
		public int TotalSeconds { get; }
		public bool Running { get; set; }
		public void Tick(int elapsedSeconds);
	}
}
