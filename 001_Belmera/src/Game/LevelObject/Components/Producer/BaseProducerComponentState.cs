/*
 * Producer settings: Time is the length in seconds of one cycle when the speed modifier is 1.
 */
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.Producer
{
    public class BaseProducerComponentState : BaseComponentState<BaseProducerComponentStateType>
    {
        public float Time { get { return _time; } }
        
        [SerializeField]
        private float _time;
    }
}
