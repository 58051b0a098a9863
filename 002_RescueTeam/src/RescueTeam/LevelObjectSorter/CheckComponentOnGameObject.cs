using UnityEngine;

namespace RescueTeam.LevelObjectSorter
{
    /// <summary>
    /// Extension to test whether a game object carries a component of type T.
    /// </summary>
    public static class CheckComponentOnGameObject
    {
        public static bool HasComponent<T>(this GameObject flag) where T : Component
        {
            return flag.GetComponent<T>() != null;
        }
    }
}
