/*
 * Fills the daily bonus result display once, in Start, from Constants.DAILY_INFO, and does nothing
 * when no info is stored. A type of 0 is a ticket prize: every image shows the ticket sprite and
 * the prize is amount times multiplier. Any other type treats amount as a booster index and shows
 * a duration in minutes.
 */
using LanlaTix;
using UnityEngine;
using TALNETRO;

public class DailyBonusInfo : MonoBehaviour {
    public Animator animator;
    public Sprite ticket;
    public Sprite boosterSuper;
    public Sprite boosterMega;
    public Sprite boosterEpic;

    public SpriteRenderer[] bonusImages;

    public TextMesh bonusText;
    public TextMesh multiplyText;
    public TextMesh prizeText;

    private void Start() {
        if (Constants.DAILY_INFO.HasValue) {
            var dailyInfo = Constants.DAILY_INFO.Value;
            if (dailyInfo.type == 0) {
                // For example, amount 1000 and multiplier 3 give a prize value of 3000, while
                // bonusText keeps the base 1000.
                var value = dailyInfo.amount * dailyInfo.multiplier;
                for (var i = 0; i < bonusImages.Length; i++) {
                    bonusImages[i].sprite = ticket;
                }

                bonusText.text = dailyInfo.amount.AddCommas();
                multiplyText.text = dailyInfo.multiplier + "x";
                prizeText.text = value.AddCommas();
            }
            else {
                // The booster base is a fixed 5 minutes scaled by the multiplier, so a multiplier
                // of 2 shows "10 mins".
                var value = 5 * dailyInfo.multiplier;
                for (var i = 0; i < bonusImages.Length; i++) {
                    var index = dailyInfo.amount;
                    // Amounts 2, 3 and 4 select Super, Mega and Epic; any other amount leaves the
                    // sprites as they were. The index never changes inside the loop, so every
                    // image gets the same sprite.
                    if (index >= 2 && index <= 4) {
                        switch (index - 2) {
                            case 0:
                                bonusImages[i].sprite = boosterSuper;
                                break;
                            case 1:
                                bonusImages[i].sprite = boosterMega;
                                break;
                            case 2:
                                bonusImages[i].sprite = boosterEpic;
                                break;
                        }
                    }
                }

                bonusText.text = "5 mins";
                multiplyText.text = dailyInfo.multiplier + "x";
                // The singular " min" is used only when value is exactly 1.
                var minuteType = value == 1 ? " min" : " mins";
                prizeText.text = value + minuteType;
            }
        }
    }
}
