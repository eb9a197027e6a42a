using Fenranor.Infrastructure.FSM.State;
using System.Collections.Generic;
using UnityEngine;

namespace Fenranor.Infrastructure.FSM
{
    /// <summary>
    /// <example>
    /// // 1. 宣告 FSM 的區域
    /// private class TestCrowdControl : Fenranor.Infrastructure.FSM.FSM<State, string> 
    /// { }
    /// // 2. 宣告狀態機的區域
    /// private enum State
    /// { Say, Concern, Sing, Wait }
    /// 
    /// // 3. 聲明 currentFSM.
    /// var crowdControl = new TestCrowdControl();
    /// 
    /// // 4. 初始化狀態.
    /// crowdControl.Init();
    /// 
    /// // 5. 將有實作的狀態加入.
    /// crowdControl.Add(State.Say, new CrowdControlSay2(crowdControl, "Hi!"));
    /// crowdControl.Add(State.Concern, new CrowdControlConcern2(crowdControl, "How are you? I am fine."));
    /// crowdControl.Add(State.Sing, new CrowdControlSing2(crowdControl, "La la la la la la"));
    /// crowdControl.Add(State.Wait, new CrowdControlWait2(crowdControl, "Hahahahaha"));
    /// 
    /// // 6. 執行該狀態, 若有中斷該狀態, 則會丟棄掉
    /// crowdControl.ChangeState(State.Say);
    /// 
    /// // 7. 附加該狀態.
    /// crowdControl.ChangeState(State.Say);
    /// crowdControl.Append(State.Sing);
    /// crowdControl.Append(State.Wait);
    /// 
    /// // 8. FSM 的 Update， 主要是驅動 State 的 Update，通常要寫在該物件的 Update 裡面.
    /// var fsm = new AvatarController.FSM();
    /// fsm.DoUpdate();
    /// 
    /// </example>
    /// </summary>
    /// <typeparam name="TKey">宣告狀態機的 Enum</typeparam>
    /// <typeparam name="TValue">宣告狀態機 Target 的型別</typeparam>
    public abstract class FSM<TKey, TValue>
    {
        /// <summary>
        /// One state per key. Adding an existing key throws ArgumentException.
        /// </summary>
        private readonly Dictionary<TKey, FsmState<TValue>> _states;

        /// <summary>
        /// 黑板設計的理念就是 ...
        /// 解決 state ， 每個 state 之間的通訊方式，採用 blackboard 的想法。
        /// 正常來說 state 與 state 需要在指定要用的 controller , 但會造成耦合，所以採用 blackboard 解決。
        ///
        /// EX: 假設 C 要對 B 設訊息， B 要對 A 設訊息，則來源 C 只需要傳遞黑板來的 data ，不需要宣告 A 的
        /// controller， B 需要將 A 設進來的資訊傳遞給 C，但 B 不需知道。
        /// </summary>
        private readonly FSMBlackboard _blackboard;

        /// <summary>
        /// Set by ChangeState. Cleared when a state ends with nothing queued.
        /// </summary>
        public bool Running { get; set; }
        private FsmState<TValue> _currentState;
        private readonly Queue<TKey> _appendingQueues;
        private TValue _target;

        /// <summary>
        /// 當前的物件.
        /// </summary>
        public TKey CurrentStateName { get; set; }

        /// <summary>
        /// 取得當前 FsmState
        /// </summary>
        public FsmState<TValue> CurrentState => _currentState;

        /// <summary>
        /// 初始化的無參數
        /// </summary>
        protected FSM()
        {
            _states = new Dictionary<TKey, FsmState<TValue>>();
            _appendingQueues = new Queue<TKey>();
            _blackboard = new FSMBlackboard();
        }

        /// <summary>
        /// 初始化 FSM 主要是將物件注入所有的狀態
        /// </summary>
        /// <param name="t"></param>
        public virtual void Init(TValue t)
        {
            // The target is set before InitState, so states added there receive it in Awake.
            _target = t;
            InitState();

            foreach (var state in _states.Values)
            {
                state.Init(t);
            }
        }

