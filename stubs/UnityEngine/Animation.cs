// Part of the stand-in for the Unity engine: the legacy Animation component, its AnimationStates and
// AnimationClip/AnimationEvent. Nothing is sampled or posed; each state keeps its time, which advances with
// game time while it plays, so isPlaying ends after the clip's length unless the state loops. Time is brought
// up to date lazily, whenever the component or one of its states is used, and once a frame after Update.
// Animation events on a clip are sent (SendMessage with the AnimationEvent) to the GameObject of the Animation
// whose state passes their time, at that once-a-frame point; a looping state sends them again each loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Clamp = 1,
		Loop = 2,
		PingPong = 4,
		ClampForever = 8
	}

	public enum QueueMode
	{
		CompleteOthers = 0,
		PlayNow = 2
	}

	public enum AnimationCullingType
	{
		AlwaysAnimate = 0,
		BasedOnRenderers = 1,
		BasedOnClipBounds = 2,
		BasedOnUserBounds = 3
	}

	public sealed class AnimationEvent
	{
		public string functionName = "";
		public string stringParameter = "";
		public int intParameter;
		public float time;
	}

	public class AnimationClip : Object
	{
		private List<AnimationEvent> m_vEvents = new List<AnimationEvent>();

		public AnimationClip()
		{
		}

		// A placeholder clip has no curves; it lasts one second.
		public float length { get { return 1f; } }

		public void AddEvent(AnimationEvent evt)
		{
			m_vEvents.Add(evt);
		}

		// The events a state passes when its time goes from fFrom up to fTo: those in [fFrom, fTo), the clip
		// repeating every length for a looping state; at the end of a clip that does not loop, those at its end too.
		internal void CollectEvents(float fFrom, float fTo, bool bLoop, bool bEnd, List<KeyValuePair<float, AnimationEvent>> vFired)
		{
			foreach (AnimationEvent evt in m_vEvents)
			{
				int iFirst = bLoop ? (int)(fFrom / length) : 0;
				int iLast = bLoop ? (int)(fTo / length) : 0;
				for (int i = iFirst; i <= iLast; i++)
				{
					float fTime = i * length + evt.time;
					if (fTime >= fFrom && (fTime < fTo || (bEnd && fTime <= fTo)))
						vFired.Add(new KeyValuePair<float, AnimationEvent>(fTime, evt));
				}
			}
		}
	}

	public sealed class AnimationState
	{
		internal Animation m_pOwner;
		internal bool m_bQueued;		// a clone made by CrossFadeQueued; removed when it ends
		internal bool m_bWaiting;		// a queued clone waiting for the other states to end
		internal bool m_bRemoved;		// taken out of its Animation
		private bool m_bEnabled;
		private float m_fTime;
		private float m_fSpeed = 1f;
		private WrapMode m_WrapMode;

		internal AnimationState(Animation owner, AnimationClip clip, string name)
		{
			m_pOwner = owner;
			this.clip = clip;
			this.name = name;
		}

		public AnimationClip clip { get; private set; }
		public string name { get; set; }
		public int layer { get; set; }

		public bool enabled
		{
			get { m_pOwner.Sync(); return m_bEnabled; }
			set { m_pOwner.Sync(); m_bEnabled = value; }
		}

		public float time
		{
			get { m_pOwner.Sync(); return m_fTime; }
			set { m_pOwner.Sync(); m_fTime = value; }
		}

		public float speed
		{
			get { m_pOwner.Sync(); return m_fSpeed; }
			set { m_pOwner.Sync(); m_fSpeed = value; }
		}

		public WrapMode wrapMode
		{
			get { return m_WrapMode; }
			set { m_pOwner.Sync(); m_WrapMode = value; }
		}

		public float length { get { return clip != null ? clip.length : 0f; } }

		// As a TrackedReference: a state taken out of its Animation (a queued clone that ended) is false and == null.
		public static implicit operator bool(AnimationState state)
		{
			return !ReferenceEquals(state, null) && !state.m_bRemoved;
		}

		public static bool operator ==(AnimationState a, AnimationState b)
		{
			return (a || b) ? ReferenceEquals(a, b) : true;
		}

		public static bool operator !=(AnimationState a, AnimationState b)
		{
			return !(a == b);
		}

		public override bool Equals(object o)
		{
			return ReferenceEquals(this, o);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		internal bool Playing { get { return m_bEnabled; } }

		// Plays on from the state's time: stopping or reaching the end of a clip rewinds it, so that is 0 unless set.
		internal void Start()
		{
			m_bEnabled = true;
			m_bWaiting = false;
		}

		internal void Halt()
		{
			m_bEnabled = false;
			m_bWaiting = false;
			m_fTime = 0f;
		}

		// Moves time on, adding the clip's events passed (playing forwards) to vFired; a state that does not loop
		// stops (and rewinds) at the end of its clip.
		internal void Advance(float fDeltaTime, List<KeyValuePair<float, AnimationEvent>> vFired)
		{
			if (!m_bEnabled)
				return;
			float fFrom = m_fTime;
			m_fTime += fDeltaTime * m_fSpeed;
			WrapMode mode = m_WrapMode != WrapMode.Default ? m_WrapMode : m_pOwner.wrapMode;
			bool bEnd = (mode == WrapMode.Default || mode == WrapMode.Once) && (m_fSpeed >= 0f ? m_fTime >= length : m_fTime <= 0f);
			if (m_fSpeed > 0f && clip != null)
				clip.CollectEvents(fFrom, m_fTime, mode == WrapMode.Loop, bEnd, vFired);
			if (bEnd)
				Halt();
		}

		// A copy of this state for another Animation (one made by Object.Instantiate).
		internal AnimationState CopyFor(Animation owner)
		{
			AnimationState copy = (AnimationState)MemberwiseClone();
			copy.m_pOwner = owner;
			return copy;
		}
	}

	public class Animation : Behaviour, IEnumerable
	{
		private List<AnimationState> m_vStates = new List<AnimationState>();
		private float m_fLastTime = -1f;
		private List<AnimationEvent> m_vPendingEvents = new List<AnimationEvent>();

		public Animation()
		{
		}

		public AnimationClip clip { get; set; }
		public WrapMode wrapMode { get; set; }
		public AnimationCullingType cullingType { get; set; }

		public AnimationState this[string name]
		{
			get
			{
				Sync();
				return Find(name);
			}
		}

		public bool isPlaying
		{
			get
			{
				Sync();
				foreach (AnimationState state in m_vStates)
				{
					if (state.Playing)
						return true;
				}
				return false;
			}
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			Sync();
			Remove(s => s.name == newName);
			m_vStates.Add(new AnimationState(this, clip, newName));
		}

		public bool Play()
		{
			if (clip == null)
				return false;
			if (Find(clip.name) == null)
				m_vStates.Add(new AnimationState(this, clip, clip.name));
			return Play(clip.name);
		}

		// Plays the state and stops the others of its layer.
		public bool Play(string animation)
		{
			Sync();
			AnimationState state = Find(animation);
			if (state == null)
				return false;
			StopOthers(state);
			state.Start();
			return true;
		}

		// Fading is not modelled: the state plays at once, the others stop.
		public void CrossFade(string animation)
		{
			Play(animation);
		}

		public void CrossFade(string animation, float fadeLength)
		{
			Play(animation);
		}

		public AnimationState CrossFadeQueued(string animation)
		{
			return PlayQueued(animation, QueueMode.CompleteOthers);
		}

		public AnimationState CrossFadeQueued(string animation, float fadeLength, QueueMode queue)
		{
			return PlayQueued(animation, queue);
		}

		// A clone of the state is made and played now, or once the other states have ended.
		private AnimationState PlayQueued(string animation, QueueMode queue)
		{
			Sync();
			AnimationState original = Find(animation);
			if (original == null)
				return null;
			AnimationState clone = new AnimationState(this, original.clip, animation + " - Queued Clone");
			clone.m_bQueued = true;
			clone.layer = original.layer;
			clone.wrapMode = original.wrapMode;
			clone.speed = original.speed;
			m_vStates.Add(clone);
			if (queue == QueueMode.PlayNow || !AnyOtherPlaying(clone))
			{
				StopOthers(clone);
				clone.Start();
			}
			else
			{
				clone.m_bWaiting = true;
			}
			return clone;
		}

		public void Stop()
		{
			Sync();
			foreach (AnimationState state in m_vStates)
				state.Halt();
			Remove(s => s.m_bQueued);
		}

		public IEnumerator GetEnumerator()
		{
			Sync();
			return new List<AnimationState>(m_vStates).GetEnumerator();
		}

		// A disabled Animation does not advance its states.
		internal override void OnEnabledChanged()
		{
			float fDelta = TakeDeltaTime();
			if (!enabled)
				AdvanceAll(fDelta);
		}

		// Once a frame, after Update: every Animation of the live, active objects is brought up to the current game
		// time, and the events its states passed since the last frame are sent to its GameObject.
		internal static void SyncAll()
		{
			foreach (GameObject go in EngineHost.s_gameObjects.ToArray())
			{
				if (go.m_bDestroyed || !go.m_bActive)
					continue;
				foreach (Component c in go.m_components.ToArray())
				{
					Animation anim = c as Animation;
					if (anim == null)
						continue;
					anim.Sync();
					List<AnimationEvent> vEvents = anim.m_vPendingEvents;
					anim.m_vPendingEvents = new List<AnimationEvent>();
					foreach (AnimationEvent evt in vEvents)
					{
						if (!go.m_bDestroyed)
							go.SendMessage(evt.functionName, evt);
					}
				}
			}
		}

		// Brings every state up to the current game time.
		internal void Sync()
		{
			// A copy made by Object.Instantiate holds the original's states: it takes copies of them as its own.
			for (int i = 0; i < m_vStates.Count; i++)
			{
				if (m_vStates[i].m_pOwner != this)
					m_vStates[i] = m_vStates[i].CopyFor(this);
			}
			float fDelta = TakeDeltaTime();
			if (enabled)
				AdvanceAll(fDelta);
		}

		private float TakeDeltaTime()
		{
			float fNow = Time.time;
			float fDelta = m_fLastTime < 0f ? 0f : fNow - m_fLastTime;
			m_fLastTime = fNow;
			return fDelta;
		}

		private void AdvanceAll(float fDelta)
		{
			if (fDelta <= 0f)
				return;
			List<KeyValuePair<float, AnimationEvent>> vFired = new List<KeyValuePair<float, AnimationEvent>>();
			foreach (AnimationState state in m_vStates)
				state.Advance(fDelta, vFired);
			foreach (KeyValuePair<float, AnimationEvent> fired in System.Linq.Enumerable.OrderBy(vFired, f => f.Key))
				m_vPendingEvents.Add(fired.Value);
			Remove(s => s.m_bQueued && !s.Playing && !s.m_bWaiting);
			foreach (AnimationState state in m_vStates)
			{
				if (state.m_bWaiting && !AnyOtherPlaying(state))
				{
					state.Start();
					break;
				}
			}
		}

		private void Remove(Predicate<AnimationState> match)
		{
			foreach (AnimationState state in m_vStates.FindAll(match))
				state.m_bRemoved = true;
			m_vStates.RemoveAll(match);
		}

		private AnimationState Find(string name)
		{
			foreach (AnimationState state in m_vStates)
			{
				if (state.name == name)
					return state;
			}
			return null;
		}

		private bool AnyOtherPlaying(AnimationState except)
		{
			foreach (AnimationState state in m_vStates)
			{
				if (state != except && state.Playing)
					return true;
			}
			return false;
		}

		private void StopOthers(AnimationState playing)
		{
			foreach (AnimationState state in m_vStates)
			{
				if (state != playing && state.layer == playing.layer)
					state.Halt();
			}
		}
	}
}
