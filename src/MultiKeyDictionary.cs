using System.Collections.Generic;

/// <summary>
/// This class allows you to use more than one key within the dictionary.
/// </summary>
/// <typeparam Name="T1">The type of the first key.</typeparam>
/// <typeparam Name="T2">The type of the second key.</typeparam>
/// <typeparam Name="T3">The type of the value.</typeparam>
public class MultiKeyDictionary<T1, T2, T3> : Dictionary<T1,Dictionary<T2,T3>> {

	/// <summary>
	/// Gets the inner dictionary for the specified key, adding an empty one if it is missing.
	/// </summary>
	/// <param Name="key">The first key.</param>
	public new Dictionary<T2,T3> this[T1 key]
	{
	    // Reading a missing first key adds an empty inner dictionary, so this getter changes the
	    // collection.
	    get
	    {
	        // Since this getter adds entries, avoid calling it while enumerating the outer
	        // dictionary.
	        if (!ContainsKey(key)) {
	        	Add(key, new Dictionary<T2, T3>());
		    }
		    Dictionary<T2,T3> val;
		    TryGetValue(key, out val);
		    return val;
	    }
	}

	/// <summary>
	/// Determines if both keys are present in the dictionary.
	/// </summary>
	/// <param Name="key1">The first key.</param>
	/// <param Name="key2">The second key.</param>
	/// <returns>True if the dictionary contains the 2 keys else false.</returns>
	public bool ContainsKey(T1 key1, T2 key2) {
		// Unlike the indexer, this check never adds a key; a missing first key gives false.
		Dictionary<T2,T3> kVal;
		TryGetValue(key1, out kVal);
		if (kVal == null)
			return false;
		return kVal.ContainsKey(key2);
	}
}
