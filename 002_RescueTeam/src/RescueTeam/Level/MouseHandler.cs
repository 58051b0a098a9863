/*
 * Cancels every context-menu task when a pointer press on this object happens in the same frame
 * the right mouse button goes down.
 */
using Belmera.Utils.Singleton;
using UnityEngine;
using UnityEngine.EventSystems;

namespace RescueTeam.Level
{
    public class MouseHandler : MonoBehaviour, IPointerDownHandler
    {
        public void OnPointerDown(PointerEventData eventData)
        {
            if (!Input.GetMouseButtonDown(1)) return;

            SceneSingleton<LevelContextMenu>.Instance.CancelAllTasks();
        }
    }
}
