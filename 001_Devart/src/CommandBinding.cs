/// <summary>
/// Key that pairs two strings. ActionRegistry uses it as command name plus group, and both must be
/// non-null.
/// </summary>
internal sealed class CommandBinding
{
    private string _leftPath;
    private string _rightPath;

    public CommandBinding(string leftPath, string rightPath)
    {
        if (leftPath == null)
            throw new System.ArgumentNullException(ResourceStrings.LoadString(1148276295));
        if (rightPath == null)
            throw new System.ArgumentNullException(ResourceStrings.LoadString(1148276345));

        _leftPath = leftPath;
        _rightPath = rightPath;
    }

    public string GetLeftPath()
    {
        return _leftPath;
    }

    public string GetRightPath()
    {
        return _rightPath;
    }

    public string CommandId
    {
        get { return _leftPath; }
    }

    public string CommandGroup
    {
        get { return _rightPath; }
    }

    /// <summary>
    /// XOR of the two hashes is symmetric, so swapped pairs collide. Equals still tells them apart
    /// because it compares each field in order.
    /// </summary>
    public override int GetHashCode()
    {
        return _leftPath.GetHashCode() ^ _rightPath.GetHashCode();
    }

    public override bool Equals(object obj)
    {
        CommandBinding otherKey = obj as CommandBinding;
        // Comparing hashes first is only a shortcut. Equality needs both strings to match
        // ordinally in the same positions.
        return otherKey != null && otherKey.GetHashCode() == GetHashCode()
            && otherKey._leftPath == _leftPath && otherKey._rightPath == _rightPath;
    }
}
