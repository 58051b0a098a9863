/*
 * Worker states: active or busy, the enum's only two values.
 */
namespace Belmera.Game.LevelObject.Components.Worker
{
    public enum WorkerComponentStateType
    {
        Active,
        Busy
    }
}
