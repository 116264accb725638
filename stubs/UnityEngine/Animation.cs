// Stand-in for the Unity engine's animation components (UnityEngine): Animator and the legacy
// Animation with its AnimationStates. Called members only. Clips carry only a name and a length;
// time advances with Time.deltaTime when the host calls Animation.Tick/Animator.Tick each frame.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Animator and Animation here only switch clips and count their time: nothing is sampled, no
	/// transition graph, fade or blend is modelled, and time moves only when the host calls Tick.
	/// </summary>
	public struct AnimatorStateInfo
	{
		public float length;
		public float normalizedTime;
	}

	public class Animator : Behaviour
	{
		RuntimeAnimatorController controller;
		AnimationClip current;
		float time;
		public float speed { get; set; } = 1f;
		public AnimatorCullingMode cullingMode { get; set; }

		public RuntimeAnimatorController runtimeAnimatorController
		{
			get { return controller; }
			set { controller = value; current = value?.animationClips.FirstOrDefault(); time = 0; }
		}

		// A trigger or bool names the state to enter, when the controller has a clip of that name.
		public void SetTrigger(string name) { Enter(name); }
		/// <summary>
		/// A false value does nothing, and a true one, like a trigger, jumps straight to the clip
		/// of that name, where Unity sets a parameter that the controller's transitions read.
		/// </summary>
		public void SetBool(string name, bool value) { if (value) Enter(name); }
		public void Play(string name) { Enter(name); }

		void Enter(string name)
		{
			AnimationClip c = controller?.animationClips.FirstOrDefault(a => a.name == name);
			if (c != null) { current = c; time = 0; }
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer)
		{
			float len = current == null ? 0 : current.length;
			return new AnimatorStateInfo { length = len, normalizedTime = len > 0 ? time / len : 1 };
		}

		/// <summary>Host hook: advances the current state by one frame.</summary>
		public void Tick(float dt) { time += dt * speed; }
	}

	public class AnimationState
	{
		public string name;
		public AnimationClip clip;
		public float time { get; set; }
		public float length { get { return clip.length; } }
		public float speed { get; set; } = 1f;
		public WrapMode wrapMode { get; set; }
		public bool enabled { get; set; }
		public float weight { get; set; }
		public float normalizedTime { get { return length > 0 ? time / length : 0; } set { time = value * length; } }
	}

	public class Animation : Behaviour
	{
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		readonly List<string> queue = new List<string>();
		public AnimationClip clip { get; set; }
		public AnimationCullingType cullingType { get; set; }
		public WrapMode wrapMode { get; set; }

		public void AddClip(AnimationClip c, string name)
		{
			states[name] = new AnimationState { name = name, clip = c, wrapMode = c.wrapMode };
			if (clip == null) clip = c;
		}

		public AnimationState this[string name] { get { states.TryGetValue(name, out AnimationState s); return s; } }

		public bool Play() { return clip != null && Play(clip.name); }
		public bool Play(string name)
		{
			if (!states.TryGetValue(name, out AnimationState s)) return false;
			foreach (AnimationState o in states.Values) o.enabled = false;
			s.enabled = true; s.time = 0; s.weight = 1;
			clip = s.clip;
			queue.Clear();
			return true;
		}
		public bool Play(string name, PlayMode mode) { return Play(name); }
		public void CrossFade(string name) { Play(name); }
		/// <summary>
		/// The fade length is ignored and the switch is instant, unlike Unity, which fades over
		/// that time.
		/// </summary>
		public void CrossFade(string name, float fadeLength) { Play(name); }
		public void Blend(string name) { Blend(name, 1f, 0.3f); }
		public void Blend(string name, float targetWeight, float fadeLength)
		{
			if (states.TryGetValue(name, out AnimationState s)) { s.enabled = true; s.weight = targetWeight; }
		}
		public AnimationState PlayQueued(string name, QueueMode mode)
		{
			if (!states.TryGetValue(name, out AnimationState s)) return null;
			if (mode == QueueMode.PlayNow || !isPlaying) Play(name); else queue.Add(name);
			return s;
		}
		public void Stop() { foreach (AnimationState s in states.Values) { s.enabled = false; s.time = 0; } queue.Clear(); }
		public void Stop(string name) { if (states.TryGetValue(name, out AnimationState s)) { s.enabled = false; s.time = 0; } }
		public void Rewind() { foreach (AnimationState s in states.Values) s.time = 0; }
		public void Rewind(string name) { if (states.TryGetValue(name, out AnimationState s)) s.time = 0; }
		public bool isPlaying { get { return states.Values.Any(s => s.enabled); } }
		public bool IsPlaying(string name) { return states.TryGetValue(name, out AnimationState s) && s.enabled; }

		/// <summary>Host hook: advances the playing states by one frame; a Once clip stops at its end and the queue moves on.</summary>
		public void Tick(float dt)
		{
			foreach (AnimationState s in states.Values.Where(s => s.enabled).ToList())
			{
				s.time += dt * s.speed;
				if (s.time < s.length) continue;
				// PingPong wraps the same way as Loop here, where Unity plays the clip back and
				// forth.
				if (s.wrapMode == WrapMode.Loop || s.wrapMode == WrapMode.PingPong) s.time %= s.length > 0 ? s.length : 1;
				else if (s.wrapMode == WrapMode.ClampForever) s.time = s.length;
				else
				{
					s.enabled = false; s.time = 0;
					if (queue.Count > 0) { string n = queue[0]; queue.RemoveAt(0); states[n].enabled = true; states[n].time = 0; clip = states[n].clip; }
				}
			}
		}
	}
}
