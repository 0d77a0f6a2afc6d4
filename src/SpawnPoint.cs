/*
 * Describes one spawnable prefab with a rarity and two anchor transforms; Spawn instantiates the
 * prefab at the chosen side's anchor as that anchor's child.
 */
using UnityEngine;

public class SpawnPoint : MonoBehaviour
{
	public enum SpawnSide
	{
		None = 0,
		Left = 1,
		Right = 2
	}
	
	public enum SpawnRarity
	{
		Common = 0,						//	90/273	-	common
		Uncommon = 1,					//	53/273
		Rare = 2,						//	43/273
		Epic = 3,						//	26/273
		Legendary = 4,					//	15/273
		Mythical = 5					//	 7/273	-	rare (very very low probability)
	}

	public GameObject prefab;			/*!< Prefab to spawn */
	public Transform leftSpawnPoint;	/*!< Left spawn position */
	public Transform rightSpawnPoint;	/*!< Right spawn position */
	public SpawnRarity spawnProbability;/*!< Spawn chance */

	public SpawnPoint()
	{
	}

	public GameObject Spawn(SpawnSide side)
	{
		// Any side other than Left, None included, uses the right anchor.
		Transform spawnPoint = (side == SpawnSide.Left)	? leftSpawnPoint 
														: rightSpawnPoint;

		GameObject clone = Instantiate(prefab, 
		                               spawnPoint.position, 
		                               Quaternion.identity);		//	Spawn from given prefab
		Vector3 localScale = clone.transform.localScale;

		// A left spawn is mirrored by negating the x scale; this value becomes the local scale
		// after parenting, so it is relative to the anchor.
		if(side == SpawnSide.Left)
			localScale = new Vector3(-1f*localScale.x, localScale.y, localScale.z);

		clone.transform.parent = spawnPoint;
		clone.transform.localScale = localScale;
			
		return clone;
	}
}
