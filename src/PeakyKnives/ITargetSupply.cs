using PeakyKnives.Objects;

namespace PeakyKnives
{
    /// <summary>
    /// Something that hands out target prefabs.
    /// </summary>
    public interface ITargetSupply
    {
        Target GetTarget();
    }
}
