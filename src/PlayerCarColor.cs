/*
 * Fades the player car's material between its start body and decal colors and one of two targets.
 * The darker target is half the start colors, for shadow, and the brighter one is 1.5 times them,
 * for a helicopter light. Each fade is a coroutine that steps _Color and _DecalColor by a tenth of
 * the start color about every 0.01 s, until no channel is still short of its target, then snaps to
 * the exact target. ExitShadow and ExitHeliLight stop the matching show coroutine by name and
 * start the hide one, but only once the player's flag says the car has left. All four fades share
 * bodyMat and the two start colors, so those must be set before any fade runs.
 */
using System.Collections;
using UnityEngine;

public class PlayerCarColor : MonoBehaviour
{
    public static PlayerCarColor instance;

    /// <summary>
    /// Material whose _Color and _DecalColor are faded. ShowShadow waits until it is assigned; the
    /// other fades read it straight away.
    /// </summary>
    public Material bodyMat;

    /// <summary>
    /// Reference body color: every target and step size is derived from it.
    /// </summary>
    public Color bodyStartColor;

    public Color decalStartColor;

	void Awake ()
    {
        instance = this;
	}

    void OnDestroy()
    {
        instance = null;
        Destroy(gameObject.rigidbody);
        Destroy(gameObject.collider);
        Destroy(gameObject);
        Destroy(this);
    }

    /// <summary>
    /// Only acts when onShadow is already false. Stopping ShowShadow first keeps two coroutines
    /// from writing the material at once. StopCoroutine with a string only stops coroutines that
    /// were started with a string.
    /// </summary>
    public void ExitShadow()
    {
        if (!GameController.instance.playerObj.onShadow)
        {
            StopCoroutine("ShowShadow");
            StartCoroutine("HideShadow");
        }
    }

    /// <summary>
    /// Same pattern as ExitShadow, keyed on inHeliLight.
    /// </summary>
    public void ExitHeliLight()
    {
        if (!GameController.instance.playerObj.inHeliLight)
        {
            StopCoroutine("ShowHeliLight");
            StartCoroutine("HideHeliLight");
        }
    }

    /// <summary>
    /// Darkens toward half the start colors. With start red 0.8, the target is 0.4 and each step is
    /// 0.08, so the fade takes about five steps. Channels already at or below their target are left
    /// alone.
    /// </summary>
    private IEnumerator ShowShadow()
    {
        Color shadowColor = new Color(bodyStartColor.r * 0.5f, bodyStartColor.g * 0.5f, bodyStartColor.b * 0.5f);
        Color shadowDecal = new Color(decalStartColor.r * 0.5f, decalStartColor.g * 0.5f, decalStartColor.b * 0.5f);
        // Polls every 0.1 s until a material is assigned.
        while (bodyMat == null)
        {
            yield return new WaitForSeconds(0.1f);
        }
        // Running values are kept apart from the material, so each step subtracts from the last
        // value written.
        float tempR = bodyMat.color.r;
        float tempG = bodyMat.color.g;
        float tempB = bodyMat.color.b;
        float tempDecalR = bodyMat.GetColor("_DecalColor").r;
        float tempDecalG = bodyMat.GetColor("_DecalColor").g;
        float tempDecalB = bodyMat.GetColor("_DecalColor").b;
        // The loop continues while any channel is above its target. Each channel stops stepping on
        // its own once it gets there.
        while (bodyMat.color.r > shadowColor.r || bodyMat.color.g > shadowColor.g || bodyMat.color.b > shadowColor.b || bodyMat.GetColor("_DecalColor").r > shadowDecal.r || bodyMat.GetColor("_DecalColor").g > shadowDecal.g || bodyMat.GetColor("_DecalColor").b > shadowDecal.b)
        {
            if (bodyMat.color.r > shadowColor.r)
            {
                tempR -= bodyStartColor.r * 0.1f;
            }
            if (bodyMat.color.g > shadowColor.g)
            {
                tempG -= bodyStartColor.g * 0.1f;
            }
            if (bodyMat.color.b > shadowColor.b)
            {
                tempB -= bodyStartColor.b * 0.1f;
            }
            if (bodyMat.GetColor("_DecalColor").r > shadowDecal.r)
            {
                tempDecalR -= decalStartColor.r * 0.1f;
            }
            if (bodyMat.GetColor("_DecalColor").g > shadowDecal.g)
            {
                tempDecalG -= decalStartColor.g * 0.1f;
            }
            if (bodyMat.GetColor("_DecalColor").b > shadowDecal.b)
            {
                tempDecalB -= decalStartColor.b * 0.1f;
            }
            bodyMat.SetColor("_Color", new Color(tempR, tempG, tempB));
            bodyMat.SetColor("_DecalColor", new Color(tempDecalR, tempDecalG, tempDecalB));
            yield return new WaitForSeconds(0.01f);
        }
        // Snaps to the exact target, because fixed float steps can end past it.
        bodyMat.SetColor("_Color", shadowColor);
        bodyMat.SetColor("_DecalColor", shadowDecal);
        yield return null;
    }

