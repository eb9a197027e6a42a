/*
 * Runs a horizontal ScrollRect as a paged banner carousel. Start gives every child BannerView the
 * first banner's size and makes the content one view width per banner. It then stores each page's
 * normalized scroll position in _posList. Update eases horizontalNormalizedPosition toward
 * rectContentTargetPosition whenever no drag is in progress. MoveToPage picks that target and
 * restarts the easing. The AutoDrag coroutine advances one page every autoDragTime seconds and
 * wraps to page 0 after the last page. Pointer down stops the coroutines and freezes the easing.
 * Pointer up chooses the next, previous or same page and restarts auto-advance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Fenranor.Components.Widget.Banner
{
    public class BannerWidget : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        [SerializeField]
        private float speed = 4f;

        [SerializeField]
        private float minDragOffset = 0.06f;

        [SerializeField]
        private ScrollRect rect;

        [SerializeField]
        private float autoDragTime = 5f;

        [SerializeField, UnityEngine.Range(0f, 1f)]
        private float rectContentTargetPosition;


        private BannerView[] _banners;
        private float _startDragPosX = 0f;
        private List<float> _posList;
        private bool _isDrag = false;
        private float _startTime = 0f;
        private int _curIndex;
        private bool _isInit;
        private WaitForSeconds _waitForSeconds;


        private void Start()
        {
            _posList = new List<float>();

            _banners = gameObject.GetComponentsInChildren<BannerView>();
            // Indexes the first banner, so at least one BannerView child is required or this
            // throws.
            var size = _banners[0].GetComponent<RectTransform>().sizeDelta;
            for (var i = 0; i < _banners.Length; i++)
            {
                var view = _banners[i];
                view.GetComponent<RectTransform>().sizeDelta = size;
                var layoutElement = view.GetComponent<LayoutElement>();
                if (layoutElement == null)
                {
                    layoutElement = view.gameObject.AddComponent<LayoutElement>();
                }

                layoutElement.flexibleWidth = size.x;
                layoutElement.flexibleHeight = size.y;
            }

            var viewWidth = GetComponent<RectTransform>().rect.width;
            var contentWidth = viewWidth * _banners.Length;
            rect.content.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, contentWidth);

            // Scrollable distance in pixels. It is the divisor that turns each page's pixel offset
            // into a 0–1 normalized position.
            var contentNeedDragSize = rect.content.rect.width - viewWidth;

            for (var i = 0; i < rect.content.transform.childCount; i++)
            {
                // Example: viewWidth 400 with 3 banners gives content 1200 and a drag size of 800,
                // so the positions are 0, 0.5 and 1. With a single banner the drag size is 0, and
                // every position is 0 instead of a division by zero.
                _posList.Add(contentNeedDragSize > 0 ? viewWidth * i / contentNeedDragSize : 0);
            }

            rect.horizontalNormalizedPosition = rectContentTargetPosition;

            _isInit = true;

            // Created once, so changing autoDragTime after Start doesn't change the auto-advance
            // interval.
            _waitForSeconds = new WaitForSeconds(autoDragTime);

            MoveToPage(0);
            StartCoroutine(AutoDrag());
        }

        private IEnumerator AutoDrag()
        {
            while (true)
            {
                yield return _waitForSeconds;

                // MoveNext from the last page would be clamped back to the same page by
                // MoveToPage, so the loop jumps to page 0 explicitly.
                if (_curIndex >= _banners.Length - 1)
                {
                    MoveToPage(0);
                    continue;
                }

                MoveNext();
            }
        }

        private void Update()
        {
            if (_isDrag)
                return;

            _startTime += Time.deltaTime;
            // t grows with time since the last MoveToPage, and Mathf.Lerp clamps t at 1. With
            // speed 4, the content sits exactly on the target once 0.25 s have passed.
            var t = _startTime * speed;
            rect.horizontalNormalizedPosition = Mathf.Lerp(rect.horizontalNormalizedPosition, rectContentTargetPosition, t);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (!_isInit)
                return;

            var endDragPosX = rect.horizontalNormalizedPosition;
            // Both values are normalized positions. For example, with the default 0.06, a move
            // from 0.5 to 0.53 snaps back to the current page. A move from 0.5 to 0.6 goes to the
            // next page, and a move from 0.5 to 0.4 goes to the previous one.
            if (Mathf.Abs(endDragPosX - _startDragPosX) < minDragOffset)
            {
                MoveToPage(_curIndex);
            }
            else if (_startDragPosX <= endDragPosX)
            {
                MoveNext();
            }
            else
            {
                MovePrevious();
            }

            // OnPointerDown stopped every coroutine, so this restarts auto-advance with a full
            // interval from now.
            StartCoroutine(AutoDrag());
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (!_isInit)
                return;

            // Stops Update's easing so the ScrollRect follows the pointer. Only MoveToPage clears
            // it again.
            _isDrag = true;
            StopAllCoroutines();
            _startDragPosX = rect.horizontalNormalizedPosition;
        }

        private void MoveNext()
        {
            MoveToPage(_curIndex + 1);
        }

        private void MovePrevious()
        {
            MoveToPage(_curIndex - 1);
        }

        private void MoveToPage(int targetIndex)
        {
            // An out-of-range target keeps the current page. This makes MovePrevious on page 0, or
            // MoveNext on the last page, snap back instead of throwing.
            if (targetIndex < 0 || targetIndex >= _banners.Length)
                targetIndex = _curIndex;

            _curIndex = targetIndex;
            _isDrag = false;
            // Restarting the timer makes the easing toward the new target begin again from t = 0.
            _startTime = 0;

            rectContentTargetPosition = _posList[_curIndex];

            Debug.LogFormat("rectContentTargetPosition:{0}", rectContentTargetPosition);
        }
    }
}
