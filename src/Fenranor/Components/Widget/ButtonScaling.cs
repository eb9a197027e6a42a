/*
 * Gives a Button press feedback. On pointer down, the transform snaps to a reduced scale; on
 * pointer up, DOTween eases it back along an OutBack curve. Awake caches the Button, an optional
 * Image and half the rect size, and Start works out the shrink factor from the rect. Each press
 * also widens the Image's raycast area in proportion to the shrink, and the tween's completion
 * resets it. Presses on a disabled or non-interactable button are ignored.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Fenranor.Components.Widget
{
    [RequireComponent(typeof(Button))]
    public class ButtonScaling : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        /// <summary>
        /// Size in rect units up to which the plain size factor is used; above it, the shrink is a
        /// fixed number of units instead.
        /// </summary>
        private const float BaseDesignResolution = 150;
        
        private Vector3 _originalScale;
        private Vector3 _scaleCache;
        private float _scaleRate;
        private Button _targetButton;
        private Image _image;
        private float _halfWidth;
        private float _halfHeight;
        
        [Tooltip("持續播放時間")]
        [SerializeField] private float duration = 0.2f;
        [Tooltip("縮小範圍值")]
        [SerializeField] private float size = 0.8f;
        [Tooltip("同步按鈕狀態")]
        [SerializeField] private bool sync;
        
        private void Awake()
        {
            _targetButton = gameObject.GetComponent<Button>();
            _image = gameObject.GetComponent<Image>();
            var rect = gameObject.GetComponent<RectTransform>().rect;
            _halfWidth = rect.width / 2;
            _halfHeight = rect.height / 2;
        }
        
        private void Start()
        {
            _originalScale = transform.localScale;
 
            var rect = GetComponent<RectTransform>().rect;
            var maxSize = Mathf.Max(rect.width, rect.height);
            var reduction = BaseDesignResolution * (1 - size);
            // Example with size 0.8: a 120-unit button gets rate 0.8. For a 300-unit button,
            // reduction is 150 × 0.2 = 30, so the rate is (300 − 30) / 300 = 0.9, shrinking its
            // longer side by the same 30 units as a 150-unit button.
            _scaleRate = maxSize <= BaseDesignResolution ? size : (maxSize - reduction) / maxSize;
            _scaleCache = _originalScale * _scaleRate;
        }
        
        public void OnPointerDown(PointerEventData eventData)
        {
            if (!IsEnabled())
            {
                return;
            }
            
            UpdateRaycastPadding(_scaleRate);
            transform.localScale = _scaleCache;
        }
 
        public void OnPointerUp(PointerEventData eventData)
        {
            if (!IsEnabled())
            {
                return;
            }
            
            // The completion handler sets the exact original scale and resets the padding with
            // rate 1 (zero on every side), so the hit area returns to normal only after the
            // animation finishes.
            transform.DOScale(_originalScale, duration).SetEase(Ease.OutBack).onComplete = () =>
            {
                transform.localScale = _originalScale;
                UpdateRaycastPadding(1);
            };
        }
 
        /// <summary>
        /// A missing Button counts as disabled, so the component does nothing without one.
        /// </summary>
        private bool IsEnabled()
        {
            if (_targetButton == null)
            {
                return false;
            }
 
            if (!_targetButton.enabled)
            {
                return false;
            }
 
            return _targetButton.interactable;
        }
        
        /// <summary>
        /// Example: rate 0.9 gives 0.1. With a 200-unit-wide rect, the half width of 100 yields an
        /// xSpace of 10, and both left and right are set to −10. The values are negated so the
        /// padding extends the raycast area outward, and the Vector4 is built as left, bottom,
        /// right, top.
        /// </summary>
        private void UpdateRaycastPadding(float scaleRate)
        {
            if (_image == null)
            {
                return;
            }
            
            var scaledRate = 1 - scaleRate;
            Debug.LogFormat("rate: {0}", scaledRate);
            var xSpace = _halfWidth * scaledRate;
            var ySpace = _halfHeight * scaledRate;
            var left = xSpace * -1;
            var right = xSpace * -1;
            var top = ySpace * -1;
            var bottom = ySpace * -1;
            _image.raycastPadding = new Vector4(left, bottom, right, top);
        }
    }
}
