namespace Brarevan.Shell.ViewModel.Ribbon
{
    /// <summary>
    /// Предоставляет модель данных элемента коллекции.
    /// </summary>
    public class GalleryItemData : ControlData
    {
    }
}
