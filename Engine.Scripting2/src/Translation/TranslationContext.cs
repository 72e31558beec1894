using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Translation
{
	/// <summary>
	/// Bundles up two things that are used for the SQL translation of a Scripting2 expression: the type that the index variable has, and the type that the resulting lambda is described as having.
	/// </summary>
	internal class TranslationContext
	{
		/// <summary>
		/// Both records are looked up by member name: the row type by identifier, the translation
		/// record by operation keys such as "eq" or "func_" plus a name.
		/// </summary>
		public TranslationContext(IComplexContents rowType, IComplexContents translationRecord)
		{
			this.RowType = rowType;
			this.TranslationRecord = translationRecord;
		}

		public IComplexContents RowType { get; }
		public IComplexContents TranslationRecord { get; }
	}
}
