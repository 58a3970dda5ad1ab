using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//just unveil the new feature and cannot be repeated
public class LevelUpUI : MonoBehaviour {

	//facadeInspector
	public WrapTextMesh text;
	public SpriteRenderer badge;
	public SpriteRenderer tyre;
	public SpriteRenderer repaint;
	public SpriteRenderer chassis;
	public SpriteRenderer engine;
	public SpriteRenderer maintainance;
	public SpriteRenderer lightRepair;
	public Sprite[] badges;
	public GameObject genericSuccessVFX;
	//fixed
	private static readonly Color iconsColor = new Color(0.95f, 0.263f, 0.13f);
	
	//unity entry point
	void Start(){
		//get all the games the user has acces to
		int thisLv = TrainingGarageRegistry.level;
		// New games are those unlocked at this level that weren't already available at the
		// previous one; icons for older games are lit at once.
		int prvLv = thisLv-1;
		List<TrainingGarage.Game> prevLvGames = TrainingGarageRegistry.GamesForLevel(prvLv);
		List<TrainingGarage.Game> thisLvGames = TrainingGarageRegistry.GamesForLevel(thisLv);
		thisLvGames.RemoveAll(g => prevLvGames.Contains(g));
		//write announcement text
		text.UpdateText(ConstructLevelUpText(thisLvGames.ToArray()));
		//activate prev level games
		if(prevLvGames.Contains(TrainingGarage.Game.TyreRepair))
			tyre.color = iconsColor;
		if(prevLvGames.Contains(TrainingGarage.Game.Repaint))
			repaint.color = iconsColor;
		if(prevLvGames.Contains(TrainingGarage.Game.ChassisRepair))
			chassis.color = iconsColor;
		if(prevLvGames.Contains(TrainingGarage.Game.EngineRepair))
			engine.color = iconsColor;
		if(prevLvGames.Contains(TrainingGarage.Game.VehicleManteinance))
			maintainance.color = iconsColor;
		if(prevLvGames.Contains(TrainingGarage.Game.LightRepair))
			lightRepair.color = iconsColor;
		//activate the new level games
		if(thisLvGames.Count > 0){
			if(thisLvGames.Contains(TrainingGarage.Game.TyreRepair))
				StartCoroutine(RevealNewGame(tyre));
			if(thisLvGames.Contains(TrainingGarage.Game.Repaint))
				StartCoroutine(RevealNewGame(repaint));
			if(thisLvGames.Contains(TrainingGarage.Game.ChassisRepair))
				StartCoroutine(RevealNewGame(chassis));
			if(thisLvGames.Contains(TrainingGarage.Game.EngineRepair))
				StartCoroutine(RevealNewGame(engine));
			if(thisLvGames.Contains(TrainingGarage.Game.VehicleManteinance))
				StartCoroutine(RevealNewGame(maintainance));
			if(thisLvGames.Contains(TrainingGarage.Game.LightRepair))
				StartCoroutine(RevealNewGame(lightRepair));
		}
		//manage badge change (-1 because is called after increasing lv)
		badge.sprite = badges[thisLv - 1];
		//toggle share mode
		Share();
		//start counting to wait for user response
		Invoke("SelfDestruct", 5);
	}
	
	//update text with all the unlocked games
	string ConstructLevelUpText(TrainingGarage.Game[] newGames){
		int lv = TrainingGarageRegistry.level;
		// $$TITLE$$ is replaced with that level's title, and each unlocked game adds a line joined
		// by $NL$.
		string t = LocalizationService.GetString("tgRiseLevel", false).Replace("$$TITLE$$", LocalizationService.GetString("tgTitleLv" + lv, false));
		foreach(TrainingGarage.Game g in newGames)
			t += "$NL$" + LocalizationService.GetString("tgUnlock" + g.ToString(), false);
		return t;
	}
	
	//upload content to the servers
	void Share(){
		// Needs an UploadContent component on the same GameObject.
		GetComponent<UploadContent>().ShareToFamilyDiary();
	}
	
	//unleash the self descrution mode
	void SelfDestruct(){
		Destroy(this);
	}
	
	//game purposes
	IEnumerator RevealNewGame(SpriteRenderer game){
		//little punch to denote attention
		yield return new WaitForSeconds(2);
		iTween.ScaleTo(game.gameObject, Vector3.one * 1.15f, 0.25f);
		yield return new WaitForSeconds(0.25f);
		game.color = iconsColor;
		//instance cool vfx but sort by depth
		GameObject vfx = Instantiate(genericSuccessVFX, game.transform.position, Quaternion.identity) as GameObject;
		foreach(Renderer vfxR in vfx.GetComponentsInChildren<Renderer>())
			vfxR.sortingLayerName = "Default";
		//iTween's little punch
		iTween.ScaleTo(game.gameObject, iTween.Hash("time", 0.5f, "scale", Vector3.one, "easetype", iTween.EaseType.easeOutElastic));
	}
	
	//obvious
	IEnumerator SetBadge(int lv){
		yield return new WaitForSeconds(1);
		//little punch...
		iTween.ScaleTo(badge.gameObject, Vector3.one * 1.15f, 0.25f);
		yield return new WaitForSeconds(0.25f);
		//change the sprite
		badge.sprite = badges[Mathf.Abs(lv) % (badges.Length)];
		//iTween's little punch
		iTween.ScaleTo(badge.gameObject, iTween.Hash("time", 0.5f, "scale", Vector3.one, "easetype", iTween.EaseType.easeOutElastic));
	}
}
