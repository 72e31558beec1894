/*
 * Plain data holders that describe a folder in an export: its name, its own and parent
 * identifiers, and its child object identifiers. The derived class adds package and folder
 * identifiers, a lock flag and a hashed key.
 */
using System;
using System.Collections.Generic;
using ElbeRix.Flow.Communication.DC;

namespace ElbeRix.Flow.Designer.Presenter
{
	public class ExportFolderInformation
	{
		public string DisplayName { get; set; }
		public List<Guid>	ChildObjects { get; set; }
		public Guid Identifier { get; set; }
		public Guid ParentIdentifier { get; set; }
		public string SubscriptionLinkOrNull { get; set; }

		

	}

	public class ExportApplicationPackageFolderInformation : ExportFolderInformation
	{
		public Guid ApplicationPackageIdentifier { get; set; }
		public Guid FolderIdentifier { get; set; }
		public bool Locked { get; set; }
		public string HashedKey { get; set; }
	}
}
