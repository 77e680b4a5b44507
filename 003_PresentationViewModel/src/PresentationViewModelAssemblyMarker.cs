namespace Presentation.ViewModel
{
    /// <summary>
    /// This class is used to mark the Presentation.ViewModel assembly for reflection purposes.
    /// </summary>
    public abstract class PresentationViewModelAssemblyMarker
    {
    }
}
