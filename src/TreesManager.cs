/*
 * Hides every assigned tree object in Awake, skipping empty array slots.
 */
using UnityEngine;

public class TreesManager : MonoBehaviour 
{
	public GameObject[] tree;

	void Awake()
	{
		for (int i = 0; i < tree.Length; i++)
		{
			if(tree[i])
			{
				tree[i].SetActive(false);
			}
		}
	}
}
