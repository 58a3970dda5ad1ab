using UnityEngine;

/// <summary>
/// The car pick: hands the scene's cars to TrainingGarageRegistry.carPrefabs, and on a tap on one of
/// the car buttons (ClickListener argument = index in cars) makes that car the active one and opens
/// the garage entrance, which drives it in.
/// </summary>
public class TrainingGarageCarPick : MonoBehaviour
{
	public TrainingGarageCar[] cars;
	public ClickListener[] carButtons;
	public GameObject entrance;
	
	void Awake()
	{
		// Each visit starts here: the last exit faded the sound out.
		AudioListener.volume = Registry.useAudio ? 1f : 0f;
		TrainingGarageRegistry.carPrefabs = cars;
		foreach(var button in carButtons)
		{
			button.OnElementClicked += Pick;
		}
	}
	
	void Pick(ClickListener sender)
	{
		TrainingGarageRegistry.activeCar = sender.argument;
		// The picked car comes without the last car's paint.
		TrainingGarageCar.frontStencil = TrainingGarageCar.backStencil = null;
		gameObject.SetActive(false);
		entrance.SetActive(true);
	}
}