        /// <summary>
        /// 將所有 State 的 Dispose 呼叫
        /// </summary>
        public void Destroy()
        {
            // Only the append queue is cleared afterwards. States, the current state and the
            // blackboard remain.
            foreach (var state in _states.Values)
            {
                state.Destroy();
            }

            Clear();
        }

        /// <summary>
        /// 初始化 FSMState
        /// </summary>
        protected abstract void InitState();

        /// <summary>
        /// 新增 FSMState
        /// </summary>
        /// <param name="stateName"></param>
        /// <param name="state"></param>
        public void Add(TKey stateName, FsmState<TValue> state)
        {
            _states.Add(stateName, state);
            // Awake sees the target as it is now, so states added before Init receive
            // default(TValue).
            state.Awake(_target);
        }

        /// <summary>
        /// 附加 FSMState 主要是透過佇列方式處理, 當前面處理完該 State 之後，開始執行後面加入的 State
        /// </summary>
        /// <param name="stateName"></param>
        public void Append(TKey stateName)
        {
            _appendingQueues.Enqueue(stateName);

            // An idle FSM starts the queued state at once. Otherwise it waits until the current
            // state ends.
            if (!Running) Next();
        }

        /// <summary>
        /// 判斷該 State 是否存在
        /// </summary>
        /// <param name="stateName"></param>
        /// <returns></returns>
        public bool Contains(TKey stateName)
        {
            return _states.ContainsKey(stateName);
        }

        /// <summary>
        /// 改變 FSMState
        /// </summary>
        /// <param name="stateName"></param>
        public virtual void ChangeState(TKey stateName)
        {
            Running = true;
            // An unknown key throws KeyNotFoundException before anything changes.
            _currentState = _states[stateName];
            CurrentStateName = stateName;
            Debug.LogFormat("Change State : {0}", stateName);
            // The previous state is not ended; it just stops being updated. The append queue is
            // left as it is, so queued states still follow.
            _currentState.Start();
        }

        /// <summary>
        /// FSM update 就是驅動 FSMState Update
        /// </summary>
        /// <param name="deltaTime"></param>
        public void DoUpdate(float deltaTime)
        {
            if (Active())
            {
                /* 結束該狀態，判斷是否有 Append queue evt, 是：接續執行， 否：結束 FSM */
                if (_currentState.Update(deltaTime) == EFsmResult.Ended)
                {
                    // The next queued state starts within this call, but its first Update runs on
                    // the next DoUpdate.
                    if (_appendingQueues.Count == 0)
                    {
                        Running = false;
                    }
                    else
                    {
                        Next();
                    }
                }
            }
        }

        /// <summary>
        /// 取得下一個 FSMState
        /// </summary>
        private void Next()
        {
            if (_appendingQueues.Count == 0) return;
            var currentStateName = _appendingQueues.Dequeue();
            ChangeState(currentStateName);
        }

        /// <summary>
        /// 清除佇列
        /// </summary>
        public void Clear()
        {
            // Only the append queue is emptied. The current state keeps running.
            _appendingQueues.Clear();
        }

        /// <summary>
        /// 設定在黑板的值與 Key
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <typeparam name="T"></typeparam>
        public void SetBlackboard<T>(string key, T value)
        {
            // One blackboard is shared by every state of this FSM.
            _blackboard.Set(key, value);
        }

        /// <summary>
        /// 取得在黑板的值
        /// </summary>
        /// <param name="key"></param>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public T GetBlackboard<T>(string key)
        {
            return _blackboard.Get<T>(key);
        }

        /// <summary>
        /// 移除在黑板的值
        /// </summary>
        /// <param name="key"></param>
        public void RemoveBlackboard(string key)
        {
            _blackboard.Remove(key);
        }

        /// <summary>
        /// 判斷在黑板是否存在指定的 Key
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public bool ContainsBlackboard(string key)
        {
            return _blackboard.Contains(key);
        }

        /// <summary>
        /// 清除黑板
        /// </summary>
        public void ClearBlackboard()
        {
            _blackboard.Clear();
        }

        /// <summary>
        /// 判斷是否 FSM 目前是啟動
        /// </summary>
        /// <returns></returns>
        private bool Active()
        {
            // Inactive before the first ChangeState and after the queue runs out.
            if (_currentState == null || !Running) return false;
            return true;
        }
    }
}
