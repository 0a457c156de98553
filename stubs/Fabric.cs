// Stand-in for the Fabric audio plug-in: only what the game's scripts call. Nothing is played:
// each posted event prints "[sound] <event> <action>", and the scene's audio components (on
// objects named "AudioManager_<event>") turn active while their event plays.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace Fabric {
    public enum EventAction { PlaySound, StopSound }

    public class EventManager {
        static EventManager instance;
        public static EventManager Instance { get { return instance ?? (instance = new EventManager()); } }

        public void PostEvent(string eventName, EventAction action = EventAction.PlaySound, GameObject parentGameObject = null) {
            Console.WriteLine("[sound] " + eventName + " " + action);
            foreach (FabricComponent c in FabricManager.Instance.All())
                if (c.EventName == eventName) c._isComponentActive = action == EventAction.PlaySound;
        }

        public void SetParameter(string eventName, string parameterName, float value, GameObject parentGameObject) {
            Console.WriteLine("[sound] " + eventName + " " + parameterName + " " + value.ToString("0.##", CultureInfo.InvariantCulture));
        }
    }

    public class FabricManager {
        static FabricManager instance;
        public static FabricManager Instance { get { return instance ?? (instance = new FabricManager()); } }

        internal IEnumerable<FabricComponent> All() { return Engine.Live().SelectMany(g => g.GetComponents<FabricComponent>()); }

        /// <summary>The audio component on the scene object of that name, or null.</summary>
        public FabricComponent GetComponentByName(string name) { return All().FirstOrDefault(c => c.gameObject.name == name); }
    }

    /// <summary>Base of the audio components: a volume, and active while its event plays.</summary>
    public class FabricComponent : MonoBehaviour {
        [SerializeField] float m_Volume = 1f;
        public float Volume { get { return m_Volume; } set { m_Volume = value; } }
        public void SetVolume(float volume) { Volume = volume; }

        public bool _isComponentActive { get; internal set; }

        /// <summary>The event it plays: its object's name after "AudioManager_".</summary>
        internal string EventName {
            get {
                const string prefix = "AudioManager_";
                return name.StartsWith(prefix) ? name.Substring(prefix.Length) : name;
            }
        }
    }

    public class AudioComponent : FabricComponent { }
}

namespace Fabric.TimelineComponent {
    [Serializable]
    public class TimelineParameter {
        public string _name;
        public float _min, _max = 1f;
        [SerializeField] float _value;

        public float GetValue() { return _value; }
        public void SetValue(float value) { _value = Mathf.Clamp(value, _min, _max); }
    }

    public class TimelineComponent : FabricComponent {
        public List<TimelineParameter> parameters = new List<TimelineParameter>();
        public TimelineParameter[] GetParameterList(bool unused) { return parameters.ToArray(); }
    }
}
