/*
 * On a mouse click, creates a coconut from the prefab as a child of this object, lined up
 * horizontally with the highest monkey in the tree's spawn group. With no monkeys it lands at the
 * local origin.
 */
using UnityEngine;
using UnityEngine.UI;

public class CoconutSpawner : MonoBehaviour {
    public GameObject prefab;
    public Tree tree { get; set; }
    [HideInInspector]
    public bool enabled = true;
    private Vector3 lastMousePos;

    void Start () {

    }
	
    void Update () {
    }

    public void OnMouseDown () {
        Spawn();
    }
    
    void Spawn()
    {
        // Dont spawn if it is turned off
        if (!enabled)
        {
            return;
        }

        //Find the highest monkey
        Monkey topMonkey = null;
        // The first monkey seeds the search, and ties keep the earlier one.
        foreach(Monkey m in tree.spawnGroup.monkeys)
        {
            if (topMonkey == null)
            {
                topMonkey = m;
                continue;
            }

            //This monkey is higher
            if (m.transform.position.y > topMonkey.transform.position.y)
            {
                topMonkey = m;
            }
        }

        GameObject newCoco = Instantiate(prefab);
        Vector3 localScale = newCoco.transform.localScale;
        // Assigning a parent keeps the world scale by changing localScale, so the prefab's own
        // local scale is saved first and restored after.
        newCoco.transform.parent = transform;
        newCoco.transform.localScale = localScale;
        if (topMonkey == null)
        {
            newCoco.transform.localPosition = Vector3.zero;
        } else
        {
            newCoco.transform.position = topMonkey.transform.position;
        }
        
        // Only the monkey's local x is kept. A monkey at local (3, 5, 1) gives a coconut at (3, 0,
        // 0).
        newCoco.transform.localPosition = new Vector3(newCoco.transform.localPosition.x, 0, 0);
    }
}
