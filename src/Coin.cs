/*
 * Spins each coin through a coroutine and destroys it once the player's collider is more than 14
 * units past it along x. While the magnet boost is on, a coin inside magnetRadius follows the
 * player, and one close enough is handed to the player's CollectCoin. CoinCollected stops the
 * spin, detaches and shows the particles, plays a sound chosen by the Fuel tag, and runs a
 * shrink-and-rise animation that destroys the coin.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Coin : MonoBehaviour
{
	public Transform tr;
	public GameObject particles;
	public bool collected;
	public bool follow;
	public Vector3 playerPosition;
	public bool magnetAvailable;
	public float distance;
	public float startSpeed = 40f;
	
	private void Start ()
	{
		tr = transform;
		// Started by name so that StopCoroutine with the same string can stop it.
		StartCoroutine("RotateCoin");
	}
	
	private void Update ()
	{
		// Only magnet-enabled coins move, and only while the boost is on and before collection.
		if(!magnetAvailable || !GameController.instance.coinMagnetBoost || collected)
		{return;}
		
		distance = Vector3.Distance(tr.position, GameController.instance.playerObj.transform.position);

		// The pickup range grows with car speed: at speed 190 it is 3.5 units.
		if(distance < 2.5f + GameController.instance.playerObj.currentSpeed/190 && magnetAvailable)
		{
			GameController.instance.playerObj.CollectCoin(gameObject);
		}
		
		if(GameController.instance.coinMagnetBoost && Vector3.Distance(tr.position, GameController.instance.playerObj.transform.position) < BoostsData.instance.magnetRadius && !follow)
		{
			follow = true;
			StopCoroutine("RotateCoin");
		}
		
		if(follow)
		{
			// The coin keeps its own height and is never left behind the player along x.
			playerPosition = new Vector3(GameController.instance.playerObj.transform.position.x, tr.position.y, GameController.instance.playerObj.transform.position.z);
			
			tr.position = Vector3.MoveTowards(tr.position, playerPosition, Time.deltaTime*startSpeed);
			
			if(tr.position.x < GameController.instance.playerObj.transform.position.x)
			{
				tr.position = new Vector3(GameController.instance.playerObj.transform.position.x, tr.position.y, tr.position.z);
			}
			
			// The follow speed increases every frame by currentSpeed divided by 30, so fast cars
			// pull coins in quicker.
			startSpeed += GameController.instance.playerObj.currentSpeed/30;
		}
	}
	
	private IEnumerator RotateCoin()
	{
		while(true)
		{
			tr.Rotate(Vector3.up, 2);
			
			if(GameController.instance.playerObj != null)
			{
				float xDelta = GameController.instance.playerObj.carCollider.bounds.min.x - tr.position.x;
				
				if(xDelta-4 > 10f)
				{
					GameController.instance.coinMissed = true;
					Destroy(gameObject);
				}	
			}
						
			yield return new WaitForSeconds(0.01f);
		}
	}
	
	public void CoinCollected()
	{
		follow = false;
		collected = true;
		
		StopCoroutine("RotateCoin");
		
		if(particles != null)
		{
			particles.SetActive(true);
			// Detaching stops the particles from shrinking along with the coin during the collect
			// animation.
			particles.transform.parent = null;
		}

        StartCoroutine("CollectCoin");

		if(gameObject.tag != "Fuel")
		{
			SoundManager.instance.PlayCoinCollectSound();
		}
		else
		{
			SoundManager.instance.PlayFuelSound();
		}
	}
	
	private IEnumerator CollectCoin()
	{
        // Scale shrinks by 0.9 per step, so from a scale of 1 it takes 29 steps to fall to 0.05 or
        // below, rising 0.4 in the coin's own up direction each step.
        while (tr.localScale.x > 0.05)
        {
        	tr.Rotate(Vector3.up, 14);
            tr.Translate(Vector3.up * 0.4f);
            tr.localScale = new Vector3(tr.localScale.x * 0.9f, tr.localScale.y * 0.9f, tr.localScale.z * 0.9f);
            yield return new WaitForSeconds(0.01f);
        }
        yield return null;
        Destroy(particles);
        Destroy(gameObject);
	}
}
