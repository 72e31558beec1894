/*
 * Per-user studio settings stored as a versioned BcObject that holds integer widths in a
 * string-keyed dictionary.
 */
using ElbeRix.Framework.Json.BackwordCompatibility;
using System;
using System.Collections.Generic;

namespace ElbeRix.Flow.Designer.ApplicationSettings
{
	public class StudioUserSettings : BcObject
	{
		public StudioUserSettings()
		{
			// Starts at version 1 with an empty width map, so the dictionary is not null on a new
			// object.
			Version = 1;
			AdminDetailsGridColumnWidthMapping = new Dictionary<string, int>();
		}

		public override IBcSerializable GetFromPreviousVersion(BcJObject jObject)
		{
			throw new NotSupportedException();
		}


		public Dictionary<string, int> AdminDetailsGridColumnWidthMapping
		{
			get;
			set;
		}
	}
}
