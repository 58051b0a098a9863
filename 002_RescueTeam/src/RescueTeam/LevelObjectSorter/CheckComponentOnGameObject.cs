/*
 * An extension method that tells whether a GameObject has a component of type T.
 */
using UnityEngine;

namespace RescueTeam.LevelObjectSorter
{
    public static class CheckComponentOnGameObject
    {
        public static bool HasComponent<T>(this GameObject gameObject) where T : Component
        {
            return gameObject.GetComponent<T>() != null;
        }
    }
}
