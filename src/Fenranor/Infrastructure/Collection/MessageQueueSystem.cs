/*
 * Runs queued actions in order. Enqueuing onto an idle, empty queue runs that action at once.
 * After that, each Update call dequeues and runs one action until an Update finds the queue empty,
 * which ends the run and raises OnDone. The owner must call Update regularly for queued actions to
 * proceed.
 */
using System;
using System.Collections.Generic;

namespace Fenranor.Infrastructure.Collection
{
    public class MessageQueueSystem
    {
        private readonly Queue<Action> _actions;
        private bool _running;
        public Action OnDone;

        public MessageQueueSystem()
        {
            _actions = new Queue<Action>();
        }

        public void Enqueue(Action e)
        {
            _actions.Enqueue(e);

            if (!_running)
            {
                if (_actions.Count == 1)
                {
                    Next();
                }

                _running = true;
            }
        }

        public void Update()
        {
            if (!_running)
            {
                return;
            }

            if (HasNext())
            {
                Next();
            }
            else
            {
                Done();
            }
        }

        private void Next()
        {
            _actions.Dequeue().Invoke();
        }

        private bool HasNext()
        {
            return _actions.Count > 0;
        }

        private void Done()
        {
            _running = false;
            OnDone?.Invoke();
        }
    }
}
