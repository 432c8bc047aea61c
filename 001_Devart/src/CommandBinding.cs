/// <summary>
/// Immutable key made of a command id and a group, both required to be non-null. Two bindings are
/// equal only when both strings match exactly, which lets them key ActionRegistry's dictionary.
/// </summary>
internal sealed class CommandBinding
{
    private string _commandId;
    private string _commandGroup;

    public CommandBinding(string commandId, string commandGroup)
    {
        if (commandId == null)
            throw new System.ArgumentNullException(ResourceStrings.LoadString(1148276295));
        if (commandGroup == null)
            throw new System.ArgumentNullException(ResourceStrings.LoadString(1148276345));

        _commandId = commandId;
        _commandGroup = commandGroup;
    }

    public string GetLeftPath()
    {
        return _commandId;
    }

    public string GetRightPath()
    {
        return _commandGroup;
    }

    public string CommandId
    {
        get { return _commandId; }
    }

    public string CommandGroup
    {
        get { return _commandGroup; }
    }

    /// <summary>
    /// XOR of the two string hashes. Equal bindings always produce equal hashes, which the
    /// dictionary relies on.
    /// </summary>
    public override int GetHashCode()
    {
        return _commandId.GetHashCode() ^ _commandGroup.GetHashCode();
    }

    public override bool Equals(object obj)
    {
        CommandBinding otherKey = obj as CommandBinding;
        // The hash check only rejects unequal keys early; the two ordinal string comparisons
        // decide equality.
        return otherKey != null && otherKey.GetHashCode() == GetHashCode()
            && otherKey._commandId == _commandId && otherKey._commandGroup == _commandGroup;
    }
}
