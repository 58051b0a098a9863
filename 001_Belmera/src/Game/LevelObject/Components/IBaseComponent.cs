/*
 * Shared read-only surface of components: a LevelObject and an Active flag.
 */
namespace Belmera.Game.LevelObject.Components
{
    public interface IBaseComponent
    {
        LevelObject LevelObject { get; }
        bool Active { get; }
    }
}
