namespace TrainingGarage
{
	/// <summary>
	/// The garage mini-games; the names also build localization keys ("tgUnlock" + name).
	/// </summary>
	public enum Game
	{
		None,
		TyreRepair,
		Repaint,
		ChassisRepair,
		EngineRepair,
		VehicleManteinance,
		LightRepair
	}

	/// <summary>
	/// What a cell of the light repair board holds.
	/// </summary>
	public enum TileType
	{
		Null,
		Walkable,
		NotWalkable,
		Source,
		Target
	}

	public enum TileOrientation
	{
		Up
	}

	/// <summary>
	/// The repaint brush. Values 0 to 8 are colour indices into TrainingGarageRegistry.repaintColors,
	/// so None and Eraser lie outside that range; an eraser button's ClickListener.argument is 9.
	/// </summary>
	public enum StencilBrush
	{
		None = -1,
		Eraser = 9
	}

	public enum ChassisRepairTool
	{
		None,
		Sprinkle,
		Hammer
	}

	public enum ChassisProblemType
	{
		Dirt,
		Scratch
	}
}