    /// <summary>
    /// Brightens back to the start colors. For example, red climbs from 0.4 to 0.8 in steps of
    /// 0.08.
    /// </summary>
    private IEnumerator HideShadow()
    {
        float tempR = bodyMat.color.r;
        float tempG = bodyMat.color.g;
        float tempB = bodyMat.color.b;
        float tempDecalR = bodyMat.GetColor("_DecalColor").r;
        float tempDecalG = bodyMat.GetColor("_DecalColor").g;
        float tempDecalB = bodyMat.GetColor("_DecalColor").b;
        // The loop runs while any channel is still below its start value.
        while (bodyMat.color.r < bodyStartColor.r || bodyMat.color.g < bodyStartColor.g || bodyMat.color.b < bodyStartColor.b || bodyMat.GetColor("_DecalColor").r < decalStartColor.r || bodyMat.GetColor("_DecalColor").g < decalStartColor.g || bodyMat.GetColor("_DecalColor").b < decalStartColor.b)
        {
            if (bodyMat.color.r < bodyStartColor.r)
            {
                tempR += bodyStartColor.r * 0.1f;
            }
            if (bodyMat.color.g < bodyStartColor.g)
            {
                tempG += bodyStartColor.g * 0.1f;
            }
            if (bodyMat.color.b < bodyStartColor.b)
            {
                tempB += bodyStartColor.b * 0.1f;
            }
            if (bodyMat.GetColor("_DecalColor").r < decalStartColor.r)
            {
                tempDecalR += decalStartColor.r * 0.1f;
            }
            if (bodyMat.GetColor("_DecalColor").g < decalStartColor.g)
            {
                tempDecalG += decalStartColor.g * 0.1f;
            }
            if (bodyMat.GetColor("_DecalColor").b < decalStartColor.b)
            {
                tempDecalB += decalStartColor.b * 0.1f;
            }
            bodyMat.SetColor("_Color", new Color(tempR, tempG, tempB));
            bodyMat.SetColor("_DecalColor", new Color(tempDecalR, tempDecalG, tempDecalB));
            yield return new WaitForSeconds(0.01f);
        }
        // Snaps back to the exact start colors after any overshoot.
        bodyMat.SetColor("_Color", bodyStartColor);
        bodyMat.SetColor("_DecalColor", decalStartColor);
        yield return null;
    }

