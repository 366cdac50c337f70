// Stand-in for UnityEngine.Animator: plays named states whose clips last a fixed second of scaled time; keeps its parameters.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		// Every state's clip is this long (seconds of scaled time at speed 1).
		internal const float kClipLength = 1f;
		private const string kBaseLayerName = "Base Layer";

		private static readonly Dictionary<int, string> s_names = new Dictionary<int, string>();
		private static readonly Dictionary<int, int> s_fullToShort = new Dictionary<int, int>();

		// Animation events of the missing clips (the host fills it): "Script/trigger or state" -> the method the clip
		// sends to the animator's object as it ends, one clip length of unscaled time later. Script is the type, or a
		// base type, of a script on the animator's object (the prefab that carries the clip).
		public static readonly Dictionary<string, string> ClipEndEvents = new Dictionary<string, string>();
		// Bumped by every Play, trigger and re-enable: a pending clip event fires only if its clip was not replaced.
		[NonSerialized]
		internal int m_clipSerial;

		private RuntimeAnimatorController m_controller;
		private float m_speed = 1f;

		// Runtime state is not part of a copy: Instantiate gives a fresh one.
		[NonSerialized]
		private Playback m_playback;
		[NonSerialized]
		private float m_enableTime;

		private sealed class LayerState
		{
			public int shortNameHash;
			public int fullPathHash;
			public float startTime;
			public float startNormalizedTime;
		}

		private sealed class Playback
		{
			public Animator owner;
			public readonly Dictionary<int, LayerState> layers = new Dictionary<int, LayerState>();
			public readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
			public readonly Dictionary<int, int> ints = new Dictionary<int, int>();
			public readonly Dictionary<int, float> floats = new Dictionary<int, float>();
			// Each set trigger and the frame it was set in.
			public readonly Dictionary<int, int> triggers = new Dictionary<int, int>();
		}

		// Unity hashes names with CRC-32, so equal names give equal ids in every run.
		public static int StringToHash(string name)
		{
			if (name == null)
			{
				name = string.Empty;
			}
			int hash = unchecked((int)Crc32.Compute(Encoding.UTF8.GetBytes(name)));
			lock (s_names)
			{
				s_names[hash] = name;
			}
			return hash;
		}

		public RuntimeAnimatorController runtimeAnimatorController
		{
			get { return m_controller; }
			set
			{
				// A new controller starts over in its default state.
				m_controller = value;
				playback.layers.Clear();
				m_enableTime = Time.time;
			}
		}

		public float speed
		{
			get { return m_speed; }
			set
			{
				// Keep each layer's current position when the rate changes.
				float now = Time.time;
				foreach (LayerState layer in playback.layers.Values)
				{
					layer.startNormalizedTime = normalizedTimeOf(layer, now);
					layer.startTime = now;
				}
				m_speed = value;
			}
		}

		private Playback playback
		{
			get
			{
				if (m_playback == null || !ReferenceEquals(m_playback.owner, this))
				{
					m_playback = new Playback();
					m_playback.owner = this;
				}
				return m_playback;
			}
		}

		// Like Unity, an object that is switched on again starts over from the default state
		// with its parameters cleared.
		internal override void EngineOnEnable()
		{
			m_enableTime = Time.time;
			Playback state = playback;
			state.layers.Clear();
			state.bools.Clear();
			state.ints.Clear();
			state.floats.Clear();
			state.triggers.Clear();
			m_clipSerial++;
		}

		public void Play(string stateName)
		{
			Play(StringToHash(stateName), -1, float.NegativeInfinity);
		}

		public void Play(string stateName, int layer, float normalizedTime)
		{
			Play(StringToHash(stateName), layer, normalizedTime);
		}

		public void Play(int stateNameHash)
		{
			Play(stateNameHash, -1, float.NegativeInfinity);
		}

		public void Play(int stateNameHash, int layer)
		{
			Play(stateNameHash, layer, float.NegativeInfinity);
		}

		// Without a normalizedTime, playing the state already playing carries on; any other
		// state starts from its beginning.
		public void Play(int stateNameHash, int layer, float normalizedTime)
		{
			if (layer < 0)
			{
				layer = 0;
			}
			int shortHash;
			int fullHash;
			resolveState(stateNameHash, out shortHash, out fullHash);

			LayerState current = layerState(layer);
			float now = Time.time;
			if (float.IsNegativeInfinity(normalizedTime))
			{
				if (current.shortNameHash == shortHash && current.fullPathHash == fullHash)
				{
					return;
				}
				normalizedTime = 0f;
			}
			current.shortNameHash = shortHash;
			current.fullPathHash = fullHash;
			current.startTime = now;
			current.startNormalizedTime = normalizedTime;
			scheduleClipEvent(stateNameHash);
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			LayerState layer = layerState(layerIndex);
			return new AnimatorStateInfo(layer.fullPathHash, layer.shortNameHash, normalizedTimeOf(layer, Time.time));
		}

		public void SetTrigger(string name)
		{
			SetTrigger(StringToHash(name));
		}

		public void SetTrigger(int id)
		{
			playback.triggers[id] = Time.s_frameCount;
			scheduleClipEvent(id);
		}

		private void scheduleClipEvent(int hash)
		{
			m_clipSerial++;
			string name;
			string method;
			lock (s_names)
			{
				if (!s_names.TryGetValue(hash, out name))
				{
					return;
				}
			}
			name = name.Substring(name.LastIndexOf('.') + 1);
			// A blank placeholder animator (a missing serialized reference) stands for its owner's own animator.
			for (GameObject go = gameObject; go != null; go = go.m_isPlaceholder && go.transform.parent != null ? go.transform.parent.gameObject : null)
			{
				foreach (Component c in go.GetComponents<MonoBehaviour>())
				{
					for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
					{
						if (ClipEndEvents.TryGetValue(t.Name + "/" + name, out method))
						{
							EngineLoop.AddClipEvent(this, go, method, kClipLength);
							return;
						}
					}
				}
			}
		}

		// Unity takes a trigger up at the animator's next update: one reset in the frame it was set starts no
		// transition, so the clip event it scheduled is called off.
		public void ResetTrigger(int id)
		{
			int frame;
			if (playback.triggers.TryGetValue(id, out frame) && frame == Time.s_frameCount)
				m_clipSerial++;
			playback.triggers.Remove(id);
		}

		public void SetBool(string name, bool value)
		{
			SetBool(StringToHash(name), value);
		}

		public void SetBool(int id, bool value)
		{
			playback.bools[id] = value;
		}

		public void SetInteger(int id, int value)
		{
			playback.ints[id] = value;
		}

		public void SetFloat(string name, float value)
		{
			SetFloat(StringToHash(name), value);
		}

		public void SetFloat(int id, float value)
		{
			playback.floats[id] = value;
		}

		// Layer state; a layer that has not played anything is in the default state (hash 0),
		// whose clip runs from the moment the animator was switched on.
		private LayerState layerState(int layer)
		{
			if (layer < 0)
			{
				layer = 0;
			}
			Playback state = playback;
			LayerState result;
			if (!state.layers.TryGetValue(layer, out result))
			{
				result = new LayerState();
				result.startTime = m_enableTime;
				state.layers.Add(layer, result);
			}
			return result;
		}

		private float normalizedTimeOf(LayerState layer, float now)
		{
			return layer.startNormalizedTime + (now - layer.startTime) * m_speed / kClipLength;
		}

		// Play takes a state's own hash or its "Base Layer.State" hash; both are worked out here.
		private static void resolveState(int hash, out int shortHash, out int fullHash)
		{
			lock (s_names)
			{
				if (s_fullToShort.TryGetValue(hash, out shortHash))
				{
					fullHash = hash;
					return;
				}
				shortHash = hash;
				fullHash = hash;
				string name;
				if (!s_names.TryGetValue(hash, out name))
				{
					return;
				}
				int dot = name.LastIndexOf('.');
				if (dot >= 0)
				{
					// A "Layer.State" path: the state's own hash is that of the part after the dot.
					string shortName = name.Substring(dot + 1);
					shortHash = unchecked((int)Crc32.Compute(Encoding.UTF8.GetBytes(shortName)));
					s_names[shortHash] = shortName;
				}
				else
				{
					string fullName = kBaseLayerName + "." + name;
					fullHash = unchecked((int)Crc32.Compute(Encoding.UTF8.GetBytes(fullName)));
					s_names[fullHash] = fullName;
				}
				s_fullToShort[fullHash] = shortHash;
			}
		}
	}
}
