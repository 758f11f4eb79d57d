// Stand-in for the Unity UI and UnityEvent modules (not Unity's code), written from how the game and
// the start call them.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    [Serializable]
    public class UnityEvent
    {
        [Serializable]
        private class PersistentCall
        {
            [SerializeField] public Object target;
            [SerializeField] public Action<Object> call;
        }

        [SerializeField] private List<PersistentCall> _persistent = new List<PersistentCall>();

        /// <summary>
        /// A listener saved with the scene: when its object is instantiated, the copy calls the copy.
        /// </summary>
        public void AddListener<T>(T target, Action<T> call) where T : Object =>
            _persistent.Add(new PersistentCall { target = target, call = o => call((T)o) });

        public void Invoke()
        {
            foreach (PersistentCall p in _persistent.ToArray()) p.call(p.target);
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        private static readonly Material _defaultMaterial = new Material { name = "Default UI Material" };

        public Color color = Color.white;
        public float fillAmount = 1f;
        public Material material;

        public virtual Material materialForRendering => material ?? _defaultMaterial;
    }

    public class Button : Behaviour
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        public bool interactable = true;
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Slider : Behaviour { }
}

namespace UnityEngine
{
    public static class RectTransformUtility
    {
        /// <summary>A screen point relative to the rect's centre, as on an overlay canvas.</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = screenPoint - (Vector2)rect.position;
            return true;
        }
    }
}
