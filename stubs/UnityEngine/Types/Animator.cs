// Stand-in for the Unity engine: Animator (parameters and the last played state, no animation), AnimatorStateInfo, StateMachineBehaviour, Avatar.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public sealed class Avatar : Object { Avatar() { } }

	public struct AnimatorStateInfo
	{
		internal int hash, fullHash;
		public int shortNameHash => hash;
		public bool IsName(string name) { int h = Animator.StringToHash(name); return h == hash || h == fullHash; }
	}

	public abstract class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash) { }
	}

	// Parameters are kept by name hash; Play/CrossFade set the current state of layer 0 (states of other layers are ignored).
	public sealed class Animator : Behaviour
	{
		readonly Dictionary<int, object> parameters = new Dictionary<int, object>();
		int stateHash, stateFullHash;

		public float speed { get; set; } = 1f;
		public Avatar avatar { get; set; }

		// Unity's hash: CRC-32 of the UTF-8 name.
		public static int StringToHash(string name)
		{
			uint crc = 0xFFFFFFFF;
			foreach (byte b in Encoding.UTF8.GetBytes(name ?? ""))
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320u & (uint)-(int)(crc & 1));
			}
			return (int)~crc;
		}

		public void SetTrigger(string name) => SetTrigger(StringToHash(name));
		public void SetTrigger(int id) => parameters[id] = true;
		public void ResetTrigger(string name) => ResetTrigger(StringToHash(name));
		public void ResetTrigger(int id) => parameters[id] = false;
		public void SetInteger(string name, int value) => parameters[StringToHash(name)] = value;

		public void Play(string stateName) => Play(stateName, -1, 0f);
		public void Play(string stateName, int layer) => Play(stateName, layer, 0f);
		public void Play(string stateName, int layer, float normalizedTime)
		{
			if (layer > 0) return;
			int dot = stateName.LastIndexOf('.');
			stateHash = StringToHash(dot >= 0 ? stateName.Substring(dot + 1) : stateName);
			stateFullHash = StringToHash(dot >= 0 ? stateName : "Base Layer." + stateName);
		}
		/// <summary>
		/// The state changes at once here, with no blend over the given duration, and
		/// IsInTransition always gives false; in Unity the transition takes time and is reported
		/// meanwhile.
		/// </summary>
		public void CrossFade(string stateName, float normalizedTransitionDuration) => Play(stateName, -1, 0f);
		public bool IsInTransition(int layerIndex) => false;
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) =>
			layerIndex == 0 ? new AnimatorStateInfo { hash = stateHash, fullHash = stateFullHash } : default(AnimatorStateInfo);

		public void Rebind() { parameters.Clear(); stateHash = stateFullHash = 0; }

		public void SetLookAtWeight(float weight) { }
		public void SetLookAtPosition(Vector3 lookAtPosition) { }
	}
}
