using System;

namespace Belmera.Game.Level
{
    /// <summary>
    /// Base of the level goals; a level condition as it is.
    /// </summary>
    [Serializable]
    public class CancelableLevelCondition : LevelCondition
    {
    }
}
