/*
 * When the animator enters this sub-state machine, it writes a random idle choice to
 * parameterName, drawn from states (0 if empty) or from a weighted pick for sad sticks.
 */
using UnityEngine;

public class IdleStateMachineBehaviour : StateMachineBehaviour {
   public string parameterName;
   public int[] states;

   public override void OnStateMachineEnter(Animator animator, int stateMachinePathHash) {
      Stick stick = animator.GetComponent<Stick>();
      if (stick != null && stick.isSad) {
         // Uses two separate draws. 25% give 1, and the rest split evenly, so 9 and 8 each get
         // 37.5%.
         int randomNumber = UnityEngine.Random.value < 0.25f ? 1 : UnityEngine.Random.value < 0.5f ? 9 : 8;
         animator.SetInteger(parameterName, randomNumber);
      }
      else {
         animator.SetInteger(parameterName, states.Length > 0 ? states[UnityEngine.Random.Range(0, states.Length)] : 0);
      }
   }
}
