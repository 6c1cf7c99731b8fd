/*
 * Shows a trick's name and the joypad direction icons that match it. Rebuild compares the trick by
 * trickNo against each of twelve direction tricks held by GameProfile, one per image field. Every
 * image whose direction trick matches gets that trick's joypadIcon and is shown, and the rest are
 * hidden, so a trick matching none of the twelve shows no icon.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelInfoTrick : MonoBehaviour
{
    public Text     label;
    /// <summary>
    /// Each of these images is paired in Rebuild with the GameProfile trick of the same direction
    /// name.
    /// </summary>
    public Image    imageUp;
    public Image    imageUpRight;
    public Image    imageRight;
    public Image    imageDownRight;
    public Image    imageDown;
    public Image    imageDownLeft;
    public Image    imageLeft;
    public Image    imageUpLeft;
    public Image    imageUpThenUpLeft;
    public Image    imageUpThenUpRight;
    public Image    imageDownThenDownLeft;
    public Image    imageDownThenDownRight;

    //======================================================================================================
    //======================================================================================================
    //======================================================================================================
    public virtual void Clean()
    {
    }

    //======================================================================================================
    //======================================================================================================
    //======================================================================================================
    public virtual void Rebuild(TrickDefinition trick)
    {
        // The trick passed in must be non-null, since its name and trickNo are read directly.
        label.text = trick.itemName;

        GameProfile gameProfile = GameEngineSingleton<GameProfile>.Instance;

        // Each call sets a different image, so after Rebuild every image's visibility reflects
        // only this trick and none is left over from an earlier one.
        SetJoypadImage(trick, imageUp, gameProfile.trickUp);
        SetJoypadImage(trick, imageUpRight, gameProfile.trickUpRight);
        SetJoypadImage(trick, imageRight, gameProfile.trickRight);
        SetJoypadImage(trick, imageDownRight, gameProfile.trickDownRight);
        SetJoypadImage(trick, imageDown, gameProfile.trickDown);
        SetJoypadImage(trick, imageDownLeft, gameProfile.trickDownLeft);
        SetJoypadImage(trick, imageLeft, gameProfile.trickLeft);
        SetJoypadImage(trick, imageUpLeft, gameProfile.trickUpLeft);
        SetJoypadImage(trick, imageUpThenUpLeft, gameProfile.trickUpThenUpLeft);
        SetJoypadImage(trick, imageUpThenUpRight, gameProfile.trickUpThenUpRight);
        SetJoypadImage(trick, imageDownThenDownLeft, gameProfile.trickDownThenDownLeft);
        SetJoypadImage(trick, imageDownThenDownRight, gameProfile.trickDownThenDownRight);
    }

    //======================================================================================================
    //======================================================================================================
    //======================================================================================================
    void SetJoypadImage(TrickDefinition thisTrick, Image image, TrickDefinition trick)
    {
        // Matching is by trickNo rather than by reference, so an equal number on a different
        // TrickDefinition still counts as a match.
        if (thisTrick.trickNo == trick.trickNo)
        {
            // The sprite comes from GameProfile's direction trick, not from the trick being
            // displayed.
            image.sprite = trick.joypadIcon;
            image.gameObject.SetActive(true);
        }
        else
        {
            image.gameObject.SetActive(false);
        }
    }
}
