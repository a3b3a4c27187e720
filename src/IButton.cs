namespace Alvitec.FarLoneSails
{
    /// <summary>
    /// A button the character activates by touching it.
    /// </summary>
    public interface IButton
    {
        void SetActive(bool state);
        void EnterAction();
        void ExitAction();
    }
}
