/*
 * Runs a sorting game in which picture cards are placed into colored buckets. Awake reads the game
 * XML path from Registry, builds one bucket object per game_data entry and one card per content
 * item, then sizes the grid and starts each bucket's ShowUp. A card and its bucket hold the same
 * Texture2D object, and GetCardValidity matches them by instance ID against the bucket whose
 * toggle is on. Scene changes go through LoadBucket, which loadingNext guards, or through
 * LoadMain.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Globalization;

public class BucketPlayerCtrl : MonoBehaviour
{
	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so it is null while no player scene is loaded.
	/// </summary>
	public static BucketPlayerCtrl instance = null;
	private BucketPlayer _currBucket;
	public BucketPlayer currBucket
	{
		// The last bucket whose toggle is on wins. If no toggle is on, the getter returns the
		// bucket it returned last time, or the one set through the setter.
		get
		{
			foreach(BucketPlayer bp in buckets)
			{
				if(bp.bucketToggle.value) _currBucket = bp;
			}
			return _currBucket;
		}
		set
		{
			_currBucket = value;
		}
	}
	
	public string bucketTitle;
	public UILabel bucketTitleLabel;
	public UILabel attempsLabel;
	public GameObject bucketPrefab;
	public List<BucketPlayer> buckets;
	public UIGrid bucketsGrid;
	public GameObject contentPrefab;
	public List<Object> contentsToPlace;
	/// <summary>
	/// The order of this list is the draw order that BringCardForward keeps: the frontmost card is
	/// last.
	/// </summary>
	public List<GameObject> contentsToPlaceGO;
	public GameObject cardsArea;
	public ParticleSystem coriandoli;
	private string bucketXmlToPlay;
	
	/// <summary>
	/// Set for the whole of LoadBucket, so RestartGame and LoadEditor start no second load while
	/// one is running.
	/// </summary>
	private bool loadingNext = false;
	
	public bool victory = false;
	
	void Awake()
	{
		instance = this;
		
		bucketXmlToPlay = Registry.currGameXMLPath;
		
		// Buckets must be built before SetupGrid and PlaceBuckets, because both read the buckets
		// list. Resetting the error count here starts each game at zero.
		GetBucketDataFromXml();
		BucketRegistry.wrongAttemps = 0;
		SetupGrid();
		PlaceBuckets();
		PlaceCards();
	}
	
	void OnDestroy()
	{
		instance = null;
	}
	
	System.Collections.IEnumerator LoadCustomPhoto(string picName, BucketCard bcard, BucketPlayer bucket, List<Object> contentsToPlace)
	{
			// If the camera roll folder is missing, the game leaves for the dashboard as on a
			// failed load.
			if(Directory.Exists(Registry.cameraRollPath))
			{
				// The name is appended directly to cameraRollPath, so that path must end with its
				// own separator.
				string picPath = Registry.cameraRollPath + picName;
				WWW fileAccess = new WWW("file://" + picPath);
				yield return fileAccess;
				
				// Any load failure leaves the game and returns to the dashboard scene. The texture
				// is read once: each read of WWW.texture makes a new one.
				Texture2D cardTex = null;
				if(!string.IsNullOrEmpty(fileAccess.error) || !fileAccess.isDone || (cardTex = fileAccess.texture) == null)
				{
					KeychainWrapper.Log(fileAccess.error);
					fileAccess.Dispose();
					LoadMain();
					yield break;
				}
				fileAccess.Dispose();
				
				// These run after the yield, so a photo card has no texture until its file loads.
				// Its texture also joins the lists after textures that load synchronously.
				bcard.picTexture = cardTex;
				bucket.bucketContents.Add(cardTex);
				contentsToPlace.Add(cardTex);
			}
			else
				LoadMain();
	}
	
	void GetBucketDataFromXml()
	{
		if(File.Exists(bucketXmlToPlay))
		{
			string xmlString = File.ReadAllText(bucketXmlToPlay);
			XmlDocument tileXML = new XmlDocument();
			// With no resolver, the parser fetches no external DTDs or entities.
			tileXML.XmlResolver = null;
			tileXML.LoadXml(xmlString);

			// A game counts as a default game if its event text contains "_default" in any case.
			// Its title and bucket names are then localization keys rather than display text.
			bool defaultGame = tileXML.SelectSingleNode("/tile/tile_data/event").InnerText.ToLower().Contains("_default");
			string defaultPrefix = "MBB_DEF_";
			
			string title = tileXML.SelectSingleNode("/tile/tile_data/label").InnerText;
			if(defaultGame)
				title = LocalizationService.GetString(defaultPrefix + title.Replace(" ", "-"), false);
			bucketTitleLabel.text = bucketTitle = ContainerRegistry.DecodeXml(title);
			
			XmlNodeList gameDatas = tileXML.SelectSingleNode("/tile/game_data").ChildNodes;
			
			buckets = new List<BucketPlayer>(gameDatas.Count);
			// An empty game_data leaves an empty list, so SetupGrid keeps its cell width and no
			// buckets appear.
			if(gameDatas.Count == 0) return;
			
			foreach(XmlNode gameData in gameDatas)
			{
				GameObject bucketInstance = Instantiate(bucketPrefab, Vector3.zero, Quaternion.identity) as GameObject;
				bucketInstance.transform.parent = bucketsGrid.transform;
				// Each bucket starts at zero scale inside the grid.
				bucketInstance.transform.localScale = Vector3.zero;
				
				BucketPlayer bp = bucketInstance.GetComponent<BucketPlayer>();
					
				try
				{
					XmlNodeList bucketDetails = gameData.ChildNodes;
					foreach(XmlNode detail in bucketDetails)
					{
						switch(detail.Name.ToLower())
						{
						case "name":
							bp.SetName(ContainerRegistry.DecodeXml(defaultGame ? LocalizationService.GetString(defaultPrefix + detail.InnerText.Replace(" ", "-"), false) : detail.InnerText));
							break;
						case "color":
                            // The colour is given as three invariant-culture floats joined by '#'.
                            // For example, "1#0.5#0" gives r=1, g=0.5, b=0, with alpha always 1.
                            string[] colorArr = detail.InnerText.Split('#');
							Color c = new Color();
							c.r = float.Parse(colorArr[0], CultureInfo.InvariantCulture);
							c.g = float.Parse(colorArr[1], CultureInfo.InvariantCulture);
							c.b = float.Parse(colorArr[2], CultureInfo.InvariantCulture);
							c.a = 1f;
							bp.SetColor(c);
							break;
						case "contents":
							XmlNodeList contents = detail.ChildNodes;
							for(int i=0; i<contents.Count; i++)
							{
								GameObject cardInstance = Instantiate(contentPrefab, Vector3.zero, Quaternion.identity) as GameObject;
								
								float x = 0.9f;
								float y = 0.55f;
								// The random spot is x in [-0.9, 0.9] and y in [0, 0.55] in world
								// units, set before parenting. Zero scale keeps the card hidden
								// until ShowUp.
								float xPos = Random.Range(-x, x);
								float yPos = Random.Range(0f, y);
								cardInstance.transform.position = new Vector2(xPos, yPos);
								cardInstance.transform.parent = cardsArea.transform;
								cardInstance.transform.localScale = Vector3.zero;

								// Within one bucket, later items draw above earlier ones.
								cardInstance.GetComponent<UIPanel>().depth += i;
								BucketCard bc = cardInstance.GetComponent<BucketCard>();
								
								string contentType = contents[i].Attributes["type"].Value.ToLower();
								string contentPath = contents[i].InnerText.Trim();
								// The type attribute is lowercased, so "CustomPhotos" in any case
								// loads from the camera roll. Every other type is a Resources
								// folder name.
								if(contentType == "customphotos")
								{
										StartCoroutine(LoadCustomPhoto(contentPath, bc, bp, contentsToPlace));
								}
								else
								{
									string picPath = "images/gallery/" + contentType + "/" + contentPath;
									Texture2D cardTex = Resources.Load(picPath) as Texture2D;
									
									bc.picTexture = cardTex;
									bp.bucketContents.Add(cardTex);
									contentsToPlace.Add(cardTex);
								}
								
								contentsToPlaceGO.Add(cardInstance);
								
								// Cards appear in turns of 0.25 s: the third item of a bucket
								// (i=2) shows after 0.75 s.
								bc.ShowUp(0.25f * (i + 1));
							}
							break;
						}
					}
				}
				catch(UnityException)
				{
					continue;
				}
				
				buckets.Add(bp);
			}
		}
	}
	
	void SetupGrid()
	{
		bucketsGrid.repositionNow = true;
		
		if(buckets.Count != 0)
			bucketsGrid.cellWidth = Mathf.Clamp(Screen.width / buckets.Count, 500, Screen.width/2);
	}
	
	void PlaceBuckets()
	{
		bucketsGrid.Reposition();
		foreach(BucketPlayer bp in buckets)
			bp.StartCoroutine("ShowUp");
	}
	
	void PlaceCards()
	{
	}
	
	public void BringCardForward(GameObject go)
	{
		// Moves the card to the front without growing the depth range. It takes the last card's
		// depth, and every card after it drops by one. With depths A=5, B=6, C=7, bringing A
		// forward gives A=7, B=5, C=6 and the order B, C, A.
		int index = -1;
		for(int i=0; i < contentsToPlaceGO.Count; i++)
		{
			if(contentsToPlaceGO[i].GetInstanceID() == go.GetInstanceID())
			{
				contentsToPlaceGO[i].GetComponent<UIPanel>().depth = contentsToPlaceGO[contentsToPlaceGO.Count -1].GetComponent<UIPanel>().depth;
				index = i;
			} 
			else
			{
				if(index != -1) contentsToPlaceGO[i].GetComponent<UIPanel>().depth--;
			}
		}
		
		contentsToPlaceGO.Add(contentsToPlaceGO[index]);
		contentsToPlaceGO.RemoveAt(index);
	}
	
	public bool GetCardValidity(BucketCard card)
	{
		bool valid = false;
		// The check is by object identity, not by image content.
		foreach(Texture2D tex in currBucket.bucketContents)
		{
			if(card.picTexture.GetInstanceID() == tex.GetInstanceID())
				valid = true;
		}
		
		return valid;
	}
	
	public void AddCardToBucket(BucketCard card)
	{
		currBucket.AddContent(card);
	}

	IEnumerator StartVictoryAnimation()
	{
		// The error text replaces {N} with the count, so 2 misses show "2" in its place.
		victory = true;
		
		//end labeling
		int wrongAttemps = BucketRegistry.wrongAttemps;
		if(wrongAttemps > 0)
		{
			attempsLabel.text = LocalizationService.GetString("MBBErrorInfo", false).Replace("{N}", wrongAttemps.ToString());
		}
		else
		{
			attempsLabel.text = LocalizationService.GetString("MBBNoError", false);
		}
		
		//apply end win animations
		BucketSoundMgr.instance.PlayWin();
		coriandoli.Play();
		foreach(BucketPlayer bp in buckets)
		{	
			for(int i=0; i < bp.bucketAddedCards.Count; i++)
			{
				bp.dunkParticles.Play();
				// Each card added to a bucket exults 0.25 s after the one before it. The final
				// screen follows after a fixed 3 s.
				bp.bucketAddedCards[i].StartCoroutine("ExultAnimation", i*0.25f);
			}
		}
		
		yield return new WaitForSeconds(3f);
		
		ScreenMgr.instance.ShowPlayerFinalScreen();
	}
	
	public void RestartGame()
	{
		BucketUIManager.instance.HideOutButtonsOnClick();
		if(!loadingNext) 
		{
			// The XML path is put back so that the reloaded scene's Awake reads the same game.
			Registry.currGameXMLPath = bucketXmlToPlay;
			StartCoroutine("LoadBucket", "BucketPlayer");
		}
	}
	
	public void LoadEditor()
	{
		BucketUIManager.instance.HideOutButtonsOnClick();
		if(!loadingNext) StartCoroutine("LoadBucket", "BucketEditor");
	}
	
	IEnumerator LoadBucket(string levelName)
	{
		loadingNext = true;
			
		AsyncOperation levelLoad = Application.LoadLevelAsync(levelName);
		// With activation held, progress stops at 0.9. The loop waits for that point, then pauses
		// 0.65 s before the scene switches.
		levelLoad.allowSceneActivation = false;
		
		while(levelLoad.progress < 0.9f)
			yield return new WaitForEndOfFrame();
		yield return new WaitForSeconds(0.65f);
		loadingNext = false;
		levelLoad.allowSceneActivation = true;
		
		levelLoad = null;
	}
	
	public void LoadMain()
	{
		Application.LoadLevel("ContainerDashboard");
	}
	
	public void Quit()
	{
		Application.Quit();
	}
}
