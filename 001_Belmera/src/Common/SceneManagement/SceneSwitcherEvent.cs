/*
 * Carries one scene-switch notification: its subtype and a progress value between 0 and 1 as
 * SceneSwitcher sends it.
 */
using Belmera.Common.Events;

namespace Belmera.Common.SceneManagement
{
  public class SceneSwitcherEvent : BaseEvent<SceneSwitcherEventType, SceneSwitcher>
  {
    public float Progress { get; }

    public SceneSwitcherEvent(SceneSwitcherEventType eventSubtype, float progress)
    {
      EventSubtype = eventSubtype;
      Progress = progress;
    }
  }
}
