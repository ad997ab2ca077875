namespace UI.Garage.CarContainerPanel
{
    /// <summary>
    /// A garage slot that the garage marks as selected and clears again.
    /// </summary>
    public interface SelectableSlot
    {
        void Select();
        void ResetSelection();
    }
}
