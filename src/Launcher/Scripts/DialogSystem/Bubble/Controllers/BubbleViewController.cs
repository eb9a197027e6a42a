/*
 * Moves a bubble view linearly from one local position to another over a set duration, driven by
 * an owner calling Update each frame, since this is a plain class and not a MonoBehaviour. Play
 * sets the message and restarts the move. When time runs out, the view snaps back to the start,
 * stops, ticks the message queue and raises Completed.
 */
using Launcher.Scripts.DialogSystem.Bubble.Views;
using Fenranor.Infrastructure.Collection;
using System;
using UnityEngine;

namespace Launcher.Scripts.DialogSystem.Bubble.Controllers
{
    public class BubbleViewController
    {
        private readonly PopView _view;

        private Vector3 _from;

        private Vector3 _to;

        private float _elapsedTime;

        private float _duration;

        private bool _running;

        private readonly MessageQueueSystem _messageQueueSystem;

        public Action Completed;

        public BubbleViewController(PopView view)
        {
            _view = view;
            _messageQueueSystem = new MessageQueueSystem();
            // Completed is also raised from the queue's OnDone callback, in addition to the direct
            // call in Update.
            _messageQueueSystem.OnDone = () => { Completed?.Invoke(); };
        }


        public void Play(string value, Vector3 from, Vector3 to, float duration)
        {
            _from = from;
            _to = to;
            _view.SetMessage(value);
            _duration = duration;
            _running = true;
            _view.transform.localPosition = _from;
            _elapsedTime = 0.0f;
        }


        public void Update()
        {
            if (!_running)
            {
                return;
            }

            _elapsedTime += Time.deltaTime;

            // The check comes before the division, so a zero duration ends on the first Update
            // without dividing by zero.
            if (_elapsedTime >= _duration)
            {
                // The view returns to the start position, not the end one, ready for the next
                // Play.
                _view.transform.localPosition = _from;

                _elapsedTime = 0f;
                _running = false;
                _messageQueueSystem.Update();
                Completed?.Invoke();
                return;
            }

            // For example, with duration 2 and 0.5 s elapsed, t = 0.25, a quarter of the way to
            // _to.
            var t = _elapsedTime / _duration;
            _view.transform.localPosition = Vector3.Lerp(_from, _to, t);
        }
    }
}
