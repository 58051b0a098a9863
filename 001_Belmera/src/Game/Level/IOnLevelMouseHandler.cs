/*
 * Mouse handler on a level, exposing an integer priority through its only method.
 */
namespace Belmera.Game.Level
{
    public interface IOnLevelMouseHandler
    {
        int GetMouseHandlerPriority();
    }
}
