using System;
using System.Collections;
using System.Collections.Generic;

namespace ElbeRix.Flow.Designer.Analysis
{
	using Engine.Model.Variables;

	/// <summary>
	/// A wrapper around an existing <see cref="IVariableSpace"/> that raises an action whenever a variable is consumed. This action is used for dead code elimination (DCE).
	/// </summary>
	class ListeningVariableSpace : IVariableSpace
	{
		private readonly IVariableSpace _inner;
		private readonly Action<string> _resolveAction;

		public ListeningVariableSpace(IVariableSpace inner, Action<string> resolveAction)
		{
			_inner = inner;
			_resolveAction = resolveAction;
		}

		public WorkflowVariable GetVariable(string variableName)
		{ 
			var result =_inner.GetVariable(variableName);
			// The variable is reported only after the inner lookup returns, so a lookup that
			// throws is never counted as a use.
			_resolveAction(variableName);
			return result;
		}

		public WorkflowVariable GetVariableOrNull(string variableName)
		{
			var result = _inner.GetVariableOrNull(variableName);
			// A missing variable is not counted as consumed, so a failed lookup never keeps a step
			// alive.
			if (result != null)
				_resolveAction(variableName);
			return result;
		}

		/// <summary>
		/// Existence checks and enumeration are not reported as uses; only actual reads mark a
		/// variable as consumed.
		/// </summary>
		public bool ContainsVariable(string variableName)
		{
			return _inner.ContainsVariable(variableName);
		}
		public IEnumerator<WorkflowVariable> GetEnumerator()
		{
			return _inner.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return _inner.GetEnumerator();
		}
	}
}
