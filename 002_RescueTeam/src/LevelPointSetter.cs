/*
 * Copies level assets onto map markers by matching list index. It runs from the component's
 * context menu in the editor.
 */
using System.Collections.Generic;
using RescueTeam.Level.GlobalMap;
using UnityEngine;

public class LevelPointSetter : MonoBehaviour
{
    [SerializeField] private List<LevelInfo> _levelInfo;
    [SerializeField] private List<GlobalMapLevel> _globalMapPipki;

    [ContextMenu("SetPipki")]
    public void SetPipki()
    {
        // The loop is bounded by the marker list, so _levelInfo needs at least as many entries or
        // indexing throws.
        for(int i = 0; i < _globalMapPipki.Count; i++)
        {
            _globalMapPipki[i].LevelInfo = _levelInfo[i];
        }
    }
}
