/*
 * Base for states driven by FSM. Awake, called by FSM.Add, sets Result to Waiting. Start, called
 * by ChangeState, sets Running and calls Enter. Each Update runs DoUpdate and then checks
 * IsFinished. When IsFinished returns true, Exit runs and Finished sets Result to Ended, which
 * FSM.DoUpdate uses to move to the next appended state.
 */
using UnityEngine;

namespace Fenranor.Infrastructure.FSM.State
{
    public abstract class FsmState<T> : FsmStateBase<T>
    {
        private T _target;
        public T Target => _target;

        protected FsmState()
        {
        }

        protected EFsmResult Result;

        #region 實作

        protected abstract void Enter();
        protected abstract void Exit();
        protected abstract bool IsFinished();

        #endregion

        public override void Destroy()
        {
        }

        public void Init(T t)
        {
            _target = t;
        }

        public override void Awake(T t)
        {
            Result = EFsmResult.Waiting;
        }

        public override void Start()
        {
            Result = EFsmResult.Running;
            Enter();
        }

        public override EFsmResult Update(float deltaTime)
        {
            // Once the state is not Running, calls return the stored Result without DoUpdate, so
            // Exit runs only once per Start.
            if (Result != EFsmResult.Running)
            {
                return Result;
            }

            DoUpdate(deltaTime);

            if (IsFinished())
            {
                Exit();
                Finished();
            }

            return Result;
        }

        protected virtual void DoUpdate(float deltaTime)
        {
        }

        protected virtual void Finished()
        {
            Result = EFsmResult.Ended;
        }
    }

    public abstract class FsmStateBase<T>
    {
        public abstract void Destroy();
        public abstract void Awake(T t);
        public abstract void Start();
        public abstract EFsmResult Update(float deltaTime);
    }
}
