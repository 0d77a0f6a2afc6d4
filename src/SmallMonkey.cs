using UnityEngine;

public class SmallMonkey : Monkey
{	
	public SmallMonkey()
	{

	}

	private void Awake()
	{
		base.Awake();
		// Frame at which the eating flipbook fires its event for this monkey type; set after
		// base.Awake so it overrides whatever the base assigns.
		FLIPBOOK_EATING_EVENT_FRAME = 6;
	}
	
	// Use this for initialization
	private void Start () 
	{
		base.Start();
	}
	
	// Update is called once per frame
	private void Update () 
	{
		base.Update();
	}

	private void OnDestroy()
	{
		base.OnDestroy();
	}

	private void OnTriggerEnter2D(Collider2D coll)
	{
		base.OnTriggerEnter2D(coll);
	}

	
}
