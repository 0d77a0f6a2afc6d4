/*
 * Runs waves of monkey spawns for one group. SetWave swaps in cloned spawn points from a WaveInfo
 * queue, Update counts down and calls Spawn each time the countdown expires, and Spawn places a
 * monkey on a free left or right side. Each monkey's own events are relayed through this group's
 * events with that monkey attached, and its death frees the side it took. A wave ends once as many
 * monkeys have spawned as the queue held, or when EndWave is called; waveEnded starts true, so
 * nothing spawns until SetWave runs.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class SpawnGroup : MonoBehaviour 
{
	public event EventHandler<MonkeyEvent> OnMonkeySpawn;
	public event EventHandler<MonkeyEvent> OnMonkeyDeath;
	public event EventHandler<MonkeyEvent> OnMonkeyGoalReached;
	public event EventHandler<MonkeyEvent> OnMonkeyStunBegin;
	public event EventHandler<MonkeyEvent> OnMonkeyStunEnd;

	public class MonkeyEvent : EventArgs
	{
		public Monkey monkey;
		public MonkeyEvent(Monkey monkey)
		{
			this.monkey = monkey;
		}
	}

	/// <summary>
	/// Each flag is set when a monkey takes that side and cleared by that monkey's OnDeath handler;
	/// while both are set, Spawn does nothing.
	/// </summary>
	private bool leftSpawnInUse;						/*!< Spawn point currently in use? */
	private bool rightSpawnInUse;						/*!< Spawn point currently in use? */
	/// <summary>
	/// Next entry of spawnPoints for Spawn to use; reset to 0 by ClearPreviousSpawnPoints.
	/// </summary>
	private int currentMonkeyQueueIndex;				/*!< Current index in monkey queue */

	/// <summary>
	/// Seconds left before the next spawn attempt; starts at delay and is reset to spawnFrequency
	/// on each attempt.
	/// </summary>
	private float countdown;
	public float spawnFrequency { get; protected set; }
	public float delay { get; protected set; }

	public int monkeyLimit { get; protected set; }
	public SpawnPoint[] spawnPoints { get; protected set; }	/*!< Array of possible spawns */
	public bool waveEnded { get; protected set; }
	public HashSet<Monkey> monkeys { get; protected set; }
	
	private void Awake() 
	{
		monkeys = new HashSet<Monkey>();
		waveEnded = true;
	}

	// Use this for initialization
	private void Start () 
	{
		spawnPoints = GetComponentsInChildren<SpawnPoint>();
		leftSpawnInUse = rightSpawnInUse = false;
		countdown = delay;
	}

	public void SetWave(WaveInfo waveInfo)
	{
		ClearPreviousSpawnPoints();

		spawnFrequency = waveInfo.spawnFrequency;
		delay = waveInfo.startDelay;
		countdown = delay;
		monkeyLimit = waveInfo.monkeyQueue.Count;
		waveEnded = false;


		// Rebuilt with one slot per queue entry, so spawns follow the queue's order; foreach reads
		// the queue without dequeuing it.
		spawnPoints = new SpawnPoint[waveInfo.monkeyQueue.Count];

		int i = 0;

		foreach(SpawnPoint spawn in waveInfo.monkeyQueue)
		{
			GameObject clone = Instantiate(spawn.gameObject);
			Vector3 previousScale = clone.transform.localScale;
			Vector3 previousPosition = clone.transform.localPosition;
			
			// Reparenting keeps the world transform, so the prefab's local scale and position are
			// put back afterwards to place the clone relative to this group.
			clone.transform.parent = this.transform;
			clone.transform.localScale = previousScale;
			clone.transform.localPosition = previousPosition;
			
			this.spawnPoints[i++] = clone.GetComponent<SpawnPoint>();
		}
	}

	private void ClearPreviousSpawnPoints()
	{
		currentMonkeyQueueIndex = 0;
		
		// An error from destroying any entry is logged and the loop goes on to the rest.
		for(int i = 0; i < spawnPoints.Length; i++)
		{	
			try 
			{
				Destroy(spawnPoints[i].gameObject);
			}
			catch(Exception e)
			{
				Debug.LogException(e);
			}
		}
	}
	
	protected void Update()
	{
		if(!enabled)
			return;

		if (!waveEnded)
		{
			// The countdown resets even when Spawn returns because both sides are taken, so the
			// next try waits a full spawnFrequency. With delay 2 and spawnFrequency 1.5, the first
			// spawn comes after about 2 seconds and later ones about 1.5 seconds apart.
			if(countdown <= 0)
			{
				countdown = spawnFrequency;
				Spawn();
			}
			else
			{
				countdown -= Time.deltaTime;
			}
		}
	}

	/// <summary>
	/// Gets the spawn index based off probability.
	/// </summary>
	/// <returns> Spawn index based off probability. </returns>
	private int GetSpawnIndex() 
	{
		// Walks the cumulative weights until the random value falls below the running sum, else
		// keeps the last index. With two Common points each adding 90/273 (about 0.33), 0.5 picks
		// index 1 and 0.8 also ends on index 1.
		int spawnIndex = spawnPoints.Length-1;
		double randomNumber = UnityEngine.Random.value;	
		double sum = 0;

		for(int i = 0; i < spawnPoints.Length; ++i) {
			sum += GetProbabilityWeight(spawnPoints[i].spawnProbability);

			if(randomNumber < sum) {
				spawnIndex = i;
				break;
			}
		}

		return spawnIndex;
	}

	/// <summary>
	/// Gets the probability weight of the specified spawn rarity.
	/// </summary>
	/// <returns>The probability weight for the specified rarity. </returns>
	/// <param name="rarity">The rarity level of the specified spawn point. </param>
	private float GetProbabilityWeight(SpawnPoint.SpawnRarity rarity)
	{
		float totalProbability = 273;
		
		switch(rarity){
		case SpawnPoint.SpawnRarity.Common:
			return 90/totalProbability;
			
		case SpawnPoint.SpawnRarity.Uncommon:
			return 53/totalProbability;
			
		case SpawnPoint.SpawnRarity.Rare:
			return 43/totalProbability;
			
		case SpawnPoint.SpawnRarity.Epic:
			return 26/totalProbability;
			
		case SpawnPoint.SpawnRarity.Legendary:
			return 15/totalProbability;
			
		case SpawnPoint.SpawnRarity.Mythical:
			return 7/totalProbability;
		}
		
		return 0;
	}

	public void DestroyAllSpawns()
	{
		foreach(Monkey monkey in monkeys)
		{
			Destroy(monkey.gameObject);
		}
	}

	private void onMonkeySpawn(Monkey monkey)
	{
		if(OnMonkeySpawn != null)
			OnMonkeySpawn(this, new MonkeyEvent(monkey)); 
	}

	private void onMonkeyDeath(Monkey monkey)
	{
		if(OnMonkeyDeath != null)
			OnMonkeyDeath(this, new MonkeyEvent(monkey)); 
	}
	
	private void onMonkeyGoalReached(Monkey monkey)
	{
		if(OnMonkeyGoalReached != null)
			OnMonkeyGoalReached(this, new MonkeyEvent(monkey)); 
	}

	private void onMonkeyStunBegin(Monkey monkey)
	{
		if(OnMonkeyStunBegin != null)
			OnMonkeyStunBegin(this, new MonkeyEvent(monkey)); 
	}
	
	private void onMonkeyStunEnd(Monkey monkey)
	{
		if(OnMonkeyStunEnd != null)
			OnMonkeyStunEnd(this, new MonkeyEvent(monkey)); 
	}

	/// <summary>
	/// Spawn a monkey from the current spawn point.
	/// </summary>
	public void Spawn() 
	{
		//	pick random side to spawn
		SpawnPoint.SpawnSide side = (SpawnPoint.SpawnSide) Mathf.RoundToInt (UnityEngine.Random.value + 1);
		// The entry is read before the both-sides check, but the index only advances when a monkey
		// is actually spawned.
		SpawnPoint pickedSpawnPoint = spawnPoints[currentMonkeyQueueIndex];

		if(leftSpawnInUse && rightSpawnInUse)
			return;

		currentMonkeyQueueIndex++;

		//	if there is already an object spawned on one side, swap spawn location
		if(side == SpawnPoint.SpawnSide.Left && leftSpawnInUse)
			side = SpawnPoint.SpawnSide.Right;

		// Runs after the left check, so a side just moved to Right stays there; both sides being
		// in use already returned above.
		if(side == SpawnPoint.SpawnSide.Right && rightSpawnInUse)
			side = SpawnPoint.SpawnSide.Left; 

		//	spawn object from spawn point
		GameObject clone = pickedSpawnPoint.Spawn(side);
		Monkey clonedMonkey = clone.GetComponent<Monkey>();

		// The handlers capture this monkey and its side, so each death frees exactly the side that
		// monkey took.
		clonedMonkey.OnSpawn += (object sender, EventArgs e) => {
			onMonkeySpawn(clonedMonkey);
		};
		clonedMonkey.OnDeath += (object sender, EventArgs e) => {
			onMonkeyDeath(clonedMonkey);
			monkeys.Remove(clonedMonkey);
			
			if(side == SpawnPoint.SpawnSide.Left)
				leftSpawnInUse = false;
			else
				rightSpawnInUse = false;
		};
		clonedMonkey.OnGoalReached += (object sender, EventArgs e) => {
			onMonkeyGoalReached(clonedMonkey);
		};
		clonedMonkey.OnStunBegin += (object sender, EventArgs e) => {
			onMonkeyStunBegin(clonedMonkey);
		};
		clonedMonkey.OnStunEnd += (object sender, EventArgs e) => {
			onMonkeyStunEnd(clonedMonkey);
		};

		monkeys.Add(clonedMonkey);
		
		if(side == SpawnPoint.SpawnSide.Left)
			leftSpawnInUse = true;
		else
			rightSpawnInUse = true;

		//	check monkey limit
		if(--monkeyLimit <= 0)
			waveEnded = true;
	}

	/// <summary>
	/// End the current wave.
	/// </summary>
	public void EndWave()
	{
		waveEnded = true;
	}
}
