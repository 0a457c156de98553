using System.Collections.Generic;

/// <summary>
/// This is a specialized list that has an extra property to get its last
/// element
/// </summary>
public class UInt64List : List<ulong>
{
	/// <summary>
	/// Constructor
	/// </summary>
    public UInt64List()
    {
    }
    
	/// <summary>
	/// Copy list constructor
	/// </summary>
	/// <param name="p_toClone">List to copy</param>
	public UInt64List(UInt64List p_toClone) : base(p_toClone)
    {
    }

	/// <summary>
	/// Gets this instance's last element
	/// </summary>
	/// <returns>
	/// The instance last element
	/// </returns>
    public ulong Last
    {
        // Throws ArgumentOutOfRangeException when the list is empty.
        get { return this[Count - 1]; }
    }
}
