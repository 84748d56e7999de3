/*
 * Fills a two-row boss race scoreboard with player and boss scores, avatars and rank labels,
 * refreshing it whenever the object is enabled. Show reads the boss value from BossRace and the
 * player value from the first entry of ConditionsChecker; when endGame is set it compares the
 * final values itself, otherwise it follows the BossRace draw and leader flags. Nothing changes
 * while BossRace.instance is null.
 */
using UnityEngine;
using System;

public class BossRaceInteface : MonoBehaviour {

	public TextMesh score1;
	public TextMesh score2;
	public TextMesh[] stageReqShort;
	public TextMesh[] placeText;
	public SpriteRenderer avatar1;
	public SpriteRenderer avatar2;

	public bool endGame = false;
	private int bossValue;
	private int playerValue;

	void Start () {

	}

    private void OnEnable()
    {
        Show();
    }

	public void Show()
	{
		if(BossRace.instance != null)
		{

			// Example: player 500 and boss 300 puts the player on row 1 marked "1." and the boss
			// on row 2 marked "2."; at 400 each both rows show "1." and the boss takes row 1.
			if(endGame)
			{
				bossValue = BossRace.instance.bossEndValue;
				playerValue =ConditionsChecker.instance.currentValue[0];
				if(bossValue == playerValue)
				{
					placeText[0].text="1.";
					placeText[1].text="1.";
				}
				else
				{
					placeText[0].text="1.";
					placeText[1].text="2.";
				}

				if(playerValue > bossValue)
				{
					score2.text = Global.NumbersDivider(bossValue);
					score1.text =  Global.NumbersDivider(playerValue);

					avatar2.sprite = SpritesContainer.instance.bossAvatar;
					avatar1.sprite = SpritesContainer.instance.playerAvatar;
				}
				else
				{
					score2.text = Global.NumbersDivider(playerValue);
					score1.text =  Global.NumbersDivider(bossValue);

					avatar1.sprite = SpritesContainer.instance.bossAvatar;
					avatar2.sprite = SpritesContainer.instance.playerAvatar;
				}

			}
			else
			{
				bossValue = Convert.ToInt32(BossRace.instance.currentBossValue);
				playerValue =ConditionsChecker.instance.currentValue[0];
				if(BossRace.instance.positionsDraw)
				{
					placeText[0].text="1.";
					placeText[1].text="1.";
				}
				else
				{
					placeText[0].text="1.";
					placeText[1].text="2.";
				}

				if(BossRace.instance.playerFirst)
				{
					score2.text = Global.NumbersDivider(bossValue);
					score1.text =  Global.NumbersDivider(playerValue);

					avatar2.sprite = SpritesContainer.instance.bossAvatar;
					avatar1.sprite = SpritesContainer.instance.playerAvatar;
				}
				else
				{
					score2.text = Global.NumbersDivider(playerValue);
					score1.text =  Global.NumbersDivider(bossValue);

					avatar1.sprite = SpritesContainer.instance.bossAvatar;
					avatar2.sprite =SpritesContainer.instance.playerAvatar;
				}
			}

			// Every short requirement label shows the first condition's text.
			for(int i =0; i<stageReqShort.Length; i++)
			{
				stageReqShort[i].text=ConditionsChecker.instance.conditionShortText[0];
			}
		}
	}
}
