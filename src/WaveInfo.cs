/*
 * Holds the settings for one wave: its number, the queue of spawn points whose count and order
 * decide the monkeys spawned, the delay before the first spawn and the seconds between spawns.
 */
using System.Collections.Generic;
using System.Collections;

public class WaveInfo
{
	public int waveNumber;
	public Queue<SpawnPoint> monkeyQueue;
	public float startDelay;
	public float spawnFrequency;
	
	public WaveInfo(int waveNumber, Queue<SpawnPoint> monkeyQueue, float startDelay, float spawnFrequency)
	{
		this.waveNumber = waveNumber;
		this.monkeyQueue = monkeyQueue;
		this.startDelay = startDelay;
		this.spawnFrequency = spawnFrequency;
	}
	
	/// <summary>
	/// Leaves monkeyQueue null; passing this to SetWave would throw.
	/// </summary>
	public WaveInfo(int waveNumber)
	{
		this.waveNumber = waveNumber;
	}
	
	/// <summary>
	/// Leaves every field at its default, so monkeyQueue is null here as well.
	/// </summary>
	public WaveInfo(){}
	public override string ToString ()
	{
		// monkeyQueue is printed through its own ToString, not as its entries.
		return string.Format ("[WaveInfo]\n" +
		                      "   public int waveNumber; = {0};\n" +
		                      "   public Queue monkeyQueue; = {1};\n" +
		                      "   public float startDelay; = {2};\n" +
		                      "   public float spawnFrequency; = {3};\n" ,
		                      waveNumber,
		                      monkeyQueue,
		                      startDelay,
		                      spawnFrequency);
	}

}
