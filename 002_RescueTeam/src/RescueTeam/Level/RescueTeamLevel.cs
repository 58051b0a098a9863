/*
 * Game-specific subclass of Belmera.Game.Level.Level that adds no members and serves as the level
 * type for this game's events and triggers.
 */
using Belmera.Common.Events;
using Belmera.Game.Level;
using Belmera.Game.LevelObject;
using Belmera.Game.Resources;
using Belmera.Game.TaskManagement;
using Belmera.Utils.Singleton;
using UnityEngine.SceneManagement;

namespace RescueTeam.Level
{
    public class RescueTeamLevel : Belmera.Game.Level.Level
    {
    }
}