    /// <summary>
    /// Brightens toward 1.5 times the start colors. With start red 0.6, the target is 0.9 and each
    /// step is 0.06, about five steps. Color does not clamp, so targets above 1 are kept.
    /// </summary>
    private IEnumerator ShowHeliLight()
    {
        Color lightColor = new Color(bodyStartColor.r * 1.5f, bodyStartColor.g * 1.5f, bodyStartColor.b * 1.5f);
        Color lightDecal = new Color(decalStartColor.r * 1.5f, decalStartColor.g * 1.5f, decalStartColor.b * 1.5f);
        float tempR = bodyMat.color.r;
        float tempG = bodyMat.color.g;
        float tempB = bodyMat.color.b;
        float tempDecalR = bodyMat.GetColor("_DecalColor").r;
        float tempDecalG = bodyMat.GetColor("_DecalColor").g;
        float tempDecalB = bodyMat.GetColor("_DecalColor").b;
        // The loop runs while any channel is below its brightened target.
        while (bodyMat.color.r < lightColor.r || bodyMat.color.g < lightColor.g || bodyMat.color.b < lightColor.b || bodyMat.GetColor("_DecalColor").r < lightDecal.r || bodyMat.GetColor("_DecalColor").g < lightDecal.g || bodyMat.GetColor("_DecalColor").b < lightDecal.b)
        {
            if (bodyMat.color.r < lightColor.r)
            {
                tempR += bodyStartColor.r * 0.1f;
            }
            if (bodyMat.color.g < lightColor.g)
            {
                tempG += bodyStartColor.g * 0.1f;
            }
            if (bodyMat.color.b < lightColor.b)
            {
                tempB += bodyStartColor.b * 0.1f;
            }
            if (bodyMat.GetColor("_DecalColor").r < lightDecal.r)
            {
                tempDecalR += decalStartColor.r * 0.1f;
            }
            if (bodyMat.GetColor("_DecalColor").g < lightDecal.g)
            {
                tempDecalG += decalStartColor.g * 0.1f;
            }
            if (bodyMat.GetColor("_DecalColor").b < lightDecal.b)
            {
                tempDecalB += decalStartColor.b * 0.1f;
            }
            bodyMat.SetColor("_Color", new Color(tempR, tempG, tempB));
            bodyMat.SetColor("_DecalColor", new Color(tempDecalR, tempDecalG, tempDecalB));
            yield return new WaitForSeconds(0.01f);
        }
        bodyMat.SetColor("_Color", lightColor);
        bodyMat.SetColor("_DecalColor", lightDecal);
        yield return null;
    }

    /// <summary>
    /// Dims back down to the start colors after the helicopter light.
    /// </summary>
    private IEnumerator HideHeliLight()
    {
        float tempR = bodyMat.color.r;
        float tempG = bodyMat.color.g;
        float tempB = bodyMat.color.b;
        float tempDecalR = bodyMat.GetColor("_DecalColor").r;
        float tempDecalG = bodyMat.GetColor("_DecalColor").g;
        float tempDecalB = bodyMat.GetColor("_DecalColor").b;
        // The loop runs while any channel is still above its start value.
        while (bodyMat.color.r > bodyStartColor.r || bodyMat.color.g > bodyStartColor.g || bodyMat.color.b > bodyStartColor.b || bodyMat.GetColor("_DecalColor").r > decalStartColor.r || bodyMat.GetColor("_DecalColor").g > decalStartColor.g || bodyMat.GetColor("_DecalColor").b > decalStartColor.b)
        {
            if (bodyMat.color.r > bodyStartColor.r)
            {
                tempR -= bodyStartColor.r * 0.1f;
            }
            if (bodyMat.color.g > bodyStartColor.g)
            {
                tempG -= bodyStartColor.g * 0.1f;
            }
            if (bodyMat.color.b > bodyStartColor.b)
            {
                tempB -= bodyStartColor.b * 0.1f;
            }
            if (bodyMat.GetColor("_DecalColor").r > decalStartColor.r)
            {
                tempDecalR -= decalStartColor.r * 0.1f;
            }
            if (bodyMat.GetColor("_DecalColor").g > decalStartColor.g)
            {
                tempDecalG -= decalStartColor.g * 0.1f;
            }
            if (bodyMat.GetColor("_DecalColor").b > decalStartColor.b)
            {
                tempDecalB -= decalStartColor.b * 0.1f;
            }
            bodyMat.SetColor("_Color", new Color(tempR, tempG, tempB));
            bodyMat.SetColor("_DecalColor", new Color(tempDecalR, tempDecalG, tempDecalB));
            yield return new WaitForSeconds(0.01f);
        }
        bodyMat.SetColor("_Color", bodyStartColor);
        bodyMat.SetColor("_DecalColor", decalStartColor);
        // The inHeliLight flag is cleared only after the fade has finished.
        GameController.instance.playerObj.inHeliLight = false;
        yield return null;
    }

}
