namespace Alvitec.FarLoneSails
{
    /// <summary>
    /// Gets notified when a <see cref="UIScreenElement"/> has finished.
    /// </summary>
    public interface UIScreenElementListener
    {
        void Notify(UIScreenElement element);
    }
}
