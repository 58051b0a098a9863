/*
 * Inspector attribute for state-name fields. It can name a sibling property holding the target
 * object and one holding tags; the parameterless form leaves both null.
 */
using UnityEngine;

namespace Belmera.Game.LevelObject
{
    public class StatesListSelector : PropertyAttribute
    {
        public string GameObjectPropertyName { get; }
        public string TagsPropertyName { get; }

        public StatesListSelector() {}
        
        public StatesListSelector(string targetGameObject = null, string tagsPropertyName = null)
        {
            GameObjectPropertyName = targetGameObject;
            TagsPropertyName = tagsPropertyName;
        }
    }
}
