/*
 * A thumbnail in the image scroll view that, in flashcard scenes, puts its texture on the editor's
 * selected slot. Outside scenes whose names contain FLASHCARD, it removes itself in Awake.
 * ChooseImage dims it after use, and ForgetMe clears any slot that holds it.
 */
using UnityEngine;

public class MBFScrollviewCard : MonoBehaviour 
{
	#region VARIABLES 
		public UITexture cardUITex;
	#endregion

	#region UNITY_METHODS
		void Awake()
		{
			if( !Application.loadedLevelName.ToUpper().Contains("FLASHCARD") ) 
			{
				Destroy( this );
				return;
			}

			cardUITex = GetComponent<UITexture>();
		}
	#endregion

	#region METHODS
		public void ChooseImage()
		{
			if( Application.loadedLevelName.ToUpper().Contains("FLASHCARD") )
			{
				FlashcardSlot cardCtrl = FlashcardsEditor.instance.selectedCard;
				
				// Only an Image slot that is not animating takes the picture; the slot flips 0.25
				// s later.
				if( cardCtrl.IsImage() && !cardCtrl.IsAnimating() )
				{
					// The parent's tag is passed along with the image.
					cardCtrl.SetImage( this, transform.parent.tag );
					DisableButton();

					cardCtrl.StartCoroutine( "WaitAndFlipCard", 0.25f );
				}
			}
		}

		public void ForgetMe() 
		{
			foreach( FlashcardSlot cardCtrl in FindObjectsOfType<FlashcardSlot>() )
			{
				// Slots are matched by the instance ID of this game object.
				if( cardCtrl.sviewCard != null && cardCtrl.sviewCard.gameObject.GetInstanceID() == gameObject.GetInstanceID() ) cardCtrl.Remove();
			}
		}

		public void DisableButton() 
		{ 
			GetComponent<UIButton>().enabled = false;
			GetComponent<UITexture>().alpha = 0.5f;
		}
		
		public void EnableButton() 
		{ 
			GetComponent<UIButton>().enabled = true;
			GetComponent<UITexture>().alpha = 1;
		}
	#endregion
}
