global using StringReplacement = FindReplaceOption;

/// <summary>
/// A type the user has chosen to allocate on the stack, with how its variables and parameters are
/// declared; every value is fixed at construction.
/// </summary>
public sealed class StackAllocatedType
{
	public string _type {get;}
	public bool _byValParametersAreConst {get;}
	public bool _parametersAreAlwaysReference {get;}
	public bool _localVariablesAreReferenceWherePossible {get;}

	public StackAllocatedType(string type, bool byValParametersAreConst, bool parametersAreAlwaysReference, bool localVariablesAreReferenceWherePossible)
	{
		_type = type;
		_byValParametersAreConst = byValParametersAreConst;
		_parametersAreAlwaysReference = parametersAreAlwaysReference;
		_localVariablesAreReferenceWherePossible = localVariablesAreReferenceWherePossible;
	}

	// The same values under the names the additional stack allocation types grid binds.
	public string FullyQualifiedType => _type;
	public bool VariablesAreReferences => _localVariablesAreReferenceWherePossible;
	public bool ParametersAreReferences => _parametersAreAlwaysReference;
	public bool ParametersAreConst => _byValParametersAreConst;
}
