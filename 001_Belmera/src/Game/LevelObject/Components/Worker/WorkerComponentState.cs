/*
 * Serializable state naming the resource this worker is counted as in the level.
 */
using System;
using Belmera.Game.Resources;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.Worker {

[Serializable]
public class WorkerComponentState : BaseComponentState<WorkerComponentStateType> {
    [SerializeField]
    private Resource _resource;

    public Resource Resource => _resource;
}

}
