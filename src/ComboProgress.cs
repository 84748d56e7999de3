/*
 * Starts the animation and freezes it at speed 0 so its clip can be posed by normalizedTime; Duba
 * rewinds it to the start.
 */
using UnityEngine;

public class ComboProgress : MonoBehaviour 
{
  public Animation cmbProgress;
  public string animClip;
  [Range(0f, 1f)]
  public float progressClip;
  public SpriteRenderer comboSprite;

	void Start () 
  {
    cmbProgress.Play();
    cmbProgress[animClip].speed = 0;
	}

  void Duba ()
  {
    cmbProgress[animClip].normalizedTime = 0f;
  }
}
