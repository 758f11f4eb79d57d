using System.Collections;

namespace UnityEngine.UI.Extensions
{
    /// <summary>
    /// Covers a scene switch: fades its image in and out over _duration, then hides itself.
    /// </summary>
    public class LoadingScreen : MonoBehaviour
    {
        public enum TransitionType
        {
            Fade
        }

        [SerializeField] private Image _image = null;
        [SerializeField] private float _duration = 1.0f;

        private Coroutine _transitionRoutine = null;
        private bool _isRunning = false;

        public void Show(TransitionType eType)
        {
            gameObject.SetActive(true);

            if (_transitionRoutine != null)
            {
                StopCoroutine(_transitionRoutine);
            }

            _transitionRoutine = StartCoroutine(PlayFade());
        }

        public bool IsRunning()
        {
            return _isRunning;
        }

        private IEnumerator PlayFade()
        {
            _isRunning = true;

            // Alpha rises to 1 at half time and falls back to 0 at the end.
            for (float elapsed = 0f; elapsed < _duration; elapsed += Time.deltaTime)
            {
                SetAlpha(1f - Mathf.Abs(2f * elapsed / _duration - 1f));
                yield return null;
            }

            SetAlpha(0f);
            _isRunning = false;
            gameObject.SetActive(false);
        }

        private void SetAlpha(float alpha)
        {
            Color color = _image.color;
            color.a = alpha;
            _image.color = color;
        }
    }
}
