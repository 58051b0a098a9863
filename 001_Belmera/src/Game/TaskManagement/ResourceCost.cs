/*
 * A reusable asset that pairs one resource with a required amount. IsAvailable checks that amount
 * against the level's current stock, and Clone instantiates an independent copy of the asset.
 */
using Belmera.Game.Level;
using Belmera.Game.Resources;
using Belmera.Utils.Singleton;
using UnityEngine;

namespace Belmera.Game.TaskManagement
{
    [CreateAssetMenu(menuName = "Belmera/Task/Resource cost", fileName = "ResourceCost")]
    public class ResourceCost : ScriptableObject
    {
        [SerializeField]
        private Resource _resource;

        [SerializeField]
        private int _resourceCount;

        public Resource Resource => _resource;

        public ResourceCost Clone()
        {
            return Instantiate(this);
        }

        public bool IsAvailable()
        {
            // Available when the level holds at least the required count; for example, a cost of 3
            // with 3 in stock is available.
            return ResourceCount <= SceneSingleton<Level.Level>.Instance.GetResourceCount(Resource);
        }

        public int ResourceCount => _resourceCount;

        public override string ToString()
        {
            // Formats as the lower-cased resource asset name, a colon and the count.
            return string.Format("{0}: {1}", _resource.name.ToLower(), _resourceCount);
        }
    }
}
