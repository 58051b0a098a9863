// Stand-in for UnityEngine.EventSystems: pointer handler interfaces, the event data a host passes, and the EventSystem's selection.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public interface IPointerEnterHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    /// <summary>What a host passes to a pointer handler (the event system may be null); the game reads none of its members.</summary>
    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }
    }

    /// <summary>The first enabled EventSystem is current; Selectable.Select records the selection on it.</summary>
    public class EventSystem : MonoBehaviour
    {
        static readonly List<EventSystem> _enabled = new List<EventSystem>();

        [NonSerialized] GameObject _selected;

        public static EventSystem current => _enabled.Count > 0 ? _enabled[0] : null;

        public GameObject currentSelectedGameObject => _selected;

        public void SetSelectedGameObject(GameObject selected) => _selected = selected;

        void OnEnable() => _enabled.Add(this);

        void OnDisable() => _enabled.Remove(this);
    }
}
