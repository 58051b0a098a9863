/*
 * Component with an empty Awake and no state or behaviour.
 */
using UnityEngine;

namespace Common
{
    public class CollectorsObject : MonoBehaviour
    {
        void Awake()
        {
        }
    }
}
