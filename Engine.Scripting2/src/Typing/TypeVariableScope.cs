/*
 * Gives each type-variable scope its own identity: New draws a random Guid, and two instances are
 * equal only when their Guids match.
 */
using System;

namespace Engine.Scripting2.Typing;

public class TypeVariableScope
{
	private readonly Guid _id;

	public static TypeVariableScope New()
	{
		return new TypeVariableScope(Guid.NewGuid());
	}

	private TypeVariableScope(Guid id)
	{
		_id = id;
	}

	public override bool Equals(object? obj)
	{
		if (obj is not TypeVariableScope other)
			return false;
		return _id.Equals(other._id);
	}

	public override int GetHashCode() => _id.GetHashCode();
}
