/*
 * Holds inspector-assigned sprites for skills, tiers, avatars and store graphics behind a static
 * instance, which Start sets and keeps across scene loads.
 */
using UnityEngine;

public class SpritesContainer : MonoBehaviour
{
    public static SpritesContainer instance;

    public Sprite emptySkill;
    public Sprite pointsMultiplier;
    public Sprite reducedSlowDown;
    public Sprite easyNearMiss;
    public Sprite headStart;
    public Sprite cashMultiplier;
    public Sprite moreStars;
    public Sprite easyCombo;
    public Sprite extraLife;
    public Sprite moreCoins;
    public Sprite extraTime;
    public Sprite unknownSkill;

    public Sprite emptyRound;

    public Sprite[] tier;

    public Sprite playerAvatar;
    public Sprite bossAvatar;

    public Sprite[] storeGraphic;

    void Start ()
    {
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    void OnDestroy()
    {
        // Clearing the static reference makes instance read null once this container is destroyed.
        instance = null;
        Destroy(gameObject.rigidbody);
        Destroy(gameObject.collider);
        Destroy(gameObject);
        Destroy(this);
    }


}
