/*
 * Plays a random taunt on the child Animator every few seconds, using the animation index of a
 * randomly chosen chat definition from the game profile.
 */
using UnityEngine;

public class TauntSimulator : MonoBehaviour
{
	public float nextAnimation = 0;

	void Start()
	{
		// Integer Random.Range excludes the upper bound, so the delay is 3, 4 or 5 seconds.
		nextAnimation = Random.Range(3, 6);
	}
	
	void Update()
	{
		nextAnimation -= Time.deltaTime;
		if (nextAnimation < 0)
		{
			nextAnimation = Random.Range(3, 6);
			int chatDefinitionIndex = 0;
			// Index zero counts as no animation, so drawing repeats until a definition with a
			// nonzero index comes up.
			do
			{
				chatDefinitionIndex = GameEngineSingleton<GameProfile>.Instance.chatDefinitions[Random.Range(0, GameEngineSingleton<GameProfile>.Instance.chatDefinitions.Count)].animationIndex;
			}
			while (chatDefinitionIndex == 0);
        	GetComponentInChildren<Animator>().SetInteger ("TauntAnimation", chatDefinitionIndex);
			GetComponentInChildren<Animator>().SetTrigger ("Taunt");
		}
	}
}
