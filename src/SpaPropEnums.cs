/// <summary>
/// Two plain enums; an unset field of either holds its first member, value 0.
/// </summary>
public enum OperateMode {
	none,
	add,
	update,
	delete,
}

public enum AtlasType {
	None,
	Ui,
	Prop,
}
