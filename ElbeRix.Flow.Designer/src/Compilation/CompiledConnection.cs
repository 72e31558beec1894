namespace ElbeRix.Flow.Designer.Compilation
{
	/// <summary>
	/// An arrow of the diagram together with the step its target compiled to.
	/// </summary>
	internal class CompiledConnection<TConnection, TCompiled>
	{
		public CompiledConnection(TConnection connection, TCompiled compiled)
		{
			Connection = connection;
			Compiled = compiled;
		}

		public TConnection Connection { get; }
		public TCompiled Compiled { get; }
	}
}
