/*
 * Lets the user drag this object with the pointer, clamping it to a screen rectangle inset by half
 * of interactiveArea's size, and on release, when enableSnap is on, glides it to the edge in the
 * drag's main direction. Release compares the release point with the press point to pick Up, Down,
 * Right or Left by the larger axis change; DoSnapToGrid places an endpoint on that edge keeping
 * the release point's other coordinate; Update then calls DoMove each frame until the object is
 * within limitDistance of the endpoint on that axis.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Fenranor.Infrastructure.UI
{
    /// <summary>
    /// (未完成)平滑移動到象限
    /// </summary>
    public class FNSnapToGrid : MonoBehaviour, 
        IPointerDownHandler, IPointerMoveHandler, IPointerUpHandler
    {
        #region 序列化

        [SerializeField] private RectTransform interactiveArea;
        /// <summary>
        /// Glide speed in units per second, scaled by Time.deltaTime in DoMove.
        /// </summary>
        [SerializeField] private float speed = 300;
        [SerializeField] private bool enableSnap = true;
        /// <summary>
        /// Distance along the snap axis at which the glide stops.
        /// </summary>
        [SerializeField] private float limitDistance = 5f;

        #endregion

        private bool _running;
        private Rect _boundary;
        private Vector2 _startPosition;
        private EDirection _currentDirection;
        private Vector2 _endpoint;
        private bool _runSnap;

        #region 異步事件

        private void Start()
        {
            //計算邊界值
            Vector2 half = interactiveArea.sizeDelta / 2;
            // With a 100x60 interactiveArea on a 1920x1080 screen the allowed rectangle spans x 50
            // to 1870 and y 30 to 1050.
            float x = half.x;
            float y = half.y;
            float width = Screen.width - half.x * 2;
            float height = Screen.height - half.y * 2;
            _boundary = new Rect(x, y, width, height);
        }

        private void Update()
        {
            if (_runSnap)
            {
                DoMove();
            }
        }

        #endregion

        #region 按壓事件

        public void OnPointerDown(PointerEventData eventData)
        {
            _running = true;
            // The press point is compared with the release point later to choose the snap
            // direction.
            _startPosition = eventData.position;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            _running = false;

            if (enableSnap)
            {
                // Direction must run before DoSnapToGrid because the endpoint depends on
                // _currentDirection.
                Direction(eventData.position);
                DoSnapToGrid(eventData);
            }
        }

        public void OnPointerMove(PointerEventData eventData)
        {
            // Moves count only after a press began on this object.
            if (!_running) return;

            Vector2 src = eventData.position;
            // Each axis is clamped separately, so dragging past a corner slides along the edge.
            if (eventData.position.x > _boundary.max.x)
            {
                src.x = _boundary.max.x;
            }
            else if (eventData.position.x < _boundary.min.x)
            {
                src.x = _boundary.min.x;
            }

            if (eventData.position.y > _boundary.max.y)
            {
                src.y = _boundary.max.y;
            }
            else if (eventData.position.y < _boundary.min.y)
            {
                src.y = _boundary.min.y;
            }

            transform.position = src;
        }

        #endregion

        #region Private

        private void DoSnapToGrid(PointerEventData eventData)
        {
            _endpoint = eventData.position;
            // Only the chosen direction's axis moves to the edge: Up from a release at (400, 500)
            // targets (400, _boundary.max.y).
            switch (_currentDirection)
            {
                case EDirection.Up:
                    _endpoint.y = _boundary.max.y;
                    break;
                case EDirection.Down:
                    _endpoint.y = _boundary.min.y;
                    break;
                case EDirection.Right:
                    _endpoint.x = _boundary.max.x;
                    break;
                case EDirection.Left:
                    _endpoint.x = _boundary.min.x;
                    break;
            }

            // The start is reset to the object's current position so DoMove's direction vector
            // points from here to the endpoint.
            _startPosition = transform.position;
            _runSnap = true;
        }

        private void DoMove()
        {
            // Recomputed each frame from the same start and endpoint, so the glide follows one
            // straight line.
            var direction = _endpoint - _startPosition;
            direction.Normalize();
            var t = gameObject.transform;
            // The step is the smaller of speed times deltaTime and the remaining distance, so the
            // object does not pass the endpoint: speed 300 at 0.016 s moves 4.8 units per frame.
            t.Translate(direction * Mathf.Min(Time.deltaTime * speed, (_endpoint - (Vector2)t.position).magnitude));

            var overflow = 0f;
            switch (_currentDirection)
            {
                case EDirection.Up:
                case EDirection.Down:
                    overflow = Mathf.Abs(t.position.y - _endpoint.y);
                    break;
                case EDirection.Right:
                case EDirection.Left:
                    overflow = Mathf.Abs(t.position.x - _endpoint.x);
                    break;
            }

            // Only the distance on the direction's axis is tested, not the full distance to the
            // endpoint.
            if (overflow <= limitDistance)
            {
                _runSnap = false;
            }
        }

        private void Direction(Vector2 endPosition)
        {
            var endY = endPosition.y - _startPosition.y;
            var endX = endPosition.x - _startPosition.x;

            // Ties go to the horizontal axis, so a release with no movement at all snaps Left.
            if (Mathf.Abs(endY) > Mathf.Abs(endX))
            {
                _currentDirection = endY > 0 ? EDirection.Up : EDirection.Down;
            }
            else
            {
                _currentDirection =
                    endX > 0 ? EDirection.Right : EDirection.Left;
            }

            Debug.Log("當前的面向:" + _currentDirection);
        }

        #endregion

        #region Internal

        /// <summary>
        /// None is only the field's default before the first release; Direction always picks one of
        /// the other four.
        /// </summary>
        private enum EDirection
        {
            None,
            Up,
            Down,
            Right,
            Left
        }

        #endregion
    }
}
