/*
 * Fills a training-garage progress popup from the registry's current level. Icons for the games
 * offered at that level are tinted orange, the title of each reached level gets localized text in
 * a badge color, and badges and titles above the level are shown locked and grey. A click on the
 * back listener closes the popup.
 */
using UnityEngine;
using System.Collections.Generic;

public class TrainingGarageGameProgressUI : MonoBehaviour {

	static readonly Color iconsColor = new Color(0.95f, 0.263f, 0.13f);
	static readonly Color inactiveColor = new Color(0.722f, 0.722f, 0.722f);

	static readonly Color[] badgeColors = {
		new Color(0.95f, 0.26f, 0.13f),
		new Color(0.71f, 0.06f, 0.05f),
		new Color(0.49f, 0.13f, 0.65f),
		new Color(0.23f, 0.35f, 0.39f),
		new Color(0f, 0.63f, 0.87f)
	};

	public SpriteRenderer[] badges;
	public WrapTextMesh[] titles;
	public Sprite locked;

	public ClickListener back;

	[Header("Icons")]
	public SpriteRenderer tyre;
	public SpriteRenderer repaint;
	public SpriteRenderer chassis;
	public SpriteRenderer engine;
	public SpriteRenderer maintainance;
	public SpriteRenderer lightRepair;

	void Start() {
		if (back != null)
			back.OnElementClicked += HandleClicks;

		Initialize();
	}

	void Initialize() {
		int lv = TrainingGarageRegistry.level;
		List<TrainingGarage.Game> games = TrainingGarageRegistry.GamesForLevel(lv);

		if (games.Contains(TrainingGarage.Game.TyreRepair))
			tyre.color = iconsColor;
		if (games.Contains(TrainingGarage.Game.Repaint))
			repaint.color = iconsColor;
		if (games.Contains(TrainingGarage.Game.ChassisRepair))
			chassis.color = iconsColor;
		if (games.Contains(TrainingGarage.Game.EngineRepair))
			engine.color = iconsColor;
		if (games.Contains(TrainingGarage.Game.VehicleManteinance))
			maintainance.color = iconsColor;
		if (games.Contains(TrainingGarage.Game.LightRepair))
			lightRepair.color = iconsColor;

		// Indices 0 to lv-1 are the reached levels, while the text keys count from 1: level 3
		// reads tgTitleLv1 to tgTitleLv3. Colors repeat every five entries, so index 5 takes the
		// first color again.
		for (int o = 0; o < lv; ++o)
			titles[o].UpdateText(LocalizationService.GetString("tgTitleLv" + (o+1), false), badgeColors[o%badgeColors.Length]);

		// This loop starts at lv, so it touches only unreached levels, and titles must have at
		// least as many entries as badges.
		for (int o = lv; o < badges.Length; ++o) {
			badges[o].sprite = locked;
			titles[o].color = inactiveColor;
		}
	}

	void HandleClicks (ClickListener sender) {
		// The collider is disabled first so no further click arrives before Destroy takes effect
		// at the end of the frame.
		back.collider2D.enabled = false;
		Destroy(gameObject);
	}
}
