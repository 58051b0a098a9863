/*
 * A resource cost asset used for workers, with the same fields and checks as ResourceCost and its
 * own asset menu entry.
 */
using UnityEngine;

namespace Belmera.Game.TaskManagement
{
    [CreateAssetMenu(menuName = "Belmera/Task/Worker cost", fileName = "WorkerCost")]
    public class WorkerCost : ResourceCost
    {
    }
}
