#nullable disable
namespace Engine.Scripting2;

public static class MutableEnvironmentExtensions
{
	// Copies the values present in the source environment to the destination, keeping anything already in the
	// destination intact. This method is a snapshot operation, and does not lazily propagate changes made to the source
	// after the value has been copied; it is not possible to strip values out of the destination environment. If a name
	// is known by the source but has no resolved value, then that name will not be declared in the destination; Get()
	// called on the destination will return None, as if the name was never defined in the original source at all.   
	public static void CopyTo<T>(this IEnvironment<T> source, IMutableEnvironment<T> dest)
	{
		// Each known name is resolved again through Get, so filtered or unresolved names are
		// skipped; duplicate names just write the same value twice.
		foreach (var name in source.KnownNames())
		{
			if (source.Get(name).TryGetValue(out var result)) dest.Write(name, result);
		}
	}
}
