/*
 * Declares an empty class with no fields or methods.
 */
using Belmera.Game.Level;
using Belmera.Game.LevelObject;
using Belmera.Utils.Singleton;
using UnityEngine;
using UnityEngine.UI;

namespace RescueTeam.Level
{
    public class WorkProgressDrawer
    {
    }
}
