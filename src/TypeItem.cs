/// <summary>
/// Lists item kinds, with None as the zero value.
/// </summary>
public enum TypeItem
{
	/// <summary>
	/// Default aliases None, so Glue is numbered one, not two.
	/// </summary>
	None, Default = None, Glue,Iec,Electric,Obstruct,Barrier
}
