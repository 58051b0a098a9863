// Stand-in for Unity's Animator and its types: one layer of states, parameters and animation events that the host describes, played frame by frame.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

    public class AnimatorControllerParameter
    {
        public string name { get; set; }
        public AnimatorControllerParameterType type { get; set; }
    }

    public class AnimationClip : Object
    {
        /// <summary>Seconds.</summary>
        public float length { get; internal set; }
        public bool isLooping { get; internal set; }
    }

    public struct AnimatorClipInfo
    {
        readonly AnimationClip _clip;

        internal AnimatorClipInfo(AnimationClip clip) => _clip = clip;

        public AnimationClip clip => _clip;
    }

    public struct AnimatorStateInfo
    {
        readonly int _fullPathHash, _shortNameHash;
        readonly float _normalizedTime, _length;
        readonly bool _loop;

        internal AnimatorStateInfo(int fullPathHash, int shortNameHash, float normalizedTime, float length, bool loop)
        {
            _fullPathHash = fullPathHash;
            _shortNameHash = shortNameHash;
            _normalizedTime = normalizedTime;
            _length = length;
            _loop = loop;
        }

        public int fullPathHash => _fullPathHash;

        /// <summary>The state's time in plays: the integer part counts the plays completed, the fraction is the progress in the current one.</summary>
        public float normalizedTime => _normalizedTime;

        /// <summary>Seconds one play lasts.</summary>
        public float length => _length;
        public bool loop => _loop;

        /// <summary>True for the state's name or its full path ("Base Layer.Name").</summary>
        public bool IsName(string name)
        {
            int hash = Animator.StringToHash(name);
            return hash == _fullPathHash || hash == _shortNameHash;
        }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    /// <summary>
    /// Plays one layer ("Base Layer") of states the host describes with AddState and AddEvent (there is no controller
    /// asset). Each frame the current state's time advances by deltaTime / length, its behaviours get OnStateUpdate, and animation
    /// events whose time is crossed call their method on the MonoBehaviours of this GameObject. Play switches state at once.
    /// Deactivating the GameObject resets the state and parameters; disabling the component only pauses it.
    /// </summary>
    public class Animator : MonoBehaviour
    {
        internal const string LayerName = "Base Layer";

        static readonly Dictionary<int, string> _names = new Dictionary<int, string>();
        static readonly Dictionary<(Type, string, bool), MethodInfo> _receivers = new Dictionary<(Type, string, bool), MethodInfo>();

        internal sealed class State
        {
            internal string Name;
            internal int Hash, FullPathHash;
            internal AnimationClip Clip;
            internal List<StateMachineBehaviour> Behaviours = new List<StateMachineBehaviour>();
            internal List<AnimationEvent> Events = new List<AnimationEvent>();
        }

        internal sealed class AnimationEvent
        {
            internal float Time;
            internal string Function;
            internal object Parameter;
        }

        internal sealed class Parameter
        {
            internal string Name;
            internal int Hash;
            internal AnimatorControllerParameterType Type;
            [NonSerialized] internal float Float;
            [NonSerialized] internal int Int;
            [NonSerialized] internal bool Bool;
        }

        List<State> _states = new List<State>();
        List<Parameter> _parameters = new List<Parameter>();

        // The playing state; not copied by Instantiate, so a copy starts from the first state.
        [NonSerialized] bool _hasState;
        [NonSerialized] string _stateName;
        [NonSerialized] int _stateHash;
        [NonSerialized] float _time, _eventCursor;
        [NonSerialized] bool _cursorInclusive;
        [NonSerialized] int _entries;

        /// <summary>Deterministic (CRC-32 of the UTF-8 text); remembers each string so a hash can be named again.</summary>
        public static int StringToHash(string name)
        {
            name = name ?? "";
            uint crc = 0xFFFFFFFF;
            foreach (byte b in Encoding.UTF8.GetBytes(name))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            int hash = unchecked((int)~crc);
            _names[hash] = name;
            return hash;
        }

        static string NameOf(int hash) => _names.TryGetValue(hash, out string name) ? name : null;

        // ---- Host description (not Unity API) ----

        /// <summary>Host call: describes a state; the first one described is entered when the Animator starts playing.</summary>
        public void AddState(string name, float length = 1f, bool loop = false, params StateMachineBehaviour[] behaviours)
        {
            if (FindState(StringToHash(name)) != null) throw new ArgumentException($"The Animator already has a state '{name}'.");
            var clip = new AnimationClip { name = name, length = length > 0f ? length : 0f, isLooping = loop };
            var state = new State { Name = name, Hash = StringToHash(name), FullPathHash = StringToHash(LayerName + "." + name), Clip = clip };
            state.Behaviours.AddRange(behaviours ?? new StateMachineBehaviour[0]);
            _states.Add(state);
        }

        /// <summary>Host call: an animation event at a normalized time (0..1) of a described state. It calls the method of that
        /// name, at any visibility, taking no argument or one (given parameter), on each MonoBehaviour of this GameObject.</summary>
        public void AddEvent(string state, float normalizedTime, string function, object parameter = null)
        {
            State found = FindState(StringToHash(state));
            if (found == null) throw new ArgumentException($"The Animator has no state '{state}'; describe it with AddState first.");
            found.Events.Add(new AnimationEvent { Time = Mathf.Clamp01(normalizedTime), Function = function, Parameter = parameter });
        }

        // ---- Unity API ----

        public int layerCount => 1;

        public AnimatorControllerParameter[] parameters =>
            _parameters.Select(p => new AnimatorControllerParameter { name = p.Name, type = p.Type }).ToArray();

        public bool HasState(int layerIndex, int stateID) => layerIndex == 0 && FindState(stateID) != null;

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) =>
            Play(StringToHash(stateName), layer, normalizedTime);

        /// <summary>Switches to the state at once, from normalizedTime (else 0). Playing the current state again only moves its time
        /// when a time is given. A state the host did not describe still plays, lasting 1 second without looping.</summary>
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            if (layer != -1 && layer != 0)
            {
                Debug.LogError($"Invalid Layer Index '{layer}'");
                return;
            }
            bool timeGiven = !float.IsNegativeInfinity(normalizedTime);
            State state = FindState(stateNameHash);
            string name = state != null ? state.Name : ShortName(NameOf(stateNameHash));
            int hash = state != null ? state.Hash : name != null ? StringToHash(name) : stateNameHash;
            if (_hasState && hash == _stateHash)
            {
                if (!timeGiven) return;
                _time = _eventCursor = normalizedTime;
                _cursorInclusive = false;
                return;
            }
            Enter(name, hash, timeGiven ? normalizedTime : 0f);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            if (layerIndex != 0 || !_hasState) return new AnimatorStateInfo();
            State state = FindState(_stateHash);
            int fullPathHash = state != null ? state.FullPathHash : _stateName != null ? StringToHash(LayerName + "." + _stateName) : _stateHash;
            return new AnimatorStateInfo(fullPathHash, _stateHash, _time, Length(state), state != null && state.Clip.isLooping);
        }

        /// <summary>The current state's clip; none for a state the host did not describe.</summary>
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            State state = layerIndex == 0 && _hasState ? FindState(_stateHash) : null;
            return state == null ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo(state.Clip) };
        }

        public void SetFloat(string name, float value) => SetFloat(StringToHash(name), value);
        public void SetFloat(int id, float value) => Set(id, AnimatorControllerParameterType.Float, p => p.Float = value);
        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public float GetFloat(int id) => FindParameter(id)?.Float ?? 0f;

        public void SetInteger(string name, int value) => SetInteger(StringToHash(name), value);
        public void SetInteger(int id, int value) => Set(id, AnimatorControllerParameterType.Int, p => p.Int = value);
        public int GetInteger(string name) => GetInteger(StringToHash(name));
        public int GetInteger(int id) => FindParameter(id)?.Int ?? 0;

        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);
        public void SetBool(int id, bool value) => Set(id, AnimatorControllerParameterType.Bool, p => p.Bool = value);
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => FindParameter(id)?.Bool ?? false;

        /// <summary>Sets the trigger; with no transitions to consume it, it stays set.</summary>
        public void SetTrigger(string name) => SetTrigger(StringToHash(name));
        public void SetTrigger(int id) => Set(id, AnimatorControllerParameterType.Trigger, p => p.Bool = true);

        // ---- Playing ----

        State FindState(int hash)
        {
            foreach (State s in _states)
                if (s.Hash == hash || s.FullPathHash == hash) return s;
            return null;
        }

        Parameter FindParameter(int hash) => _parameters.Find(p => p.Hash == hash);

        /// <summary>A parameter the host did not describe is made on first use with the setter's type, as the game's controller would
        /// have it; one of another type is left unchanged with a warning.</summary>
        void Set(int hash, AnimatorControllerParameterType type, Action<Parameter> assign)
        {
            Parameter p = FindParameter(hash);
            if (p == null)
            {
                string name = NameOf(hash) ?? hash.ToString();
                _parameters.Add(p = new Parameter { Name = name, Hash = hash, Type = type });
            }
            if (p.Type != type)
            {
                Debug.LogWarning($"Parameter '{p.Name}' is a {p.Type}, not a {type}.");
                return;
            }
            assign(p);
        }

        static string ShortName(string name) =>
            name != null && name.StartsWith(LayerName + ".", StringComparison.Ordinal) ? name.Substring(LayerName.Length + 1) : name;

        static float Length(State state) => state == null ? 1f : state.Clip.length;

        void Enter(string name, int hash, float normalizedTime)
        {
            if (_hasState)
            {
                AnimatorStateInfo exited = GetCurrentAnimatorStateInfo(0);
                State old = FindState(_stateHash);
                int entries = _entries;
                if (old != null)
                    foreach (StateMachineBehaviour b in old.Behaviours.ToList())
                    {
                        Call(() => b.OnStateExit(this, exited, 0));
                        if (entries != _entries) return;
                    }
            }
            _hasState = true;
            _stateName = name;
            _stateHash = hash;
            _time = _eventCursor = normalizedTime;
            _cursorInclusive = true;
            int entry = ++_entries;
            State state = FindState(hash);
            if (state == null) return;
            AnimatorStateInfo info = GetCurrentAnimatorStateInfo(0);
            foreach (StateMachineBehaviour b in state.Behaviours.ToList())
            {
                Call(() => b.OnStateEnter(this, info, 0));
                if (entry != _entries) return;
            }
        }

        void OnDisable()
        {
            if (gameObject.activeInHierarchy) return;
            _hasState = false;
            foreach (Parameter p in _parameters)
            {
                p.Float = 0f;
                p.Int = 0;
                p.Bool = false;
            }
        }

        void Update()
        {
            if (!_hasState)
            {
                if (_states.Count == 0) return;
                State first = _states[0];
                Enter(first.Name, first.Hash, 0f);
                if (!_hasState || !isActiveAndEnabled) return;
            }

            int entry = _entries;
            State state = FindState(_stateHash);
            float length = Length(state);
            _time = length > 0f ? _time + Time.deltaTime / length : Math.Max(_time, 1f);
            FireEvents(state, entry);
            if (state == null || entry != _entries || !isActiveAndEnabled) return;

            AnimatorStateInfo info = GetCurrentAnimatorStateInfo(0);
            foreach (StateMachineBehaviour b in state.Behaviours.ToList())
            {
                Call(() => b.OnStateUpdate(this, info, 0));
                if (entry != _entries) return;
            }
        }

        /// <summary>Fires the events between the last cursor and the current time: once per play when looping, once in all otherwise.</summary>
        void FireEvents(State state, int entry)
        {
            float from = _eventCursor, to = _time;
            bool inclusive = _cursorInclusive;
            _eventCursor = to;
            _cursorInclusive = false;
            if (state == null || state.Events.Count == 0 || to < from) return;

            var due = new List<(float, AnimationEvent)>();
            foreach (AnimationEvent e in state.Events)
            {
                int firstPlay = state.Clip.isLooping ? (int)Math.Floor(from) : 0;
                int lastPlay = state.Clip.isLooping ? (int)Math.Floor(to) : 0;
                for (int play = firstPlay; play <= lastPlay; play++)
                {
                    float at = play + e.Time;
                    if ((at > from || (inclusive && at == from)) && at <= to) due.Add((at, e));
                }
            }
            foreach ((float _, AnimationEvent e) in due.OrderBy(d => d.Item1))
            {
                SendEvent(e);
                if (entry != _entries || !isActiveAndEnabled) return;
            }
        }

        void SendEvent(AnimationEvent e)
        {
            bool received = false;
            foreach (MonoBehaviour mb in gameObject.GetComponents<MonoBehaviour>())
            {
                if (mb.GetType().Assembly == typeof(Animator).Assembly || IsNull(mb)) continue;
                MethodInfo method = FindReceiver(mb.GetType(), e.Function, e.Parameter != null);
                if (method == null) continue;
                received = true;
                ParameterInfo[] ps = method.GetParameters();
                object[] args = ps.Length == 0 ? new object[0] : new[] { Argument(e.Parameter, ps[0].ParameterType) };
                Call(() => method.Invoke(mb, args));
            }
            if (!received) Debug.LogError($"'{name}' AnimationEvent '{e.Function}' has no receiver! Are you missing a component?");
        }

        static object Argument(object value, Type type)
        {
            if (value == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            return type.IsInstanceOfType(value) ? value : Convert.ChangeType(value, type);
        }

        /// <summary>The most derived method of that name with no parameter or one, preferring one when the event carries a value.</summary>
        static MethodInfo FindReceiver(Type type, string function, bool withArgument)
        {
            if (_receivers.TryGetValue((type, function, withArgument), out MethodInfo found)) return found;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo[] candidates = t.GetMethods(flags).Where(m => m.Name == function && m.GetParameters().Length <= 1).ToArray();
                found = candidates.FirstOrDefault(m => m.GetParameters().Length == (withArgument ? 1 : 0)) ?? candidates.FirstOrDefault();
            }
            return _receivers[(type, function, withArgument)] = found;
        }

        static void Call(Action action)
        {
            try
            {
                action();
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
