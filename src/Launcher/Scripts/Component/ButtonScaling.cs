/*
 * Shrinks the button while it is pressed and springs it back with a DOTween OutBack tween when
 * released. Start works out the pressed scale once, from the RectTransform's larger side. Sides up
 * to 150 units use the size factor directly, while larger sides shrink by a fixed 150·(1−size)
 * units. When sync is on, presses are ignored unless the Button is enabled and interactable.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Launcher.Scripts.Component
{
    [RequireComponent(typeof(Button))]
    public class ButtonScaling : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        [Tooltip("持續播放時間")]
        [SerializeField]
        private float duration = 0.2f;

        [Tooltip("縮小範圍值")]
        [SerializeField]
        private float size = 0.8f;
    
        [Tooltip("同步按鈕狀態")] 
        [SerializeField] private bool sync;

        private Vector3 _originalScale;
        private Vector3 _scaleCache;
        private float _scaleRate;
        private Button _targetButton;
        private const float BaseDesignResolution = 150f;

        private void Awake()
        {
            if (sync)
            {
                // The Button is fetched only when sync is on, and IsEnabled reads it only in that
                // case.
                _targetButton = gameObject.GetComponent<Button>();
            }
        }

        private void Start()
        {
            // The resting scale is captured here; both the pressed scale and the release tween are
            // derived from it.
            _originalScale = transform.localScale;
            var rectTransform = GetComponent<RectTransform>();
            var rect = rectTransform.rect;
            var maxSize = Mathf.Max(rect.width, rect.height);

            //X-(X*定義大小%) / X
            var reduction = BaseDesignResolution * (1f - size);

            // With size 0.8, a 100‑unit button gives a rate of 0.8. A 300‑unit button gives a
            // reduction of 30 and a rate of (300−30)/300 = 0.9, so large buttons lose the same
            // absolute amount as a 150‑unit one.
            _scaleRate = maxSize <= BaseDesignResolution ? size : (maxSize - reduction) / maxSize;
            _scaleCache = _originalScale * _scaleRate;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (!IsEnabled())
            {
                return;
            }

            transform.localScale = _scaleCache;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (!IsEnabled())
            {
                return;
            }
        
            // onComplete writes the exact original scale, so the OutBack overshoot always ends on
            // the resting size.
            transform.DOScale(_originalScale, duration).SetEase(Ease.OutBack)
                .onComplete = () => { transform.localScale = _originalScale; };
        }

        private bool IsEnabled()
        {
            if (!sync)
            {
                return true;
            }

            return _targetButton.enabled && _targetButton.interactable;
        }
    }
}
