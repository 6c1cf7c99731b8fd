// Stand-in for the Unity engine: Animator (parameters and the last played state, no animation), AnimatorStateInfo, StateMachineBehaviour, Avatar.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public sealed class Avatar : Object { Avatar() { } }

	public struct AnimatorStateInfo
	{
		internal int hash, fullHash;
		internal float time;
		public int shortNameHash => hash;
		public int fullPathHash => fullHash;
		public float normalizedTime => time;
		public float length => 1f;
		public bool loop => false;
		public bool IsName(string name) { int h = Animator.StringToHash(name); return h == hash || h == fullHash; }
	}

	public abstract class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash) { }
		public virtual void OnStateMachineExit(Animator animator, int stateMachinePathHash) { }
	}

	// Parameters are kept by name hash; Play/CrossFade set the current state of layer 0 (states of other layers are ignored).
	public sealed class Animator : Behaviour
	{
		readonly Dictionary<int, object> parameters = new Dictionary<int, object>();
		int stateHash, stateFullHash;
		float stateStart;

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

		T Get<T>(int id) => parameters.TryGetValue(id, out var v) && v is T t ? t : default(T);
		public void SetTrigger(string name) => SetTrigger(StringToHash(name));
		public void SetTrigger(int id) => parameters[id] = true;
		public void ResetTrigger(string name) => ResetTrigger(StringToHash(name));
		public void ResetTrigger(int id) => parameters[id] = false;
		public void SetBool(string name, bool value) => parameters[StringToHash(name)] = value;
		public void SetBool(int id, bool value) => parameters[id] = value;
		public bool GetBool(string name) => Get<bool>(StringToHash(name));
		public bool GetBool(int id) => Get<bool>(id);
		public void SetInteger(string name, int value) => parameters[StringToHash(name)] = value;
		public void SetInteger(int id, int value) => parameters[id] = value;
		public int GetInteger(string name) => Get<int>(StringToHash(name));
		public int GetInteger(int id) => Get<int>(id);
		public void SetFloat(string name, float value) => parameters[StringToHash(name)] = value;
		public void SetFloat(int id, float value) => parameters[id] = value;
		public float GetFloat(string name) => Get<float>(StringToHash(name));
		public float GetFloat(int id) => Get<float>(id);

		public void Play(string stateName) => Play(stateName, -1, 0f);
		public void Play(string stateName, int layer) => Play(stateName, layer, 0f);
		public void Play(string stateName, int layer, float normalizedTime)
		{
			if (layer > 0) return;
			int dot = stateName.LastIndexOf('.');
			stateHash = StringToHash(dot >= 0 ? stateName.Substring(dot + 1) : stateName);
			stateFullHash = StringToHash(dot >= 0 ? stateName : "Base Layer." + stateName);
			stateStart = Time.time - (float.IsInfinity(normalizedTime) ? 0f : normalizedTime);
		}
		public void CrossFade(string stateName, float normalizedTransitionDuration) => Play(stateName, -1, 0f);
		public void CrossFade(string stateName, float normalizedTransitionDuration, int layer) => Play(stateName, layer, 0f);
		public bool IsInTransition(int layerIndex) => false;
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) =>
			layerIndex == 0 ? new AnimatorStateInfo { hash = stateHash, fullHash = stateFullHash, time = (Time.time - stateStart) * speed } : default(AnimatorStateInfo);

		public void Rebind() { parameters.Clear(); stateHash = stateFullHash = 0; }

		public void SetLookAtWeight(float weight) { }
		public void SetLookAtWeight(float weight, float bodyWeight) { }
		public void SetLookAtPosition(Vector3 lookAtPosition) { }
	}
}
