using UnityEngine;

/// <summary>
/// Plays the start flipbook once, then switches to the looping drinking flipbook.
/// </summary>
public class DrinkingMonkey : MonoBehaviour 
{
	public Flipbook 				drinkingStartFlipbook;			//!< Flipbook for the start of drinking.
	public Flipbook 				drinkingLoopFlipbook;			//!< Flipbook for the drinking loop.
	
	private Flipbook 				_currentFlipbook;		//!< Current flipbook in use.
	private UISprite 				sprite;					//!< The object's displayed sprite.

	private Flipbook				addNewFlipbook;
	private bool starting = true;

	public DrinkingMonkey ()
	{
	}
	// Use this for initialization
	private void Start () 
	{
		sprite = GetComponent<UISprite>();
		_currentFlipbook = Flipbook.Initialise (gameObject, drinkingStartFlipbook);
	}
	
	// Update is called once per frame
	private void Update () 
	{
		updateSetFlipbook();

		// Sprite is passed by ref so the flipbook helper can replace the displayed sprite.
		Flipbook.UpdateFlipbook (ref sprite, _currentFlipbook);

		// Switches when the start animation reaches its last frame; starting ensures the switch
		// happens only once.
		if (starting && (_currentFlipbook.currentIndex + 1 >= _currentFlipbook.sprites.Length))
		{
			SetFlipbook (drinkingLoopFlipbook);
			starting = false;
		}

	}

	/*! \brief Set the object's current displayed flipbook. */
	/*! \param[in] flipbook - new flipbook. */
	protected void SetFlipbook(Flipbook flipbook)
	{
		// The old flipbook is destroyed at once but its replacement is only created at the start
		// of the next Update.
		Destroy (_currentFlipbook);
		addNewFlipbook = flipbook;
	}

	private void updateSetFlipbook()
	{
		if (addNewFlipbook != null)
		{
			_currentFlipbook = Flipbook.Initialise (gameObject, addNewFlipbook);
			addNewFlipbook = null;
		}
	}
}
