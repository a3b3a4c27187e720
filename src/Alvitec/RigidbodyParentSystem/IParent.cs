namespace Alvitec.RigidbodyParentSystem
{
    /// <summary>
    /// A parent that passes its motion on to its children (<see cref="IChild"/>).
    /// </summary>
    public interface IParent
    {
    }
}
