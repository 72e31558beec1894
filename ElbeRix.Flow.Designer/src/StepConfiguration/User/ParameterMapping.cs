/*
 * Serializable pair of a parameter name and its string value.
 */
using System;

namespace ElbeRix.Flow.Designer.StepConfiguration.User
{
	[Serializable]
	public class ParameterMapping
	{
		public string ParameterName { get; set; }
		public string Value { get; set; }
	}
}
