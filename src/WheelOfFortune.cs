/*
 * Drives a prize wheel from configuration to payout. Configure fills the slices from a
 * PlayerAccountSpinConfiguration and picks the winning slice. PushClicked then plans a spin that
 * ends on that slice, and Update moves the wheel each frame through accelerate, run and brake
 * states while animating the pointer and its click sound. When the wheel stops, EndRotation calls
 * SpinDone, which shows the reward popup and asks a cloud script to grant the prize; GrantDone
 * runs when that call succeeds or fails. The stopping position and any overshoot carry over so
 * that the next spin starts from where the wheel actually rests.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WheelOfFortune : MonoBehaviour
{
    public MenuHeader menuHeader;
    public MenuWheelFortune menuWheel;
    public GameObject wheel;
    public WheelPie[] wheelPies;
    public GameObject stick;
    public Animator animatorGlow;
    public Animator animatorButtonGlow;
    public AudioClip audioCoin;
    public AudioClip audioBankNote;
    public AudioClip audioPremium;
    public Button buttonSpin;
    public Image imageSpin;
    public Sprite spriteCoins;
    public Sprite spriteCash;
    public Text labelPrice;
    public Text labelHeader;
    public Text labelHeaderSmall;
    public bool purchasePremiumSpin;

    public Image moneyImageLeft;
    public Image moneyImageRight;
    public Sprite moneySpriteLeftFree;
    public Sprite moneySpriteRightFree;
    public Sprite moneySpriteLeftPremium;
    public Sprite moneySpriteRightPremium;

    public RectTransform particlesPremium;

    /// <summary>
    /// Index of the slice the next spin must land on, taken from the configuration; lastSpinTarget
    /// is the slice the wheel last stopped on.
    /// </summary>
    private int spinTarget;
    private int lastSpinTarget;
    private float speed;
    private float maxSpeed;
    /// <summary>
    /// Speed above which the pointer stops following individual knobs and the knob sound stops
    /// being driven by knob contact.
    /// </summary>
    private const float kLoopSpeed = 300f;
    private const float kBrakeSpeedStart = 200f;
    private const float kBrakeSpeedEnd = 30f;
    private float brakeSpeed;
    private const float kPieAngle = 30f;
    private float rotationZ;
    private float rotationStick;
    private bool allowKnobSound;
    private float timeSinceLastKnobSound;
    /// <summary>
    /// Total degrees turned by the end of the last spin, measured as a positive value even though
    /// rotationZ decreases.
    /// </summary>
    private float lastEndRotation;
    private float destinationRotation;
    /// <summary>
    /// Degrees the braking phase will cover, computed ahead of time by CalculateSlowDown so braking
    /// can begin exactly that far before the destination.
    /// </summary>
    private float rotationNeededToSlowDown;
    /// <summary>
    /// How far the last spin went past its destination, subtracted from the next destination so the
    /// error does not build up. For example, a destination of 1560 and a stop at 1562.3 give 2.3.
    /// </summary>
    private float overRotation;

    private WheelState wheelState = WheelState.Idle;

    private float sinHelper;

    public AudioSource audioSourceKnob;
    public AudioSource audioSourceTurn;
    public AudioClip audioClipWin;
    public AudioClip audioPush;

    private int winCoins;
    private int winCash;
    private int invokeSteps;
    private int initialCoins;
    private int initialCash;
    private int currentCoins;
    private int currentCash;
    /// <summary>
    /// Fixed step of 1/60 s used in place of frame time, so the live braking in DoSlowDown repeats
    /// the simulated braking in CalculateSlowDown step for step.
    /// </summary>
    private float stepTime = 0.016666668f;
    /// <summary>
    /// Number of braking steps counted by CalculateSlowDown, then counted down by DoSlowDown.
    /// </summary>
    private int brakeSteps;

    bool spinIsPremium;
    public PlayerAccountSpinConfiguration spinConfiguration;

    /// <summary>
    /// granted becomes true once the cloud grant call returns either way; grantResult records
    /// whether it succeeded.
    /// </summary>
    bool granted;
    bool grantResult;

    /// <summary>
    /// Clears every slice label and type icon, then shows the store price of the spin product if
    /// the purchase system returns it.
    /// </summary>
    public void InitWheel()
    {
        WheelPie[] array = this.wheelPies;
        for (int i = 0; i < array.Length; i++)
        {
            WheelPie piece = array[i];
            piece.labelValue.text = string.Empty;
            piece.imageType.gameObject.SetActive(false);
        }
        GameEngineInAppPurchaseProduct productByIdentifier = GameEngineSingleton<GameEngineInAppPurchase>.Instance.GetProductByIdentifier("com.zendator.ssp.spin");
        if (productByIdentifier != null)
        {
            this.labelPrice.text = productByIdentifier.formattedPrice;
        }
    }

    /// <summary>
    /// Each frame advances the wheel by speed times the fixed step according to the current state.
    /// The pointer rotation and knob sound are updated even while the wheel is idle.
    /// </summary>
    private void Update()
    {
        timeSinceLastKnobSound += UnityEngine.Time.deltaTime;

        switch (wheelState)
        {
            case WheelState.Accelerating:
                // Accelerating adds 175 deg/s per step until maxSpeed. When the braking point has
                // already been reached, it switches straight to SlowDown.
                if (!CheckStartSlowDown())
                {
                    speed += 175f * stepTime;
                    if (speed >= maxSpeed)
                    {
                        speed = maxSpeed;
                        wheelState = WheelState.Running;
                    }
                }
                rotationZ -= speed * stepTime;
                break;
            case WheelState.Running:
                CheckStartSlowDown();
                rotationZ -= speed * stepTime;
                break;
            case WheelState.SlowDown:
                // After the planned braking steps run out, EndRotation is tried every frame and
                // only finishes once speed has dropped to zero or below.
                if (!DoSlowDown())
                {
                    EndRotation();
                }
                rotationZ -= speed * stepTime;
                break;
        }

        if (wheelState != WheelState.Idle)
        {
            wheel.transform.rotation = UnityEngine.Quaternion.Euler(new Vector3(0, 0, rotationZ));
        }

        if (wheelPies == null)
        {
            return;
        }

        // The angle is negated so that the 35 to 114 window below can be tested with positive
        // values.
        float angleToNearestPie = -GetAngleToNearestPie();
        // The fast-pointer threshold is 300 while running at full speed and 280 in the other
        // states, so the pointer switches back to following knobs slightly earlier while braking.
        float startSpeedForLooping = wheelState == WheelState.Running ? 300f : 280f;

        // Above the threshold the pointer oscillates on a sine wave between 48 degrees and a
        // speed-scaled upper bound, because single knob hits would be too frequent to show.
        if (speed > startSpeedForLooping)
        {
            sinHelper += stepTime;
            float speedForSin = GameEngineMath.ScaleValueWithSourceClamped(speed, startSpeedForLooping, 400f, 70f, 80f);
            float valueForSin = Mathf.Sin(sinHelper * speedForSin);

            float valueSourceMax = GameEngineMath.ScaleValueWithSourceClamped(speed, startSpeedForLooping, 400f, 65f, 75f);
            rotationStick = GameEngineMath.ScaleValueWithSource(valueForSin, -1f, 1f, 48f, valueSourceMax);
        }
        else if (angleToNearestPie > 35f && angleToNearestPie < 114f)
        {
            // Plays one click per knob contact. allowKnobSound is re-armed only after the pointer
            // leaves the contact window.
            if (speed < kLoopSpeed && allowKnobSound)
            {
                audioSourceKnob.Play();
                this.timeSinceLastKnobSound = 0f;
                this.allowKnobSound = false;
            }
            float valueSourceMin = GameEngineMath.ScaleValueWithSourceClamped(speed, 0f, kBrakeSpeedStart, 0f, 45f);
            float valueSourceMax2 = GameEngineMath.ScaleValueWithSourceClamped(speed, 0f, startSpeedForLooping, 60f, 65f);
            // Inside the contact window the pointer deflection is scaled from the knob angle, with
            // both bounds depending on the current speed.
            rotationStick = GameEngineMath.ScaleValueInvertedWithSource(angleToNearestPie, 35f, 114f, valueSourceMax2, valueSourceMin);
        }
        else
        {
            // Outside the window the pointer falls back toward 0 by a speed-dependent amount each
            // frame and is clamped there.
            float speed_ = GameEngineMath.ScaleValueInvertedWithSourceClamped(speed, 0f, 250f, 7.5f, 4.5f);
            rotationStick -= speed_;
            if (rotationStick < 0f)
            {
                rotationStick = 0f;
            }
            allowKnobSound = true;
        }

        // At looping speed the knob sound repeats on a timer every 0.075 s instead of on knob
        // contact.
        if (speed >= startSpeedForLooping && timeSinceLastKnobSound >= 0.075f)
        {
            audioSourceKnob.Play();
            this.timeSinceLastKnobSound = 0f;
            allowKnobSound = false;
        }

        audioSourceKnob.pitch = GameEngineMath.ScaleValueWithSourceClamped(speed, 0f, 300f, 1f, 1.025f);

        stick.transform.rotation = UnityEngine.Quaternion.Euler(new Vector3(0, 0, rotationStick));
    }

    /// <summary>
    /// Finds the slice knob closest to the pointer in world space and returns the angle from the
    /// pointer to that knob.
    /// </summary>
    private float GetAngleToNearestPie()
    {
        float distance = 100000f;
        GameObject nearestPie = null;

        foreach (var wheelPie in wheelPies)
        {
            float candidatePieDistance = Vector3.Distance(stick.transform.position, wheelPie.imageKnob.transform.position);
            if (candidatePieDistance < distance)
            {
                distance = candidatePieDistance;
                nearestPie = wheelPie.imageKnob.gameObject;
            }
        }

        return GameEngineMath.AngleFromToD(stick.transform.position, nearestPie.transform.position);
    }

    /// <summary>
    /// Returns the wheel to rotation 0 and clears the carried-over state, so the next destination
    /// is measured from slice 0.
    /// </summary>
    public void Reset()
    {
        rotationZ = 0f;
        lastEndRotation = 0f;
        lastSpinTarget = 0;
        speed = 0f;
        timeSinceLastKnobSound = 0f;
        overRotation = 0f;
        wheel.transform.rotation = UnityEngine.Quaternion.Euler(new Vector3(0, 0, rotationZ));
    }

    /// <summary>
    /// Applies a spin configuration. It resets the wheel, labels and colours one wheel slice per
    /// configured pie, stores the target slice and its prize, and sets up the header and button for
    /// either a spin that can start now or a premium spin that must be bought.
    /// </summary>
    public void Configure(PlayerAccountSpinConfiguration _spinConfiguration)
    {
        int i = 0;
        Reset();
        spinConfiguration = _spinConfiguration;

        if (spinConfiguration.Pies.Count == 0)
        {
            return;
        }

        bool errorShown = false;

        foreach (var pie in spinConfiguration.Pies)
        {
            // Configured pies beyond the number of wheel slices are skipped and reported only
            // once.
            if (i < wheelPies.Length)
            {
                wheelPies[i].labelValue.text = pie.Value.ToString("N0");
                wheelPies[i].imageType.gameObject.SetActive(true);
                // Type "CN" shows the coin sprite and "CA" the cash sprite. Other types keep
                // whatever sprite the slice already had.
                if (pie.Type == "CN")
                {
                    wheelPies[i].imageType.sprite = spriteCoins;
                }
                if (pie.Type == "CA")
                {
                    wheelPies[i].imageType.sprite = spriteCash;
                }

                if (this.spinConfiguration.Premium)
                {
                    wheelPies[i].SetPremiumColor();
                }
                else
                {
                    wheelPies[i].SetOriginalColor();
                }
                i++;
            }
            else
            {
                if (!errorShown)
                {
                    Debug.LogError("Invalid spin configuration, index: " + i + " wheelPies: " + wheelPies.Length + " configurationPies: " + spinConfiguration.Pies.Count + " premium: " + this.spinConfiguration.Premium);
                    errorShown = true;
                }
            }
        }

        spinTarget = spinConfiguration.Target;

        // Only the target pie's value is paid out, as coins or as cash depending on its type.
        winCoins = 0;
        winCash = 0;

        if (spinConfiguration.Pies[spinConfiguration.Target].Type == "CN")
        {
            winCoins = spinConfiguration.Pies[spinConfiguration.Target].Value;
        }
        else if (spinConfiguration.Pies[spinConfiguration.Target].Type == "CA")
        {
            winCash = spinConfiguration.Pies[spinConfiguration.Target].Value;
        }

        labelHeaderSmall.text = string.Empty;

        if (spinConfiguration.CanSpin)
        {
            animatorButtonGlow.Play("Glow");
            buttonSpin.interactable = true;
            imageSpin.gameObject.SetActive(false);
            this.labelPrice.gameObject.SetActive(false);
            if (spinConfiguration.Premium)
            {
                this.labelHeader.text = "高级旋转";

                this.moneyImageLeft.sprite = this.moneySpriteLeftPremium;
                this.moneyImageRight.sprite = this.moneySpriteRightPremium;

                particlesPremium.gameObject.SetActive(true);
            }
            else
            {
                this.labelHeader.text = "自由旋转";
                this.labelHeaderSmall.text = "新自由旋转日报";

                this.moneyImageLeft.sprite = this.moneySpriteLeftFree;
                this.moneyImageRight.sprite = this.moneySpriteRightFree;

                particlesPremium.gameObject.SetActive(false);
            }
            // Clearing this flag makes the spin button start a spin instead of opening the
            // purchase.
            purchasePremiumSpin = false;

            menuWheel.menuHeader.FadeOutPanel(1f);
        }
        else
        {
            animatorButtonGlow.Play("Glow");
            labelPrice.gameObject.SetActive(true);
            buttonSpin.interactable = true;
            imageSpin.gameObject.SetActive(false);
            this.labelHeader.text = "获得高级旋转";
            this.labelHeaderSmall.text = "更高的价格";
            // With no spin available, the spin button opens the premium purchase through
            // PushClicked.
            purchasePremiumSpin = true;

            this.moneyImageLeft.sprite = this.moneySpriteLeftPremium;
            this.moneyImageRight.sprite = this.moneySpriteRightPremium;

            iTween.PunchScale(this.moneyImageLeft.gameObject, new Vector3(1f, 0f, 0f), 2f);
            iTween.PunchScale(this.moneyImageRight.gameObject, new Vector3(1f, 0f, 0f), 2f);
            particlesPremium.gameObject.SetActive(true);
            GameEngineSingleton<GameEngineAudio>.Instance.PlayOneShot(this.audioPremium, false);
            menuWheel.menuHeader.FadeInPanel(1f);
        }
    }

    /// <summary>
    /// Starts a spin, but only from Idle. If a purchase is pending, it forwards to the purchase
    /// instead. It plans the braking distance and destination before the state changes to
    /// Accelerating.
    /// </summary>
    public void PushClicked(bool spinAfterAbortClicked = false)
    {
        if (this.wheelState != WheelState.Idle)
        {
            return;
        }

        if (purchasePremiumSpin)
        {
            menuWheel.PurchasePremiumSpin();
            return;
        }

        particlesPremium.gameObject.SetActive(false);

        menuWheel.lastSpinWasFreeSpin = !spinConfiguration.Premium;
        this.brakeSpeed = kBrakeSpeedStart;
        menuHeader.FadeOutPanel(1);
        sinHelper = 0f;

        GameEngineSingleton<GameEngineAudio>.Instance.PlayOneShot(audioPush, false);
        // maxSpeed is chosen at random between 450 and 550. CalculateSlowDown uses it right away,
        // so braking starts from exactly this speed.
        this.maxSpeed = Random.Range(450, 550);
        this.rotationNeededToSlowDown = CalculateSlowDown();
        audioSourceTurn.Play();
        this.speed = 1;
        wheelState = WheelState.Accelerating;

        // The slice offset wraps around the 12 slices. For example, going from slice 10 to slice 2
        // gives -8, then 4, so extra is 4 * 30 + 1440 = 1560: four full turns plus 120 degrees.
        int total = 12;
        int pieDif = spinTarget - lastSpinTarget;
        if (pieDif < 0f)
        {
            pieDif = total + pieDif;
        }
        float extra = pieDif * kPieAngle + 1440f; 

        // The random offset of up to 9 degrees is less than half of a 30-degree slice, so the
        // wheel still stops on the target slice.
        destinationRotation = lastEndRotation + extra - overRotation + Random.Range(-9f, 9f);
        lastSpinTarget = spinTarget;
        animatorGlow.Play("Glow");
        animatorButtonGlow.CrossFade("Default", 0.3f);
        // The back button stays disabled until GrantDone runs.
        menuWheel.buttonBack.interactable = false;
        buttonSpin.interactable = false;
        imageSpin.gameObject.SetActive(true);

        spinIsPremium = spinConfiguration.Premium;
    }

    /// <summary>
    /// Halts the wheel and its sounds immediately without running SpinDone or any payout.
    /// </summary>
    public void Stop()
    {
        audioSourceKnob.Stop();
        audioSourceTurn.Stop();
        this.speed = 0f;
        this.wheelState = WheelState.Idle;
    }

    /// <summary>
    /// Shows the result and asks for the grant. The popup's close callback shows a spinner only if
    /// the grant call has not returned yet.
    /// </summary>
    public void SpinDone()
    {
        animatorGlow.Play("Glow");
        menuHeader.FadeInPanel(1);

        invokeSteps = 0;
        initialCoins = GameEngineSingleton<PlayerAccount>.Instance.userProfile.coins;
        Debug.Log("initialCoins：" + initialCoins);
        currentCoins = initialCoins;
        Debug.Log("CurrentCoins：" + currentCoins);

        initialCash = GameEngineSingleton<PlayerAccount>.Instance.userProfile.cash;
        Debug.Log("initialCash：" + initialCash);
        currentCash = initialCash;
        Debug.Log("CurrentCash：" + currentCash);

        menuWheel.menuManager.PushMenu(menuWheel.menuManager.menuRewardPopup, null, null, null, () =>
        {
            if (!granted)
            {
                menuWheel.ShowSpinner();
            }
        });

        menuWheel.menuManager.menuRewardPopup.labelTitle.text = "你赢了!";
        menuWheel.menuManager.menuRewardPopup.labelDescription.text = "祝贺你取得胜利!";

        if (winCoins > 0)
        {
            menuWheel.menuManager.menuRewardPopup.ShowVirtualCurrency("CN", (uint)winCoins);
        }
        if (winCash > 0)
        {
            menuWheel.menuManager.menuRewardPopup.ShowVirtualCurrency("CA", (uint)winCash);
        }

        // Reset before the cloud call so that the popup callback can tell whether this spin's
        // grant has finished.
        granted = false;

        GameEngineSingleton<PlayerAccount>.Instance.ExecuteCloudScript("RewardSpin", new Dictionary<string, object>() { { "Reward", true }, { "Premium", spinIsPremium }, { "Coins", winCoins }, { "Cash", winCash } }, (result, resultArguments) =>
        {
            // When the result includes a "Spins" entry, it is passed to the account so the next
            // spin's configuration is updated.
            if (resultArguments.ContainsKey("Spins"))
            {
                GameEngineSingleton<PlayerAccount>.Instance.SpinGotConfiguration(resultArguments["Spins"].ToString());
            }
            granted = true;
            grantResult = true;
            GrantDone();
        }, (error) =>
        {
            granted = true;
            grantResult = false;
            GrantDone();
        });
    }

    /// <summary>
    /// Hides the spinner and re-enables the back button. It refreshes the available spin only when
    /// the grant succeeded.
    /// </summary>
    public void GrantDone()
    {
        menuWheel.HideSpinner();
        menuWheel.buttonBack.interactable = true;
        if (grantResult)
        {
            menuWheel.UpdateAvailableSpin();
        }
    }

    /// <summary>
    /// Simulates braking from maxSpeed with the same per-step rules as DoSlowDown and returns the
    /// degrees covered, counting steps in brakeSteps. For example, at maxSpeed 500 the first step
    /// gives speed 496.67 and brake rate 199.25. The brake rate falls by 0.75 per step down to its
    /// floor of 30.
    /// </summary>
    float CalculateSlowDown()
    {
        float speed = maxSpeed;
        float rotation = 0f;
        float brakeSpeed = kBrakeSpeedStart;

        brakeSteps = 0;
        do
        {
            speed -= brakeSpeed * stepTime;

            if (speed > 45f)
            {
                brakeSpeed -= 0.75f;
            }
            else
            {
                brakeSpeed -= 1.05f;
            }

            if (brakeSpeed <= kBrakeSpeedEnd)
            {
                brakeSpeed = kBrakeSpeedEnd;
            }

            ++brakeSteps;

            // The step in which speed crosses zero is counted in brakeSteps but adds no rotation.
            if (speed > 0)
            {
                rotation += speed * stepTime;
            }
        } while (speed > 0);

        return rotation;
    }

    /// <summary>
    /// One live braking step that matches the simulation. It returns false once the counted steps
    /// are used up.
    /// </summary>
    bool DoSlowDown()
    {
        speed -= brakeSpeed * stepTime;

        // Below 45 deg/s the brake rate shrinks faster, by 1.05 per step, down to the
        // kBrakeSpeedEnd floor.
        if (speed > 45f)
        {
            brakeSpeed -= 0.75f;
        }
        else
        {
            brakeSpeed -= 1.05f;
        }

        if (brakeSpeed <= kBrakeSpeedEnd)
        {
            brakeSpeed = kBrakeSpeedEnd;
        }

        --brakeSteps;

        return brakeSteps > 0;
    }

    /// <summary>
    /// Once the wheel has turned far enough that only the precomputed braking distance remains, it
    /// snaps rotationZ to that exact point and resets speed to maxSpeed. That way the live braking
    /// starts from the same state the simulation assumed.
    /// </summary>
    bool CheckStartSlowDown()
    {
        if (Mathf.Abs(rotationZ) >= destinationRotation - rotationNeededToSlowDown)
        {
            rotationZ = -(destinationRotation - rotationNeededToSlowDown);
            speed = maxSpeed;
            DoSlowDown();
            wheelState = WheelState.SlowDown;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Finishes the spin only when speed has reached zero. It records the actual end rotation and
    /// the overshoot for the next spin, then starts the payout.
    /// </summary>
    void EndRotation()
    {
        if (speed <= 0f)
        {
            speed = 0f;
            wheelState = WheelState.Idle;
            this.audioSourceTurn.Stop();
            GameEngineSingleton<GameEngineAudio>.Instance.PlayOneShot(this.audioClipWin, false);
            lastEndRotation = Mathf.Abs(rotationZ);

            overRotation = lastEndRotation - destinationRotation;

            this.SpinDone();
        }
    }

    /// <summary>
    /// Normal order is Idle, Accelerating, Running, SlowDown and back to Idle. Accelerating can
    /// also go straight to SlowDown.
    /// </summary>
    public enum WheelState
    {
        Accelerating,
        SlowDown,
        Running,
        Idle,
    }
}
