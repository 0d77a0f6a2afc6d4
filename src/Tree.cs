/*
 * Drives one tree: each frame it hands the next WaveInfo from its stack to its SpawnGroup whenever
 * the current wave has ended, and it destroys itself once the animator reports the fall is over.
 * Kill starts that fall after shutting down both spawners.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Tree : MonoBehaviour {
	public Animator animator;
	public CoconutSpawner coconutSpawner;
	public SpawnGroup spawnGroup;
	/// <summary>
	/// A stack, so the most recently pushed wave runs first.
	/// </summary>
	public Stack<WaveInfo> waveInfo ;
	public event EventHandler<EventArgs> onDestroy;
	private bool isFalling;
	public float width
	{
		get
		{ 
			return transform.lossyScale.x * (transform
			           .FindChild("root")
			           .FindChild("Tree - Model")
			           .FindChild("Leaves")
			           .gameObject
			           .GetComponent<UIWidget>()
			           .width);
		}
	}

	/// <summary>
	/// Hides MonoBehaviour.enabled on this type and instead reads and writes both spawners; it
	/// reads true only when both are enabled.
	/// </summary>
	public bool enabled
	{
		get
		{
			return coconutSpawner.enabled && spawnGroup.enabled;
		}
		set
		{
			coconutSpawner.enabled = value;
			spawnGroup.enabled = value;
		}
	}

	private void Awake()
	{
		waveInfo = new Stack<WaveInfo>();
		coconutSpawner.tree = this;
	}
	
	private void OnDestroy()
	{
		// Subscribers receive null as the event args.
		if(this.onDestroy != null)
			onDestroy(this, null);
	}
	

	// Use this for initialization
	private void Start () 
	{
	
	}

	// Update is called once per frame
	private void Update () 
	{
		// automatically destroy gameobject when falling animation is done
		if (animator.GetBool("IsFalling") && animator.GetBool("HasFallen"))
		{
			Destroy(gameObject);
		}
		
		if(spawnGroup.waveEnded && waveInfo.Count > 0)
		{
			spawnGroup.SetWave(waveInfo.Pop());
		}
	}

	private void LateUpdate()
	{
	}
	
	public void SkipWave()
	{
		waveInfo.Clear();
		spawnGroup.EndWave();
		spawnGroup.DestroyAllSpawns();
	}

	public void Kill()
	{
		enabled = false;
		spawnGroup.DestroyAllSpawns();
		Destroy(spawnGroup.gameObject);
		
		isFalling = true;
		animator.SetBool("IsFalling", isFalling);
	}
	
	private void oniTweenUpdate(float value)
	{
	}
	
	private void oniTweenComplete()
	{
	}
}
