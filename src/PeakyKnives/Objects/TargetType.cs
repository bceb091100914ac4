namespace PeakyKnives.Objects
{
    /// <summary>
    /// Player.Show prints these names as they are, so renaming one changes its output.
    /// </summary>
    public enum TargetType
    {
        Simple,
        Moving
    }
}
