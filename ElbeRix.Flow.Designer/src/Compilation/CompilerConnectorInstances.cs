/*
 * Collects shared connector instances, keyed by name alone or by name plus id when an id is
 * present, and keeps only the first instance added for each key. Instances without a name or
 * species are dropped. Both Include overloads and the string overload go through the same add
 * path, so they follow the same rules. GetInstances returns a new list of the stored values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Designer.Compilation
{
	/// <example>
	/// If a connector instance is already added for a given name but
	/// with another species, the connector instance is ignored.
	/// <code>
	/// compiled.AddConnectorInstance("Email", "Email", null);
	/// compiled.AddConnectorInstance("Email", "Http", null);
	/// </code>
	/// </example>
	public class CompilerConnectorInstances
	{
		/// <summary>
		/// Keys come only from InstanceKey, so species never takes part in telling two instances
		/// apart.
		/// </summary>
		private readonly Dictionary<string, Flow.Communication.DC.SharedConnectorInstance> _instances = new Dictionary<string, Flow.Communication.DC.SharedConnectorInstance>();

		public void AddConnectorInstance(Flow.Communication.DC.SharedConnectorInstance connectorInstance)
		{
			// A later instance with an existing key is skipped silently, not replaced, and no
			// exception is thrown.
			if (IsValid(connectorInstance) && !ContainsConnectorInstance(connectorInstance))
			{
				_instances.Add(InstanceKey(connectorInstance), connectorInstance);
			}
		}

		public void AddConnectorInstance(string instanceName, string instanceSpecie, Guid? instanceId)
		{
			AddConnectorInstance(new Flow.Communication.DC.SharedConnectorInstance
			{
				InstanceName = instanceName,
				InstanceId = instanceId,
				Species = instanceSpecie
			});
		}

		/// <summary>
		/// Name "Email" with no id gives the key "Email", while the same name with an id gives
		/// "Email-" followed by the Guid, so these two are stored as separate entries.
		/// </summary>
		private string InstanceKey(Flow.Communication.DC.SharedConnectorInstance connectorInstance)
		{
			if(!connectorInstance.InstanceId.HasValue)
			{
				return connectorInstance.InstanceName;
			}
			return connectorInstance.InstanceName + "-" + connectorInstance.InstanceId.ToString();
		}

		private bool ContainsConnectorInstance(Flow.Communication.DC.SharedConnectorInstance connectorInstance)
		{
			return _instances.ContainsKey(InstanceKey(connectorInstance));
		}

		/// <summary>
		/// Null and empty strings are rejected alike, so the string overload called with null name
		/// or species adds nothing.
		/// </summary>
		private bool IsValid(Flow.Communication.DC.SharedConnectorInstance connectorInstance)
		{
			return !String.IsNullOrEmpty(connectorInstance.InstanceName) &&
			       !String.IsNullOrEmpty(connectorInstance.Species);
		}

		public void Include(CompilerConnectorInstances compiled)
		{
			Include(compiled.GetInstances());
		}


		public void Include(IEnumerable<Flow.Communication.DC.SharedConnectorInstance> instances)
		{
			instances.ForEach(AddConnectorInstance);
		}

		public List<Flow.Communication.DC.SharedConnectorInstance> GetInstances()
		{
			// The list is newly built on each call, so adding to or removing from it leaves the
			// collection unchanged.
			return _instances.Select(i => i.Value).ToList();
		}
	}
}
