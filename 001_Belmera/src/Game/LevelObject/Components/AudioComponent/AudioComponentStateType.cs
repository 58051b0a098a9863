/*
 * State types of the audio component; Base is its only value.
 */
namespace Belmera.Game.LevelObject.Components.AudioComponent
{
    public enum AudioComponentStateType
    {
        Base
    }
}
