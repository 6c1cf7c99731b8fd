/*
 * Entries in the reward popup list. A node either plays a delayed UnlockNode animation or is shown
 * at once with a particle burst. The currency subclass rebuilds its label every frame from amount,
 * currency code and an animatable factor until the animation ends, and picks the particle system
 * matching the currency.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GameEngineRewardPopupNode : MonoBehaviour
{
	public Image image;
	public Text label;
	public CanvasGroup panelContent;
	/// <summary>
	/// Set by AnimationDone; currency nodes stop refreshing their label once it is true.
	/// </summary>
	public bool animationEnded;

	[SerializeField]
	protected ParticleSystem particleSystem;

	public virtual void Awake()
	{
		// Emission stays off until a reveal, so no particles appear while the node waits for its
		// turn.
		if (particleSystem != null)
		{
			particleSystem.enableEmission = false;
		}
	}

	/// <summary>
	/// Hides the content and schedules the UnlockNode animator state after delay seconds; an
	/// Animator component must be present.
	/// </summary>
	public void Animate(float delay)
	{
		Invoke("StartAnimation", delay);
		panelContent.alpha = 0;
		GetComponent<Animator>().enabled = true;
	}

	/// <summary>
	/// Non-animated path: content shown at once, the animator disabled so it can't override alpha,
	/// then particles and optional audio played immediately.
	/// </summary>
	public virtual void Show()
	{
		panelContent.alpha = 1;
		GetComponent<Animator>().enabled = false;
		PlayRevealAnimation();
		var audio = GetComponent<GameEnginePlayAudioAnimationEvent>();
        if (audio != null)
        {
        	audio.PlayAudioAnimationEvent();
        }
	}

	public void StartAnimation()
	{
		GetComponent<Animator>().Play("UnlockNode");
	}

	public void PlayRevealAnimation()
	{
		// particleSystem must be assigned here; currency nodes set it in Set.
		particleSystem.gameObject.SetActive(true);
		particleSystem.Stop();
		particleSystem.enableEmission = true;
		particleSystem.Play();
	}

	public void AnimationDone()
	{
		animationEnded = true;
	}
}

/// <summary>
/// Runs in edit mode too, so Update refreshes the label in the editor.
/// </summary>
[ExecuteInEditMode]
public class GameEngineRewardPopupNodeCurrency : GameEngineRewardPopupNode
{
	[SerializeField]
	private ParticleSystem particleSystemCoin;

	[SerializeField]
	private ParticleSystem particleSystemCash;

	[SerializeField]
	private ParticleSystem particleSystemSpark;

	public float factor;
	/// <summary>
	/// These defaults apply only until SetCurrency is called.
	/// </summary>
	public uint amount = 100000;
	public string currency = "CN";

	public override void Awake()
	{
		base.Awake();
		animationEnded = false;
		particleSystemCoin.enableEmission = false;
		particleSystemCash.enableEmission = false;
		particleSystemSpark.enableEmission = false;
	}

	public void SetCurrency(uint _amount, string _currency)
	{
		amount = _amount;
		currency = _currency;
	}

	public void SetAddCash()
    {
    	SetCurrency(1000, "CA");
    	Debug.Log("333333333333333333333");
    }

	public void Update()
	{
		if (!animationEnded)
		{
			Set();
		}
	}

	public override void Show()
	{
		factor = 1;
		// Set runs before base.Show so the label is final and the matching particle system is
		// chosen before PlayRevealAnimation uses it.
		Set();

		base.Show();
	}

	public void Set()
	{
		// Shows amount scaled by factor, at least 1: amount 500 with factor 0.3 shows 150. The
		// coin plural is chosen from the full amount, not the shown value.
		int amount_ = (int)(amount * factor);
		if (amount_ < 1)
		{
			amount_ = 1;
		}

		label.text = string.Empty + amount_;

		// Also selects the reveal particles: coin for CN, cash for CA, spark for any other code.
		switch (currency)
		{
			case "CN":
				particleSystem = particleSystemCoin;
				label.text += " Coin";
				if (amount > 1)
				{
					label.text += "s";
				}

				break;
			case "CA":
				particleSystem = particleSystemCash;
				label.text += " Cash";
				break;
			default:
				particleSystem = particleSystemSpark;
				label.text += " " + currency;
				break;
		}
	}
}
