/*
 * Converts a game time in seconds to minutes: exact below 180 s (90 → 1.5), rounded below 2940 s,
 * and otherwise capped at 49.
 */
using UnityEngine;

public class SwrveDataTransform
{
    public static float GameTime(float gameTime)
    {
        float ret = 0;
        if (gameTime < 180f)
        {
            ret = gameTime/60f;
        }
        else if (gameTime < 2940f)
        {
            ret = Mathf.RoundToInt(gameTime/60f);
        }
        else
        {
            ret = 49;
        }
        return ret;
    }
}
