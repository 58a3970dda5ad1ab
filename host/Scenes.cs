// The scenes that src/ loads, each built in code by one builder, and the prefabs that it loads from Resources.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Scenes
{
	/// <summary>
	/// Keys are matched exactly and case-sensitively. One builder class can serve several scenes,
	/// as HotspotScenes does for its editor and player. A scene name that is not listed here cannot
	/// be built.
	/// </summary>
	static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>
	{
		{ "Login", LoginScene.Build },
		{ "ContainerDashboard", DashboardScene.Build },
		{ "StoryEditor", StoryEditorScene.Build },
		{ "DorriBexHotspotEditor", HotspotScenes.BuildEditor },
		{ "DorriBexHotspotPlayer", HotspotScenes.BuildPlayer },
		{ "TrainingGarageSlideShow", GarageScenes.SlideShow },
		{ "TrainingGarageCarPick", GarageScenes.CarPick },
		{ "TrainingGarageZoomRoom", GarageScenes.ZoomRoom },
		{ "TrainingGarageExit", GarageScenes.Exit },
		{ "FlashcardsEditor", FlashcardsScenes.BuildEditor },
		{ "FlashcardsPlayer", FlashcardsScenes.BuildPlayer },
		{ "BucketEditor", BucketScenes.BuildEditor },
		{ "BucketPlayer", BucketScenes.BuildPlayer },
		{ "SequenceEditor", SequenceScenes.BuildEditor },
		{ "SequencePlayer", SequenceScenes.BuildPlayer },
		{ "TrainingGarageTyreRepair", TyreRepaintChassisScenes.TyreRepair },
		{ "TrainingGarageRepaint", TyreRepaintChassisScenes.Repaint },
		{ "TrainingGarageEngineRepair", ZoomRoomRepairScenes.EngineRepair },
		{ "TrainingGarageVehicleManteinance", ZoomRoomRepairScenes.VehicleManteinance },
		{ "TrainingGarageLightRepair", ZoomRoomRepairScenes.LightRepair },
		{ "TrainingGarageChassisRepair", TyreRepaintChassisScenes.ChassisRepair },
	};

	static readonly Dictionary<string, Func<GameObject>> prefabs = new Dictionary<string, Func<GameObject>>
	{
		{ "ui/UI Root - UI_MGR", UIRootPrefab.Build },
	};

	public static bool Has(string scene) { return builders.ContainsKey(scene); }

	/// <summary>
	/// An unknown name returns false without building anything, so the caller can take another
	/// path. A known name runs its builder and returns true, and any exception from the builder
	/// reaches the caller.
	/// </summary>
	public static bool Build(string scene)
	{
		if (!builders.TryGetValue(scene, out Action build)) return false;
		build();
		return true;
	}

	/// <summary>
	/// An unknown path gives null. A known path runs its builder again on every call, because
	/// nothing is cached here.
	/// </summary>
	public static GameObject Prefab(string path) { return prefabs.TryGetValue(path, out Func<GameObject> build) ? build() : null; }
}
